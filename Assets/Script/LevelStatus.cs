/*
 * Stores one level's results, and grades a finish time against a target.
 */
using UnityEngine;

public class LevelStatus {
	public static string[] gradeNames = new string[]{ "S", "A", "B", "C" };
	public static float[] ratioReq = new float[]{0, 0.6f, 0.8f};
	public static float[] gradeAwardPortion = new float[]{ 1f, 0.75f, 0.5f, 0.25f };
	public static string[] gradeSpriteNames = new string[]{ "areamap_ui_4", "areamap_ui_3", "areamap_ui_2", "areamap_ui_1" };
	/// <summary>
	/// ratio is the overrun fraction. With superDuration 100, a duration of 150 gives 0.5, which is
	/// grade 1 ("A"). A ratio of 0 or less gives S (0), and above 0.8 gives C (3).
	/// </summary>
	public static int getGrade( int duration, int superDuration ) {
		float ratio = (duration - superDuration) / (float)superDuration;
		int grade = 0;
		for( ; grade < ratioReq.Length && ratio > ratioReq[grade] ; grade++ ) {}
	
		return grade;
	}
	
	/// <summary>
	/// Larger than any real grade, so it ranks as worse than every grade.
	/// </summary>
	public const int NO_GRADE = 10000;
	public bool isPassed = false;
	public int bestGameDuration = 0;
	public int winCount = 0;
	public int loseCount = 0;
	public int grade = NO_GRADE;
	
}
