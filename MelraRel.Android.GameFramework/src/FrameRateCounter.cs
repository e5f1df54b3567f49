/*
 * Counts draws and, once per second of game time, publishes that count as the rate it prints.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Shows the frames drawn in the last second at the top-left corner, with the embedded
    /// fps_font; AEGame adds it when DisplayFPS is set.
    /// </summary>
    public class FrameRateCounter : DrawableGameComponent
    {
        private SpriteFont font;
        private AESpriteBatch spriteBatch;
        private int frameRate;
        private int frameCounter;
        private TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(AEGame context) : base(context)
        {
            font = context.EmbeddedContent.Load<SpriteFont>("fps_font");
            // The highest draw order makes this component draw after every other drawable
            // component, so the text lands on top.
            DrawOrder = int.MaxValue;
        }

        protected override void LoadContent()
        {
            spriteBatch = new AESpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime >= TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of resetting keeps the leftover: 1.03 s elapsed
                // leaves 0.03 s toward the next window. frameRate stays 0 until the first full
                // second has passed.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Draws are counted, not updates, so frames whose Draw is skipped lower the rate.
            frameCounter++;
            spriteBatch.Begin();
            spriteBatch.DrawString(font, "FPS: " + frameRate, new Vector2(8, 8), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
