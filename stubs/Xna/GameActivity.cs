// Stand-in for MonoGame-for-Android's static Game.Activity (the Android activity that hosts the game), which
// DesktopGL lacks: a C# 14 static extension property on Game that the activity sets when it is created.
using Microsoft.Xna.Framework;

public static class GameActivityExtension
{
    static Android.App.Activity activity;

    extension(Game)
    {
        public static Android.App.Activity Activity
        {
            get => activity;
            set => activity = value;
        }
    }
}
