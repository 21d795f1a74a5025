/*
 * Drives a dialog prefab with yes, no and extra buttons, reading taps from the shared UI gesture
 * recognizer. Each tap maps to an index: yes is 1, no is 0, and extra buttons count up from 2. Yes
 * and no, and by default the extras too, first play a shrink animation. Its completion handler
 * deactivates the object and then fires onDialogButtonTapped. When closeOnOtherButtonTapped is
 * false, extra buttons report at once and the dialog stays open.
 */
using UnityEngine;

public class Dialog : MonoBehaviour{
	
	public delegate void OnDialogShow();
	public OnDialogShow onDialogShow;
	public delegate void OnDialogButtonTapped(Dialog sender, int index);
	public OnDialogButtonTapped onDialogButtonTapped;
	
	public const float animationDuration = 0.5f;
	
	/// <summary>
	/// Instantiates the "Dialog" prefab from local resources, so each call makes a new instance.
	/// </summary>
	public static Dialog create()
	{
		GameObject go = (GameObject) Instantiate(LocalResources.sharedInstance.load("Dialog"));
		return go.GetComponent<Dialog>();
	}
	
	public tk2dTextMesh title;
	public tk2dTextMesh message;
	public tk2dTextMesh yesButtonText;
	public tk2dTextMesh noButtonText;
	public tk2dTextMesh[] otherMessages;
	
	public bool disableOnStart = true;
	public bool closeOnOtherButtonTapped = true;
	
	public HTOButton yesButton;
	public HTOButton noButton;
	public HTOButton[] otherButtons;
	
	protected Vector3 yesBtnPos;
	protected Vector3 yesBtnCenterPos;
	
	/// <summary>
	/// Saves the yes button's prefab position and a copy centred at x 0. hideNoButton uses the
	/// centred copy, and showDialog restores the saved position.
	/// </summary>
	protected void Awake()
	{
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		yesBtnPos = yesButton.transform.localPosition;
		yesBtnCenterPos = yesBtnPos;
		yesBtnCenterPos.x = 0f;
	}
	
	protected void Start()
	{
		if(disableOnStart)
			setShowAnimated(false, false);
	}
	
	protected void OnDestroy()
	{
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
	}
	
	public void setUIEnable(bool isEnable)
	{
		yesButton.enabled = isEnable;
		noButton.enabled = isEnable;
		foreach(HTOButton btn in otherButtons) {
			btn.enabled = isEnable;
		}
	}
	
	public void showDialog(string titleStr, string messageStr)
	{
		yesButton.transform.localPosition = yesBtnPos;
		
		if(titleStr != null) {
			title.text = titleStr;
			title.Commit();
		}
		if(messageStr != null) {
			message.text = TextUtils.WordWrap(messageStr, 40);
			message.Commit();
		}
		
		setShowAnimated(true, true);
	}
	
	public void hideNoButton()
	{
		noButton.gameObject.SetActiveRecursively(false);
		yesButton.transform.localPosition = yesBtnCenterPos;
	}
	
	private int selectedIndex = -1;
	/// <summary>
	/// When several extra buttons match, the last one wins. For example, with three extras, tapping
	/// otherButtons[1] gives index 3. A tap on any other object leaves selectedIndex at -1 and does
	/// nothing.
	/// </summary>
	private void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		selectedIndex = -1;
		if(targetHTO == yesButton.hto) {
			selectedIndex = 1;
		} else if(targetHTO == noButton.hto) {
			selectedIndex = 0;
		} else {
			for(int i=0; i<otherButtons.Length; i++) {
				if(targetHTO == otherButtons[i].hto)
					selectedIndex = i+2;
			}
		}
		
		if(selectedIndex >= 0) {
			if(closeOnOtherButtonTapped || selectedIndex <= 1) {
				setShowAnimated(false, true);
			} else {
				if(onDialogButtonTapped != null)
					onDialogButtonTapped(this, selectedIndex);
			}
		}
	}
	
	private void setShowAnimated(bool isShow, bool animated)
	{
		if(isShow) {
			yesButton.enabled = true;
			noButton.enabled = true;
			foreach(HTOButton btn in otherButtons) {
				btn.enabled = true;
			}
			
			gameObject.SetActiveRecursively(true);
			if(animated) {
				iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * 0.3f, "time", animationDuration, "ignoretimescale", true));
				if(onDialogShow != null)
					onDialogShow();
			}
		} else if(animated) {
			yesButton.enabled = false;
			noButton.enabled = false;
			foreach(HTOButton btn in otherButtons) {
				btn.enabled = false;
			}
			
			// iTween calls onHide by name when the shrink ends, so the tap callback runs only
			// after the animation, with selectedIndex still holding the tapped index.
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 0.02f, "time", animationDuration, "ignoretimescale", true, "onComplete", "onHide"));
		} else {
			gameObject.SetActiveRecursively(false);
		}
	}
	
	private void onHide()
	{
		// Scale goes back to one so the next ScaleFrom, run on show, animates toward full size.
		gameObject.transform.localScale = Vector3.one;
		iTween.Stop(gameObject);
		gameObject.SetActiveRecursively(false);
		
		if(onDialogButtonTapped != null)
			onDialogButtonTapped(this, selectedIndex);
		
		selectedIndex = -1;
	}
}
