/*
 * Gives an object a circular or rectangular hit area, registered with the default UI gesture
 * recognizer, and plays a named sound when that area is tapped. Awake builds the hit area and
 * loads the clip. After Start, enabling registers the area and tap listener, and disabling removes
 * them, except during application quit.
 */
using UnityEngine;

public class HTOButton : MonoBehaviour
{
	public enum HTOType {
		Circle,
		Rectangle
	}
	
	public HTOType buttonType = HTOType.Circle;
	
	/// <summary>
	/// For Circle, param0 is the radius. For Rectangle, param0 and param1 are the width and height,
	/// centred on the transform.
	/// </summary>
	[SerializeField]
	private float param0;
	[SerializeField]
	private float param1;
	
	[SerializeField]
	private string audioClipName = "button";
	private AudioClip audioClip;
	
	public HitTestObject hto;
	
	protected bool isHTOInGR = false;
	protected bool isStarted = false;
	
	protected bool isQuitting = false;
	
	public void setParams(HTOType buttonType, float param0, float param1)
	{
		this.buttonType = buttonType;
		this.param0 = param0;
		this.param1 = param1;
		
		updateHTO();
	}
	
	public void setAudioClipName(string name)
	{
		if(audioClipName == name)
			return;
		
		audioClipName = name;
		updateAudioClip();
	}
	
	protected void Awake()
	{
		updateHTO();
		updateAudioClip();
	}
	
	/// <summary>
	/// Start calls OnEnable itself because Unity runs OnEnable before Start, while isStarted is
	/// still false.
	/// </summary>
	protected virtual void Start()
	{
		isStarted = true;
		OnEnable();
	}
	
	protected void OnEnable()
	{
		if(!isStarted || hto==null)
			return;
		
		onEnabled();
	}
	
	protected virtual void onEnabled()
	{
		// The Contains check keeps the area from being added twice, since updateHTO in Awake has
		// already registered it.
		if(!DefaultUIGestureRecognizer.sharedInstance.hitTestObjects.Contains(hto))
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITouchTapped;
		isHTOInGR = true;
	}
	
	protected void OnApplicationQuit()
	{
		isQuitting = true;
	}
	
	protected void OnDisable()
	{
		if(isQuitting)
			return;
		
		onDisabled();
	}
	
	protected virtual void onDisabled()
	{
		DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITouchTapped;
		isHTOInGR = false;
	}
	
	/// <summary>
	/// Builds a new hit area from the current params, first removing the old one if it is
	/// registered. For example, a Rectangle with params 4 and 2 gives Rect(-2, -1, 4, 2).
	/// </summary>
	public void updateHTO()
	{
		if(isHTOInGR) {
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
		}
		
		switch(buttonType)
		{
		case HTOType.Circle:
			hto = new HTO3DCircle(transform, Vector3.zero, param0);
			break;
		case HTOType.Rectangle:
			hto = new HTO3DRect(transform, new Rect(-param0/2, -param1/2, param0, param1));
			break;
		}
		
		isHTOInGR = hto!=null;
		if(isHTOInGR) {
			hto.name = name;
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);
		}
	}
	
	private void updateAudioClip()
	{
		if(audioClipName==null || audioClipName==string.Empty)
			audioClip = null;
		else
			audioClip = (AudioClip) LocalResources.sharedInstance.load(audioClipName);
	}
	
	private void onUITouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		if(targetHTO == hto && audioClip!=null) {
			Utility.playOneShot(audioClip);
		}
	}
	
	protected void OnDrawGizmosSelected()
	{
		switch(buttonType)
		{
		case HTOType.Circle:
			Gizmos.DrawWireSphere(transform.position, param0);
			break;
		case HTOType.Rectangle:
			Gizmos.DrawWireCube(transform.position, new Vector3(param0, param1, 0.01f));
			break;
		}
	}
}
