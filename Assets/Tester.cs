/*
 * A static holder for shared test values. It has a lazily added singleton and a check that logs
 * when GameDelegate has no instance.
 */
using UnityEngine;



public class Tester : MonoBehaviour
{
	public static int index = 0;


	public static Tester _sharedInstance = null;

	static public float dist = 10000f;

	public static void firstRun()
	{
		if(GameDelegate.sharedInstance == null)
		{
			Debug.Log("error");
		}

	}

	static public Tester sharedInstance
	{
		get
		{

			if(_sharedInstance == null)
			{
				_sharedInstance = StaticScript.addStaticScript<Tester>();
			}
			return _sharedInstance;
		}
	}

}
