/*
 * Lazily builds one tap recognizer with the suggested 40-pixel threshold and inserts it at the
 * front of the dispatcher's priority list under "DefaultUI". It reports only taps made by finger
 * 0.
 */
using UnityEngine;

public class DefaultUIGestureRecognizer : TappingGestureRecognizer
{
	static DefaultUIGestureRecognizer _sharedInstance;

	public DefaultUIGestureRecognizer (int threshold) : base(threshold)
	{
	
	}
	public static DefaultUIGestureRecognizer sharedInstance
	{
		get
		{
			if(_sharedInstance == null)
			{
				_sharedInstance = new DefaultUIGestureRecognizer(suggestedThreshold);
				TouchEventDispacher.sharedInstance.addGestureRecognizer("DefaultUI",_sharedInstance,0);
			}
			return _sharedInstance;
		}
	}

	/// <summary>
	/// Removing it from the dispatcher, or disabling it, calls this and drops the cached instance.
	/// </summary>
	public override void stopRecognizing ()
	{
		base.stopRecognizing ();
		_sharedInstance = null;
	}

	protected override void touchIsRecognized (TouchEvent touch)
	{
		if(touch.fingerId != 0)
		{
			return;
		}
		base.touchIsRecognized (touch);
	}
}
