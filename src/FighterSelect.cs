/*
 * Lets a player choose a fighter by passing this button's stats filename to PlayerManager, and
 * starts the fight scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class FighterSelect : MonoBehaviour
{
    [SerializeField]
    private PlayerManager playerManager;

    [Header("Load Stats")]
    [SerializeField]
    private string thisStatsFilename;

    [Header("Load Scene")]
	[SerializeField]
    private string sceneToLoad;

    private void Start()
    {
        playerManager = GameObject.FindWithTag("PlayerManager").GetComponent<PlayerManager>();
    }

    public void ThisFighterSelected()
    {
        playerManager.SetPlayer(thisStatsFilename);
        Debug.Log("seelcted!");
    }

    public void StartFight()
    {
        // The scene loads only once both player slots hold stats, so an early press does nothing.
        if (playerManager.p1Stats != null && playerManager.p2Stats != null)
        {
            SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Single);
        }
    }
}
