/*
 * Ping-pongs a rotation of .25 about x with back easing, after 0.4 s.
 */
using UnityEngine;


public class RotateSample : MonoBehaviour{
	
	void Start(){
		iTween.RotateBy(gameObject, iTween.Hash ("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
