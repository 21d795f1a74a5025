/*
 * Keeps a stack of scene names for back navigation and hands the actual loading to LoadScene2. The
 * top of the stack is currentScene. On first use the stack is seeded with the scene already
 * loaded, so popping can return to it. pushScene records a scene and loads it, popScene drops the
 * top and loads the scene below, and goScene loads without touching the stack.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * 使用方法
 * 
 * 呼叫NavigationController.sharedInstance.goScene(sceneName)
 * 
*/

public class NavigationController : MonoBehaviour {
	
	private static NavigationController _sharedInstance=null;
	public static NavigationController sharedInstance{
		get{
			if(_sharedInstance==null){
				_sharedInstance=StaticScript.addStaticScript<NavigationController>();
			}
			return _sharedInstance;
		}
	}
	public bool getIsLoading(){
		return LoadScene2.sharedInstance.getIsLoading();
	}
	
	public List<string> sceneNameStack=new List<string>();
	public string currentScene{
		get{
			// Throws on an empty stack, which is why reloadScene calls checkSceneNameStack first.
			return sceneNameStack[sceneNameStack.Count-1];
		}
	}
	
	protected void checkSceneNameStack() {
		if (sceneNameStack.Count == 0) sceneNameStack.Add(Application.loadedLevelName);
	}


	public void pushSceneName(string sceneName){
		sceneNameStack.Add(sceneName);
	}
	public void pushScene(string sceneName){
		checkSceneNameStack();
		pushSceneName(sceneName);
		goScene(sceneName);
	}
	
	public void popSceneName(){
		// At least two entries are required. Example: [Menu, Game] pops to [Menu] and loads Menu.
		if(sceneNameStack.Count<=1){ throw new System.Exception ("No scene to be popped out"); }
		sceneNameStack.RemoveAt(sceneNameStack.Count-1);
	}
	public void popScene(){
		if(sceneNameStack.Count<=1){ throw new System.Exception ("No scene to be popped out"); }
		popSceneName();
		string tarScene=currentScene;
		LoadScene2.LoadLevel(tarScene);
	}
	
	
	/// <summary>
	/// The stack is unchanged, so currentScene still names the previous top.
	/// </summary>
	public void goScene(string sceneName){
		checkSceneNameStack();
		LoadScene2.LoadLevel(sceneName);
	}
	
	public void reloadScene(){
		checkSceneNameStack();
		LoadScene2.LoadLevel(currentScene);
	}
}
