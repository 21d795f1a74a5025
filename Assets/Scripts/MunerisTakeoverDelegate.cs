/*
 * Logs the zone name when a takeover fails for it.
 */
using UnityEngine;

public class MunerisTakeoverDelegate : Muneris.TakeoverListener {
	public void onTakeoverFailed(string zone) {
		Debug.Log("No takeover for " + zone);
	}
}
