/*
 * create reuses an enabled player on the sprite and resets its time and isStarted, so a running
 * blend restarts toward the new color. The start color is read at the first Update after that.
 */
using UnityEngine;

// Blends a sprite's color from what it is when the player starts to toColor over duration, then removes itself.
public class SpriteColorAnimationPlayer : MonoBehaviour {
	public tk2dSprite sprite;
	public Color toColor;
	public float duration;

	protected bool isStarted;
	protected Color fromColor;
	protected float time;

	public static SpriteColorAnimationPlayer create(tk2dSprite sprite, float duration, Color color) {
		SpriteColorAnimationPlayer player = sprite.GetComponent<SpriteColorAnimationPlayer>();
		// A disabled player is finishing and about to be destroyed, so a fresh one is added beside
		// it.
		if (player == null || !player.enabled) {
			player = sprite.gameObject.AddComponent<SpriteColorAnimationPlayer>();
		}
		player.sprite = sprite;
		player.duration = duration;
		player.toColor = color;
		player.time = 0f;
		player.isStarted = false;
		return player;
	}

	protected void Update() {
		if (!isStarted) {
			isStarted = true;
			fromColor = sprite.color;
		}
		time += Time.deltaTime;
		if (time < duration) {
			sprite.color = Color.Lerp(fromColor, toColor, time / duration);
			return;
		}
		sprite.color = toColor;
		enabled = false;
		Destroy(this);
	}
}
