/*
 * Base screen that runs a subclass's InitScreen once loading finishes. The constructor subscribes
 * to ProgressChanged; the handler records progress and, on the first report of 1 or more, calls
 * intInitScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;

namespace Bubble
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GameScreenObj : GameScreen
    {
        public bool NeedLoading = true;
        protected float progress;
        protected bool first = true;
        public GameScreenObj()
        {
            this.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(GameScreenObj_ProgressChanged);
        }

        void GameScreenObj_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progress = e.Progress;
            if (e.Progress >= 1 && first)
            {
                intInitScreen();
            }
        }

        public virtual void Pause(bool isPasue)
        { }

        protected virtual void InitScreen()
        { }

        /// <summary>
        /// The first flag limits InitScreen to a single call even if a subclass calls this
        /// directly. The handler is then removed; a new delegate works for this because delegates
        /// with the same target and method compare equal.
        /// </summary>
        protected void intInitScreen()
        {
            if (first)
            {
                InitScreen();
            }
            first = false;
            this.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(GameScreenObj_ProgressChanged);
        }
    }
}
