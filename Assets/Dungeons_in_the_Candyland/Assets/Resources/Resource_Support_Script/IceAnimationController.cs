/*
 * On every enable after the first, fades the sprite in over 0.17 s and then out over 0.03 s, each
 * with a newly added SpriteColorAnimationPlayer. Disabling destroys the player returned by
 * GetComponent.
 */
using UnityEngine;
using System.Collections;

public class IceAnimationController : MonoBehaviour {
	
	public tk2dSprite sprite;
	
	private bool isStarted;
	protected void OnEnable(){
		// The first enable only sets the flag and plays nothing.
		if(!isStarted){
			isStarted = true;
			return;
		}
		StartCoroutine(playAnimation());
	}
	
	private IEnumerator playAnimation(){
		
		// Every duration is scaled by 0.1, so 1.7 becomes 0.17 s.
		float timeScale = 0.1f;
		
		sprite.color = new Color(1,1,1,0);
		SpriteColorAnimationPlayer player = gameObject.AddComponent<SpriteColorAnimationPlayer>();
		player.sprite = sprite;
		player.toColor = new Color(1,1,1,1);
		player.duration = 1.7f*timeScale;
		
		yield return new WaitForSeconds(1.7f*timeScale);
		player = gameObject.AddComponent<SpriteColorAnimationPlayer>();
		player.sprite = sprite;
		player.toColor = new Color(1,1,1,0);
		player.duration = 0.3f*timeScale;
	}
	
	protected void OnDisable(){
		SpriteColorAnimationPlayer player = gameObject.GetComponent<SpriteColorAnimationPlayer>();
		if(player!=null){
			Destroy(player);
		}
	}
}
