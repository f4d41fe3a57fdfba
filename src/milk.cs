/*
 * Keeps a milk meter that grows each time GenerateMilk is called and is spent, one threshold at a
 * time, by the drink input to raise balance on the llamaCombat component. Every frame Update
 * copies currentMilk to the slider and colours two notch images, one per threshold multiple
 * reached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.SceneManagement;

public class milk : MonoBehaviour
{
    [SerializeField] public float currentMilk;
    [SerializeField] float milkGeneration;
    [SerializeField] float milkThreshold;
    [SerializeField] float milkBalanceRecovery;

    [SerializeField] private Slider milkSlider;
    [SerializeField] GameObject notch1;
    [SerializeField] GameObject notch2;
    [SerializeField] private Color underThresholdColor;
    [SerializeField] private Color overThresholdColor;

    private llamaCombat llamaCombat;
    // Start is called before the first frame update
    void Start()
    {
        // llamaCombat must be on the same GameObject, because OnDrinkMilk uses it.
        llamaCombat = GetComponent<llamaCombat>();
        notch1.GetComponent<Image>().color = underThresholdColor;
        notch2.GetComponent<Image>().color = underThresholdColor;
    }

    // Update is called once per frame
    void Update()
    {
        milkSlider.value = currentMilk;

        if (currentMilk >= milkThreshold)
        {
            notch1.GetComponent<Image>().color = overThresholdColor;
        }
        if (currentMilk >= milkThreshold*2)
        {
            notch2.GetComponent<Image>().color = overThresholdColor;
        }
        // The two notch checks cannot both be true at once. With a threshold of 10 and milk of 15,
        // only notch1 lights.
        if (currentMilk < milkThreshold * 2)
        {
            notch2.GetComponent<Image>().color = underThresholdColor;
        }
        if (currentMilk < milkThreshold)
        {
            notch1.GetComponent<Image>().color = underThresholdColor;
            notch2.GetComponent<Image>().color = underThresholdColor;
        }

    }

    public void GenerateMilk()
    {
        currentMilk += milkGeneration;
    }

    /// <summary>
    /// The name follows the Input System's On&lt;Action&gt; message convention, and the input value
    /// is not read.
    /// </summary>
    void OnDrinkMilk(InputValue value)
    {
        if (currentMilk >= milkThreshold)
        {
            // Each press spends one threshold even when more is stored. With a threshold of 10,
            // milk of 25 drops to 15.
            currentMilk -= milkThreshold;
            llamaCombat.balance += milkBalanceRecovery;
        }
    }
}
