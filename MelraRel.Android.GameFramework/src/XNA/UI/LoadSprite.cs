/*
 * Spinning loading indicator: Update turns it by 5 radians per second of elapsed time, and Draw
 * renders the texture rotated about its own centre at Position, so Position marks the centre of
 * the icon.
 */
using System;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework.XNA.UI
{
    public class LoadSprite : MelraRel.Android.GameFramework.Sprite.Sprite
    {
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            spriteBatch.Draw(Texture, Position,
                          null, Color.White, rotation, new Vector2(Texture.Width, Texture.Height) * 0.5f, 1.0f, SpriteEffects.None, 1.0f);
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // At 60 frames per second this is about 0.083 radians a frame.
            this.rotation += (float)elapsedTime.TotalSeconds * 5;
            base.Update(elapsedTime, totalTime);
        }
    }
}
