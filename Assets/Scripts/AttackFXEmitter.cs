/*
 * Spawns a copy of a hidden tk2d animated sprite template at the template's position and destroys
 * the copy once one pass of its clip would end.
 */
using System.Collections;
using UnityEngine;

public class AttackFXEmitter : MonoBehaviour {
	
	public GameObject animationPlayer;
	
	public AttackFXEmitter ()
	{
	}
	
	public void Start()
	{
		animationPlayer.SetActiveRecursively(false);
	}
	
	public void Emit()
	{
		GameObject animationClone = (GameObject)Instantiate(animationPlayer);
		animationClone.transform.position = animationPlayer.transform.position;
		tk2dAnimatedSprite s = animationClone.GetComponent<tk2dAnimatedSprite>();
		if (s != null)
		{
			s.Play(s.clipId);
			tk2dSpriteAnimationClip clip = s.anim.clips[s.clipId];
			// Clip time is frames over fps, so 12 frames at 24 fps destroys the copy after 0.5
			// seconds.
			float clipTime = clip.frames.Length / clip.fps;
			StartCoroutine(delayDestroyGO(clipTime, s.gameObject));
		}
	}
	
	public IEnumerator delayDestroyGO(float duration, GameObject go)
	{
		yield return new WaitForSeconds(duration);
		Destroy(go);
	}
}
