/*
 * A touchable text field that draws a background, an optional border, and its text with an
 * optional shadow and four-way stroke, and opens the on-screen keyboard when pressed. Setting
 * Text, Font or Background calls IfNeedChangeSize, which measures the text (cut to MaxLength) into
 * textSize and resizes the control through InitSize. Draw then uses that cached textSize to place
 * the text. CheckInput maps a touch into the control's space through the screen and layer
 * matrices, tests it against Bounds, and on a press starts Guide.BeginShowKeyboardInput with
 * SetText as the callback. SetText applies the typed text only if it passes TextFilter.
 */
using System;
using System.Linq;


using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using MelraRel.Android.GameFramework.Interface;
using MelraRel.Android.GameFramework.Input;

namespace MelraRel.Android.GameFramework.UI.Control
{
	[DataContract]
	public class InputBox : Control, IInputable
	{
		[DataMember]
		public int MaxLength { get; set; }
		
		[DataMember]
		public string Title { get; set; }
		[DataMember]
		public string Description { get; set; }

		private Boolean enabled = true;
		[DataMember]
		public string Text
		{
			set
			{
				// Only a real change stores the value, remeasures and raises TextChanged with the
				// old and new strings; assigning the same string does nothing and fires no event.
				if (text != value)
				{
					String before = text;
					text = value;
					IfNeedChangeSize();

					// 触发事件
					if (TextChanged != null)
					{
						TextChanged(this, new TextChangedEventArgs(before, text));
					}
				}
			}
			get
			{
				return text;
			}
		}

		Vector2 textSize;
		SpriteFont font;
		Texture2D background;
		Texture2D borderPoint;
		string text;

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
		
		public SpriteFont Font
		{
			set
			{
				// A null font is ignored, so the font set in the constructor can only be replaced,
				// never cleared.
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

		private Microsoft.Xna.Framework.Color borderColor = Color.Black;

		public Texture2D Background
		{
			set
			{
				// The background's size is a lower bound in IfNeedChangeSize, so changing it
				// resizes the control.
				background = value;
				IfNeedChangeSize();
			}

			get
			{
				return background;
			}
		}

		[DataMember]
		public Boolean Enabled
		{
			set
			{
				if (enabled != value)
				{
					enabled = value;
					
					// 触发事件
					if (EnabledChanged != null)
					{
						EnabledChanged(this, EventArgs.Empty);
					}
				}
			}

			get
			{
				return enabled;
			}
		}

		public Boolean Selected
		{
			get;
			private set;
		}

		[DataMember]
		public Boolean MovedDetectionDisabled
		{
			set;
			get;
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
			set;
			get;
		}
		[DataMember]
		public int PaddingRight
		{
			set;
			get;
		}
		[DataMember]
		public int PaddingTop
		{
			set;
			get;
		}
		[DataMember]
		public int PaddingBottom
		{
			set;
			get;
		}

		int borderWidth;
		[DataMember]
		public int BorderWidth
		{
			set
			{
				// Stored in 0..10, so 15 becomes 10 and -3 becomes 0; Draw only checks that it is
				// above zero and draws each edge one pixel thick.
				borderWidth = (int)MathHelper.Clamp(value, 0, 10);
			}

			get
			{
				return borderWidth;
			}
		}
		[DataMember]
		public Microsoft.Xna.Framework.Color BorderColor
		{
			set
			{
				borderColor = value;
			}

			get
			{
				return borderColor;
			}
		}

		/// <summary>
		/// A regular expression checked with Regex.IsMatch, which accepts a match anywhere in the
		/// input unless the pattern is anchored: "\d" accepts "a1b", while "^\d+$" needs digits
		/// only.
		/// </summary>
		[DataMember]
		public string TextFilter { get; set; }


		#region IInputable Members

		public event EventHandler<TouchEventArgs> Moved;
		public event EventHandler<TouchEventArgs> Pressed;
		public event EventHandler<TouchEventArgs> Released;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<EventArgs> EnabledChanged;

		#endregion

		public InputBox()
		{
			// Defaults: 120x24 box, 100 characters, and the game's default font.
			width = 120;
			height = 24;

			MaxLength = 100;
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
				spriteBatch.Draw(Background, Position, Background.Bounds, Microsoft.Xna.Framework.Color.White * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, scale, SpriteEffects.None, 0f);
			}
			if (borderWidth > 0)
			{
				// This builds a 1x1 white texture that is tinted to draw each border edge. It is
				// created once and reused on later frames.
				Texture2D tempPoint = borderPoint ?? (borderPoint = ExtensionMethods.ToTexture2D(Microsoft.Xna.Framework.Color.White, spriteBatch.GraphicsDevice, 1, 1));
				// Four strips along Bounds: the left, top, bottom and right edges.
				spriteBatch.Draw(tempPoint, new Rectangle(Bounds.Left, Bounds.Top, 1, Bounds.Height), null, borderColor * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, SpriteEffects.None, 0f);
				spriteBatch.Draw(tempPoint, new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, 1), null, borderColor * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, SpriteEffects.None, 0f);
				spriteBatch.Draw(tempPoint, new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 1), null, borderColor * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, SpriteEffects.None, 0f);
				spriteBatch.Draw(tempPoint, new Rectangle(Bounds.Right - 1, Bounds.Top, 1, Bounds.Height), null, borderColor * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, SpriteEffects.None, 0f);
			}

