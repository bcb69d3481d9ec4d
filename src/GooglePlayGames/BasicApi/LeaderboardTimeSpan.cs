/*
 * Leaderboard filters: public or social collection, and daily, weekly or all-time spans.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection {
		Public = 0x1,
		Social = 0x2,
	}

	public enum LeaderboardTimeSpan {
		Daily = 0x1,
		Weekly = 0x2,
		AllTime = 0x3,
	}
}
