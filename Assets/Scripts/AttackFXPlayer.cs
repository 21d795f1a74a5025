/*
 * Plays a copy of a hidden template's Animation inside a new container placed at the template's
 * position, then destroys the container after the clip length.
 */
using System.Collections;
using UnityEngine;

public class AttackFXPlayer : MonoBehaviour {
	
	public GameObject animationPlayer;
	
	public AttackFXPlayer ()
	{
	}
	
	public void Start()
	{
		animationPlayer.SetActiveRecursively(false);
	}
	
	public virtual void Emit(AttackHitEnemyArg arg)
	{
		GameObject container = new GameObject();
		GameObject animationClone = (GameObject)Instantiate(animationPlayer);
		animationClone.transform.parent = container.transform;
		// The new container is still at the origin, so the clone sits at local zero and moves with
		// the container on the next line.
		animationClone.transform.position = Vector3.zero;
		container.transform.position = animationPlayer.transform.position;
		
		float clipTime = animationClone.animation.clip.length;
		animationClone.animation.Play();
		StartCoroutine(delayDestroyGO(clipTime, container));
	}
	
	public IEnumerator delayDestroyGO(float duration, GameObject go)
	{
		yield return new WaitForSeconds(duration);
		Destroy(go);
	}
}
