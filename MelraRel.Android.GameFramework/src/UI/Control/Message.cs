/*
 * A timed on-screen message that appears, plays an entrance transition, holds, plays an exit
 * transition, and then removes and disposes itself. InternalUpdate works as a small state machine:
 * the phase is whichever elapsed counter is still within its duration, and that phase's 0-to-1
 * progress drives the animations selected by the MessageAnimation flags. Draw renders the
 * background, then an optional shadow, then stroke copies, then the text, placed by alignment
 * inside the padded area. Setting Text, Font or Background re-measures the text and resizes the
 * control through IfNeedChangeSize.
 */
namespace MelraRel.Android.GameFramework.UI.Control
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using System.Xml.Serialization;
	using System.Linq;
	using Interface;
	using IUpdateable = MelraRel.Android.GameFramework.Interface.IUpdateable;
	using XNA.Graphics;
	using System.Runtime.Serialization;
	
	/// <summary>
	/// Only members marked DataMember are serialized, so Font, Background and the write-only
	/// Padding are not.
	/// </summary>
	[DataContract]
	public class Message : Control, IUpdateable
	{
		public event EventHandler<EventArgs> EnabledChanged;
		public event EventHandler<EventArgs> Begin;
		public event EventHandler<EventArgs> End;
		public event EventHandler<EventArgs> CustomUpdate;
		
		/// <summary>
		/// When false, InternalUpdate does nothing, so the timeline freezes in its current phase.
		/// </summary>
		private bool enabled = true;
		private Vector2 textSize;
		private Color color = Color.Black;
		private SpriteFont font;
		private Texture2D background;
		private string text;
		private Color textStrokeColor;
		private float textStrokeWidth = 0;
		private Color textShadowColor;
		private float textShadowWidth = 0;
		
		/// <summary>
		/// Durations are TimeSpans, but the elapsed counters are doubles in milliseconds. Nothing
		/// in this class resets the counters, so the lifecycle runs through once.
		/// </summary>
		private TimeSpan transitionOnTime = TimeSpan.Zero;
		private double transitionOnTimeElapsed = 0;
		private TimeSpan stayTime = TimeSpan.FromMilliseconds(1000);
		private double stayTimeElapsed = 0;
		private TimeSpan transitionOffTime = TimeSpan.Zero;
		private double transitionOffTimeElapsed = 0;
			
		/// <summary>
		/// Captured on the first tick. Slide animations move between this resting point and a
		/// parent edge or the zero axis.
		/// </summary>
		private Vector2 stayPosition;
		/// <summary>
		/// Current Y of the vertical bob in the stay phase. It starts at the resting Y.
		/// </summary>
		private float lastPositionY = 0;
		/// <summary>
		/// Direction signs: +1 grows the scale or moves down, -1 shrinks it or moves up. They flip
		/// when a clamp bound is reached.
		/// </summary>
		private float breathType = 1;
		private float floatType = 1;
		
		private MessageAnimation animation = MessageAnimation.Static;
		private AlignmentType alignment;
		
		public Message()
		{
			// Hidden until the first update tick of the entrance phase makes it visible.
			Visible = false;
			// Requires AEGame.Instance to exist before any Message is constructed.
			font = AEGame.Instance.DefaultFont;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
		}
		
		public void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (beRemoved)
				return;
				
			if (enabled)
			{
				// The slide flags read parent.Width and parent.Height, so they need Parent to be
				// an Element.
				Element parent = Parent as Element;
				float progress = 0;
				// Each phase runs while its elapsed time is <= its duration, so a phase gets one
				// extra tick at the boundary; with a zero duration it still runs exactly one tick,
				// at full progress.
				if (transitionOnTimeElapsed <= transitionOnTime.TotalMilliseconds)
				{
					// Example: with TransitionOnTime of 500 ms and 250 ms elapsed, progress is
					// 0.5.
					progress = transitionOnTime > TimeSpan.Zero ? Convert.ToSingle(transitionOnTimeElapsed / transitionOnTime.TotalMilliseconds) : 1;
					
					// The counter is still 0 only on the first tick, because time is added after
					// the phase's work. Begin is raised here.
					if (transitionOnTimeElapsed == 0)
					{
						Visible = true;
						stayPosition = Position;
						lastPositionY = Position.Y;
						if (Begin != null)
							Begin(this, EventArgs.Empty);
					}
					
					if (animation != MessageAnimation.None)
					{
						if ((animation & MessageAnimation.Fade) == MessageAnimation.Fade)
							Opacity = progress;
						
						// Enters from X = 0. With a resting X of 200 and progress 0.25, X is 50.
						if ((animation & MessageAnimation.LeftToRight) == MessageAnimation.LeftToRight)
							Position = new Vector2(stayPosition.X * progress, Position.Y);
						
						// Enters from the parent's right edge. With a parent width of 800, a
						// resting X of 200 and progress 0.5, X is 200 + 600 × 0.5 = 500.
						if ((animation & MessageAnimation.RightToLeft) == MessageAnimation.RightToLeft)
							Position = new Vector2(stayPosition.X + (parent.Width - stayPosition.X) * (1 - progress), Position.Y);
						
						if ((animation & MessageAnimation.TopToBottom) == MessageAnimation.TopToBottom)
							Position = new Vector2(Position.X, stayPosition.Y * progress);
						
						if ((animation & MessageAnimation.BottomToTop) == MessageAnimation.BottomToTop)
							Position = new Vector2(Position.X, stayPosition.Y + (parent.Height - stayPosition.Y) * (1 - progress));
							
						// Static is checked after the slides, so combining it with a slide flag
						// pins the control to its resting point.
						if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
							Position = stayPosition;
							
						if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
						{
							// Scale moves 0.2 per 0.5 s, so crossing the 0.8 to 1.2 range takes
							// one second; a 16 ms tick adds 0.0064. The offset keeps the scaled
							// box centered on the resting box: at scale 1.2 and width 100, X
							// shifts by -10.
							scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
							Position = new Vector2(stayPosition.X + (1 - scale) * width / 2, stayPosition.Y + (1 - scale) * height / 2);
							
							// Clamp returns the bound itself, so these exact comparisons catch the
							// turning points.
							if (scale == 0.8f) breathType = 1;
							else if (scale == 1.2f) breathType = -1;
						}
					}
					
					// Time is added after this tick's work, so the first tick always computes
					// progress 0.
					transitionOnTimeElapsed += elapsedTime.TotalMilliseconds;
				}
				else if (stayTimeElapsed <= stayTime.TotalMilliseconds)
				{
					if (animation != MessageAnimation.None)
					{
						if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
							Position = stayPosition;
							
						if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
						{
							scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
							Position = new Vector2(stayPosition.X + (1 - scale) * width / 2, stayPosition.Y + (1 - scale) * height / 2);
							
							if (scale == 0.8f) breathType = 1;
							else if (scale == 1.2f) breathType = -1;
							
							// The bob amplitude is 40% of the height, travelled per 0.5 s. For a
							// height of 50, len is 20 and Y ranges over resting Y ± 20. This
							// Position assignment replaces the breathing X/Y offset, so X returns
							// to the resting X.
							var len = (int)(height * 0.4f);
							lastPositionY = MathHelper.Clamp(lastPositionY + (float)(floatType * len * elapsedTime.TotalSeconds / 0.5), stayPosition.Y - (float)len, stayPosition.Y + (float)len);
							Position = new Vector2(stayPosition.X, lastPositionY);
							
							if (lastPositionY == stayPosition.Y - len) floatType = 1;
							else if (lastPositionY == stayPosition.Y + len) floatType = -1;
						}
					}
					
					stayTimeElapsed += elapsedTime.TotalMilliseconds;
				}
				else if (transitionOffTimeElapsed <= transitionOffTime.TotalMilliseconds)
				{
					// Same progress formula as the entrance, but the effects below run in reverse.
					progress = transitionOffTime > TimeSpan.Zero ? Convert.ToSingle(transitionOffTimeElapsed / transitionOffTime.TotalMilliseconds) : 1;
					
					if (animation != MessageAnimation.None)
					{
						// Fades from full to zero.
						if ((animation & MessageAnimation.Fade) == MessageAnimation.Fade)
							Opacity = 1 - progress;
						
						// Leaves toward the parent's right edge, continuing the left-to-right
						// motion.
						if ((animation & MessageAnimation.LeftToRight) == MessageAnimation.LeftToRight)
							Position = new Vector2(stayPosition.X + (parent.Width - stayPosition.X) * progress, Position.Y);
						
						// Leaves toward X = 0, continuing the right-to-left motion.
						if ((animation & MessageAnimation.RightToLeft) == MessageAnimation.RightToLeft)
							Position = new Vector2(stayPosition.X * (1 - progress), Position.Y);
						
						if ((animation & MessageAnimation.TopToBottom) == MessageAnimation.TopToBottom)
							Position = new Vector2(Position.X, stayPosition.Y + (parent.Height - stayPosition.Y) * progress);
						
						if ((animation & MessageAnimation.BottomToTop) == MessageAnimation.BottomToTop)
							Position = new Vector2(Position.X, stayPosition.Y * (1 - progress));
							
						if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
							Position = stayPosition;
							
						if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
						{
							scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
							Position = new Vector2(stayPosition.X + (1 - scale) * width / 2, stayPosition.Y + (1 - scale) * height / 2);
							
							if (scale == 0.8f) breathType = 1;
							else if (scale == 1.2f) breathType = -1;
						}
					}
					
					transitionOffTimeElapsed += elapsedTime.TotalMilliseconds;
				}
				else
				{
					// Runs once all three counters exceed their durations. End is raised, the
					// message is removed from its Layer if it has one, otherwise from its Screen,
					// by Name, and then disposed.
					if (End != null)
						End(this, EventArgs.Empty);
					
					if (Layer != null)
						Layer.RemoveChild(Name);
					else if (Screen != null)
						Screen.RemoveChild(Name);
					
					Dispose();
				}
				
				// Raised after each enabled tick's phase work, including the tick that disposes
				// the message.
				if (CustomUpdate != null)
					CustomUpdate(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The background and every text copy share Position, rotation, origin and scale. The
		/// alignment offset is added to Position but is not multiplied by scale.
		/// </summary>
		public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
		{
			// Opacity is clamped to 0..1 before it tints each draw.
			if (Background != null)
			{
				spriteBatch.Draw(
					Background, 
	                Position, 
	                Background.Bounds, 
	                Color.White * MathHelper.Clamp(Opacity, 0, 1), 
	                rotation, 
	                origin, 
	                scale, 
	                SpriteEffects.None, 
	                0);
			}
			
			if (!string.IsNullOrEmpty(text) && font != null)
			{
				Vector2 converPosition = Vector2.Zero;
				// The content area is the control size minus the padding on each side.
				Vector2 size = new Vector2(width - PaddingLeft - PaddingRight, height - PaddingTop - PaddingBottom);
				switch(alignment)
				{
					case AlignmentType.Left:
						converPosition = new Vector2(PaddingLeft, (size.Y - textSize.Y) / 2);
						break;
					// Center also serves as the fallback for any unlisted alignment value.
					// Example: a width of 200 with padding 10 on each side gives size.X 180; text
					// 80 wide gives X = 50.
					case AlignmentType.Center:
					default:
						converPosition = (size - textSize) / 2;
						break;
					case AlignmentType.Right:
						converPosition = new Vector2(size.X - textSize.X, (size.Y - textSize.Y) / 2);
						break;
					case AlignmentType.TopLeft:
						converPosition = new Vector2(PaddingLeft, PaddingTop);
						break;
					case AlignmentType.TopMiddle:
						converPosition = new Vector2((size.X - textSize.X) / 2, PaddingTop);
						break;
					case AlignmentType.TopRight:
						converPosition = new Vector2(size.X - textSize.X, PaddingTop);
						break;
					case AlignmentType.BottomLeft:
						converPosition = new Vector2(PaddingLeft, size.Y - textSize.Y);
						break;
					case AlignmentType.BottomMiddle:
						converPosition = new Vector2((size.X - textSize.X) / 2, size.Y - textSize.Y);
						break;
					case AlignmentType.BottomRight:
						converPosition = new Vector2(size.X - textSize.X, size.Y - textSize.Y);
						break;
				}
				
				if (textShadowWidth > 0)
				{
					// Offsets the shadow diagonally at 45 degrees: a width of 4 gives about 2.83
					// in both X and Y.
					float tempPosition = (float)(textShadowWidth * Math.Sin(MathHelper.PiOver4));
					spriteBatch.DrawString(font, text, Position + converPosition + new Vector2(tempPosition, tempPosition), 
					                  textShadowColor * MathHelper.Clamp(Opacity, 0, 1), 
					                  rotation, origin, scale, SpriteEffects.None, 0);
				}
				// The outline is four copies shifted left, right, up and down by the stroke width.
				// They are drawn after the shadow and before the main text, so the main text ends
				// up on top.
				if (textStrokeWidth > 0)
				{
					spriteBatch.DrawString(font, text, Position + converPosition - new Vector2(textStrokeWidth, 0), 
					                  textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), 
					                  rotation, origin, scale, SpriteEffects.None, 0);
					
					spriteBatch.DrawString(font, text, Position + converPosition + new Vector2(textStrokeWidth, 0), 
					                  textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), 
					                  rotation, origin, scale, SpriteEffects.None, 0);
					
					spriteBatch.DrawString(font, text, Position + converPosition - new Vector2(0, textStrokeWidth), 
					                  textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), 
					                  rotation, origin, scale, SpriteEffects.None, 0);
					
					spriteBatch.DrawString(font, text, Position + converPosition + new Vector2(0, textStrokeWidth), 
					                  textStrokeColor * MathHelper.Clamp(Opacity, 0, 1), 
					                  rotation, origin, scale, SpriteEffects.None, 0);
				}
				spriteBatch.DrawString(font, text, Position + converPosition, 
				                  color * MathHelper.Clamp(Opacity, 0, 1), 
				                  rotation, origin, scale, SpriteEffects.None, 0);
			}
		}
		
		[DataMember]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				// Re-measuring can enlarge the control.
				IfNeedChangeSize();
			}
		}
		
		[DataMember]
		public AlignmentType Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment = value;
			}
		}
		
		/// <summary>
		/// Write-only shortcut that sets all four paddings at once. It is not serialized.
		/// </summary>
		public int Padding
		{
			set
			{
				PaddingLeft = value;
				PaddingRight = value;
				PaddingTop = value;
				PaddingBottom = value;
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
			get
			{
				return textStrokeColor;
			}
			set
			{
				textStrokeColor = value;
			}
		}
		
		[DataMember]
		public float TextStrokeWidth
		{
			get
			{
				return textStrokeWidth;
			}
			set
			{		
				textStrokeWidth = value;
			}
		}
		
		[DataMember]
		public Color TextShadowColor
		{
			get
			{
				return textShadowColor;
			}
			set
			{
				textShadowColor = value;
			}
		}
		
		[DataMember]
		public float TextShadowWidth
		{
			get
			{
				return textShadowWidth;
			}
			set
			{		
				textShadowWidth = value;
			}
		}
		
		public SpriteFont Font
		{
			get
			{
				return font;
			}
			set
			{
				// A null value is ignored, so the previous font and size stay.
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
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}
		
		public Texture2D Background
		{
			get
			{
				return background;
			}
			set
			{
				background = value;
				IfNeedChangeSize();
			}
		}
		
		[DataMember]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// EnabledChanged is raised only when the value actually changes.
				if (enabled != value)
				{
					enabled = value;
					if (EnabledChanged != null)
						EnabledChanged(this, EventArgs.Empty);
				}
			}
		}
		
		[DataMember]
		public TimeSpan TransitionOnTime
		{
			get
			{
				return transitionOnTime;
			}
			set
			{
				transitionOnTime = value;
			}
		}
		
		[DataMember]
		public TimeSpan StayTime
		{
			get
			{
				return stayTime;
			}
			set
			{
				stayTime = value;
			}
		}
		
		[DataMember]
		public TimeSpan TransitionOffTime
		{
			get
			{
				return transitionOffTime;
			}
			set
			{
				transitionOffTime = value;
			}
		}
		
		[DataMember]
		public MessageAnimation Animation
		{
			get
			{
				return animation;
			}
			set
			{
				animation = value;
			}
		}
		
		/// <summary>
		/// A null text is measured as empty. Without a font, textSize keeps its last value. The
		/// needed size is the larger of the text and the background. With AutoResize the control
		/// takes exactly that size; otherwise it only grows. Example: text 120×30, background
		/// 100×40 and a current size of 80×80 give 120×80 without AutoResize, or 120×40 with it.
		/// </summary>
		private void IfNeedChangeSize()
		{
			if (font != null)
				textSize = font.MeasureString(text == null ? string.Empty : text);
				
			int w = (int)textSize.X;
			int h = (int)textSize.Y;
			
			if (background != null)
			{
				w = Math.Max(w, background.Width);
				h = Math.Max(h, background.Height);
			}
			
			if (AutoResize)
				InitSize(w, h);
			else
				InitSize(Math.Max(w, width), Math.Max(h, height));
		}
	}
}
