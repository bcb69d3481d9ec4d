/*
 * Keeps one persistent Gameplay object that reacts to the end of a round by logging the score and
 * advancing achievement data, and that hands out player sprites by pose. Only the first instance
 * registers OnRoundEnd for "onRoundEnd"; later copies destroy themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gameplay : MonoBehaviour {
	public static Gameplay instance;
	public List<Sprite> flatPlats;
	public List<Sprite> plats;
	public List<Sprite> jumpPlats;

	// Use this for initialization
	void Start () {
		if(instance == null){
			instance = this;
			Events.Listen<int>("onRoundEnd", OnRoundEnd);
			DontDestroyOnLoad(gameObject);
		}else{
			Destroy(gameObject);
		}
	}

	public void OnRoundEnd(int score){
		SocialHelper.LogScore ("jumps", score, AchievementMode.Highest);

		// A round that scores exactly 1 counts toward the "jump0" data.
		if(score == 1){
			SocialHelper.TrackAchievementData("jump0", 1, AchievementMode.Increment);
			AchievementEarner.EarnAllAchievementsOfType("jump0");
		}
		
		// The highscore is read back after LogScore, so "jumps" data holds the best score, not
		// this round's.
		int newHighest = SocialHelper.GetHighscore ("jumps");
		SocialHelper.SetAchievementData ("jumps", newHighest);
		
		SocialHelper.TrackAchievementData("plays", 1, AchievementMode.Increment);
		
		AchievementEarner.EarnAllAchievementsOfType ("jumps");
		AchievementEarner.EarnAllAchievementsOfType ("plays");

	}

	/// <summary>
	/// The first jump starts the round; later jumps do nothing here.
	/// </summary>
	public static void OnJump(){
		if (!Game.isRoundStarted) {
			Game.PlayAudio ("whistle-start");
			Game.StartRound();
		}
	}

	/// <summary>
	/// An index out of range throws; an unmatched pose or no instance returns null.
	/// </summary>
	public static Sprite GetPlayerSprite(int n, PoseType pose){
		if (instance != null) {
			if(pose == PoseType.Flop){
				return instance.flatPlats[n];
			}else if(pose == PoseType.Jump){
				return instance.jumpPlats[n];
			}else if(pose == PoseType.Stand){
				return instance.plats[n];
			}

		}

		return null;
	}
}
