/*
 * Mirrors the character screen's enable state onto every HTOButton under this object, including
 * inactive ones, by listening to CharacterStatus.onUIEnabledChange.
 */
using UnityEngine;

public class EquipmentPanel : MonoBehaviour
{
	
	public tk2dSprite[] itemIcons;
	public tk2dSprite[] skillIcons;
	
	// skill amounts
	public tk2dTextMesh[] skillAmounts;
	
	protected HTOButton[] btns;
	
	// Use this for initialization
	protected void Start ()
	{
		CharacterStatus.sharedInstance.onUIEnabledChange += setUIEnabled;
		
		btns = GetComponentsInChildren<HTOButton>(true);
	}
	
	// pass to buttons
	protected void setUIEnabled (bool isEnabled)
	{
		foreach (HTOButton btn in btns) {
			btn.enabled = isEnabled;
		}
	}
}
