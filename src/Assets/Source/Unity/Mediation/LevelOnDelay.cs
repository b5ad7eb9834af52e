/*
 * Waits delay seconds after Start, then loads the scene with build index level.
 */
using UnityEngine;

public class LevelOnDelay : MonoBehaviour
{
	public float delay;
	public int level;

    System.Collections.IEnumerator Start()
	{
		Debug.Log("Wait for " + delay + " seconds, then load level " + level);
		yield return new WaitForSeconds(delay);
		Debug.Log("Loading level " + level);
        UnityEngine.SceneManagement.SceneManager.LoadScene(level);
	}
}
