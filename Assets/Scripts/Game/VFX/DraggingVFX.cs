/*
 * createPath lays trail sprites along a dragged segment, each facing the drag direction at the
 * attacker FX depth. Update fades every part from alpha 1 to 0 over partLifeTime and destroys it
 * at the end. parts and partStartTimes are parallel lists, so they are always added to and removed
 * from together.
 */
using UnityEngine;
using System.Collections.Generic;

// the trail left behind a drag: short-lived sprites along the dragged path
public abstract class DraggingVFX : PropertyComponent
{
	public const string spriteCollectionName = "AttackerSpriteCollection";
	public const float partSpacing = 0.1f;
	public const float partLifeTime = 0.25f;

	protected AudioClip audioClip;

	List<tk2dSprite> parts = new List<tk2dSprite>();
	List<float> partStartTimes = new List<float>();

	private DraggingVFXProperty property
	{
		get
		{
			return (DraggingVFXProperty)_property;
		}
	}

	protected override void Update()
	{
		base.Update();

		// Counting down lets RemoveAt drop an entry without skipping the next one. A part already
		// destroyed elsewhere compares equal to null and is only removed from the lists.
		for(int i = parts.Count - 1; i >= 0; i--)
		{
			// Example: a part 0.1 s old gives 0.1 / 0.25 = 0.4, so its alpha is 0.6.
			float age = (Time.time - partStartTimes[i]) / partLifeTime;
			if(age >= 1 || parts[i] == null)
			{
				if(parts[i] != null)
				{
					Destroy(parts[i].gameObject);
				}
				parts.RemoveAt(i);
				partStartTimes.RemoveAt(i);
			}
			else
			{
				parts[i].color = new Color(1, 1, 1, 1 - age);
			}
		}
	}

	protected void createPath(Vector3 from3DPos, Vector3 to3DPos)
	{
		// Example: a 0.35 drag gives ceil(3.5) = 4 parts at progress 0.25, 0.5, 0.75 and 1. The
		// start point itself gets none, and a zero-length drag still gets one part.
		int count = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from3DPos, to3DPos) / partSpacing));
		for(int i = 1; i <= count; i++)
		{
			createPart(from3DPos, to3DPos, (float)i / count);
		}
	}

	protected virtual void createPart(Vector3 from3DPos, Vector3 to3DPos, float progress)
	{
		// Picks a random sprite name; the int overload of Random.Range excludes its upper bound.
		createPart(from3DPos, to3DPos, progress, Random.Range(0, property.spriteNames.Count));
	}

	protected virtual void createPart(Vector3 from3DPos, Vector3 to3DPos, float progress, int spriteNameIndex)
	{
		tk2dSprite sprite = TK2DUtility.sharedInstance.createSprite(spriteCollectionName, property.spriteNames[spriteNameIndex]);

		Vector3 pos = Vector3.Lerp(from3DPos, to3DPos, progress);
		pos.z = StandardAttackerFX.attackerFxZ;
		sprite.transform.position = pos;

		Vector3 direction = to3DPos - from3DPos;
		sprite.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);

		parts.Add(sprite);
		partStartTimes.Add(Time.time);
	}

	#region DraggingVFXProperty
	public class DraggingVFXProperty
	{
		public string audioClipName;
		public string gestureName;
		public List<string> spriteNames;
	}
	#endregion
}
