/*
 * Removes its own game object, or only its renderer and this component, when Start runs, either at
 * once or after a delay in seconds counted by a coroutine.
 */
using UnityEngine;
using System.Collections;

public class DestorySelf : MonoBehaviour {
	
	public enum DestroyType {
		DT_GameObject,
		DT_Renderer
	}
	public DestroyType destroyType = DestroyType.DT_GameObject;
	
	public float delay;
	
	void Start()
	{
		if(delay > 0f)
			StartCoroutine(delayDestroy());
		else
			destroy();
	}
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(delay);
		destroy();
	}
	
	void destroy()
	{
		switch(destroyType){
		case DestroyType.DT_GameObject:
			Destroy(gameObject);
			break;
		case DestroyType.DT_Renderer:
			Destroy(renderer);
			Destroy(this);
			break;
		}
	}
}
