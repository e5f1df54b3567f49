/*
 * Eases the target's Scale from its value at Initialize to targetScale over Duration, then sets
 * targetScale exactly and has the Manager remove the effect.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	/// <summary>
	/// Scales toward targetScale with easing; the position and size are not changed.
	/// </summary>
	public class AEScaleEffect : AEFiniteTimeEffect
	{
		private Vector2 sourcePosition;
		private float sourceScale;

		private float targetScale;

		private int width;
		private int height;

		public AEScaleEffect(TimeSpan duration, float targetScale)
		{
			Duration = duration;
			this.targetScale = targetScale;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			sourceScale = target.Scale;

			sourcePosition = target.Position;

			width = target.Width;
			height = target.Height;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			// The check comes before adding time, so one eased frame runs past Duration before the
			// snap.
			if (elapsed <= Duration)
			{
				elapsed += elapsedTime;

				// Example: 1 s into a 4 s effect from scale 1 to 2 gives SmoothStep(1, 2, 0.25),
				// about 1.16.
				float position = (float)elapsed.TotalSeconds / (float)Duration.TotalSeconds;

				Target.Scale = MathHelper.SmoothStep(sourceScale, targetScale, position);

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				Target.Scale = targetScale;

				Manager.RemoveEffect(this);
			}
		}

		public override AEBaseEffect Clone()
		{
			// Initialize resets the copied elapsed when the clone is added.
			return new AEScaleEffect(Duration, targetScale)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}
	}
}
