// Stand-in for Android itself: creates the launcher activity and calls its create step as the system
// would, with the game's servers pointed at the local stand-in.
using System;
using Bubble;
using MelraRel.Android.GameFramework;
using Stubs.Server;

static class Program
{
    static void Main()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(GameServerUrl.VariableName)))
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, new GameServerStandIn().Start().ToString());
        new BubbleActivity().PerformCreate(null);
    }
}
