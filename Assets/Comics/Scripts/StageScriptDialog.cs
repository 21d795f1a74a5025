/*
 * One scripted line of stage dialogue: the speaker, a sprite key with its position index, and the
 * message.
 */
using UnityEngine;

public class StageScript {
	public string characterName;
	public string spriteNameKey;
	public int spritePosIndex;
	public string message;

    public StageScript() {

    }

	public StageScript(string characterName, string spriteNameKey, int spritePosIndex, string message) {
		this.characterName = characterName;
		this.spriteNameKey = spriteNameKey;
		this.spritePosIndex = spritePosIndex;
		this.message = message;
	}
}
