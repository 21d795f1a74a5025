/*
 * Collects text typed for one receiving behaviour at a time. startGettingInput stores the receiver
 * and the starting text, and Update then edits that text every frame. Each change, and the stop,
 * is reported to the receiver through SendMessage as "onKeyboardValueDidChange" and
 * "onKeyboardDidStop", with this controller as the argument. In the editor and web player it reads
 * keystrokes from Input.inputString; on iPhone it mirrors a TouchScreenKeyboard that it opens when
 * input starts. The single instance lives on the shared static object.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour {
	static KeyboardController _sharedInstance;
	
	private MonoBehaviour controllerDelegate;
	private string _text;
	/// <summary>
	/// A negative value means no limit. Otherwise typed characters past this count are dropped, and
	/// longer iPhone keyboard text is cut down to it.
	/// </summary>
	public int lengthMax=-1;
	
	TouchScreenKeyboard iphoneKeyBoard;
	public static KeyboardController sharedInstance{
		get{
			if(_sharedInstance==null){
				_sharedInstance=StaticScript.addStaticScript<KeyboardController>();
			}
			return _sharedInstance;
		}
	}
	
	public string text{
		get{return _text;}
	}
	
	public bool isGettingInput{
		get{
			return controllerDelegate!=null;
		}
	}
	
	public void startGettingInput(MonoBehaviour d,string text){
		if(controllerDelegate!=null){
			Debug.Log("Keyboard contoller is already getting input");
		}
		// A receiver that is already set is replaced without getting "onKeyboardDidStop". A null d
		// leaves the controller idle.
		_text=text;
		controllerDelegate=d;
		if(controllerDelegate!=null&&Application.platform==RuntimePlatform.IPhonePlayer){iphoneKeyBoard=TouchScreenKeyboard.Open(_text);}
	}
	
	public void stopGettingInput(){
		// The stop message is sent before the receiver is cleared, because delegateCallback does
		// nothing once the receiver is null.
		delegateCallback("onKeyboardDidStop");
		controllerDelegate=null;
	}
	
	
	// Use this for initialization
	protected void Start () {
		
	}
	
	// Update is called once per frame
	protected void Update () {
		if(controllerDelegate!=null){
			if (Application.isEditor||Application.isWebPlayer){
				if (Input.inputString.Length > 0){
					// Example: text "x" with input "ab\b" becomes "xa", then "xab", then "xa".
					// Characters after an Enter in the same frame still edit the text, but no
					// change message goes out because the receiver is already cleared.
					foreach(char c in Input.inputString){
						if(c=='\b'){
							// backspace
							if(_text.Length > 0){
								_text = _text.Substring(0,_text.Length-1);
							}
						}else if(c=='\n'){
							// enter
							stopGettingInput();
						}else{
							if(lengthMax<0||_text.Length<lengthMax)_text+=c;
						}
					}
					delegateCallback("onKeyboardValueDidChange");
				}
			}else if(controllerDelegate!=null&&Application.platform==RuntimePlatform.IPhonePlayer){
				if(!iphoneKeyBoard.active){
					stopGettingInput();
				}else if(!iphoneKeyBoard.text.Equals(_text)){
					// text changed
					if(lengthMax>=0&&iphoneKeyBoard.text.Length>lengthMax){
						// The cut text is written back to the keyboard so that the keyboard shows
						// what _text holds.
						iphoneKeyBoard.text=iphoneKeyBoard.text.Substring(0,lengthMax);
					}
					_text=iphoneKeyBoard.text;
					delegateCallback("onKeyboardValueDidChange");
				}
			}
		}
	}
	

	void delegateCallback(string message){
		if(controllerDelegate!=null){
			controllerDelegate.SendMessage(message,this,SendMessageOptions.DontRequireReceiver);
		}
	}
}
