/*
 * Settings panel for music and sound toggles, customer support, the privacy page and, in debug
 * builds, cache clearing. It listens for taps from the shared gesture recognizer only while
 * enabled and after Start has run. Each recognised tap changes the global setting or opens a page,
 * then redraws the four toggle buttons from the Utility flags. OnDisable unsubscribes and saves
 * GlobalStatus, so changes persist when the panel closes.
 */
using UnityEngine;

public class SettingPanel : MonoBehaviour {
	
	public HTOButton musicOn;
	public HTOButton musicOff;
	public HTOButton sfxOn;
	public HTOButton sfxOff;
	public HTOButton privacyPolicy;
	public HTOButton customerService;
	
	protected bool isStarted;
	public void Start () {
		isStarted = true;
		
		// Outside debug builds the object named "clear cache" is destroyed.
		if(!Debug.isDebugBuild){
			Destroy(GameObject.Find("clear cache"));
		}
		// Unity runs OnEnable before Start, while isStarted was still false, so it is called here
		// to subscribe and draw the buttons the first time.
		OnEnable();
	}

	protected void OnEnable(){
		if(!isStarted){
			return;
		}
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
		updateButtons();
	}

	protected void OnDisable(){
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
		GlobalStatus.Save();
	}

	protected void onHTOTapped(HitTestObject hto){
		switch (hto.name) {
		case "music on":
			GlobalStatus.sharedInstance.setMusicEnabled(true);
			break;
		case "music off":
			GlobalStatus.sharedInstance.setMusicEnabled(false);
			break;
		case "sfx on":
			GlobalStatus.sharedInstance.setSFXEnabled(true);
			Utility.playOneShot("button");
			break;
		case "sfx off":
			GlobalStatus.sharedInstance.setSFXEnabled(false);
			break;
		case "Customer Service":
			Muneris.ShowCustomerSupport();
			break;
		case "PrivcayPolicy":
			Application.OpenURL("http://www.gamestudio.example/privacy.html");
			break;
		case "clear cache":
			WWWCache.CleanCache();
			Debug.Log("Clear WWW Cache");
			if( Caching.CleanCache()){
				Debug.Log("Clear DLC");
			}else{
				Debug.Log("Fail to clear DLC");
			}
			break;
		default:
			// Unknown names return without redrawing the buttons.
			return;
		}
		
		updateButtons();
	}
	
	/// <summary>
	/// The button matching the current state is drawn white but made untappable, and the other is
	/// gray and tappable. For example, with music on, musicOn is disabled and white, and musicOff
	/// is enabled and gray.
	/// </summary>
	protected void updateButtons(){
		bool isMusicEnabled = Utility.isMusicEnabled;
		bool isSFXEnabled = Utility.isSFXEnabled;
		
		musicOn.enabled = !isMusicEnabled;
		musicOn.GetComponent<tk2dSprite>().color = isMusicEnabled ? Color.white : Color.gray;
		
		musicOff.enabled = isMusicEnabled;
		musicOff.GetComponent<tk2dSprite>().color = !isMusicEnabled ? Color.white : Color.gray;
		
		sfxOn.enabled = !isSFXEnabled;
		sfxOn.GetComponent<tk2dSprite>().color = isSFXEnabled ? Color.white : Color.gray;
		
		sfxOff.enabled = isSFXEnabled;
		sfxOff.GetComponent<tk2dSprite>().color = !isSFXEnabled ? Color.white : Color.gray;
	}
}