			if (text != null && text.Length > 0)
			{
				// check Text and Font
				if (font == null)
				{
					// The Font setter never accepts null, so this is reached only if the game's
					// default font was null at construction.
					throw (new Exception("Text and Font must be set first."));
				}

				string temp = text;
				// the string length will be reduced if it is too long, you can set it in Text assignment function
				if (temp.Length > MaxLength)
				{
					temp = temp.Substring(0, MaxLength);
				}
				// indent before outputting
				Vector2 aim = Vector2.Zero;
				// The inner area after padding; a 120x24 box with padding 4 on every side gives
				// 112x16.
				Vector2 padding = new Vector2(width - PaddingLeft - PaddingRight, height - PaddingTop - PaddingBottom);
				switch (alignment)
				{
					case AlignmentType.Left:
						// With inner height 16 and text height 10, y = (16 - 10) / 2 = 3.
						aim = new Vector2(PaddingLeft, (padding.Y - textSize.Y) / 2f);
						break;
					case AlignmentType.Center:
						aim = (padding - textSize) / 2f;
						break;
					case AlignmentType.Right:
						aim = new Vector2(padding.X - textSize.X, (padding.Y - textSize.Y) / 2f);
						break;
					case AlignmentType.TopLeft:
						aim = new Vector2(PaddingLeft, PaddingTop);
						break;
					case AlignmentType.TopMiddle:
						aim = new Vector2((padding.X - textSize.X) / 2f, PaddingTop);
						break;
					case AlignmentType.TopRight:
						aim = new Vector2(padding.X - textSize.X, PaddingTop);
						break;
					case AlignmentType.BottomLeft:
						aim = new Vector2(PaddingLeft, padding.Y - textSize.Y);
						break;
					case AlignmentType.BottomMiddle:
						aim = new Vector2((padding.X - textSize.X) / 2f, padding.Y - textSize.Y);
						break;
					case AlignmentType.BottomRight:
						aim = new Vector2(padding.X - textSize.X, padding.Y - textSize.Y);
						break;
					default:
						aim = (padding - textSize) / 2f;
						break;
				}

				if (textShadowWidth > 0)
				{
					// Sin of 45 degrees is about 0.707, so the shadow sits textShadowWidth away
					// diagonally; a width of 4 shifts it about 2.83 right and 2.83 down.
					float temp1 = (float)(textShadowWidth * Math.Sin(Math.PI / 4));
					spriteBatch.DrawString(font,
						temp,
						Position + aim + new Vector2(temp1, temp1),
						textShadowColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
				}
				// Four copies in the stroke color, shifted left, right, up and down by
				// textStrokeWidth, form an outline behind the main text.
				if (textStrokeWidth > 0)
				{
					// immitate stroke effect
					spriteBatch.DrawString(font,
						temp,
						Position + aim - new Vector2(textStrokeWidth, 0),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
					spriteBatch.DrawString(font,
						temp,
						Position + aim + new Vector2(textStrokeWidth, 0),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
					spriteBatch.DrawString(font,
						temp,
						Position + aim - new Vector2(0, textStrokeWidth),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
					spriteBatch.DrawString(font,
						temp,
						Position + aim + new Vector2(0, textStrokeWidth),
						textStrokeColor * MathHelper.Clamp(Opacity, 0f, 1f),
						rotation,
						origin,
						scale,
						SpriteEffects.None,
						0f);
				}

				// Drawn last so it covers the shadow and stroke copies.
				spriteBatch.DrawString(font, temp, Position + aim, color * MathHelper.Clamp(Opacity, 0f, 1f), rotation, origin, scale, SpriteEffects.None, 0f);
			}
		}

		/// <summary>
		/// Has no body; CheckInput keeps no touch-id state, so there is nothing to release.
		/// </summary>
		public void ReleaseTouchLocationId()
		{
		}

		public Boolean CheckInput(Vector2 position, InputType type, int touchLocationId, out Boolean cancel)
		{
			// A removed control, or a Moved event while move detection is off, reports no
			// interaction and does not cancel.
			if (beRemoved || (MovedDetectionDisabled && type == InputType.Moved))
			{
				cancel = false;
				return false;
			}

			if (!ParentMatrixDisabled)
			{
				if (Layer != null)
				{
					if (Layer.ParentMatrixDisabled)
					{
						// screen --> layer --> control
						position = Vector2.Transform(position, Matrix.Invert(Layer.TransformMatrix));
					}
					else
					{
						// layer --> screen --> control
						position = Vector2.Transform(Vector2.Transform(position, Screen.TransformMatrix), Matrix.Invert(Layer.TransformMatrix));
					}
				}
				else if (Screen != null)
				{
					position = Vector2.Transform(position, Matrix.Invert(Screen.TransformMatrix));
				}
			}
			else if (Layer != null && !Layer.ParentMatrixDisabled)
			{
				position = Vector2.Transform(position, Screen.TransformMatrix);
			}

			Boolean interactive = false;
			// Any input outside Bounds clears Selected; input inside Bounds on a disabled or
			// hidden control leaves Selected as it was and returns false.
			if (!Bounds.Contains(position.ToPoint()))
			{
				this.Selected = false;
			}
			else if (enabled && Visible)
			{
				interactive = true;

				switch (type)
				{
					case InputType.Pressed:
						this.Selected = true;
						// The keyboard opens with the current text as its default and Name as the
						// state object. Other input types inside the box still return true but
						// open nothing.
						Guide.BeginShowKeyboardInput(PlayerIndex.One, Title, Description, this.text, SetText, Name);
						break;
				}
			}

			// This control never asks to cancel further input handling.
			cancel = false;
			return interactive;
		}

		private void SetText(IAsyncResult result)
		{
			string text = Guide.EndShowKeyboardInput(result);
			// A null result leaves Text unchanged.
			if (text != null)
			{
				if (TextFilter != null && TextFilter != "")
				{
					// The pattern is compiled on each callback; text that fails the match is
					// dropped with no event.
					Regex regex = new Regex(TextFilter);
					if (regex.IsMatch(text))
					{
						Text = text;
					}
				}
				else
				{
					Text = text;
				}
			}
		}

		/// <summary>
		/// Size is the larger of the measured text and the background. With AutoResize it fits
		/// exactly; otherwise it only grows. Text 80x20 and background 100x16 give 100x20 with
		/// AutoResize; at the 120x24 default without it, the size stays 120x24.
		/// </summary>
		private void IfNeedChangeSize()
		{
			if (font != null)
			{
				string temp = text ?? string.Empty;
				// the string length will be reduced if it is too long, you can set it in Text assignment function
				if (temp.Length > MaxLength)
				{
					temp = temp.Substring(0, MaxLength);
				}
				textSize = font.MeasureString(temp);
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
