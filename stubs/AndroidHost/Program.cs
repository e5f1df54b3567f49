// Stand-in for Android itself: creates the launcher activity and calls its create step as the system
// would, lets the mouse pointer act as the finger, and points the game's servers at the local stand-in.
using System;
using System.Threading;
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
        // MonoGame maps the mouse to touch only once the game's window exists, and the create step
        // runs the game until it ends: so this waits for the game beside it.
        new Thread(() =>
        {
            while (AEGame.Instance == null) Thread.Sleep(10);
            TouchPanel.EnableMouseTouchPoint = true;
        }) { IsBackground = true }.Start();
        new BubbleActivity().PerformCreate(null);
    }
}
