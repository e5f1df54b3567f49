/*
 * Draws a non-negative integer as a row of glyphs cut from one horizontal strip texture of eleven
 * equal cells, optionally preceded by the first cell as a prefix mark. Setting Texture fixes the
 * cell size, Update turns Numbers into source rectangles, and Draw places them Margin apart
 * starting at Position. Update must therefore run after any change to Numbers or Texture and
 * before Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MelraRel.Android.GameFramework.XNA.Graphics;

namespace Bubble.Class
{
    public class ImageNumbersWithAdd
    {
        public Texture2D Texture {
            get { return texture; }
            set { 
                texture =value;
                // Width is one eleventh of the strip; for example, a 330-pixel strip gives
                // 30-pixel cells. Height is the whole texture height.
                Width=texture.Width/ColumnCount;
                Height=texture.Height;
            }
        }
        private int Width;
        private int Height;
        private Texture2D texture;
        public int Numbers { get; set; }
        private List<Rectangle> SourceRectangleList = new List<Rectangle>();
        public Vector2 Margin { get; set; }
        public Vector2 Position { get; set; }
        public float Scale { get; set; }
        
        private int ColumnCount = 11;
        private int RowIndex = 1;
        public float Alpha = 1;
        
        private bool haveX = true;

        public ImageNumbersWithAdd()
        {
        }

        public ImageNumbersWithAdd(bool have)
        {
            haveX = have;
        }
        
        public void Update()
        {
           SourceRectangleList.Clear();
           if (haveX)
           {
               SourceRectangleList.Add(new Rectangle(0, (RowIndex - 1) * Height, Width, Height));
           }
            string n = this.Numbers.ToString();
            for (int i = 0; i < n.Length; i++)
            {
                // Digit d maps to cell d + 1 because cell 0 holds the prefix, so 305 yields cells
                // 4, 1 and 6. A minus sign from a negative value cannot be converted and makes
                // Convert.ToInt32 throw.
                int index = Convert.ToInt32(n.Substring(i, 1)) + 1;
                Rectangle rect = new Rectangle(index * Width, (RowIndex - 1) * Height, Width, Height);
                SourceRectangleList.Add(rect);

            }
        }

        public void Draw(AESpriteBatch batch)
        {
            int i = 0;
            foreach (Rectangle rect in SourceRectangleList)
            {
                // Glyph i is centred at Position + i * Margin, so Margin sets both the spacing and
                // the direction of the row.
                batch.Draw(Texture, Position + i * Margin, rect, Color.White * Alpha, 0.0f, new Vector2(Width / 2, Height / 2), Scale, SpriteEffects.None, 1.0f);
                i++;
            }
        }
    }
}
