/*
 * Two-image toggle sprite: setting State shows backOn for true and back for false, on a
 * single-frame sheet sized from the back texture.
 */
using System;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.XNA.UI
{
    public class MyButton : MelraRel.Android.GameFramework.Sprite.Sprite
    {
        public MyButton(Texture2D back, Texture2D backOn)
        {
            this.back = back;
            this.backOn = backOn;
            this.Texture = back;
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            FrameSize = new Point(Texture.Width / SheetSize.X, Texture.Height / SheetSize.Y);
            // 2,500,000 ticks of 100 nanoseconds each is 0.25 seconds.
            TimeSpanPerFrame = TimeSpan.FromTicks(2500000);
        }
        private Texture2D back;
        private Texture2D backOn;

        private bool state;
        public bool State
        {
            set
            {
                // Without a backOn texture, a true state keeps showing back, though State still
                // reads true.
                if (value == true && backOn != null)
                {
                    Texture = backOn;
                }
                else
                {
                    Texture = back;
                }
                state = value;
            }
            get
            {
                return state;
            }
        }
    }
}
