/*
 * Where a leaderboard listing begins: the top scores or around the player.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart {
		TopScores = 0x1,
		PlayerCentered = 0x2,
	}
}
