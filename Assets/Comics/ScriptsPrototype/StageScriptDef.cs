/*
 * Plain record of a scripted line: speaker name, sprite, text and sprite position.
 */
using UnityEngine;

public class StageScriptDef {
	public string name;
	public string spriteName;
	public string scriptText;
	public int spritePosIndex;
}
