using UnityEngine.SceneManagement;
using UnityEngine;

/// <summary>
/// Keeps both players' picks from fighter select into the fight, hands each to its fighter, and
/// ends the match.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    [SerializeField]
    public string p1Stats;
    [SerializeField]
    public string p2Stats;
    [SerializeField]
    private bool _matchOver;

    [Header("Load Scene")]
    [SerializeField]
    private string sceneToLoad;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// The first pick is player 1's, the next player 2's.
    /// </summary>
    public void SetPlayer(string statsFilename)
    {
        if (p1Stats == null)
        {
            p1Stats = statsFilename;
        }
        else if (p2Stats == null)
        {
            p2Stats = statsFilename;
        }
    }

    // Runs after a scene's objects are loaded and before their Start, which loads the stats.
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        HandOver("Player1", p1Stats);
        HandOver("Player2", p2Stats);
    }

    void HandOver(string playerTag, string stats)
    {
        GameObject fighter = GameObject.FindWithTag(playerTag);
        if (fighter != null)
        {
            fighter.GetComponent<llamaCombat>().statsReference = stats;
            fighter.GetComponent<PlayerMovement>().statsReference = stats;
        }
    }

    /// <summary>
    /// Called with the loser's index on every frame while its balance is 0; only the first call
    /// ends the match. Fighter select then starts over with a PlayerManager of its own.
    /// </summary>
    public void EndMatch(int playerIndex)
    {
        if (!_matchOver)
        {
            _matchOver = true;
            Debug.Log($"Player {(playerIndex == 1 ? 2 : 1)} wins!");
            Destroy(gameObject);
            SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Single);
        }
    }
}
