using System;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// The GAME_SERVER_URL environment variable, when set, replaces the base address of the maker's
    /// servers (e.g. with the local stand-in). Without it the code keeps its own addresses.
    /// </summary>
    public static class GameServerUrl
    {
        public const string VariableName = "GAME_SERVER_URL";

        public static string Get(string ownBaseUrl)
        {
            string url = Environment.GetEnvironmentVariable(VariableName);
            return string.IsNullOrEmpty(url) ? ownBaseUrl : url.TrimEnd('/') + "/";
        }
    }
}
