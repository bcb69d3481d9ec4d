/*
 * Whether a read may use cached data or must go to the network.
 */
namespace GooglePlayGames.BasicApi
{
	public enum DataSource {
		ReadCacheOrNetwork = 0x0,
		ReadNetworkOnly = 0x1,
	}
}
