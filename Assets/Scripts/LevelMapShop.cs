/*
 * Makes a map object act as the entry at position index in the selected zone's unlockable shop
 * list. Start reads that entry's required level and unit type and subscribes to UI taps. A tap on
 * an object whose name matches this GameObject's name does one of two things. If the shop is
 * unlocked, it opens the CharacterStatus scene for that unit type. If it is locked, it shows a
 * one-button message and keeps map input disabled until the message is dismissed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMapShop : MonoBehaviour
{
    public int index;

    protected int requiredLevel;
    protected GameUnitType gameUnitType;

    public Dialog dialog;

    protected void Start()
    {
        List<ZoneSetting.UnlockableShop> unlockableShops = SharedData.zoneSettings[SharedData.selectedZoneIndex].unlockableShops;
        // With no entry for this index, the component never subscribes to taps and keeps its
        // default field values.
        if (unlockableShops.Count <= index)
        {
            return;
        }

        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onTouchTapped;

        ZoneSetting.UnlockableShop unlockableShop = unlockableShops[index];
        requiredLevel = unlockableShop.requiredLevel;
        gameUnitType = unlockableShop.gameUnitType;
    }

    protected void OnDestroy()
    {
        DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onTouchTapped;
    }

    public bool isUnlocked()
    {
        // A negative required level means the shop is unlocked from the start; otherwise it
        // unlocks once that level in the selected zone is passed.
        if (requiredLevel < 0)
        {
            return true;
        }

        return SharedData.currentPlayer.getLevelStatusList(SharedData.selectedZoneIndex)[requiredLevel].isPassed;
    }

    protected void onTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
    {
        if (targetHTO.name == name)
        {
            if (isUnlocked())
            {
                // Panel 1, the shop tag and the shop's unit type are stored in statics before the
                // CharacterStatus scene is pushed.
                CharacterStatus.targetPanelIndex = 1;
                ScrollSelectPanel.targetTagType = ScrollSelectPanel.TagType.Shop;
                ScrollSelectPanel.targetUnitType = ScrollSelectPanel.DisplayUnit.getUnitType(gameUnitType);
                NavigationController.sharedInstance.pushScene("CharacterStatus");
            }
            else
            {
                LevelMap.sharedInstance.setInputEnable(false);

                dialog.onDialogButtonTapped += onDialogButtonTapped;
                // The unit type's integer value indexes this array, so value 1 names "armor".
                string[] typeNames = new string[]{"weapon", "armor", "accessory"};
                dialog.showDialog("Shop", "Unlock this shop to get more " + typeNames[(int)gameUnitType]);
                dialog.hideNoButton();
            }
        }
    }

    protected void onDialogButtonTapped(Dialog sender, int index)
    {
        // Removes itself and re-enables map input whichever button was tapped.
        dialog.onDialogButtonTapped -= onDialogButtonTapped;
        LevelMap.sharedInstance.setInputEnable(true);
    }
}
