using UnityEngine;

// Receives the GP (tap points) that outside services grant (offer wall, messages), credits them and tells the screens showing GP.
public class GameDelegate : MonoBehaviour {
	public delegate void OnTapPointReceived();
	public static event OnTapPointReceived onTapPointReceived;

	protected static GameDelegate _sharedInstance;
	public static GameDelegate sharedInstance {
		get {
			// Created on first access.
			if (_sharedInstance == null) {
				_sharedInstance = StaticScript.addStaticScript<GameDelegate>();
			}
			return _sharedInstance;
		}
	}

	/// <summary>
	/// Credits, saves, then notifies, so listeners read the saved total. Any int, including zero or
	/// negative, is added as is.
	/// </summary>
	public void receiveTapPoints(int points) {
		GlobalStatus.sharedInstance.cash += points;
		GlobalStatus.Save();
		if (onTapPointReceived != null) {
			onTapPointReceived();
		}
	}
}
