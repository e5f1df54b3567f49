/*
 * A text-only display control that draws an optional stretched background and its text with an
 * optional shadow and four-way stroke, with no input handling. Setting Text, Font or Background
 * calls IfNeedChangeSize, which measures the whole text into textSize and resizes the control
 * through InitSize. Draw uses that cached size and the paddings to place the text at
 * PositionForIOS.
 */
using System;
using System.Linq;

using System.Runtime.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework.UI.Control
{
	[DataContract]
	public class Label : Control
	{
		Vector2 textSize;
		SpriteFont font;
		Texture2D background;
		string text;

		[DataMember]
		public string Text
		{
			set
			{
				// There is no equality check and no change event; every assignment remeasures and
				// may resize.
				text = value;
				IfNeedChangeSize();
			}

			get
			{
				return text;
			}
		}

		public SpriteFont Font
		{
			set
			{
				// A null font is ignored, so the default font can only be replaced.
				if (value != null)
				{
					font = value;
					IfNeedChangeSize();
				}
			}

			get
			{
				return font;
			}
		}

		private Microsoft.Xna.Framework.Color color = Color.Black;
		[DataMember]
		public Microsoft.Xna.Framework.Color Color
		{
			set
			{
				color = value;
			}
			get
			{
				return color;
			}
		}

		Microsoft.Xna.Framework.Color textStrokeColor;
		[DataMember]
		public Microsoft.Xna.Framework.Color TextStrokeColor
		{
			set
			{
				textStrokeColor = value;
			}

			get
			{
				return textStrokeColor;
			}
		}

		float textStrokeWidth;
		[DataMember]
		public float TextStrokeWidth
		{
			set
			{
				textStrokeWidth = value;
			}

			get
			{
				return textStrokeWidth;
			}
		}

		Microsoft.Xna.Framework.Color textShadowColor;
		[DataMember]
		public Microsoft.Xna.Framework.Color TextShadowColor
		{
			set
			{
				textShadowColor = value;
			}

			get
			{
				return textShadowColor;
			}
		}

		float textShadowWidth;
		[DataMember]
		public float TextShadowWidth
		{
			set
			{
				textShadowWidth = value;
			}

			get
			{
				return textShadowWidth;
			}
		}

		public Texture2D Background
		{
			set
			{
				background = value;
				IfNeedChangeSize();
			}

			get
			{
				return background;
			}
		}

		AlignmentType alignment;
		[DataMember]
		public AlignmentType Alignment
		{
			set
			{
				alignment = value;
			}

			get
			{
				return alignment;
			}
		}

		// NOTICE: write !!
		public int Padding
		{
			// Write-only shortcut that sets all four paddings to one value.
			set
			{
				PaddingLeft = value;
				PaddingRight = value;
				PaddingTop = value;
				PaddingBottom = value;
			}
		}
		[DataMember]
		public int PaddingLeft
		{
			get;
			set;
		}
		[DataMember]
		public int PaddingRight
		{
			get;
			set;
		}
		[DataMember]
		public int PaddingTop
		{
			get;
			set;
		}
		[DataMember]
		public int PaddingBottom
		{
			get;
			set;
		}

		public Label()
		{
			// Only the font is set here; the starting size comes from the base control.
			font = AEGame.Instance.DefaultFont;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
		}

		public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (Background != null)
			{
                // The background is stretched to width*scale by height*scale at PositionForIOS
                // instead of being drawn at its own size.
                spriteBatch.Draw(Background, PositionForIOS.ToRectangle((int)(width * scale), (int)(height * scale)), Background.Bounds, Microsoft.Xna.Framework.Color.White * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, SpriteEffects.None, 0f);
			}

			// A missing font skips the text silently.
			if (text != null && text.Length > 0 && font != null)
			{
				// The size left after padding. Every alignment places the text inside it, offset by
				// PaddingLeft and PaddingTop, so Right and Bottom line up against the far padding edge.
				Vector2 panding = new Vector2(width - PaddingLeft - PaddingRight, height - PaddingTop - PaddingBottom);
				Vector2 aim = Vector2.Zero;
				switch (alignment)
				{
					case AlignmentType.Left:
						// Height 24, padding 4 and text height 10 give y = 4 + (16 - 10) / 2 = 7.
						aim = new Vector2(PaddingLeft, PaddingTop + (panding.Y - textSize.Y) / 2f);
						break;
					case AlignmentType.Center:
						aim = new Vector2(PaddingLeft, PaddingTop) + (panding - textSize) / 2f;
						break;
					case AlignmentType.Right:
						// Width 120, padding 4 and text width 50 give x = 4 + 112 - 50 = 66, so
						// the text ends 4 pixels from the right edge.
						aim = new Vector2(PaddingLeft + panding.X - textSize.X, PaddingTop + (panding.Y - textSize.Y) / 2f);
						break;
					case AlignmentType.TopLeft:
						aim = new Vector2(PaddingLeft, PaddingTop);
						break;
					case AlignmentType.TopMiddle:
						aim = new Vector2(PaddingLeft + (panding.X - textSize.X) / 2f, PaddingTop);
						break;
					case AlignmentType.TopRight:
						aim = new Vector2(PaddingLeft + panding.X - textSize.X, PaddingTop);
						break;
					case AlignmentType.BottomLeft:
						aim = new Vector2(PaddingLeft, PaddingTop + panding.Y - textSize.Y);
						break;
					case AlignmentType.BottomMiddle:
						aim = new Vector2(PaddingLeft + (panding.X - textSize.X) / 2f, PaddingTop + panding.Y - textSize.Y);
						break;
					case AlignmentType.BottomRight:
						aim = new Vector2(PaddingLeft + panding.X - textSize.X, PaddingTop + panding.Y - textSize.Y);
						break;
					default:
						aim = new Vector2(PaddingLeft, PaddingTop) + (panding - textSize) / 2f;
						break;
				}

				if (textShadowWidth > 0)
				{
					// Sin of 45 degrees is about 0.707, so a shadow width of 4 shifts the shadow
					// about 2.83 right and 2.83 down.
					float temp = (float)(textShadowWidth * Math.Sin(Math.PI / 4));
                    spriteBatch.DrawString(font,
					    text,
					    PositionForIOS + aim + new Vector2(temp, temp),
					    textShadowColor * MathHelper.Clamp(Opacity, 0f, 1f),
					    rotation,
					    origin,
					    scale,
					    SpriteEffects.None,
					    0f);
				}
				// Four copies shifted left, right, up and down by textStrokeWidth form the outline
				// behind the main text.
				if (textStrokeWidth > 0)
				{
					// immitate stroke effect
                    spriteBatch.DrawString(font,
						text,
                        PositionForIOS + aim - new Vector2(textStrokeWidth, 0),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
                    spriteBatch.DrawString(font,
						text,
                        PositionForIOS + aim + new Vector2(textStrokeWidth, 0),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
                    spriteBatch.DrawString(font,
						text,
                        PositionForIOS + aim - new Vector2(0, textStrokeWidth),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
                    spriteBatch.DrawString(font,
						text,
                        PositionForIOS + aim + new Vector2(0, textStrokeWidth),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
				}

                // Drawn last so it covers the shadow and stroke copies.
                spriteBatch.DrawString(font, text, PositionForIOS + aim, color * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, scale, SpriteEffects.None, 0f);
			}
		}

		/// <summary>
		/// The full text is measured with no length limit. The size is the larger of text and
		/// background: exact under AutoResize, otherwise grow-only.
		/// </summary>
		private void IfNeedChangeSize()
		{
			if (font != null)
			{
				textSize = font.MeasureString(text ?? string.Empty);
			}

			// With no font, the last measured textSize is reused.
			int tempWidth = (int)textSize.X;
			int tempHeight = (int)textSize.Y;
			if (background != null)
			{
				tempWidth = Math.Max(tempWidth, background.Width);
				tempHeight = Math.Max(tempHeight, background.Height);
			}

			if (AutoResize)
			{
				InitSize(tempWidth, tempHeight);
			}
			else
			{
				InitSize(Math.Max(tempWidth, width), Math.Max(tempHeight, height));
			}
		}
	}
}
