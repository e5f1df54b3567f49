/*
 * Draws a non-negative integer using digit images cut from one texture strip of ten equal cells,
 * with digit n taken from cell n of the first row. Setting Texture fixes the cell size; Update
 * turns Numbers into source rectangles and an alignment offset; Draw places one cell per digit,
 * stepping by Margin. Texture must be set, and Update called after any change to Numbers, Margin
 * or Orgin, before drawing. With frontToEnd the digits run from Position in reading order;
 * otherwise the units digit comes first and higher digits step backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace Bubble.Class
{
    public class ImageNumbers
    {
        int Width;
        int Height;
        Texture2D texture;
        private bool frontToEnd;

        public float Scale { get; set; }

        public Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                // Cell width is a tenth of the texture width; for example, a 300-pixel strip gives
                // 30-pixel digits.
                Width = texture.Width / ColumnCount;
                Height = texture.Height;
            }
        }
        private List<Rectangle> SourceRectangleList = new List<Rectangle>();
        private int ColumnCount = 10;
        private int RowIndex = 1;
        public Vector2 Orgin { get; set; }

        public Vector2 Offset { get; set; }
        public int Numbers { get; set; }
        public Vector2 Margin { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public Vector2 Position { get; set; }
        public float Alpha = 1.0f;
        public ImageNumbers(bool frontToEnd)
        {
            this.frontToEnd = frontToEnd;
        }

        public void Update()
        {
            SourceRectangleList.Clear();
            String stringNumbers = Numbers.ToString();
            // A negative value yields no rectangles, so nothing is drawn.
            if (Numbers >= 0)
            {
                if (!frontToEnd)
                {
                    // Reverse order: for 305 the list becomes 5, 0, 3.
                    for (int i = stringNumbers.Length - 1; i >= 0; i--)
                    {
                        int num = Convert.ToInt32(stringNumbers.Substring(i, 1));
                        Rectangle sourceRectagle = new Rectangle(num * Width, (RowIndex - 1) * Height, Width, Height);
                        SourceRectangleList.Add(sourceRectagle);
                    }

                }
                else
                {
                    for (int i = 0; i < stringNumbers.Length; i++)
                    {
                        int num = Convert.ToInt32(stringNumbers.Substring(i, 1));
                        Rectangle sourceRectagle = new Rectangle(num * Width, (RowIndex - 1) * Height, Width, Height);
                        SourceRectangleList.Add(sourceRectagle);
                    }
                }
            }
            // The block size is Margin.X times the digit count by the cell height plus Margin.Y,
            // and Orgin scales it into Offset. For example, 3 digits, Margin (20,0), Height 30 and
            // Orgin (0.5,0.5) give a size of (60,30) and an Offset of (30,15).
            Vector2 realSize = new Vector2(Margin.X * SourceRectangleList.Count, Height + Margin.Y);
            Offset = new Vector2(realSize.X * Orgin.X, realSize.Y * Orgin.Y);
        }

        public void Draw(AESpriteBatch batch)
        {
            if (frontToEnd)
            {
                int i = 0;
                foreach (Rectangle SourceRectangle in SourceRectangleList)
                {
                    // Each digit is drawn around its cell centre with Scale and tinted by Alpha;
                    // Offset is subtracted here but added in the reversed branch.
                    batch.Draw(Texture, Position + i * Margin - Offset, SourceRectangle, Color.White* Alpha, 0, new Vector2(Width / 2, Height / 2), Scale, SpriteEffects.None, 1);
                    i++;
                }
            }
            else
            {
                for (int i = SourceRectangleList.Count - 1; i >= 0; i--)
                {
                    batch.Draw(Texture, Position - i * Margin + Offset, SourceRectangleList[i], Color.White* Alpha, 0, new Vector2(Width / 2, Height / 2), Scale, SpriteEffects.None, 1);
                }
            }
        }


    }

}
