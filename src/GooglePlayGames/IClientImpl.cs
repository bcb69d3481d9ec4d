/*
 * Internal seam for platform-specific client code. It creates the platform configuration and a
 * token client, and fetches player stats asynchronously through a callback, given a native API
 * client pointer.
 */
using System;

namespace GooglePlayGames
{
    delegate void ReportProgress(string id, double progress, Action<bool> callback);

    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient();

        void GetPlayerStats(IntPtr apiClient,
            Action<GooglePlayGames.BasicApi.CommonStatusCodes, PlayGamesLocalUser.PlayerStats>
            callback);
    }

    interface TokenClient
    {
        string GetEmail();

        string GetAccessToken();

        string GetAuthorizationCode(string serverClientId);

        string GetIdToken(string serverClientId);
    }
}
