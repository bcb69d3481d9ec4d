/*
 * Outcome of nearby-connections setup: success, a required update, or an internal error.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
	public enum InitializationStatus {
		Success = 0x0,
		VersionUpdateRequired = 0x1,
		InternalError = 0x2,
	}
}
