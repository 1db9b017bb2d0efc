/*
 * Chooses the Play Games client implementation: a DummyClient whenever the game runs inside the
 * Unity editor, and an AndroidClient on every other platform.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Android;
    using UnityEngine;


    // Creates the proper PlayGamesClient based on configuration
    // and current platform.
    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            // Play mode inside the editor also counts as editor, so the Android client is never
            // created there.
            if (Application.isEditor)
            {
                return new DummyClient();
            }
            else
            {
                return new AndroidClient();
            }
        }
    }
}
