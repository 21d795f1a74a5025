/*
 * Per-zone progress: story and pass flags plus one LevelStatus per level.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneStatus {
	public bool isStoryPlayed = false;
	public bool isPassed = false;
	public List<LevelStatus> levelStatusList;
}
