/*
 * A debug OnGUI panel. One button clears the WWW cache and Unity's asset cache, and another
 * instantiates a story prefab through LocalResources. Once DownloadAsset reports finished, each
 * sceneNames entry gets a button that navigates to that scene.
 */
using UnityEngine;
using System.Collections.Generic;


public class Test : MonoBehaviour
{	
	bool isStarted;

	public Material testMaterial;
	public List<string> sceneNames = new List<string>();

	void Start ()
	{
	}

	void Update ()
	{
		if(!isStarted && DownloadAsset.sharedInstance.isFinished == true)
		{
			isStarted = true;
		}

	}

	void OnGUI()
	{
		if(GUI.Button(new Rect(170,50,100,80),"Clear DLC"))
		{
			WWWCache.CleanCache();
			Debug.Log("Clear WWW Cache");
			if(Caching.CleanCache() == true)
			{
				Debug.Log("Clear DLC");	
			}
			else
			{
				Debug.Log("Fail to clear DLC");	
			}	
		}

		if(GUI.Button(new Rect(170,150,100,80),"test"))
		{
			string name = "KaedenGardenStory";
			GameObject obj = (GameObject)Instantiate(LocalResources.sharedInstance.load(name));
			StoryPlayer storyPlayer = obj.GetComponent<StoryPlayer>();

		}

		if(isStarted == false)
		{
			return;
		}

		for(int i=0; i<sceneNames.Count; i++)
		{
			// Scene buttons stack down the left edge, 100 pixels apart, so the third sits at y =
			// 250.
			if(GUI.Button(new Rect(50,50+i*100,100,80),sceneNames[i]))
			{
				NavigationController.sharedInstance.goScene(sceneNames[i]);
			}

		}
	}



}
