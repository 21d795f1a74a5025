/*
 * Listens for Stage start and end events. On start it gives the stage the current player, the
 * first StageComponentList from the level file and the first Attacker from the player's weapon
 * file. It then starts the player before the stage itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageLoader : MonoBehaviour {

	void Awake() {
		Stage.onStageStart += onStageStart;
		Stage.onStageEnd += onStageEnd;
	}

	void OnDestroy() {
		Stage.onStageStart -= onStageStart;
		Stage.onStageEnd -= onStageEnd;
	}

	protected void onStageStart(Stage stage) {
		stage.player = SharedData.currentPlayer;
		stage.setComponentList((StageComponentList)load(SharedData.getLevelFileName(), stage, typeof(StageComponentList)));
		stage.setAttacker((Attacker)load(stage.player.getCharacterSetting().weaponFileName, stage, typeof(Attacker)));
		stage.player.onStageStart();
		stage.OnStart();
	}

	protected void onStageEnd(Stage stage) {
		stage.player.onStageEnd();
	}

	static PropertyComponent load(string fileName, Stage stage, System.Type type) {
		foreach (PropertyComponent c in new PropertyComponentLoader(fileName).load(stage)) {
			if (type.IsAssignableFrom(c.GetType())) {
				return c;
			}
		}
		return null;
	}
}
