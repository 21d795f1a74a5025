using UnityEngine;
using System.Collections.Generic;

public class TouchEventDispacher
 : MonoBehaviour
{
	List<GestureRecognizer> gestureRecognizerPirorityList = new List<GestureRecognizer>();
	Dictionary<string, GestureRecognizer> gestureRecognizers = new Dictionary<string, GestureRecognizer>();

	public static int touchCountMax = 2;

	List<GestureRecognizer> recogizedGestures = new List<GestureRecognizer>(touchCountMax);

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
				TouchEventDispacher ted = StaticScript.addStaticScript<TouchEventDispacher>();

				ted.Awake();

			}
			return _sharedInstance;
		}
	}

	public void Awake()
	{
		if(_sharedInstance != null)
		{
			return;
		}

		_sharedInstance = this;

		for(int i = 0; i < touchCountMax; i++)
		{
			recogizedGestures.Add(null);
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

	public void addGestureRecognizer(string name, GestureRecognizer gestureRecognizer, int piority)
	{
		if(gestureRecognizers.ContainsKey(name))
		{
			throw new System.Exception("Gesture Recognizer name already exists:"+name);
		}
		gestureRecognizers.Add(name,gestureRecognizer);


		if( piority >= 0
			&& piority < gestureRecognizerPirorityList.Count)
		{
			gestureRecognizerPirorityList.Insert(piority, gestureRecognizer);
		}
		else
		{
			gestureRecognizerPirorityList.Add(gestureRecognizer);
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

		gr.stopRecognizing();
		gestureRecognizers.Remove(name);
		gestureRecognizerPirorityList.Remove(gr);

		for(int i = 0; i < recogizedGestures.Count; i++)
		{
			if(recogizedGestures[i] == gr)
			{
				recogizedGestures[i] = null;
			}
		}
	}
	
	public void removeAllGestureRecognizers()
	{
		foreach(GestureRecognizer gr in gestureRecognizerPirorityList)
		{
			gr.stopRecognizing();
		}

		gestureRecognizers.Clear();
		gestureRecognizerPirorityList.Clear();


		for(int i = 0; i < recogizedGestures.Count; i++)
		{
			recogizedGestures[i] = null;
		}

	}

	public void cancelRecognizingWithFingerId(int fingerId)
	{
		foreach(GestureRecognizer gr in gestureRecognizerPirorityList)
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
		recogizedGestures[fingerId] = null;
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

			GestureRecognizer alreadyRecognized = recogizedGestures[fingerId];

			GestureRecognizer lastRecognized = null;

			if(alreadyRecognized != null && alreadyRecognized.recognize(touch) == false)
			{

				lastRecognized = alreadyRecognized;

				recogizedGestures[fingerId] = null;
				alreadyRecognized = null;
			}

			if(alreadyRecognized == null)
			{
				foreach(GestureRecognizer gr in gestureRecognizerPirorityList)
				{
					if(gr != lastRecognized && gr.recognize(touch))
					{
						recogizedGestures[fingerId] = gr;
						alreadyRecognized = gr;
						break;

					}
				}
				if(alreadyRecognized != null)
				{

					foreach(GestureRecognizer gr in gestureRecognizerPirorityList)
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
