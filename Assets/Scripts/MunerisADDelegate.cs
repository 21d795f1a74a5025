/*
 * Logs the zone name when the ads listener reports no ad for it.
 */
using UnityEngine;

public class MunerisADDelegate : Muneris.AdsListener {
	public void onAdsFailed(string zone) {
		Debug.Log("No ads for " + zone);
	}
}
