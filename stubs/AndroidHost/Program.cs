// Stand-in for Android itself: creates the launcher activity and calls its create step as the system
// would, lets the mouse pointer act as the finger, and points the game's servers at the local stand-in.
using System;
using Bubble;
using MelraRel.Android.GameFramework;
using Microsoft.Xna.Framework.Input.Touch;
using Stubs.Server;

static class Program
{
    static void Main()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(GameServerUrl.VariableName)))
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, new GameServerStandIn().Start().ToString());
        TouchPanel.EnableMouseTouchPoint = true;
        new BubbleActivity().PerformCreate(null);
    }
}
