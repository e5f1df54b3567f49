/*
 * Shows a one-frame sprite whose origin sits at the texture's bottom centre. Its opacity pulses
 * between 0.5 and 1 by 0.01 per Update, and it is tinted with setColor, which ChangeColor
 * replaces. While fire is true, Draw skips it, but Update keeps the pulse running.
 */
using System;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bubble.Sprites
{
    class BatterySprite :MelraRel.Android.GameFramework.Sprite.UserSprite
    {
        public bool fire = false;
        public BatterySprite(ContentManager contentManager):base()
        {
            Texture = contentManager.Load<Texture2D>("Textures\\guangshu");
            FrameSize = new Point(Texture.Width, Texture.Height);
            // A bottom-centre origin makes Position the base point of the image, and rotation
            // pivots around it.
            Origin = new Vector2(Texture.Width / 2, Texture.Height);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            Opacity = 1f;
        }
        public Color setColor = new Color(255, 255, 255, 255);
        bool reduse = true;
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            TintColor = setColor;
            // Starting at 1 and falling, opacity reaches 0.5 after about 50 updates, is pinned
            // there and reverses, then climbs back over about 50 more. The speed therefore depends
            // on frame rate, not time.
            if (Opacity <= 1 && reduse == true) { Opacity -= 0.01f; }
            else if (Opacity <= 1 && reduse == false) { Opacity += 0.01f; }
            if (Opacity <= 0.5f&& reduse == true) { Opacity = 0.5f; reduse = false; }
            if (Opacity >= 1 && reduse == false) { Opacity = 1f; reduse = true; }
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Hiding happens only at draw time, so the pulse and tint continue while fire is true.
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
