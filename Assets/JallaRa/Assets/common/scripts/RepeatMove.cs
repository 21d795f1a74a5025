/*
 * Moves the object along x at speed units per second and wraps its position into the range from
 * minPos up to, but not including, maxPos.
 */
using UnityEngine;

public class RepeatMove : MonoBehaviour {
	public float minPos,maxPos,speed;
	public void Update(){
		Vector3 v=transform.position;
		float tarX=v.x;
		tarX+=speed*Time.deltaTime;
		tarX=repeat(tarX,minPos,maxPos);
		v.x=tarX;
		transform.position=v;
	}
	
	public static float repeat(float v,float min,float max){
		// Example: min 2, max 5, v 6 gives Repeat(4, 3) = 1, plus 2, which is 3.
		return Mathf.Repeat(v-min,max-min)+min;
	}
}
