// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices, which MonoGame 3.8 dropped: the phone's
// on-screen keyboard dialog (MonoGame DesktopGL's KeyboardInput.Show is not implemented) and MessageBoxIcon.
// A request stays open (IsVisible) until the host or a test answers it with CompleteKeyboardInput.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None }

    public static class Guide
    {
        sealed class KeyboardRequest : IAsyncResult
        {
            public AsyncCallback Callback;
            public string Text;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(false);
            public bool CompletedSynchronously => false;
            public bool IsCompleted { get; set; }
        }

        static KeyboardRequest pending;

        public static bool IsVisible => pending != null;

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            if (pending != null) throw new InvalidOperationException("The keyboard is already shown.");
            pending = new KeyboardRequest { Callback = callback, AsyncState = state };
            return pending;
        }

        /// <summary>What the player typed and confirmed; null cancels.</summary>
        public static void CompleteKeyboardInput(string text)
        {
            var request = pending ?? throw new InvalidOperationException("No keyboard is shown.");
            pending = null;
            request.Text = text;
            request.IsCompleted = true;
            ((ManualResetEvent)request.AsyncWaitHandle).Set();
            request.Callback?.Invoke(request);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return ((KeyboardRequest)result).Text;
        }
    }
}
