/*
 * Shows a centred single-frame texture at 0.8 scale whose opacity pulses between 0.5 and 1 in
 * fixed 0.02 steps per Update. It is tinted by a colour that ChangeColor stores and Update
 * applies, and setting fire hides it without stopping the pulse.
 */
using MelraRel.Android.GameFramework.Sprite;
using Bubble.Class;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Bubble.Sprites
{
    class ChangeSprite : UserSprite 
    {
        public bool fire = false;
        private bool reduse = true;
        public Color setColor = new Color(255, 255, 255);
        public ChangeSprite(ContentManager contentManager, string textureName)
        {
            Texture = contentManager.Load<Texture2D>("Textures\\" + textureName);
            FrameSize = new Point(Texture.Width, Texture.Height);

            Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);

            Opacity = 1f;
            Scale =0.8f;

        }
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The tint is copied from setColor every frame, so a ChangeColor call or a direct
            // write to setColor shows on the next Update.
            TintColor = setColor;
            // Steps happen per call, not per elapsed time: from 1 it takes 25 updates to reach
            // 0.5, where the value is clamped and the direction turns, and 25 more to climb back
            // to 1.
            if (Opacity <= 1 && reduse)
            {
                Opacity -= 0.02f;
            }else if (Opacity <= 1 && !reduse)
            {
                Opacity += 0.02f;
            }
            if (Opacity <= 0.5f && reduse)
            {
                Opacity = 0.5f;
                reduse = false;
            }
            if (Opacity >= 1f && !reduse)
            {
                Opacity = 1f;
                reduse = true;
            }
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (!fire)
            {
                base.Draw(spriteBatch, elapsedTime, totalTime);
            }
        }

        public void ChangeColor(Color color)
        {
            setColor = color;
        }

    }
}
