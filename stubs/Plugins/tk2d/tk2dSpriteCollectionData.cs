// Stand-in for 2D Toolkit (art not available): tk2dSpriteCollectionData, tk2dSpriteDefinition; a blank collection learns the names asked of it.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition {
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour {
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	[SerializeField] int blankState; // 0 not yet known, 1 blank (accepts any name), 2 fixed names

	public int Count { get { return spriteDefinitions.Length; } }

	public int GetSpriteIdByName(string name) {
		if (blankState == 0) blankState = spriteDefinitions.Length == 0 ? 1 : 2;
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		if (blankState == 2) return -1;
		List<tk2dSpriteDefinition> defs = new List<tk2dSpriteDefinition>(spriteDefinitions);
		defs.Add(new tk2dSpriteDefinition { name = name });
		spriteDefinitions = defs.ToArray();
		return defs.Count - 1;
	}
}
