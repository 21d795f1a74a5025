/*
 * setIndex shows a value at once and cancels any animation. setIndexAnimated starts at from and
 * reaches to after animationDuration. An animationTime below zero means idle.
 */
using UnityEngine;

// shows a 0..1 fill by scaling the bar along x
public class BarIndicator : MonoBehaviour
{
	public float animationDuration = 0.3f;

	float fromIndex;
	float toIndex;
	float animationTime = -1;

	public void setIndex(float index)
	{
		animationTime = -1;
		apply(index);
	}

	public void setIndexAnimated(float from, float to)
	{
		fromIndex = from;
		toIndex = to;
		animationTime = 0;
		apply(from);
	}

	protected void Update()
	{
		if(animationTime < 0)
		{
			return;
		}
		animationTime += Time.deltaTime;
		// Example: animating from 0.2 to 0.8, 0.15 s into 0.3 gives t 0.5 and a fill of 0.5.
		float t = animationTime / animationDuration;
		if(t >= 1)
		{
			t = 1;
			animationTime = -1;
		}
		apply(Mathf.Lerp(fromIndex, toIndex, t));
	}

	protected void apply(float index)
	{
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Clamp01(index);
		transform.localScale = scale;
	}
}
