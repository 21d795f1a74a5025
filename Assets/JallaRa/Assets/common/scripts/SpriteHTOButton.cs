/*
 * Gives a button its normal, disabled or pressed look by swapping its tk2dSprite name and colour
 * by mode. While the button is enabled, it listens to DefaultUIGestureRecognizer's
 * onTouchPressing. A press on this button's hit-test object sets a flag, Update turns the flag
 * into pressed mode and clears it, and the button returns to normal the frame after presses stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteHTOButton : HTOButton {
	public const int DisplayMode_Normal=0;
	public const int DisplayMode_Disabled=1;
	public const int DisplayMode_Pressed=2;
	private int displayMode=DisplayMode_Normal;
	
	public tk2dSprite sprite;
	public string[] spriteNames;// 0=normal,1=disabled,2=pressed
	public List<Color> colors;
	
	/// <summary>
	/// Default colours by mode index are white, white and gray. Because they are set in the
	/// constructor, inspector values can replace them.
	/// </summary>
	public SpriteHTOButton(){
		List<Color> l=new List<Color>();
		l.Add(Color.white);
		l.Add(Color.white);
		l.Add(Color.gray);
		colors=l;
	}
	
	protected bool isPressing;
	
	protected override void Start(){
		base.Start();
		if(sprite==null){
			sprite=gameObject.GetComponent<tk2dSprite>();
		}
	}
	
	protected override void onEnabled(){
		base.onEnabled();
		setDisplayMode(DisplayMode_Normal);
		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing+=onTouchPressing;
	}
	
	protected override void onDisabled(){
		base.onDisabled();
		setDisplayMode(DisplayMode_Disabled);
		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing-=onTouchPressing;
	}
	
	protected void Update () {
		// Disabled mode is left alone here; only onEnabled brings the button back to normal.
		if(displayMode==DisplayMode_Normal||displayMode==DisplayMode_Pressed){
			if(isPressing){
				setDisplayMode(DisplayMode_Pressed);
				isPressing=false;
			}else{
				setDisplayMode(DisplayMode_Normal);
			}
		}
	}
	
	protected void onTouchPressing(HitTestObject hto,TouchEvent touch,Vector2 fromPos){
		if(hto==this.hto)isPressing=true;
	}
	
	public void setDisplayMode(int mode){
		// Returning early when the mode is unchanged avoids reapplying the sprite every frame.
		if(displayMode==mode)return;
		displayMode=mode;
		if(sprite!=null){
			// A mode with no matching name or colour leaves that property as it is.
			if(spriteNames.Length>displayMode){
				TK2DUtility.sharedInstance.changeSprite(sprite,spriteNames[displayMode]);
			}
			if(colors.Count>displayMode){
				sprite.color=colors[displayMode];
			}
		}
	}
}
