/*
 * Loads achievement and leaderboard definitions from the "social" resource table and offers static
 * calls that check or report progress on them. Awake keeps the first instance and destroys later
 * copies. Start builds a list of achievements, an index by achievement name, an index grouping
 * achievements by the data name they track, and a map from leaderboard keys to their gpgsID
 * strings. Each static method goes through the shared instance and does nothing, or returns null
 * or an empty string, when no instance exists; the collections exist only after Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementEarner : MonoBehaviour {
	List<CutieAchievement> achieves;
	/// <summary>
	/// Keyed by achievementName; Dictionary.Add in Start throws if two entries share a name.
	/// </summary>
	Dictionary<string,CutieAchievement> achieveLookup;
	/// <summary>
	/// Several achievements can track the same data name, so each key holds a list of them.
	/// </summary>
	Dictionary<string,List<CutieAchievement>> achieveLookupByData;
	Dictionary<string,string> leaderBoardLookup;
	private static AchievementEarner instance;

	void Awake(){
		if (instance != null){
			// Destroys the whole GameObject, so the first instance stays the one the static
			// methods use.
			Destroy (gameObject);
		}else{
			instance = this;
		}
	}

	void Start(){
		achieves = new List<CutieAchievement> ();
		achieveLookup = new Dictionary<string, CutieAchievement> ();

		achieveLookupByData = new Dictionary<string, List<CutieAchievement>> ();

		leaderBoardLookup = new Dictionary<string, string> ();

		// If the table does not load, the collections stay empty and every lookup finds nothing.
		Hashtable jsonTable = Game.LoadResourceTable ("social");

		if (jsonTable != null) {
			foreach (DictionaryEntry entry in (Hashtable)jsonTable["achievements"]) {
				CutieAchievement achieve = new CutieAchievement((Hashtable)entry.Value, (string)entry.Key);
				achieves.Add (achieve);
				achieveLookup.Add (achieve.achievementName, achieve);

				if(!achieveLookupByData.ContainsKey(achieve.dataName)){
					achieveLookupByData.Add(achieve.dataName, new List<CutieAchievement>());
				}
				achieveLookupByData[achieve.dataName].Add(achieve);
			}

			// Each leaderboard entry must be a hashtable; only its "gpgsID" value is kept.
			foreach (DictionaryEntry entry in (Hashtable)jsonTable["leaderboards"]) {
				Hashtable leaderBoardTable = (Hashtable)entry.Value;
				leaderBoardLookup.Add ((string)entry.Key, (string)leaderBoardTable["gpgsID"]);
			}

		}
	}

	public static void EarnAchievements(){
		if (instance != null) {
			List<CutieAchievement> earned = new List<CutieAchievement> ();
			foreach (CutieAchievement achieve in instance.achieves) {
				// Earn is called on every loaded achievement, whatever data it tracks.
				if (achieve.Earn ()) {
					earned.Add (achieve);
				}
			}
		}
	}

	public static void EarnAchievement(string achievementName){
		if (instance != null && instance.achieveLookup.ContainsKey (achievementName)) {
			instance.achieveLookup[achievementName].Earn();
		}
	}

	public static void EarnAllAchievementsOfType(string dataName){
		if (instance != null) {
			List<CutieAchievement> earned = new List<CutieAchievement> ();
			if(instance.achieveLookupByData.ContainsKey(dataName)){
				foreach (CutieAchievement achieve in instance.achieveLookupByData[dataName]) {
					if(achieve.dataName == dataName && achieve.Earn ()) {
						earned.Add (achieve);
						Game.Log("Earned " + achieve.achievementName + " !");
					}
				}
			}
		}
	}

	/// <summary>
	/// The raw increment always goes to SocialHelper, even without an instance; only achievements
	/// flagged increment also get a Google Play increment.
	/// </summary>
	public static void TrackAchievementIncrements(string dataName, int valueToAdd){
		SocialHelper.TrackAchievementData (dataName, valueToAdd, AchievementMode.Increment);

		if (instance != null) {
			if(instance.achieveLookupByData.ContainsKey(dataName)){
				foreach (CutieAchievement achieve in instance.achieveLookupByData[dataName]) {
					if(achieve.dataName == dataName && achieve.increment) {
						SocialHelper.TrackGooglePlayAchievementIncrement(achieve.gpgsID, achieve.achievementName, valueToAdd);
					}
				}
			}
		}
	}

	public static List<CutieAchievement> GetAchievements(){
		if (instance != null) {
			// Returns the live list, so changes made by a caller change the earner's own list.
			return instance.achieves;
		}
		return null;
	}

	public static string GetLeaderboardId(string dataName){
		if (instance != null && instance.leaderBoardLookup.ContainsKey(dataName)) {
			return instance.leaderBoardLookup[dataName];
		}

		// An empty string means either an unknown key or no instance.
		return string.Empty;
	}
	
	void Update () {
	
	}
}
