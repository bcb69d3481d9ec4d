// Stand-in: the empty Play Games and Google Play services types that the declarations in
// src/GooglePlayGames and src/Com name. Nothing calls them.
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus { Success = 1, Timeout = -1, InternalError = -2 }
	public enum CommonStatusCodes { Success = 0, InternalError = 8 }
}

namespace GooglePlayGames.BasicApi.Events { public interface IEvent { } }

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
	public class TurnBasedMatch { }
}

namespace GooglePlayGames.BasicApi.Nearby { public struct EndpointDetails { } }

namespace GooglePlayGames.Native.PInvoke { public class PlatformConfiguration { } }

namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
	public class GoogleApiClient { }
	public class PendingResult<R> where R : Result { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats { }
	public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
	{
		public Com.Google.Android.Gms.Common.Api.Status getStatus() { return null; }
		public PlayerStats getPlayerStats() { return null; }
	}
}
