/*
 * Lazily created shared helper that switches tk2d sprites by name, either within the sprite's
 * current collection or in a collection loaded from Resources, and builds new sprite objects. An
 * unknown sprite name only logs a warning and leaves the sprite as it was.
 */
using UnityEngine;

public class TK2DUtility {
	static TK2DUtility _sharedInstance;
	public static TK2DUtility sharedInstance {
		get {
			if (_sharedInstance == null) _sharedInstance = new TK2DUtility();
			return _sharedInstance;
		}
	}

	protected tk2dSpriteCollectionData getCollection(string collectionName) {
		return (tk2dSpriteCollectionData)Resources.Load(collectionName, typeof(tk2dSpriteCollectionData));
	}

	public void changeSprite(tk2dSprite sprite, string spriteName) {
		int id = sprite.GetSpriteIdByName(spriteName);
		if (id < 0) {
			Debug.LogWarning("Sprite not found:" + spriteName);
			return;
		}
		sprite.spriteId = id;
	}

	public void changeSprite(tk2dSprite sprite, string collectionName, string spriteName) {
		tk2dSpriteCollectionData data = getCollection(collectionName);
		int id = data.GetSpriteIdByName(spriteName);
		if (id < 0) {
			Debug.LogWarning("Sprite not found:" + collectionName + "/" + spriteName);
			return;
		}
		sprite.SwitchCollectionAndSprite(data, id);
	}

	public tk2dSprite createSprite(string collectionName, string spriteName) {
		// If the name is not found, the new GameObject keeps an unchanged sprite.
		tk2dSprite sprite = new GameObject(spriteName).AddComponent<tk2dSprite>();
		changeSprite(sprite, collectionName, spriteName);
		return sprite;
	}
}
