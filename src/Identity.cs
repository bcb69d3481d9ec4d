/*
 * Holds the player's persistent profile (GUID, name, currency, level progress and settings) and
 * stores it as one MessagePack map in identity.hex under the persistent data path. The constructor
 * tries Load; if no readable file exists, it fills in defaults and saves them at once. Settings
 * setters save right away, while points, gems, progress and LevelUp only mark the profile dirty,
 * so SaveIfNeeded has to be called to write them. Keys in the saved map are single letters, and
 * Load reads each one through TryLoad with a default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class Identity {
	private Guid guid;
	private string name;

	private int points;
	private int gems;
	private int level;
	private int progress;
	private int progressToNextLevel;
	private Dictionary<string, float> biggestFishSizes;

	private bool playSFX;
	private bool playMusic;

	private bool alwaysNotify;
	private bool didRequestNotificationPermission;

	public bool isNew;
	private string languageCode;

	/// <summary>
	/// Dirty flag set by the counter setters and LevelUp, cleared by SaveIfNeeded.
	/// </summary>
	private bool shouldSave;

	private bool hasRated;

	private bool didBuyNoAds;

	private string FILE_PATH = string.Empty;

	public Identity(){
		FILE_PATH = Game.persistentDataPath + "/identity.hex";

		// Load returns false for a missing file and for one that fails to parse, so an unreadable
		// file is overwritten with a fresh profile and a new GUID.
		if (!Load ()) {
			guid = Guid.NewGuid ();
			name = string.Empty;
			languageCode = string.Empty;

			//get starting items
			points = 500;
			gems = 10;
			level = 1;
			progress = 0;

			//set settings
			alwaysNotify = false;
			didRequestNotificationPermission = false;
			playSFX = playMusic = true;

			hasRated = false;

			didBuyNoAds = false;

			// isNew is not saved, so it is true only in the session that created the profile.
			isNew = true;
			
			Save ();
		}

		// Cached threshold computed from the loaded or default level; LevelUp keeps it in step.
		progressToNextLevel = GetProgressToLevel (level);
		shouldSave = false;
	}

	// Get total progress needed to complete the specified level
	public int GetProgressToLevel(int level){
		// Cubic curve: level 1 needs 4, level 2 needs 32, level 5 needs 500.
		return (int)(4f * Mathf.Pow (level, 3f));
	}

	// Get the progress needed to reach the next level
	public int GetProgressToNextLevel(){
		return progressToNextLevel;
	}

	public string GetGUID(){
		return guid.ToString ();
	}

	public byte[] GetGUIDBytes(){
		return guid.ToByteArray ();
	}

	public string GetEncodedGUID(){
		// Packs the 16 GUID bytes as sixteen Latin-1 characters so they can be stored as a string
		// (UTF-16 pairs could be lone surrogates, which a UTF-8 string does not keep); Load reverses
		// this with the same encoding.
		return Encoding.Latin1.GetString (guid.ToByteArray ());
	}

	public int GetPoints(){
		return points;
	}

	public void SetPoints(int points){
		this.points = points;
		shouldSave = true;
	}

	public int GetGems(){
		return gems;
	}

	public void SetGems(int gems){
		this.gems = gems;
		shouldSave = true;
	}

	public int GetLevel(){
		return level;
	}

	/// <summary>
	/// Progress is left as it is; only the threshold moves to the new level's total.
	/// </summary>
	public void LevelUp(){
		level += 1;
		progressToNextLevel = GetProgressToLevel (level);
		shouldSave = true;
	}

	public int GetProgress(){
		return progress;
	}

	public void SetProgress(int progress){
		this.progress = progress;
		shouldSave = true;
	}

	public string GetName(){
		return name;
	}

	public void SetName(string name){
		this.name = name;
		Save ();
	} 

	public bool GetHasRated(){
		return hasRated;
	}

	public void SetHasRated(bool hasRated){
		this.hasRated = hasRated;
		Save ();
	} 

	public bool GetDidBuyNoAds(){
		return didBuyNoAds;
	}

	public void SetDidBuyNoAds(bool didBuyNoAds){
		this.didBuyNoAds = didBuyNoAds;
		Save ();
	} 

	public bool GetMusicSetting(){
		return playMusic;
	}

	public void SetMusicSetting(bool playMusic){
		this.playMusic = playMusic;
		Save ();
	}

	public bool GetSFXSetting(){
		return playSFX;
	}

	public void SetSFXSetting(bool playSFX){
		this.playSFX = playSFX;
		Save ();
	}

	public string GetLanguage(){
		return languageCode;
	}

	public void SetLanguage(string languageCode){
		this.languageCode = languageCode;
		Save ();
	}

	// Whether the app will send local nofications whenever it is closed
	public bool GetShouldAlwaysNotify(){
		return alwaysNotify;
	}

	public void SetShouldAlwaysNotify(bool notify){
		alwaysNotify = notify;
		Save ();
	}

	public bool GetDidRequestNotificationPermission(){
		return didRequestNotificationPermission;
	}
	
	public void SetDidRequestNotificationPermission(bool didRequest){
		didRequestNotificationPermission = didRequest;
		Save ();
	}

	public void SaveIfNeeded(){
		if (shouldSave) {
			Save();
			// The flag is cleared only after Save returns, so a write that throws leaves it set
			// for the next call.
			shouldSave = false;
		}
	}
	
	public void Save(){
		List<Dictionary<string, object>> messageList = new List<Dictionary<string, object>>();
		
		// These letters must match the keys that Load reads.
		Dictionary<string, object> identityMsg = new Dictionary<string, object> () {
			{ "u", GetEncodedGUID() },
			{ "n", name },
			{ "c", points },
			{ "g", gems },
			{ "l", level },
			{ "p", progress },
			{ "m", playMusic },
			{ "e", playSFX },
			{ "a", languageCode },
			{ "r", hasRated },
			{ "b", didBuyNoAds },
			{ "w", alwaysNotify },
			{ "d", didRequestNotificationPermission }
		};
		
		messageList.Add(identityMsg);

		CyteFenFile.Save (FILE_PATH, messageList);
	}
	
	public bool Load(){
		if (CyteFenFile.Exists (FILE_PATH)) {
			try{
				List<Dictionary<string, object>> messageList = CyteFenFile.Load (FILE_PATH);
				
				// Only the first message is used; an empty list throws here and is caught below.
				Dictionary<string, object> identityMsg = messageList [0];
				
				// "0" marks a missing GUID, which then gets a new one.
				string encodedGuid = TryLoad<string> (identityMsg, "u", "0");
				if (!encodedGuid.Equals ("0")) {
					// Eight characters are the older UTF-16 form, which still loads.
					guid = new Guid (encodedGuid.Length == 8 ? Encoding.Unicode.GetBytes (encodedGuid) : Encoding.Latin1.GetBytes (encodedGuid));
				}else{
					guid = Guid.NewGuid();
				}

				// Each default matches what the constructor gives a new profile.
				points = TryLoad<int> (identityMsg, "c", 500);
				gems = TryLoad<int> (identityMsg, "g", 10);
				level = TryLoad<int> (identityMsg, "l", 1);
				progress = TryLoad<int> (identityMsg, "p", 0);
				gems = TryLoad<int> (identityMsg, "g", 10);
				name = TryLoad<string> (identityMsg, "n", string.Empty);
				languageCode = TryLoad<string> (identityMsg, "a", string.Empty);
				playMusic = TryLoad<bool> (identityMsg, "m", true);
				playSFX = TryLoad<bool> (identityMsg, "e", true);
				hasRated = TryLoad<bool> (identityMsg, "r", false);
				didBuyNoAds = TryLoad<bool> (identityMsg, "b", false);
				alwaysNotify = TryLoad<bool> (identityMsg, "w", false);
				didRequestNotificationPermission = TryLoad<bool> (identityMsg, "d", false);
			}catch (Exception e){
				Game.Log ("Identity load failed. " + e);
				// On failure the constructor builds a new profile and saves it over this file.
				return false;
			}
			return true;
		}
		return false;
	}
	
	public T TryLoad<T>(Dictionary<string, object> table, string key, T otherwise){
		if (table.ContainsKey (key)) {
			// The stored object must be of type T, or the cast throws InvalidCastException, which
			// Load catches.
			return (T)table [key];
		} else {
			return otherwise;
		}
	}
}
