/*
 * flash stores a colour and a duration and tints at full strength. Update then scales the alpha
 * down linearly until timeLeft reaches zero, and does nothing after that. A new flash overrides
 * one still fading.
 */
using UnityEngine;

// tints the screen overlay sprites under this object when the player is hurt, fading out
public class BeingDamagedVFX : MonoBehaviour
{
	public float flashDuration = 0.3f;

	public Color damageColor = new Color(1, 0, 0, 0.5f);
	public Color stunColor = new Color(1, 1, 0.3f, 0.5f);
	public Color flameColor = new Color(1, 0.5f, 0, 0.5f);
	public Color poisonColor = new Color(0.3f, 1, 0.3f, 0.5f);

	Color color;
	float duration;
	float timeLeft;

	protected void Start()
	{
		apply(Color.clear);
	}

	protected void Update()
	{
		if(timeLeft <= 0)
		{
			return;
		}
		timeLeft = Mathf.Max(0, timeLeft - Time.deltaTime);
		Color c = color;
		// Example: alpha 0.5, duration 0.3 and 0.15 s left give alpha 0.25; at zero the sprites
		// end clear.
		c.a *= timeLeft / duration;
		apply(c);
	}

	public void damage()
	{
		flash(damageColor, flashDuration);
	}

	public void stun(float duration)
	{
		flash(stunColor, duration);
	}

	public void flame()
	{
		flash(flameColor, flashDuration);
	}

	public void poison()
	{
		flash(poisonColor, flashDuration);
	}

	protected void flash(Color c, float duration)
	{
		color = c;
		this.duration = duration;
		timeLeft = duration;
		// A duration of zero or less clears at once, and Update never divides by it because
		// timeLeft stays at or below zero.
		apply(duration > 0 ? c : Color.clear);
	}

	protected void apply(Color c)
	{
		foreach(tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>(true))
		{
			sprite.color = c;
		}
	}
}
