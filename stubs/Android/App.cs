// Stand-in for Android's android.app API (Xamarin.Android: Android.App): the activity life cycle that the
// desktop host drives, and AlertDialog, which records each dialog it shows so the host or a test can read it.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }

        // Android's system calls these; here the host does.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformPause() => OnPause();
        public void PerformResume() => OnResume();

        /// <summary>Raised by SetContentView with what the activity shows; the host gives it the screen and the finger.</summary>
        public event Action<Microsoft.Xna.Framework.Game> ContentViewSet;

        // On the phone this hands the system the game's view; here the game itself stands for that view.
        protected void SetContentView(Microsoft.Xna.Framework.Game game) => ContentViewSet?.Invoke(game);
    }

    public class AlertDialog
    {
        /// <summary>Every dialog shown, oldest first.</summary>
        public static List<AlertDialog> Shown { get; } = new List<AlertDialog>();

        public string Title { get; private set; }
        public string Message { get; private set; }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public AlertDialog Show()
            {
                lock (Shown) Shown.Add(dialog);
                Console.WriteLine("AlertDialog: " + dialog.Title + " - " + dialog.Message);
                return dialog;
            }
        }
    }
}
