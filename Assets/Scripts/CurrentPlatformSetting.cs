/*
 * Selects one build configuration from a list filled in the Unity inspector and exposes its values
 * through static fields. Awake indexes each SwitchPlatform entry by its bundleID, looks up the
 * entry keyed by currentBundleID, and populatePlatformData copies that entry's values into the
 * statics. Other scripts can then read them without a reference to this component. The statics
 * hold default values until Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrentPlatformSetting : MonoBehaviour {
	
	/// <summary>
	/// Key used to pick the active entry. It must equal the bundleID of one element of
	/// switchPlatform, or the lookup throws KeyNotFoundException.
	/// </summary>
	public string currentBundleID;
	public SwitchPlatform[] switchPlatform;
	
	//the database of current platform setting is here;
	public Dictionary<string, SwitchPlatform> platformSetting = new Dictionary<string, SwitchPlatform>();
	public static Language currentLanguage;
	public static AppPricing currentAppPricing;
	public static string bundleID;
	public static string munerisAppKey;
	public static string version;
	public static string ituneID;
	public static string[] productIds;
	public static string admobID;
	public static string tapjoyID;
	public static string tapjoySKey;
	public static string tapjoyActionID;
	public static string flurryID;
	public static string w3iPublisherID;
	public static int w3iAppID;
	public static string chartboostID;
	public static string chartboostSig;
	public static string productKey;
	public static string facebookID;
	
	public static ScreenOrientation screenOrientation;
	
	public static string[] tapjoyPlayPerActionIDs;
	public static Texture2D loadingScreenTexture;
	public static Platform currentPlatform;
	
	// Use this for initialization
	public void Awake () {
		// Keeps this object alive across scene loads.
		DontDestroyOnLoad(this);
		//put everything that user set in the editor into the dictionary;
		for(int i =0;i<switchPlatform.Length;i++) {
			// Dictionary.Add throws ArgumentException if two entries share a bundleID, and
			// ArgumentNullException if an entry's bundleID is null.
			platformSetting.Add(switchPlatform[i].bundleID, switchPlatform[i]);
		}
		
		//get the correct platform with bundle ID;
		currentPlatform = platformSetting[currentBundleID].platform;
		
		//now you can access the data that stored at the platformSetting dictionary with currentBundId;
		populatePlatformData();
	}
	
	/// <summary>
	/// Copies every field of the selected entry into the matching static. It can be called again
	/// after currentBundleID changes, but currentPlatform is only set in Awake.
	/// </summary>
	public void populatePlatformData() {
		currentLanguage = platformSetting[currentBundleID].language;
		currentAppPricing = platformSetting[currentBundleID].appPricing;
		admobID = platformSetting[currentBundleID].admobID;
		tapjoyID = platformSetting[currentBundleID].tapjoyID;
		tapjoySKey = platformSetting[currentBundleID].tapjoySKey;
		tapjoyActionID = platformSetting[currentBundleID].tapjoyActionID;
		flurryID = platformSetting[currentBundleID].flurryID;
		
		bundleID = platformSetting[currentBundleID].bundleID;
		munerisAppKey = platformSetting[currentBundleID].munerisAppKey;
		version = platformSetting[currentBundleID].version;
		ituneID = platformSetting[currentBundleID].itunesID;
		productKey = platformSetting[currentBundleID].productKey;
		w3iPublisherID = platformSetting[currentBundleID].w3iPublisherID;
		w3iAppID = platformSetting[currentBundleID].w3iAppID;
		chartboostID = platformSetting[currentBundleID].chartboostID;
		chartboostSig = platformSetting[currentBundleID].chartboostSig;
		facebookID = platformSetting[currentBundleID].facebookID;
		
		screenOrientation = platformSetting[currentBundleID].screenOrientation;
		
		loadingScreenTexture = platformSetting[currentBundleID].loadingScreenTexture;
		
		// Fills a new array rather than assigning the serialized one, so the static holds its own
		// copy. A null productsIds throws NullReferenceException.
		int productIdLength =  platformSetting[currentBundleID].productsIds.Length;
		productIds = new string[productIdLength];
		for(int i =0;i<productIdLength;i++) {
			productIds[i] = platformSetting[currentBundleID].productsIds[i];
		}
		
		int tapjoyPlayPerActionLength = platformSetting[currentBundleID].tapjoyPlayPerAction.Length;
		tapjoyPlayPerActionIDs = new string[tapjoyPlayPerActionLength];
		for(int i =0;i<tapjoyPlayPerActionLength;i++) {
			tapjoyPlayPerActionIDs[i] = platformSetting[currentBundleID].tapjoyPlayPerAction[i];
		}
	}
	
	public static string getCurrentAdmobId() {
		return admobID;
	}
	
	public static Platform getCurrentPlatform() {
		return currentPlatform;
	}
}

/// <summary>
/// Lets Unity show and save these entries in the inspector array.
/// </summary>
[Serializable]
public class SwitchPlatform {
	public string bundleID;
	public string munerisAppKey;
	public string version;
	public string itunesID;
	public Platform platform;
	public AppPricing appPricing;
	public Language language;
	public string productKey; // for amazon only
	public string[] productsIds;
	public string tapjoyID;
	public string tapjoySKey;
	public string tapjoyActionID;
	public string[] tapjoyPlayPerAction;
	public string flurryID;
	public string admobID;
	public int w3iAppID;
	public string w3iPublisherID;
	public string chartboostID;
	public string chartboostSig;
	public string facebookID;
	public ScreenOrientation screenOrientation;
	
	public Texture2D loadingScreenTexture;
}
