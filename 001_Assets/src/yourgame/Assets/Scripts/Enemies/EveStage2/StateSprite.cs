using UnityEngine;

// a sprite that switches between named states (e.g. weak point 0, hit 1, feedback 2)
public class StateSprite : MonoBehaviour
{
	public tk2dSprite sprite;	// the sprite on this object when not set
	public string[] stateSpriteNames;

	public void setState(int state)
	{
		if(sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		TK2DUtility.sharedInstance.changeSprite(sprite, stateSpriteNames[state]);
	}
}
