/*
 * Covers scene changes with a loading animation. loadLevel plays the "in" clip, waits for the
 * clip's length and then loads the scene. After the load, _OnLevelWasLoaded plays the clip
 * backward and clears isLoading. Three static delegates report when covering begins, when closing
 * begins and when the sequence ends. Awake creates the animated object from the "LoadingGear"
 * resource and keeps it alive across loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 使用方法
 
 換scene時呼叫loadLevel
 
//*/
public class LoadScene2 : MonoBehaviour {
	public delegate void OnLoadSceneAnimationBegin(LoadScene2 sender);
	public delegate void OnLoadSceneAnimationEnd(LoadScene2 sender);
	public delegate void OnLoadSceneCloseAnimationBegin(LoadScene2 sender);
	public static OnLoadSceneAnimationBegin onLoadSceneAnimationBegin;
	public static OnLoadSceneAnimationEnd onLoadSceneAnimationEnd;
	public static OnLoadSceneCloseAnimationBegin onLoadSceneCloseAnimationBegin;
	/**使用方法
	 * loadLevel可多次呼叫，請求換場景，會由請求時跑動畫
	 * OnLevelLoaded結束時關動畫。
	 */
	
	public const string loadingAnimationPrefabName="LoadingGear";
	public const string loadingAnimationName="in";

	
	private static LoadScene2 _sharedInstance;
	public static LoadScene2 sharedInstance{
		get{
			if(_sharedInstance==null){
				_sharedInstance=StaticScript.addStaticScript<LoadScene2>();
			}
			return _sharedInstance;
		}
	}
	public static void LoadLevel(string name){
		if(sharedInstance==null)throw new System.Exception("Internal error");
		sharedInstance.loadLevel(name);
	}
	
	private Animation loadingAnimation;
	private AnimationState loadingAnimationState;
	private float animationDuration;
	
	private bool isLoading;
	
	protected void Awake(){
		GameObject obj=(Instantiate(LocalResources.sharedInstance.load(loadingAnimationPrefabName)) as GameObject);
		if(obj==null)throw new System.Exception("Animation prefab not found");
		DontDestroyOnLoad(obj);
		obj.transform.localPosition=new Vector3(0,0,-100);
		loadingAnimation=obj.animation;
		loadingAnimationState=loadingAnimation[loadingAnimationName];
		// The clip length is used both as the wait before loading and as the wait while the clip
		// plays backward.
		animationDuration=loadingAnimationState.length;
		// Stopped so that the clip only runs when loadLevel or showLoading asks for it.
		loadingAnimation.Stop();
	}
	
	protected void OnLevelWasLoaded(){
		StartCoroutine(_OnLevelWasLoaded());
	}
	
	public bool getIsLoading(){
		return isLoading;
	}
	
	public static void ShowLoading(){
		sharedInstance.showLoading();
	}
	public void showLoading(){
		isLoading=true;
		// Jumps to the clip's final frame without playing it through. Because isLoading is set,
		// the next loadLevel loads at once.
		loadingAnimationState.time=animationDuration;
		loadingAnimation.Play();
	}
	
	public void loadLevel(string name){
		// With no load underway, the clip plays first and the load follows after it. While a load
		// is underway, the new request loads immediately.
		if(!isLoading){
			// Legacy animation runs on scaled time, so the speed is inverted. At timeScale 0.5 the
			// speed becomes 2, which gives normal real-time pace.
			loadingAnimationState.speed=1f/Time.timeScale;
			loadingAnimation.Play();
			if(onLoadSceneAnimationBegin!=null){onLoadSceneAnimationBegin(this);}
			delayLoadLevel(name,animationDuration);
		}else{
			isLoading=true;
			Application.LoadLevel(name);
		}
	}
	
	private void delayLoadLevel(string name,float duration){
		// WaitForSeconds also uses scaled time. A 1-second clip at timeScale 0.5 waits 0.5 scaled
		// seconds, which is 1 real second.
		StartCoroutine(_delayLoadLevel(name,duration*Time.timeScale));
	}
	private IEnumerator _delayLoadLevel(string name,float duration){
		yield return new WaitForSeconds(duration);
		// Set just before loading so that _OnLevelWasLoaded runs the closing sequence.
		isLoading=true;
		Application.LoadLevel(name);
	}
	
	protected IEnumerator _OnLevelWasLoaded(){
		if(isLoading){
			loadingAnimation.Stop();
			loadingAnimationState.time=animationDuration;
			// Starting from the end with speed -1 plays the clip in reverse.
			loadingAnimationState.speed=-1;
			// Resets timeScale before the waits, so the 0.5-second pause and the closing run at
			// normal time.
			Time.timeScale=1f;
			yield return new WaitForSeconds(0.5f);
			if(onLoadSceneCloseAnimationBegin!=null){onLoadSceneCloseAnimationBegin(this);}
			loadingAnimation.Play();
			yield return new WaitForSeconds(animationDuration);
			isLoading=false;
		}
		// Fires after every level load, even when no cover was shown.
		if(onLoadSceneAnimationEnd!=null){onLoadSceneAnimationEnd(this);}
	}
}
