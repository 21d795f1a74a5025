/*
 * create reuses an enabled player already on the sprite and restarts it from the sprite's current
 * scale; otherwise it adds a new one. stop ends a player where it stands, without jumping to the
 * target.
 */
using UnityEngine;

// Scales a sprite from its scale at create to toScale over duration, then removes itself.
public class SpriteScaleAnimationPlayer : MonoBehaviour {
	protected tk2dSprite sprite;
	protected Vector3 fromScale;
	protected Vector3 toScale;
	protected float duration;
	protected float time;

	public static SpriteScaleAnimationPlayer create(tk2dSprite sprite, float duration, Vector3 scale) {
		SpriteScaleAnimationPlayer player = sprite.GetComponent<SpriteScaleAnimationPlayer>();
		// A disabled player is already finishing and is destroyed at the end of the frame, so a
		// fresh one is added.
		if (player == null || !player.enabled) {
			player = sprite.gameObject.AddComponent<SpriteScaleAnimationPlayer>();
		}
		player.sprite = sprite;
		player.fromScale = sprite.scale;
		player.toScale = scale;
		player.duration = duration;
		player.time = 0f;
		return player;
	}

	public static void stop(tk2dSprite sprite) {
		SpriteScaleAnimationPlayer player = sprite.GetComponent<SpriteScaleAnimationPlayer>();
		if (player != null) {
			player.finish();
		}
	}

	protected void Update() {
		time += Time.deltaTime;
		if (time < duration) {
			// Example: scaling from 1 to 2 over 0.5 s gives 1.5 at 0.25 s.
			sprite.scale = Vector3.Lerp(fromScale, toScale, time / duration);
		} else {
			sprite.scale = toScale;
			finish();
		}
	}

	protected void finish() {
		enabled = false;
		Destroy(this);
	}
}
