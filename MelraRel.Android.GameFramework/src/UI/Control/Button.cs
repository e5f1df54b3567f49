/*
 * A touch-driven button that draws an optional background texture and a text label, and raises
 * events as touches press it, move over it and release it. Setting Text, Font or Background
 * remeasures the label and resizes the control through IfNeedChangeSize, and Draw then uses that
 * measured size to place the text. CheckInput maps a position into the control's space, hit-tests
 * it and remembers which touch id pressed the button. The Selected flag that CheckInput sets is
 * what makes Draw show the pressed background.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.XNA.Graphics;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.UI.Control
{
	[DataContract]
	public class Button : Control, IInputable, IDrawable
	{
		/// <summary>
		/// Measured size of the current text in the current font; IfNeedChangeSize keeps it current
		/// and Draw uses it for alignment.
		/// </summary>
		Vector2 textSize;
		SpriteFont font;
		/// <summary>
		/// Id of the touch that pressed the button, or -1 for none; a touch outside the bounds
		/// releases the button only when its id matches this one.
		/// </summary>
		int touchLocationId = -1;
		bool enabled = true;
		Texture2D background = null;
		string text = null;
		Color color = Color.Black;
		Color textStrokeColor;
		float textStrokeWidth = 0;
		Color textShadowColor;
		float textShadowWidth = 0;
		AlignmentType alignment;

		public event EventHandler<TouchEventArgs> Moved;
		public event EventHandler<TouchEventArgs> Pressed;
		public event EventHandler<TouchEventArgs> Released;
		public event EventHandler<EventArgs> EnabledChanged;

		[DataMember]
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				IfNeedChangeSize();
			}
		}
		[DataMember]
		public AlignmentType Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}
		/// <summary>
		/// Write-only shortcut that sets all four paddings to the same value.
		/// </summary>
		public int Padding
		{
			set
			{
				this.PaddingLeft = value;
				this.PaddingRight = value;
				this.PaddingTop = value;
				this.PaddingBottom = value;
			}
		}
		[DataMember]
		public int PaddingLeft { get; set; }
		[DataMember]
		public int PaddingRight { get; set; }
		[DataMember]
		public int PaddingTop { get; set; }
		[DataMember]
		public int PaddingBottom { get; set; }
		[DataMember]
		public Color TextStrokeColor
		{
			get { return textStrokeColor; }
			set { textStrokeColor = value; }
		}
		[DataMember]
		public float TextStrokeWidth
		{
			get { return textStrokeWidth; }
			set { textStrokeWidth = value; }
		}
		[DataMember]
		public Color TextShadowColor
		{
			get { return textShadowColor; }
			set { textShadowColor = value; }
		}
		[DataMember]
		public float TextShadowWidth
		{
			get { return textShadowWidth; }
			set { textShadowWidth = value; }
		}
		public SpriteFont Font
		{
			get { return font; }
			set
			{
				// A null font is ignored, so the previous font and its measured text size stay in
				// use.
				if (value != null)
				{
					font = value;
					IfNeedChangeSize();
				}
			}
		}
		[DataMember]
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		public Texture2D Background
		{
			get { return background; }
			set
			{
				background = value;
				IfNeedChangeSize();
			}
		}
		public Texture2D BackgroundOn
		{
			get;
			set;
		}
		[DataMember]
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				// EnabledChanged fires only on a real change; assigning the current value raises
				// nothing.
				if (this.enabled != value)
				{
					this.enabled = value;

					if (this.EnabledChanged != null)
						this.EnabledChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// When not Rectangle.Empty, CheckInput uses this rectangle as the hit area instead of
		/// Bounds.
		/// </summary>
		[DataMember]
		public Rectangle ClickBounds
		{
			get;
			set;
		}
		public bool Selected { get; set; }
		/// <summary>
		/// When true, CheckInput drops Moved input before any hit test, so moves raise no Moved
		/// event and cannot release the button by dragging off it.
		/// </summary>
		[DataMember]
		public bool MovedDetectionDisabled { get; set; }

		public Button()
		{
			// The text is still null here, so textSize stays at zero until Text is set.
			this.font = AEGame.Instance.DefaultFont;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
		}

		public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
		{
			// Drawn only while Selected; otherwise the normal Background is used. The source
			// rectangle is taken from Background when it is set, else from BackgroundOn, so
			// BackgroundOn is expected to share the size of Background.
			if (this.Selected && this.BackgroundOn != null)
				spriteBatch.Draw(this.BackgroundOn, this.PositionForIOS.ToRectangle((int)(width * scale), (int)(height * scale)), (background ?? this.BackgroundOn).Bounds, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, SpriteEffects.None, 0);
			else if (this.Background != null)
				spriteBatch.Draw(this.Background, this.PositionForIOS.ToRectangle((int)(width * scale), (int)(height * scale)), background.Bounds, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, SpriteEffects.None, 0);

			if (!string.IsNullOrEmpty(this.text) && this.font != null)
			{
				Vector2 textPosition = Vector2.Zero;
				// Space left inside the paddings, for example width 200 with PaddingLeft and
				// PaddingRight of 10 gives area.X 180, and a 60-wide label aligned Right then
				// starts at x 120.
				Vector2 area = new Vector2(this.width - this.PaddingLeft - this.PaddingRight, this.height - this.PaddingTop - this.PaddingBottom);
				switch (this.alignment)
				{
					case AlignmentType.Left:
						textPosition = new Vector2(this.PaddingLeft, (area.Y - this.textSize.Y) / 2);
						break;
					case AlignmentType.Right:
						textPosition = new Vector2(area.X - this.textSize.X, (area.Y - this.textSize.Y) / 2);
						break;
					case AlignmentType.TopLeft:
						textPosition = new Vector2(this.PaddingLeft, this.PaddingTop);
						break;
					case AlignmentType.TopMiddle:
						textPosition = new Vector2((area.X - this.textSize.X) / 2, this.PaddingTop);
						break;
					case AlignmentType.TopRight:
						textPosition = new Vector2(area.X - this.textSize.X, this.PaddingTop);
						break;
					case AlignmentType.BottomLeft:
						textPosition = new Vector2(this.PaddingLeft, area.Y - this.textSize.Y);
						break;
					case AlignmentType.BottomMiddle:
						textPosition = new Vector2((area.X - this.textSize.X) / 2, area.Y - this.textSize.Y);
						break;
					case AlignmentType.BottomRight:
						textPosition = new Vector2(area.X - this.textSize.X, area.Y - this.textSize.Y);
						break;
					// Centers on both axes: height 50 with PaddingTop and PaddingBottom of 5 gives
					// area.Y 40, and a label 20 high lands at y 10.
					default:
						textPosition = (area - this.textSize) / 2;
						break;
				}
				if (textShadowWidth > 0)
				{
					// Splits the shadow offset evenly across x and y so its diagonal length equals
					// textShadowWidth; a width of 4 gives about 2.83 on each axis.
					float len = (float)(textShadowWidth * Math.Sin(Math.PI / 4));
					spriteBatch.DrawString(this.font, this.text, this.Position + textPosition + new Vector2(len, len), textShadowColor * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
				}
				// The outline is four copies shifted left, right, up and down by textStrokeWidth,
				// drawn after the shadow so they cover it.
				if (textStrokeWidth > 0)
				{
					spriteBatch.DrawString(this.font, this.text, this.Position + textPosition - new Vector2(textStrokeWidth, 0), textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.font, this.text, this.Position + textPosition + new Vector2(textStrokeWidth, 0), textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.font, this.text, this.Position + textPosition - new Vector2(0, textStrokeWidth), textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.font, this.text, this.Position + textPosition + new Vector2(0, textStrokeWidth), textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
				}
				// The main text is drawn last so it sits on top of the shadow and the outline.
				spriteBatch.DrawString(this.font, this.text, this.Position + textPosition, this.color * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
			}
		}

		/// <summary>
		/// Forgets the tracked touch so a later touch outside the bounds with that id no longer
		/// fires Released; Selected is left as it is.
		/// </summary>
		public void ReleaseTouchLocationId()
		{
			this.touchLocationId = -1;
		}

		public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
		{
			// Removed buttons ignore all input, and when MovedDetectionDisabled is set they ignore
			// moves; && binds tighter than || here.
			if (this.beRemoved || this.MovedDetectionDisabled && type == InputType.Moved)
			{
				cancel = false;
				return false;
			}

			// Converts the position into the space the bounds use, via the layer's inverse matrix
			// when there is a layer or the screen's inverse matrix otherwise.
			if(!this.ParentMatrixDisabled)
			{
				if(this.Layer!=null)
					position = Vector2.Transform(Vector2.Transform(position, Screen.TransformMatrix), Matrix.Invert(this.Layer.TransformMatrix));
				else if(this.Screen!=null)
					position = Vector2.Transform(position, Matrix.Invert(this.Screen.TransformMatrix));
			}
			else if(this.Layer != null && !this.Layer.ParentMatrixDisabled)
				position = Vector2.Transform(position, Screen.TransformMatrix);

			bool res = false;
			// Handlers may set Cancel on these args, and that value is passed back through cancel.
			var args = new TouchEventArgs(position);
			Rectangle myBounds = this.Bounds;
			if (this.ClickBounds != Rectangle.Empty)
				myBounds = this.ClickBounds;

			// A touch outside the bounds with the same id as the press counts as a release, so
			// dragging a finger off the button releases it; the result is still false.
			if (!myBounds.Contains(position.ToPoint()))
			{
				if (this.enabled && Visible && this.Selected && this.touchLocationId == touchLocationId)
				{
					this.touchLocationId = -1;
					this.Selected = false;
					if (this.Released != null)
						this.Released(this, args);
				}
			}
			else if (this.enabled && Visible)
			{
				// True means the input landed on an enabled, visible button, for moves as well as
				// presses and releases.
				res = true;
				switch (type)
				{
					case InputType.Moved:
						if (this.Moved != null)
							this.Moved(this, args);
						break;
					case InputType.Pressed:
						this.touchLocationId = touchLocationId;
						this.Selected = true;
						if (this.Pressed != null)
							this.Pressed(this, args);
						break;
					case InputType.Released:
						this.touchLocationId = -1;
						this.Selected = false;
						if (this.Released != null)
							this.Released(this, args);
						break;
				}
			}
			cancel = args.Cancel;
			return res;
		}

		/// <summary>
		/// With AutoResize the control is sized to fit the larger of text and background; otherwise
		/// it only grows. Example: text 80x20, background 100x40 and current size 150x30 give
		/// InitSize(150, 40).
		/// </summary>
		void IfNeedChangeSize()
		{
			if (this.font != null)
			{
				// A null text is measured as the empty string; with no font the previous textSize
				// is kept.
				this.textSize = this.font.MeasureString(this.text ?? string.Empty);
			}

			int w = (int)this.textSize.X;
			int h = (int)this.textSize.Y;
			if (this.background != null)
			{
				w = Math.Max(w, this.background.Width);
				h = Math.Max(h, this.background.Height);
			}
			if (this.AutoResize)
			{
				this.InitSize(w, h);
			}
			else
			{
				this.InitSize(Math.Max(w, this.width), Math.Max(h, this.height));
			}
		}
	}
}
