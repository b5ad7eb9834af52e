using UnityEngine;

/// <summary>
/// Choose one child object at random
/// </summary>
public class DioramaChooser : MonoBehaviour
{
	public int forceIndex = -1;
	
	void Start ()
	{
		if(forceIndex < 0 || forceIndex >= transform.childCount)
		{
			int index = Random.Range(0, transform.childCount);
			transform.GetChild(index).gameObject.SetActive(true);
		}
		else
			transform.GetChild(forceIndex).gameObject.SetActive(true);
	}
}
