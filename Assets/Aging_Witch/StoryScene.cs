/*
 * Marks the selected zone's story as played and loads the story prefab named by the character
 * prefix plus the zone prefix. The suffix is "StoryEnd" if the zone is passed and "Story"
 * otherwise. Either the story ending or a "skip" tap raises the static onFinish.
 */
using UnityEngine;

public class StoryScene : MonoBehaviour {

	public delegate void OnFinish();
	public static OnFinish onFinish;
	
	private StoryPlayer storyPlayer;
	private bool isNavigating;
	
	private void Start () {
		Player player = SharedData.currentPlayer;
		player.zoneStatusList[SharedData.selectedZoneIndex].isStoryPlayed = true;
		
		string storyResPrefix = SharedData.getCharacterSetting(player.career).prefix;
		string zoneResPrefix = SharedData.zoneSettings[SharedData.selectedZoneIndex].prefix;
		string storyResName = storyResPrefix + zoneResPrefix;

		if(player.zoneStatusList[SharedData.selectedZoneIndex].isPassed){
			storyResName+="StoryEnd";
		}else{
			storyResName+="Story";
		}
		storyPlayer = ((GameObject)Instantiate(LocalResources.sharedInstance.load(storyResName))).GetComponent<StoryPlayer>();
		storyPlayer.onFinish += onStoryPlayerFinish;
	
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
	}
	
	private void onStoryPlayerFinish(){
		gotoGame();
	}
	
	private void onHTOTapped(HitTestObject tarHTO){
		if(tarHTO.name == "skip"){
			gotoGame();
		}
	}
	
	private void gotoGame(){
		// isNavigating stops both the finish and the skip paths from raising onFinish a second
		// time.
		if(isNavigating){
			return;
		}
		isNavigating = true;
		if(onFinish != null){
			onFinish();	
		}
	}
}
