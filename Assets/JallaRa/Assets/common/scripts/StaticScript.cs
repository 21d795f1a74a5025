/*
 * Provides one GameObject that survives scene loads and carries singleton components.
 * addStaticScript returns the existing component of the requested type on that object, or adds one
 * if there is none.
 */
using UnityEngine;

public class StaticScript : MonoBehaviour {
	private static GameObject _staticObject;
	
	protected static GameObject staticObject{
		get{
			if(_staticObject==null){
				_staticObject=new GameObject("Static Object");
				_staticObject.AddComponent<StaticScript>();
			}
			return _staticObject;
		}
	}

	protected void Awake() {
		// Awake runs inside AddComponent, so the object is recorded and marked to survive loads as
		// soon as it is created.
		_staticObject=gameObject;
		DontDestroyOnLoad(_staticObject);
	}
	
	public static T addStaticScript<T>() where T:MonoBehaviour{
		T r=staticObject.GetComponent<T>();
		if(r==null){
			r=staticObject.AddComponent<T>();
		}
		return r;
	}
}
