using System;
using System.Collections;

/// <summary>
/// One achievement from the "achievements" entries of the social table.
/// </summary>
public class CutieAchievement {
	public string achievementName;
	public string gpgsID;
	public string dataName;
	public int threshold;
	public AchievementMode mode;
	public bool increment;
	public bool earned;

	public CutieAchievement(Hashtable table, string key) {
		achievementName = key;
		gpgsID = (string)table["gpgsID"];
		dataName = (string)table["data"];
		threshold = (int)(float)table["threshold"];
		mode = (AchievementMode)Enum.Parse(typeof(AchievementMode), (string)table["mode"]);
		increment = table["increment"] is bool && (bool)table["increment"];
	}

	/// <summary>
	/// Earns it when its data reaches the threshold; true only the first time.
	/// </summary>
	public bool Earn() {
		bool newlyEarned = SocialHelper.ConditionallyEarnAchievement(achievementName, dataName, threshold, mode);
		if (newlyEarned) {
			earned = true;
		}
		return newlyEarned;
	}
}
