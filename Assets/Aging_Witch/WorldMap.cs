/*
 * Zone selection map. Zone positions are limited to zones the player has reached and become snap
 * points for the scroll bar. Scroll and tap events keep zoneIndex in sync, update the zone name
 * and Go button, and highlight the focused zone sprite. Go opens the zone's story first if it
 * hasn't been played, then pushes the zone scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour {

	public List<float> zonePositions;
	
	public GRScrollBar mapScrollBar;
	
	public SpriteHTOButton goButton;
	
	public tk2dSprite charIcon;

	public GameObject tip;

	protected Dialog dialog;

	protected Player player;

	public tk2dSprite map;
	public tk2dSprite[] zoneSprites;
	public tk2dTextMesh zoneName;

	public const int maxZoneIndex = 100;
	public const float zoneSpriteAnimationDuration = 0.5f;
	
	protected HitTestObject separatingHTO = new HTOAll();
	
	private int selectedZoneSpriteIndex = -1;
	private List<Vector3> zoneSpritesPositions = new List<Vector3>();

 	protected void Awake(){
		player = SharedData.currentPlayer;
		
		// reachedZone counts consecutive passed zones from zone 0. If zones 0 and 1 are passed and
		// zone 2 is not, reachedZone is 2 and positions 0 to 2 are kept. zonePositions must hold
		// at least reachedZone+1 entries.
		int reachedZone = 0;
		for(int i= 0; i<(SharedData.zoneCount-1); i++){
			if(player.zoneStatusList[i].isPassed){
				reachedZone = i+1;
			}else{
				break;
			}
		}
  		zonePositions = zonePositions.GetRange(0, reachedZone+1);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onGUITapped;

  		foreach(float f in zonePositions){
			mapScrollBar.snapPoints.Add(new Vector3(f, 0, 0));
		}
		mapScrollBar.didScrollBarStopMoving += didMapStopMoving;
		mapScrollBar.onScrollBarSnappingTo += onMapSnappingTo;
		mapScrollBar.didScrollBarMove += didMapMove;
		mapScrollBar.onScrollStart += onMapScrollStart;
		
		TK2DUtility.sharedInstance.changeSprite(charIcon, player.getCharacterSetting().iconSpriteName);
		
		dialog = Dialog.create();
		dialog.transform.position = new Vector3(0, 0, -3);
		
		initZoneSpriteAnimation();	
		
		// The tip is removed once the first level of zone 0 is passed.
		if(tip!=null && player.getLevelStatusList(0)[0].isPassed){
			Destroy(tip);
		}
		
	}

	protected void Start() {
		Utility.playMusic("selection", true);
		
		StartCoroutine( delayStart() );
	}
	
	private IEnumerator delayStart(){
		yield return new WaitForSeconds(0.75f);
		loadSceneAnimation();
	}
	
	private void loadSceneAnimation(){
		int latestZoneIndex = player.latestZoneIndex;
		didZoneSelected(latestZoneIndex);
		playZoneSpriteAnimation(latestZoneIndex);
		
		float animationTargetPos = zonePositions[latestZoneIndex];
		
		// The map is first targeted 0.9 past the zone's position and then at the position itself,
		// with the flag false on the first call and true on the second.
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(animationTargetPos+0.9f, 0, 0), false);
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(animationTargetPos, 0, 0), true);
	}
	
	/// <summary>
	/// Disabling adds separatingHTO to the recognizer and turns off scroll input, and enabling
	/// undoes both. The locked-zone dialog uses this pair.
	/// </summary>
	protected void setUIEnabled(bool isEnabled){
		if(isEnabled){
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(separatingHTO);
			mapScrollBar.setInputEnabled(true);
		}else{
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(separatingHTO);
			mapScrollBar.setInputEnabled(false);
		}	
	} 
	
	/// <summary>
	/// -1 means no zone is selected. Only didZoneSelected assigns it.
	/// </summary>
	private int zoneIndex = -1;
	private void onGUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos){
		switch (targetHTO.name) {
		case "arrow left":
			focusZone(zoneIndex - 1);
			break;
		case "arrow right":
			focusZone(zoneIndex + 1);
			break;
		case "back btn":
			NavigationController.sharedInstance.popScene();
			break;
		case "char btn":
			NavigationController.sharedInstance.pushScene("CharacterStatus");
			break;
		case "go button":
			// Indexes above maxZoneIndex get a "Coming soon" dialog, and 0 up to maxZoneIndex
			// start the zone. -1 does nothing.
			if(zoneIndex > maxZoneIndex){
				setUIEnabled(false);
				dialog.showDialog("Locked", "Coming soon!");
				dialog.hideNoButton();
				dialog.onDialogButtonTapped += onMessageDialogButtonTapped;
			}else if(zoneIndex>=0){
				SharedData.selectedZoneIndex=zoneIndex;
				if(!player.zoneStatusList[zoneIndex].isStoryPlayed){
					// StoryScene.onFinish is static, so this map subscribes and then detaches
					// itself in onStorySceneFinish.
					StoryScene.onFinish += onStorySceneFinish;
					NavigationController.sharedInstance.goScene("StoryScene");
				}else{
					NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
				}
			}
			break;
		default:
			break;
		}
	}
	
	protected void onStorySceneFinish(){
		StoryScene.onFinish -= onStorySceneFinish;
		NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());	
	}
	
	protected void onMessageDialogButtonTapped(Dialog sender, int index){
		setUIEnabled(true);
	}
	
	protected void focusZone(int index){
		// Clamping keeps the arrows inside the reached zones. Pressing left at zone 0 clamps to 0
		// and returns.
		index = Mathf.Clamp(index, 0, zonePositions.Count-1);
		
		if(index==zoneIndex){
			return;
		}
		hideZoneSpriteAnimation();
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(zonePositions[index],0,0), true);
		playZoneSpriteAnimation(index);
	}
	
	private void didMapStopMoving(ScrollBar sender){
		int mapIndex = -1;
		for(int i = 0; i<zonePositions.Count; i++){
			// This uses exact float equality. If the map stops between snap points, mapIndex stays
			// -1 and the Go button is disabled.
			if(mapScrollBar.content.localPosition.x == zonePositions[i]){
				mapIndex=i;
				break;
			}
		}
		didZoneSelected(mapIndex);
	}
	
	private void onMapSnappingTo(ScrollBar sender, int index){
		playZoneSpriteAnimation(index);
	}
	
	private void didMapMove(ScrollBar sender){
		didZoneSelected(mapScrollBar.findNearestSnapPointIndex());
	}
	
	private void onMapScrollStart(){
		hideZoneSpriteAnimation();
	}
	
	private void initZoneSpriteAnimation(){
		foreach(tk2dSprite t in zoneSprites){
			zoneSpritesPositions.Add(t.transform.localPosition);
		}
	}
	
	private void playZoneSpriteAnimation(int index){
		if(selectedZoneSpriteIndex == index){
			return;
		}
		
		// Indexes past zoneSprites do nothing, leaving the map undimmed.
		if(index >= zoneSprites.Length){
			return;
		}
		
		// Dims the map, fades the zone sprite in from transparent and raises it 0.05 from its
		// stored position.
		SpriteColorAnimationPlayer.create(map, zoneSpriteAnimationDuration, new Color(0.3f, 0.3f, 0.3f, 1f));
		
		selectedZoneSpriteIndex = index;
		zoneSprites[index].color = new Color(1f, 1f, 1f, 0f);
		SpriteColorAnimationPlayer.create(zoneSprites[index], zoneSpriteAnimationDuration, new Color(1,1,1,1));
		zoneSprites[index].transform.localPosition = zoneSpritesPositions[index];

		iTween.MoveBy(zoneSprites[index].gameObject, new Vector3(0, 0.05f, 0), zoneSpriteAnimationDuration);
		
	}
	
	/// <summary>
	/// Reverses playZoneSpriteAnimation: restores the map colour, fades the sprite out and moves it
	/// back to its stored local position.
	/// </summary>
	private void hideZoneSpriteAnimation(){
		if(selectedZoneSpriteIndex<0){
			return;
		}		
		
		SpriteColorAnimationPlayer.create(map, zoneSpriteAnimationDuration, new Color(1f, 1f, 1f, 1f));
		int oldIndex = selectedZoneSpriteIndex;
		SpriteColorAnimationPlayer.create(zoneSprites[oldIndex], zoneSpriteAnimationDuration, new Color(1,1,1,0));
		iTween.MoveTo(zoneSprites[oldIndex].gameObject, iTween.Hash("position", zoneSpritesPositions[oldIndex], "time", zoneSpriteAnimationDuration, "islocal", true));
		selectedZoneSpriteIndex = -1;	
	}
	
	private void didZoneSelected(int index){
		if(zoneIndex == index){
			return;
		}
		
		zoneIndex = index;
		
		string mapName = string.Empty;
		if(index<0){
			mapName = string.Empty;
			goButton.enabled = false;
		}else{
			mapName = SharedData.getZoneName(index);
			// Go is enabled for zone 0, or when the previous zone is passed.
			goButton.enabled = (index==0 || player.zoneStatusList[index-1].isPassed);
		}
		zoneName.text = mapName;
		zoneName.Commit();	
	}
}
