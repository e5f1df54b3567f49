/*
 * Sprite button with a caption centred on its texture: pressing swaps to backOn and releasing
 * swaps back to back. SetInfo, which must run before drawing, stores the textures, caption and
 * font and measures the caption once.
 */
using System;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.XNA.UI
{
    public class StringButton : MelraRel.Android.GameFramework.Sprite.Sprite
    {
        public StringButton()
        {
            Pressed += new EventHandler<TouchEventArgs>(StringButton_Pressed);
            Released += new EventHandler<TouchEventArgs>(StringButton_Released);
        }

        void StringButton_Pressed(object sender, TouchEventArgs e)
        {
            Texture = backOn;
        }

        void StringButton_Released(object sender, TouchEventArgs e)
        {
            Texture = back;
        }

        private Texture2D back;
        private Texture2D backOn;
        public Vector2 Offset;
        private string Text;
        private SpriteFont Font;
        private Color TextColor = Color.White;
        public float StringScale = 1.0f;
        private Vector2 fontsize;
        public void SetInfo(Texture2D back, Texture2D backOn, SpriteFont font, string text, Color color)
        {
            this.back = back;
            this.backOn = backOn;
            this.Texture = back;
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            FrameSize = new Point(Texture.Width / SheetSize.X, Texture.Height / SheetSize.Y);
            TimeSpanPerFrame = TimeSpan.FromTicks(2500000);
            this.Text = text;
            this.Font = font;
            this.TextColor = color;
            // Measured at scale 1; Draw uses half of it as the origin, so StringScale grows the
            // caption around its centre.
            fontsize = this.Font.MeasureString(Text);
        }

        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
            // The caption centre is Position minus Origin, plus half the texture, plus Offset. For
            // example, a 200x80 texture at (248,616) with Offset (30,0) and zero Origin puts it at
            // (378,656).
            spriteBatch.DrawString(this.Font, Text, this.Offset + Position - this.Origin + new Vector2(Texture.Width, Texture.Height) * 0.5f, this.TextColor, 0,
                           fontsize * 0.5f, StringScale, SpriteEffects.None, 1.0f);
        }
    }
}
