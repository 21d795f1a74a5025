/*
 * On start, wipes every PlayerPrefs key and all SaveController data.
 */
using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour
{

	void Start()
	{
		Debug.Log("here");
		PlayerPrefs.DeleteAll();
		SaveController.DeleteAll();
	}

	void Update()
	{
		
	}
}
