/*
 * Visibility states for a game event: hidden or revealed, numbered from 1.
 */
namespace GooglePlayGames.BasicApi.Events
{
	public enum EventVisibility {
		Hidden = 0x1,
		Revealed = 0x2,
	}
}
