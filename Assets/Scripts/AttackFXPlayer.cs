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
		GameObject gameObject = new GameObject();
		GameObject animationClone = (GameObject)Instantiate(animationPlayer);
		animationClone.transform.parent = gameObject.transform;
		animationClone.transform.position = Vector3.zero;
		gameObject.transform.position = animationPlayer.transform.position;
		
		float clipTime = animationClone.animation.clip.length;
		animationClone.animation.Play();
		StartCoroutine(delayDestroyGO(clipTime, gameObject));
	}
	
	public IEnumerator delayDestroyGO(float duration, GameObject go)
	{
		yield return new WaitForSeconds(duration);
		Destroy(go);
	}
}
