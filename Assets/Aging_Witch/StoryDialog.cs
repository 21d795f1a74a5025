/*
 * Holds the text mesh that StoryPlayer fills with wrapped story captions.
 */
using UnityEngine;

public class StoryDialog : MonoBehaviour {
	public tk2dTextMesh tm;
}
