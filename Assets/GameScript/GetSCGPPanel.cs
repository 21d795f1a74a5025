/*
 * Keeps a second shared GetGPPanel built from the "GetSCGPPanel" prefab, renames it on each
 * access, and shows it through the same show method.
 */
using UnityEngine;

public class GetSCGPPanel : MonoBehaviour {
	
	public static GetGPPanel sharedInstance {
		get{
			if(_sharedInstance == null) {
				_sharedInstance = ((GameObject)Instantiate(LocalResources.sharedInstance.load("GetSCGPPanel"))).GetComponent<GetGPPanel>();
			}
			_sharedInstance.name = "GetSCGPPanel";
			return _sharedInstance;
		}
	}
	
	protected static GetGPPanel _sharedInstance;
	
	public static void Show()
	{
		sharedInstance.show();
	}
	
}
