/*
 * Result interface whose payload is the loaded player stats object.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : Result {
		// 1 overloads
		PlayerStats getPlayerStats ();
	}
}
