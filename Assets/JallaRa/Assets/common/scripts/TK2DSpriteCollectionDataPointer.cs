/*
 * Holds a tk2d sprite collection data reference in a public field, which can be assigned in the
 * inspector.
 */
using UnityEngine;

public class TK2DSpriteCollectionDataPointer : MonoBehaviour {
	public tk2dSpriteCollectionData data;
}
