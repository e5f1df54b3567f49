/*
 * Draws a single-frame button texture that slowly pulses. Every tenth of a second Update moves a
 * width shrink and a height growth one pixel along their ranges. Draw then stretches the texture
 * into a rectangle sized by those two offsets. The offsets ramp on their own, so the button
 * narrows and widens on a slower cycle than it grows and shrinks in height.
 */
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bubble.Sprites
{
    public class ButtonSprite : UserSprite
    {
        /// <summary>
        /// Pixel offsets used by Draw: reduseWidth runs from 0 to MaxReduseWidth and back,
        /// addHeight from 0 to MaxAddHeight and back, and the two flags below pick the direction.
        /// </summary>
        private int reduseWidth, addHeight;
        /// <summary>
        /// Seconds gathered since the last step; it is reset to zero, so any overshoot past 0.1 is
        /// dropped rather than carried over.
        /// </summary>
        private float breatehTime;
        private int MaxReduseWidth = 4;
        private int MaxAddHeight = 2;
        private bool addReduseWidth = true;
        private bool addReduseHeight = true;

        public ButtonSprite(ContentManager contentManager, string buttonName)
        {
            Texture = contentManager.Load<Texture2D>(@"Textures\HomePage\" + buttonName);
            FrameSize = new Point(Texture.Width, Texture.Height);
            SheetSize = new Point(1, 1);
            CurrentFrame = new Point(0, 0);
            Origin = new Vector2(Texture.Width, Texture.Height / 2);
        }

        public override void Update(System.TimeSpan elapsedTime, System.TimeSpan totalTime)
        {
            breatehTime += elapsedTime.Milliseconds * 0.001f;
            if (breatehTime >= 0.1f)
            {
                breatehTime = 0;
                // Width trace: 0, 1, 2, 3, 4, then the flag flips at 4 and it goes 3, 2, 1, 0 and
                // flips again, an eight-step cycle of about 0.8 s; height does the same over 0, 1,
                // 2, 1, 0 in four steps.
                if (addReduseWidth && reduseWidth < MaxReduseWidth)
                {
                    reduseWidth++;
                }
                if (!addReduseWidth && reduseWidth > 0)
                {
                    reduseWidth--;
                }
                if (reduseWidth <= 0)
                {
                    addReduseWidth = true;
                }
                if (reduseWidth >= MaxReduseWidth)
                {
                    addReduseWidth = false;
                }
                if (addReduseHeight && addHeight < MaxAddHeight)
                {
                    addHeight++;
                }
                if (!addReduseHeight && addHeight > 0)
                {
                    addHeight--;
                }
                if (addHeight <= 0)
                {
                    addReduseHeight = true;
                }
                if (addHeight >= MaxAddHeight)
                {
                    addReduseHeight = false;
                }
            }
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, System.TimeSpan elapsedTime, System.TimeSpan totalTime)
        {
            if (Visible)
            {
                // Base drawing is not called here; the origin is the texture centre in source
                // pixels, so the button stays centred on Position while the rectangle resizes,
                // whatever Origin the constructor set.
                spriteBatch.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y,
                    Texture.Width - reduseWidth, Texture.Height + addHeight),
                    null, Color.White,
                    0f, new Vector2(Texture.Width / 2, Texture.Height / 2),
                    SpriteEffects.None, 0f);
            }
        }
    }
}
