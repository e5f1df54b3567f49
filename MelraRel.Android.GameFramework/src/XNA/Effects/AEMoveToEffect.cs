/*
 * Moves the target from its position at Initialize to a fixed point, easing each axis with
 * SmoothStep over Duration. After that it snaps to the exact point and removes itself.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public class AEMoveToEffect : AEFiniteTimeEffect
	{
		private Vector2 sourcePosition;

		private Vector2 targetPosition;

		public AEMoveToEffect(TimeSpan duration, Vector2 targetPosition)
		{
			Duration = duration;
			this.targetPosition = targetPosition;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			// The start point is captured when the effect is added, so the move begins wherever
			// the target currently is.
			sourcePosition = target.Position;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			if (elapsed <= Duration)
			{
				elapsed += elapsedTime;

				// Both axes share one ratio. Going from (0,0) to (100,200), halfway gives
				// (50,100), and the clamped ratio stops overshoot on the final frame.
				Target.Position = new Vector2(MathHelper.SmoothStep(sourcePosition.X, targetPosition.X, (float)elapsed.TotalSeconds / (float)Duration.TotalSeconds),
											  MathHelper.SmoothStep(sourcePosition.Y, targetPosition.Y, (float)elapsed.TotalSeconds / (float)Duration.TotalSeconds));

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				// The snap ensures the target ends exactly on targetPosition despite frame-step
				// rounding.
				Target.Position = targetPosition;

				Manager.RemoveEffect(this);
			}
		}

		public override AEBaseEffect Clone()
		{
			return new AEMoveToEffect(Duration, targetPosition)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}
	}
}
