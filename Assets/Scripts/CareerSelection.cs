/*
 * Career picking screen driven by taps from the shared gesture recognizer. Choosing an unlocked
 * career creates a new Player in the current save slot, makes that slot the latest and saves. It
 * then swaps this scene for the stack of save-load screen, world map, zone and level.
 */
using UnityEngine;

public class CareerSelection : MonoBehaviour
{
	protected Dialog dialog;

	protected void Start()
	{
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
		dialog = Dialog.create();
		dialog.transform.position = new Vector3(0, 0, -2);
	}

	protected void OnDestroy()
	{
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
	}

	// a career's button is named after its CareerIndex (Hammer, Magic, Sword)
	protected void onHTOTapped(HitTestObject targetHTO)
	{
		// There is no return after popping, but back btn is no CareerIndex name, so the loop below
		// selects nothing.
		if (targetHTO.name == "back btn")
			NavigationController.sharedInstance.popScene();
		foreach (CareerIndex career in Player.careerIndexes) {
			if (career.ToString() == targetHTO.name) {
				select(career);
				return;
			}
		}
	}

	protected void select(CareerIndex career)
	{
		if (GlobalStatus.isCareerLocked(career)) {
			dialog.showDialog("Locked", SharedData.getCharacterSetting(career).name + " is locked.");
			dialog.hideNoButton();
			return;
		}
		// Unsubscribing before the scene change stops later taps from selecting again; the second
		// removal in OnDestroy does nothing.
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;

		Player player = new Player(career);
		int index = SharedData.currentSaveIndex;
		SharedData.newPlayer(player, index);
		GlobalStatus.sharedInstance.latestSaveIndex = index;
		GlobalStatus.Save();
		SharedData.releasePlayerCache();

		// as SaveLoadScene.loadSave for a player who has not passed the first level
		SharedData.selectedZoneIndex = player.latestZoneIndex;
		SharedData.selectedLevelIndex = 0;
		NavigationController nc = NavigationController.sharedInstance;
		nc.popSceneName();
		nc.pushSceneName("SaveLoadScene");
		nc.pushSceneName("WorldMap");
		nc.pushSceneName(SharedData.getZoneSceneName());
		nc.pushScene(SharedData.getLevelSceneName());
	}
}
