/*
 * A tappable text box sprite: releasing it opens the XNA Guide keyboard input, preloaded with the
 * current text. The dialog's callback passes the entry through setText and then hands the accepted
 * text to the action given to the constructor. setText can check the entry against a regex, cuts
 * it to StringMaxWidth characters plus "...", and wraps it into lines that fit the texture frame,
 * storing the result in DrawText for Draw. setInfo has to run before anything is drawn or edited,
 * since it supplies the texture, frame size and font those steps measure with.
 */
using System;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.UI;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.GamerServices;
namespace MelraRel.Android.GameFramework.XNA.UI
{
    public class InputLabel : MelraRel.Android.GameFramework.Sprite.Sprite
    {
        public Color StringColor = Color.Black;
        /// <summary>
        /// Text is the accepted full text passed to the action; DrawText is the cut and wrapped
        /// copy that is drawn.
        /// </summary>
        private string Text;
        public int? StringMaxWidth;
        public Vector2 StringOrigin;
        public Vector2 OffsetText;
        private Action<string> action;
        public string TextFilter;
        private string DrawText;
        /// <summary>
        /// Drawing offset and origin derived from OffsetText by setAlignmentType; they stay zero
        /// for alignments other than TopLeft.
        /// </summary>
        private Vector2 offsetText;
        private Vector2 origionText;
        private AlignmentType alignmentType;
        private SpriteFont Font;
        public InputLabel(Action<string> action)
        {
            this.action = action;
            this.Released += InputLabel_Released;
        }
        public void setInfo(Texture2D image, SpriteFont font, AlignmentType alignmentType, string text)
        {
            this.alignmentType = alignmentType;
            this.Texture = image;
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            FrameSize = new Point(Texture.Width / SheetSize.X, Texture.Height / SheetSize.Y);
            this.Font = font;
            // Text is set before setText so that, if TextFilter rejects the initial text, Text
            // still holds it rather than staying null.
            DrawText = Text = text;
            setText(text);
        }

        private void setAlignmentType()
        {
            Vector2 size = this.Font.MeasureString(DrawText);
            switch (this.alignmentType)
            {
                case AlignmentType.TopLeft:
                    offsetText = OffsetText - Origin;
                    origionText = Vector2.Zero;
                    break;
                default:
                    break;
            }
        }

        void InputLabel_Released(object sender, TouchEventArgs e)
        {
            // A new keyboard request is started only when the guide is not already showing.
            if (!Guide.IsVisible)
                Guide.BeginShowKeyboardInput(PlayerIndex.One, "", "", Text, new AsyncCallback(changeText), null);
        }

        void setText(string tempText)
        {
            if (!string.IsNullOrEmpty(tempText))
            {
                if (!string.IsNullOrEmpty(TextFilter))
                {

                    // When the entry does not match the filter, Text keeps its previous value, and
                    // that value is cut and wrapped again.
                    Regex reg = new Regex(TextFilter);
                    if (reg.IsMatch(tempText))
                    {
                        Text = tempText;
                    }
                }
                else
                {
                    Text = tempText;
                }
                string cutString = Text;
                if (StringMaxWidth != null)
                {
                    cutString = K8GetStrLength(Text, StringMaxWidth.Value, "...");
                }
                DrawText = toLineString(cutString);
            }
            else
            {
                Text = "";
                DrawText = "";
            }
            setAlignmentType();
        }

        void changeText(IAsyncResult result)
        {
            string text = Guide.EndShowKeyboardInput(result);
            // A null result, as when the input is dismissed, leaves the text unchanged and skips
            // the action.
            if (text != null)
            {
                setText(text);
                if (action != null)
                {
                    action(Text);
                }
            }
        }


        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
            if (!string.IsNullOrEmpty(Text))
            {
                spriteBatch.DrawString(this.Font, DrawText, Position + offsetText, StringColor, 0, origionText,
                                   1, SpriteEffects.None, 1.0f);
            }
        }
        /// <summary>
        /// Wraps by adding characters while the measured line stays narrower than the frame width
        /// minus the inset on both sides; otherwise it starts a new line with that character. For
        /// example, a 200-pixel frame with OffsetText.X of 10 allows lines under 180 pixels. Empty
        /// input returns an empty string.
        /// </summary>
        private string toLineString(string str)
        {
            Vector2 lengthVector = this.Font.MeasureString(Text);
            char[] chars = str.ToCharArray();
            string temp = "";
            string set = "";
            for (int i = 0; i < chars.Length; i++)
            {
                if (this.Font.MeasureString(temp + chars[i]).X < FrameSize.X - 2 * OffsetText.X)
                {
                    temp += chars[i];
                    if (i == chars.Length - 1)
                    {
                        set += temp;
                    }
                }
                else
                {
                    set += temp;
                    temp = "\n" + chars[i];
                    if (i == chars.Length - 1)
                    {
                        set += temp;
                    }
                }
            }
            return set;
        }
        /// <summary>
        /// Cuts by character count, not pixel width: with len 115, a 120-character string becomes
        /// its first 115 characters plus the suffix.
        /// </summary>
        string K8GetStrLength(string str, int len, string normal)
        {
            string _value = string.Empty;
            int slen = str.Length;
            int blen = str.Length;
            if (slen > len)
            {
                _value = str.Substring(0, len) + normal;
            }
            else
            {
                _value = str;
            }
            return _value;
        }
    }

}
