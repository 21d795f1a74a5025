/*
 * Editor-only tool that shifts each child's z by its world y; Awake removes the component during
 * play.
 */
using UnityEngine;

public class GridZSorter : MonoBehaviour {
	public float minY;
	public float diffY;
	public float diffZ;
	
	public void Awake()
	{
		Destroy(this);
	}
	
	[ContextMenu("Reset")]
	public void reset()
	{
		foreach(Transform child in transform) {
			Vector3 pos = child.localPosition;
			pos.z = 0;
			child.localPosition = pos;
		}
	}
	
	[ContextMenu("Sort")]
	public void sort()
	{
		foreach(Transform child in transform) {
			Vector3 pos = child.position;
			// For example, with minY 0, diffY 2 and diffZ 1, a child at y 4 moves 2 units in z.
			pos.z += (child.position.y-minY)/diffY*diffZ;
			child.position = pos;
		}
	}
}
