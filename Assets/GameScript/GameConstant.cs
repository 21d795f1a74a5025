/*
 * Holds fixed camera distances for placing controls and visual effects.
 */
using UnityEngine;

public class GameConstant
{
	public const float distanceFromCameraToControl = 10f;
	public const float distanceFromCameraToVFX = 5f;
}
