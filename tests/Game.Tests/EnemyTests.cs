using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	static void Map(int zone)
	{
		SharedData.selectedZoneIndex = zone;
		NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
		Play.Do("wait 1");
	}

	static void Open(int zone, int level)
	{
		Play.Start("WorldMap", true);
		Map(zone);
		Play.Do("tap level btn " + level + "; wait 1; tap dialog yes button; wait 2");
	}
	static StandardStage Stage { get { return (StandardStage)Object.FindObjectOfType(typeof(StandardStage)); } }
	static string Tree(Transform t, string ind) { string s = ind + t.name + " " + t.position + " " + t.gameObject.active + "\n"; foreach (Transform c in t) s += Tree(c, ind + "  "); return s; }

	[Fact]
	public void Explore()
	{
		Open(1, 2);
		Play.Do("wait 7");
		var e = Stage.enemies.First(x => x is MultiPointEnemy);
		File.WriteAllText("/tmp/enemy/tree.txt", Tree(e.transform, "") + string.Join("\n", e.eventPoints.Select(w => w.transform.name + " " + w.transform.position)));
	}
}
