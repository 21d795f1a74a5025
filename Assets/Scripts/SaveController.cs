using UnityEngine;

// Plain values of the save (version numbers, content versions) beside EncryptedData's records, in PlayerPrefs.
public class SaveController {
	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	/// <summary>
	/// Returns 0 when the key is absent; check HasKey first where 0 is a meaningful value.
	/// </summary>
	public static int GetInt(string key) {
		return PlayerPrefs.GetInt(key);
	}

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	public static void DeleteAll() {
		PlayerPrefs.DeleteAll();
	}
}
