/*
 * Places RockDragon parts on its nodes. partPaths holds one node path per part, and setEnemyToPart
 * parents the part at that index to the found node. It also zeroes the part's local position, so
 * the part sits exactly on the node.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// RockDragon's animation: names the nodes its parts sit on
public class RockDragonAnimation : StandardEnemyAnimation
{
	public class RockDragonAnimationProperty : StandardEnemyAnimationProperty
	{
		public List<string> partPaths;
	}

	private RockDragonAnimationProperty property
	{
		get { return (RockDragonAnimationProperty)_property; }
	}

	public override Type getPropertyType()
	{
		return typeof(RockDragonAnimationProperty);
	}

	public int getPartCount()
	{
		return property.partPaths.Count;
	}

	public void setEnemyToPart(RockDragonPart part, int index)
	{
		part.transform.parent = findTransform(property.partPaths[index]);
		part.transform.localPosition = Vector3.zero;
	}
}
