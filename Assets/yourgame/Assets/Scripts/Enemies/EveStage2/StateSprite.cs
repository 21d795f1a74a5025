using UnityEngine;

// a sprite that switches between named states (e.g. weak point 0, hit 1, feedback 2)
public class StateSprite : MonoBehaviour
{
	public string[] stateSpriteNames;

	public void setState(int state)
	{
		// state indexes stateSpriteNames directly and must be within its bounds.
		TK2DUtility.sharedInstance.changeSprite(GetComponent<tk2dSprite>(), stateSpriteNames[state]);
	}
}
