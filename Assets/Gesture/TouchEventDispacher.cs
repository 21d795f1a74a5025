/*
 * A singleton component that each frame turns Input.touches into TouchEvents and routes them to
 * named gesture recognizers kept in a priority list. For each finger, the recognizer that claimed
 * it gets the touch first and keeps the claim while its recognize returns true. Otherwise the
 * other recognizers are tried in order: the first to return true claims the finger, and all the
 * rest are cancelled for it. A claim is released through the onRecognizingStopped subscription
 * made at registration.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchEventDispacher
 : MonoBehaviour
{
	List<GestureRecognizer> gestureRecognizerPriorityList = new List<GestureRecognizer>();
	Dictionary<string, GestureRecognizer> gestureRecognizers = new Dictionary<string, GestureRecognizer>();

	public static int touchCountMax = 2;

	/// <summary>
	/// Holds the claimed recognizer for each finger id, or null when the finger is unclaimed. Awake
	/// fills it with touchCountMax nulls.
	/// </summary>
	List<GestureRecognizer> recognizedGestures = new List<GestureRecognizer>(touchCountMax);

	bool _isDispaching = true;
	public bool isDispaching
	{
		get
		{
			return _isDispaching;
		}
		set
		{
			if(_isDispaching == value)
			{
				return;
			}
			_isDispaching = value;

			if(_isDispaching == false)
			{
				cancelAllRecognizing();
			}
		}
	}

	static TouchEventDispacher _sharedInstance;
	public static TouchEventDispacher sharedInstance
	{
		get
		{
			if(_sharedInstance == null)
			{
				// Awake is called directly so that _sharedInstance is set before returning. If
				// Unity already ran Awake, its guard returns early.
				TouchEventDispacher ted = StaticScript.addStaticScript<TouchEventDispacher>();

				ted.Awake();

			}
			return _sharedInstance;
		}
	}

	public void Awake()
	{
		// A later instance returns here and keeps an empty recognizedGestures list.
		if(_sharedInstance != null)
		{
			return;
		}

		_sharedInstance = this;

		for(int i = 0; i < touchCountMax; i++)
		{
			recognizedGestures.Add(null);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		List<TouchEvent> touches = new List<TouchEvent>();
		foreach(Touch t in Input.touches)
		{
			touches.Add(new TouchEvent(t.fingerId, t.position, t.phase));
		}
		
		if(isDispaching == true)
		{
			dispachTouchEvent (touches);
		}

	}
	
	void OnLevelWasLoaded()
	{
		removeAllGestureRecognizers();
	}

	public void addGestureRecognizer(string name, GestureRecognizer gestureRecognizer)
	{
		addGestureRecognizer(name, gestureRecognizer,-1);
	}

	public void addGestureRecognizer(string name, GestureRecognizer gestureRecognizer, int priority)
	{
		if(gestureRecognizers.ContainsKey(name))
		{
			throw new System.Exception("Gesture Recognizer name already exists:"+name);
		}
		gestureRecognizers.Add(name,gestureRecognizer);


		// Example with three registered: priority 1 inserts at index 1. Priority -1 (the default
		// overload), or 3 and above, appends at the end.
		if( priority >= 0
			&& priority < gestureRecognizerPriorityList.Count)
		{
			gestureRecognizerPriorityList.Insert(priority, gestureRecognizer);
		}
		else
		{
			gestureRecognizerPriorityList.Add(gestureRecognizer);
		}

		gestureRecognizer.onRecognizingStopped += onRecognizingStopped;
		gestureRecognizer.name = name;
		
	}
	
	public bool containsGestureRecognizer(string name)
	{
		return gestureRecognizers.ContainsKey(name);
	}
	
	public GestureRecognizer getGestureRecognizer(string name)
	{
		if(gestureRecognizers.ContainsKey(name) == false)
		{
			return null;
		}
		return gestureRecognizers[name];
	}
	
	public void removeGestureRecognizer(string name)
	{
		GestureRecognizer gr = getGestureRecognizer(name);
		if(gr == null)
		{
			Debug.Log("GR no found:"+name);
			return;
		}

		// Stopping first fires onRecognizingStopped, which releases claims before the recognizer
		// is removed.
		gr.stopRecognizing();
		gestureRecognizers.Remove(name);
		gestureRecognizerPriorityList.Remove(gr);

		for(int i = 0; i < recognizedGestures.Count; i++)
		{
			if(recognizedGestures[i] == gr)
			{
				recognizedGestures[i] = null;
			}
		}
	}
	
	public void removeAllGestureRecognizers()
	{
		foreach(GestureRecognizer gr in gestureRecognizerPriorityList)
		{
			gr.stopRecognizing();
		}

		gestureRecognizers.Clear();
		gestureRecognizerPriorityList.Clear();


		for(int i = 0; i < recognizedGestures.Count; i++)
		{
			recognizedGestures[i] = null;
		}

	}

	public void cancelRecognizingWithFingerId(int fingerId)
	{
		foreach(GestureRecognizer gr in gestureRecognizerPriorityList)
		{
			gr.cancelRecognizing(fingerId);
		}
	}

	public void cancelAllRecognizing()
	{
		for(int i = 0; i < touchCountMax; i++)
		{
			cancelRecognizingWithFingerId(i);
		}
	}

	public void onRecognizingStopped(GestureRecognizer gestureRecognizer, int fingerId)
	{
		recognizedGestures[fingerId] = null;
	}

	void dispachTouchEvent(List<TouchEvent> touches)
	{

		

		foreach(TouchEvent touch in touches)
		{
			
			int fingerId = touch.fingerId;

			if(fingerId >= touchCountMax)
			{
				continue;
			}

			GestureRecognizer alreadyRecognized = recognizedGestures[fingerId];

			GestureRecognizer lastRecognized = null;

			// The claimed recognizer declined this touch, so its claim is released. It is
			// remembered so the search below does not feed it the same touch twice.
			if(alreadyRecognized != null && alreadyRecognized.recognize(touch) == false)
			{

				lastRecognized = alreadyRecognized;

				recognizedGestures[fingerId] = null;
				alreadyRecognized = null;
			}

			// A claimed recognizer that accepts the touch keeps it to itself. If its recognize
			// ended the gesture, the claim was already released inside that call. Otherwise every
			// recognizer receives the touch in order until one accepts.
			if(alreadyRecognized == null)
			{
				foreach(GestureRecognizer gr in gestureRecognizerPriorityList)
				{
					if(gr != lastRecognized && gr.recognize(touch))
					{
						recognizedGestures[fingerId] = gr;
						alreadyRecognized = gr;
						break;

					}
				}
				if(alreadyRecognized != null)
				{

					// Example: finger 0 begins, and both a tap recognizer and a drag recognizer
					// return false, so nothing is claimed. Once the drag passes its threshold, it
					// returns true and claims finger 0, and the tap recognizer is cancelled for
					// that finger.
					foreach(GestureRecognizer gr in gestureRecognizerPriorityList)
					{
						if(gr != alreadyRecognized)
						{
							gr.cancelRecognizing(touch.fingerId);
						}
					}

				}
			}
		}

	}
}
