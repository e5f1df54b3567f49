// Stand-in for Android itself: creates the launcher activity and calls its create step as the system
// would, with the game's servers pointed at the local stand-in. The activity's view (the game) gets the
// screen, a 480x800 window standing for the phone's, the mouse as the finger and Escape as the back key.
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
        var activity = new BubbleActivity();
        activity.ContentViewSet += game =>
        {
            // The window is the whole phone screen: a desktop has no 480x800 mode to switch to (and bare Xvfb no
            // window manager to make a window fullscreen).
            ((AEGame)game).IsFullScreen = false;
            game.IsMouseVisible = true;
            game.Components.Add(new MouseFinger(game));
            game.Components.Add(new BackKey(game));
            // Android pauses the activity when the app leaves the screen and resumes it when it comes back.
            game.Deactivated += (s, e) => activity.PerformPause();
            game.Activated += (s, e) => activity.PerformResume();
        };
        activity.PerformCreate(null);
    }
}
