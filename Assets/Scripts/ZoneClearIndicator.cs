/*
 * Marks a zone as cleared on the level map. If the zone was already passed, it only shows the
 * cleared sprite and removes itself. If the zone's required level is now passed, it saves the zone
 * as passed, plays a reveal sequence, advances latestZoneIndex and opens the story scene, popping
 * back when that scene finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneClearIndicator : MonoBehaviour {


    public int zoneIndex;
    public int requiredLevel;
    public GameObject indicatingAnimatedSprite;
    public tk2dSprite indicatingSprite;
    public string clearSpriteName;

    public string sfxName;

    protected LevelMap levelMap;

    /// <summary>
    /// The selected zone from SharedData replaces any value set in the inspector, before Start
    /// reads it.
    /// </summary>
    protected void Awake()
    {
        zoneIndex = SharedData.selectedZoneIndex;
    }

    // Use this for initialization
    protected void Start()
    {
        levelMap = gameObject.GetComponent<LevelMap>();
        var zoneStatus = SharedData.currentPlayer.zoneStatusList[zoneIndex];

        if (zoneStatus.isPassed)
        {
            indicatingAnimatedSprite.active = false;
            indicatingSprite.gameObject.active = true;
            TK2DUtility.sharedInstance.changeSprite(indicatingSprite, clearSpriteName);
            // Destroys only this component, so the cleared sprite it just set stays on screen.
            Destroy(this);
        }
        else if (zoneStatus.levelStatusList[requiredLevel].isPassed)
        {
            // Input is disabled and the pass is saved before the animation, so the result is kept
            // even if the sequence is cut short.
            levelMap.setInputEnable(false);
            zoneStatus.isPassed = true;
            SharedData.savePlayer(SharedData.currentPlayer);
            StartCoroutine(zonePassAnimation());
        }

        Utility.loadSFX(sfxName);
    }

    protected System.Collections.IEnumerator zonePassAnimation()
    {
        indicatingAnimatedSprite.active = false;
        indicatingSprite.gameObject.active = true;
        yield return new WaitForSeconds(1);
        levelMap.focusOnLevel(requiredLevel);
        yield return new WaitForSeconds(1);
        Utility.playOneShot(sfxName);
        iTween.ShakePosition(indicatingSprite.gameObject, new Vector3(0.03f, 0.03f, 0), 3);
        yield return new WaitForSeconds(2);
        TK2DUtility.sharedInstance.changeSprite(indicatingSprite, clearSpriteName);
        yield return new WaitForSeconds(1);

        // Advances latestZoneIndex to the next zone but caps it at the last one. For example, with
        // 5 zones, zone 4 gives Min(4, 5) = 4.
        int zoneIndexMax = SharedData.currentPlayer.zoneStatusList.Count - 1;
        SharedData.currentPlayer.latestZoneIndex = Mathf.Min(zoneIndexMax, zoneIndex + 1);

        StoryScene.onFinish += onStorySceneFinish;
        NavigationController.sharedInstance.goScene("StoryScene");

    }

    /// <summary>
    /// Unsubscribes so the static event does not keep this handler, then returns to the map.
    /// </summary>
    protected void onStorySceneFinish()
    {
        StoryScene.onFinish -= onStorySceneFinish;
        NavigationController.sharedInstance.popScene();
    }
}
