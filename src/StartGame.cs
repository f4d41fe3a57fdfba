/*
 * Replaces all loaded scenes with sceneToLoad when StartButton is called.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class StartGame : MonoBehaviour
{
	[SerializeField]
	private string sceneToLoad;

	public void StartButton()
	{
		SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Single);
	}
}
