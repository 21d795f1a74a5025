/*
 * Versioned persistence: each saved object has a companion key that holds its version. Loading
 * walks the data up one version at a time through saveVersions before reading it as the current
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveVersionController
{
	public const int currentVersion = 1;

	/// <summary>
	/// Indexed by version number, so entry v must describe version v.
	/// </summary>
	public static List<SaveVersion> saveVersions = new List<SaveVersion>() {new SaveVersion0(), new SaveVersion1()};

	public SaveVersionController ()
	{
	}
	
	public static string versionKey(string key)
	{
		// For example, key player0 stores its version under player0_saveVersion.
		return key + "_saveVersion";
	}
	
	public static void SaveObject<T> (string key, T obj) where T: class
	{
		SaveController.SetInt(versionKey(key), currentVersion);
		EncryptedData.SaveObject<T>(key, obj);
	}
	
	public static T LoadObject<T> (string key) where T: class
	{
		// Without a version key nothing is loaded, even if the data exists.
		if (!SaveController.HasKey(versionKey(key)))
		{
			return null;
		}
		Type type = typeof(T);
		int v = SaveController.GetInt(versionKey(key));
		if (v != currentVersion) {
			Debug.LogWarning("Check version for " + type.Name + " tar:" + v + " cur:" + currentVersion);
		}
		
		// From version 0 with currentVersion 1 this runs once, reading the data through
		// saveVersions[0] and saveVersions[1] and resaving it in the new layout.
		for (; v<currentVersion; ++v) {
			Type oldType = saveVersions[v].typeMap[type];
			SaveVersion newSaveVersion = saveVersions[v+1];
			Type newType = newSaveVersion.typeMap[type];
			
			object oldObject = null;
			if (oldType != null) {
				oldObject = EncryptedData.LoadObject(key, oldType);
			}
			object newObject = null;
			if (newType != null) {
				try {
					newObject = EncryptedData.LoadObject(key, newType);
				} catch(Exception) {}
			}
			
			newObject = newSaveVersion.upgradeFromPrevVersion(type, oldObject, newObject);
			if (newObject != null) {
				EncryptedData.SaveObject(key, newObject, newType);
			}
		}
		
		T obj = EncryptedData.LoadObject<T>(key);
		// A failed read drops the version key, and a successful one stamps the current version.
		if (obj == null)
		{
			SaveController.DeleteKey(versionKey(key));
			Debug.LogError("load fail");
		}
		else
		{
			SaveController.SetInt(versionKey(key), currentVersion);
		}
		return obj;
	}
	
	public static void DeleteKey (string key)
	{
		SaveController.DeleteKey(versionKey(key));
		EncryptedData.DeleteKey(key);
	}
}
