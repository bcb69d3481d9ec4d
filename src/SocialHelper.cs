/*
 * Keeps a local record of achievement statuses, tracked counters, best scores and their report
 * flags, persists it to a file under the persistent data path, and mirrors it to Google Play Games
 * through Unity's Social API. Init must run first: it builds the singleton, which loads the file,
 * then activates the Play Games platform, starts sign-in and fills the leaderboard ID table from
 * the "social" resource. The static methods record scores and achievement data locally and raise a
 * shared save flag, and SaveIfNeeded writes the file only when that flag is set. When sign-in
 * succeeds, remote achievement state is merged in and unreported scores and earned achievements
 * are resent, with each report callback updating the local status on success.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SocialHelper {
    /// <summary>
    /// Set only inside LogIn's callback, from the platform's own authentication state, and checked
    /// before any report to the service.
    /// </summary>
    private static bool authenticated;
    /// <summary>
    /// Dirty flag: set by the tracking and reporting methods and cleared by Save, so SaveIfNeeded
    /// writes only after a change.
    /// </summary>
    private static bool shouldSave;

    public static SocialHelper instance;

    /// <summary>
    /// Achievement name to AchievementStatus, stored as an int.
    /// </summary>
    private Map achievements;
    /// <summary>
    /// Counter values keyed by data name, compared against thresholds when earning achievements.
    /// </summary>
    private Map achievementData;
    /// <summary>
    /// Best score per leaderboard name.
    /// </summary>
    private Map highscores;
    /// <summary>
    /// Per leaderboard name, true once its best score is reported or once it turns out to have no
    /// Play Games ID.
    /// </summary>
    private Map highscoreData;

    /// <summary>
    /// "0" means no account recorded yet; SyncAchievements only clears local progress when a real,
    /// different ID is stored.
    /// </summary>
    private string googleID = "0";

    /// <summary>
    /// Leaderboard name to Play Games leaderboard ID; built in Init after the constructor, so it
    /// stays null until then.
    /// </summary>
    private Dictionary<string, string> gpgsLeaderboardIdLookup;

    private string FILE_PATH = string.Empty;

    /// <summary>
    /// Set by Init; until then the static methods do nothing or return defaults.
    /// </summary>
    private static bool initialized = false;

    public SocialHelper()
    {
        FILE_PATH = Game.persistentDataPath + "/social.hex";
        shouldSave = false;
        achievements = new Map();
        achievementData = new Map();
        highscores = new Map();
        highscoreData = new Map();
        // When no file exists, Load raises the save flag so the first SaveIfNeeded creates one.
        Load();
    }

    public static void Save()
    {
        if (initialized) {
            // The list order is the file format: Load reads the slots back by index 0 to 4, so
            // entries must stay in this order.
            var data = new List<Dictionary<string, object>>();
            data.Add(instance.achievements);
            data.Add(instance.achievementData);
            data.Add(instance.highscores);
            data.Add(instance.highscoreData);

            var account = new Dictionary<string, object>();
            account.Add("googleID", instance.googleID);
            data.Add(account);

            CyteFenFile.Save(instance.FILE_PATH, data);
            shouldSave = false;
        }
    }

    public static void SaveIfNeeded()
    {
        if (shouldSave) {
            Save();
        }
    }

    public void ResetSocial()
    {
        // Clears the four maps but keeps googleID and the leaderboard lookup, then writes the file
        // at once.
        achievements = new Map();
        achievementData = new Map();
        highscores = new Map();
        highscoreData = new Map();
        Save();
    }

    public bool Load()
    {
        if (CyteFenFile.Exists(FILE_PATH)) {
            try {
                List<Dictionary<string, object>> data = CyteFenFile.Load(FILE_PATH);
                // Slots missing from an older or shorter file come back from TryGet as null, which
                // is passed to the Map constructor.
                achievements = new Map(TryGet<Dictionary<string, object>>(data, 0, null));
                achievementData = new Map(TryGet<Dictionary<string, object>>(data, 1, null));
                highscores = new Map(TryGet<Dictionary<string, object>>(data, 2, null));
                highscoreData = new Map(TryGet<Dictionary<string, object>>(data, 3, null));
                Dictionary<string, object> account = TryGet<Dictionary<string, object>>(data, 4, null);
                // A file without the account slot counts as no recorded account; a missing
                // "googleID" key throws and ends up in the catch.
                googleID = account != null ? (string)account["googleID"] : "0";
            } catch (Exception e) {
                // Any failure is logged and reported as false; maps assigned before the failing
                // step stay replaced.
                Game.Log("Social load failed. " + e);
                return false;
            }
            return true;
        }

        shouldSave = true;
        Game.Log("File: " + FILE_PATH + " does not exist.");
        return false;
    }

    /// <summary>
    /// Returns the fallback when the index is at or past the end; for a five-entry list, index 4
    /// returns the last entry and index 5 returns the fallback.
    /// </summary>
    public T TryGet<T>(List<T> list, int index, T otherwise)
    {
        if (index < list.Count) {
            return list[index];
        }
        return otherwise;
    }

    public static void Init()
    {
        if (!initialized) {
            // The instance must exist before LogIn, because its callback writes instance.googleID.
            instance = new SocialHelper();
            initialized = true;
            authenticated = false;

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            LogIn(null);

            instance.gpgsLeaderboardIdLookup = new Dictionary<string, string>();
            Hashtable social = Game.LoadResourceTable("social");
            if (social != null) {
                // Each "leaderboards" entry maps a leaderboard name to a table whose "gpgsID"
                // holds the Play Games ID.
                foreach (DictionaryEntry entry in (Hashtable)social["leaderboards"]) {
                    string gpgsID = (string)((Hashtable)entry.Value)["gpgsID"];
                    string leaderboard = (string)entry.Key;
                    instance.gpgsLeaderboardIdLookup.Add(leaderboard, gpgsID);
                }
            }
        }
    }

    /// <summary>
    /// The callback reads authentication from the platform rather than from the success argument,
    /// and onComplete runs only when authenticated, so a failed sign-in never calls it.
    /// </summary>
    public static void LogIn(Action<bool> onComplete)
    {
        Social.localUser.Authenticate((bool success) => {
            authenticated = PlayGamesPlatform.Instance.IsAuthenticated();
            if (authenticated) {
                // Remote achievements are merged before pending ones are resent, so statuses the
                // service already confirms are not sent again.
                SyncAchievements(AchievementEarner.GetAchievements());
                ReportScores();
                ReportPendingAchievements();
                instance.googleID = PlayGamesPlatform.Instance.GetUserId();
                if (onComplete != null) {
                    onComplete(success);
                }
            }
        });
    }

    public static void LogOut(Action onComplete)
    {
    }

    /// <summary>
    /// When not signed in, the weekly leaderboard opens only after a successful sign-in, since
    /// LogIn skips its callback on failure.
    /// </summary>
    public static void ShowLeaderboardUI(string leaderboardID)
    {
        if (authenticated && PlayGamesPlatform.Instance.IsAuthenticated()) {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID, LeaderboardTimeSpan.Weekly, null);
        } else {
            LogIn((bool success) => {
                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID, LeaderboardTimeSpan.Weekly, null);
            });
        }
    }

    /// <summary>
    /// Same pattern as ShowLeaderboardUI: the achievements screen opens only once sign-in succeeds.
    /// </summary>
    public static void ShowAchievementsUI()
    {
        if (authenticated && PlayGamesPlatform.Instance.IsAuthenticated()) {
            Social.ShowAchievementsUI();
        } else {
            LogIn((bool success) => {
                Social.ShowAchievementsUI();
            });
        }
    }

    public static void LogScore(string leaderboard, int score, AchievementMode mode = AchievementMode.Highest)
    {
        if (initialized) {
            bool isBetter = false;
            if (mode == AchievementMode.Highest) {
                // With the default of 0, a first Highest score must be above 0 to be stored.
                int best = instance.highscores.Get<int>(leaderboard, 0);
                isBetter = score > best;
            } else if (mode == AchievementMode.Lowest) {
                // With the default of 99999, a first Lowest score must be below 99999. Example:
                // stored 120, new 95 gives isBetter; ties never count.
                int best = instance.highscores.Get<int>(leaderboard, 99999);
                isBetter = score < best;
            }

            if (isBetter) {
                instance.highscores[leaderboard] = score;
                // Clearing the flag queues the new best for ReportScores.
                instance.highscoreData[leaderboard] = false;
                ReportScores();
                shouldSave = true;
            }
        }
    }

    public static int GetHighscore(string leaderboard)
    {
        if (initialized) {
            return instance.highscores.Get<int>(leaderboard, 0);
        }
        return 0;
    }

    public static int GetAchievementData(string name)
    {
        if (initialized) {
            return instance.achievementData.Get<int>(name, 0);
        }
        return 0;
    }

    /// <summary>
    /// Sends each unreported best to its mapped leaderboard; the callback stores the outcome, so a
    /// failed report is retried on the next call.
    /// </summary>
    public static void ReportScores()
    {
        if (initialized && authenticated) {
            foreach (KeyValuePair<string, object> entry in instance.highscores) {
                bool reported = instance.highscoreData.Get<bool>(entry.Key, false);
                if (!reported) {
                    if (instance.gpgsLeaderboardIdLookup.ContainsKey(entry.Key)) {
                        // Copied for the callback, which runs later.
                        string key = entry.Key;
                        Social.ReportScore((int)entry.Value, instance.gpgsLeaderboardIdLookup[entry.Key], (bool success) => {
                            instance.highscoreData[key] = success;
                        });
                    } else {
                        // Names with no Play Games ID are marked reported so they are skipped from
                        // then on.
                        instance.highscoreData[entry.Key] = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A missing name stores the value as-is in every mode. Increment adds to the stored total,
    /// and Highest or Lowest keep the better value.
    /// </summary>
    public static void TrackAchievementData(string name, int value, AchievementMode mode)
    {
        if (initialized) {
            Map data = instance.achievementData;
            if (data[name] == null) {
                data[name] = value;
            } else {
                int current = (int)data[name];
                // Example: stored 7 and value 3 gives 10 for Increment; Highest keeps 7, Lowest
                // takes 3.
                if (mode == AchievementMode.Increment) {
                    data[name] = current + value;
                } else if (mode == AchievementMode.Highest) {
                    if (value > current) {
                        data[name] = value;
                    }
                } else if (mode == AchievementMode.Lowest && value < current) {
                    data[name] = value;
                }
            }
            // Raised even when the mode left the value unchanged.
            shouldSave = true;
        }
    }

    /// <summary>
    /// Adds steps on the service; on success, marks the achievement SuccessfullyReported locally
    /// without raising the save flag.
    /// </summary>
    public static void TrackGooglePlayAchievementIncrement(string gpgsID, string achievementName, int valueToAdd)
    {
        if (authenticated) {
            PlayGamesPlatform.Instance.IncrementAchievement(gpgsID, valueToAdd, (bool success) => {
                if (success) {
                    instance.achievements[achievementName] = (int)AchievementStatus.SuccessfullyReported;
                }
            });
        }
    }

    public static void SyncAchievements(List<CutieAchievement> list)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated() && list != null) {
            // A different signed-in account clears local progress, unless no account was recorded
            // yet.
            if (instance.googleID != PlayGamesPlatform.Instance.GetUserId() && instance.googleID != "0") {
                instance.ResetSocial();
            }

            for (int i = 0; i < list.Count; i++) {
                CutieAchievement local = list[i];
                Achievement remote = PlayGamesPlatform.Instance.GetAchievement(local.gpgsID);
                if (remote == null) {
                    continue;
                }

                // Achievements the service does not return are skipped above; for the rest, the
                // remote unlock state drives the local earned flag and status.
                local.earned = remote.IsUnlocked;
                // An earn not yet confirmed stays pending, so ReportPendingAchievements resends it.
                instance.achievements[local.achievementName] = remote.IsUnlocked ? (int)AchievementStatus.SuccessfullyReported
                    : instance.achievements.Get<int>(local.achievementName, (int)AchievementStatus.None) == (int)AchievementStatus.ObtainedUnreported
                    ? (int)AchievementStatus.ObtainedUnreported : (int)AchievementStatus.None;

                if (!remote.IsUnlocked) {
                    if (remote.IsIncremental) {
                        // For an incremental achievement, local progress ahead of the service is
                        // pushed as the difference; otherwise, or with no local value, the
                        // service's step count is adopted.
                        if (instance.achievementData.ContainsKey(local.dataName) && (int)instance.achievementData[local.dataName] > remote.CurrentSteps) {
                            // Example: local 12 and remote 8 send an increment of 4; local 5 and
                            // remote 8 set local to 8.
                            int missingSteps = (int)instance.achievementData[local.dataName] - remote.CurrentSteps;
                            TrackGooglePlayAchievementIncrement(local.gpgsID, local.achievementName, missingSteps);
                        } else {
                            instance.achievementData[local.dataName] = remote.CurrentSteps;
                        }
                    }
                } else if (!instance.achievementData.ContainsKey(local.dataName)
                           || ((int)instance.achievementData[local.dataName] < local.threshold && local.mode == AchievementMode.Highest)
                           || ((int)instance.achievementData[local.dataName] > local.threshold && local.mode == AchievementMode.Lowest)) {
                    instance.achievementData[local.dataName] = local.threshold;
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the value whatever the mode; raises the save flag only when the value is new or
    /// different.
    /// </summary>
    public static void SetAchievementData(string name, int value)
    {
        if (initialized) {
            Map data = instance.achievementData;
            if (data[name] == null || (int)data[name] != value) {
                shouldSave = true;
            }
            data[name] = value;
        }
    }

    /// <summary>
    /// Inclusive thresholds: Highest with threshold 10 earns at 10. Other modes never earn here.
    /// Returns true only when EarnAchievement newly earns it.
    /// </summary>
    public static bool ConditionallyEarnAchievement(string achievementName, string dataName, int threshold, AchievementMode mode = AchievementMode.Highest)
    {
        if (initialized && instance.achievementData.ContainsKey(dataName)) {
            int value = (int)instance.achievementData[dataName];
            if ((mode == AchievementMode.Highest && value >= threshold) || (mode == AchievementMode.Lowest && value <= threshold)) {
                return EarnAchievement(achievementName);
            }
        }
        return false;
    }

    public static bool EarnAchievement(string name)
    {
        if (initialized) {
            // A missing entry counts as None.
            AchievementStatus status = (AchievementStatus)(int)(instance.achievements[name] ?? AchievementStatus.None);
            // Only a None status moves forward, so repeated calls earn once and return false
            // afterwards.
            if (status == AchievementStatus.None) {
                instance.achievements[name] = (int)AchievementStatus.ObtainedUnreported;
                if (authenticated) {
                    // Reports full progress under the achievement name itself; if not signed in or
                    // the report fails, the status stays ObtainedUnreported for
                    // ReportPendingAchievements.
                    Social.ReportProgress(name, 100d, (bool success) => {
                        if (success) {
                            instance.achievements[name] = (int)AchievementStatus.SuccessfullyReported;
                        }
                    });
                }
                shouldSave = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resends every locally earned but unconfirmed achievement. A success marks it SuccessfullyReported.
    /// </summary>
    public static void ReportPendingAchievements()
    {
        if (initialized && authenticated) {
            foreach (KeyValuePair<string, object> entry in instance.achievements) {
                if ((int)entry.Value == (int)AchievementStatus.ObtainedUnreported) {
                    string name = entry.Key;
                    Social.ReportProgress(name, 100d, (bool success) => {
                        if (success) {
                            instance.achievements[name] = (int)AchievementStatus.SuccessfullyReported;
                        }
                    });
                }
            }
            // Raised whenever this runs while signed in, even with nothing pending; the callbacks'
            // later status changes are written only by a later save.
            shouldSave = true;
        }
    }

    /// <summary>
    /// Lists names whose status is ObtainedUnreported or SuccessfullyReported; returns an empty
    /// list when not signed in, even if some were earned locally.
    /// </summary>
    public static List<string> GetAchievements()
    {
        var earned = new List<string>();
        if (initialized && authenticated) {
            foreach (KeyValuePair<string, object> entry in instance.achievements) {
                if ((int)entry.Value == (int)AchievementStatus.ObtainedUnreported || (int)entry.Value == (int)AchievementStatus.SuccessfullyReported) {
                    earned.Add(entry.Key);
                }
            }
        }
        return earned;
    }
}
