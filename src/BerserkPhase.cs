/*
 * Runs a berserk state on the same object's llamaCombat once its revengeCounter reaches
 * revengeMax. While balance stays above berserkBalanceMin, the cloud and text show, balance
 * changes by berserkTimerSpeed per second, and atkStat is multiplied by berserkMult once. When
 * balance drops to the minimum, the multiplier is undone, the revenge count and its indicators
 * reset, and the fighter is forced into a longer recovery.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class BerserkPhase : MonoBehaviour
{
    private llamaCombat llamaCombat;

    [SerializeField]
    private bool _newStats;
    [SerializeField]
    private int revengeMax;
    [SerializeField]
    private float berserkTimerSpeed;
    [SerializeField]
    private float berserkBalanceMin;
    [SerializeField]
    private float berserkMult;
    [SerializeField]
    private float berserkBalanceRecovery;
    [SerializeField]
    private GameObject berserkParticle;
    [SerializeField]
    private GameObject berserkCloud;
    [SerializeField]
    private GameObject berserkText;

    void Start()
    {
        llamaCombat = gameObject.GetComponent<llamaCombat>();

        // Starting false whatever the inspector holds means the first berserk frame applies the
        // multiplier.
        _newStats = false;
    }

    void Update()
    {
        if (llamaCombat.revengeCounter >= revengeMax)
        {
            if (llamaCombat.balance > berserkBalanceMin)
            {
                berserkCloud.SetActive(true);
                berserkText.SetActive(true);

                llamaCombat.balance += berserkTimerSpeed * Time.deltaTime;

                // _newStats limits the multiplication to once per phase, so atkStat is not
                // compounded every frame.
                if (!_newStats)
                {
                    _newStats = true;
                    llamaCombat.atkStat *= berserkMult;
                }
            }
            else if (llamaCombat.balance <= berserkBalanceMin)
            {
                // Only a phase that multiplied atkStat divides it back.
                if (_newStats)
                {
                    llamaCombat.atkStat /= berserkMult;
                }
                _newStats = false;
                
                // Zeroing the counter stops the phase, because Update checks revengeMax before
                // anything else.
                llamaCombat.revengeCounter = 0;
                StartCoroutine(ResetRevengeIndicator());
                
                ForceRecovery();
            }
        }
    }

    void ForceRecovery()
    {
        berserkCloud.SetActive(false);
        berserkText.SetActive(false);
        llamaCombat._isRecovering = true;
        // Recovery lasts recoveryTimer scaled by berserkMult, so 2 s and 1.5 give 3 s.
        // mashingTimer at 0 means the end-of-recovery bonus needs new presses. balanceRecovery
        // becomes berserkBalanceRecovery for later gains.
        llamaCombat.currentRecoveryTimer = llamaCombat.recoveryTimer * berserkMult;
        llamaCombat.mashingTimer = 0;
        llamaCombat.balanceRecovery = berserkBalanceRecovery;
    }

    IEnumerator ResetRevengeIndicator()
    {
        // Resets each indicator to the color llamaCombat read from the first one in Start,
        // yielding between indicators.
        foreach (Image indicator in llamaCombat.revengeCounterArray)
        {
            indicator.color = llamaCombat.revengeCounterColor;
            yield return new WaitForSeconds(0f);
        }
    }
}
