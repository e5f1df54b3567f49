/*
 * Eases the target's Opacity from its value at Initialize toward a fixed value over Duration with
 * SmoothStep. After elapsed passes Duration, it sets the exact target value and removes itself.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public class AEFadeEffect : AEFiniteTimeEffect
	{
		private float sourceOpacity;
		private float targetOpacity;

		public AEFadeEffect(TimeSpan duration, float targetOpacity)
		{
			Duration = duration;
			this.targetOpacity = targetOpacity;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			// The start value is captured when the effect is added, so the fade begins from the
			// target's current opacity.
			sourceOpacity = target.Opacity;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			if (elapsed <= Duration)
			{
				elapsed += elapsedTime;

				// On the last frame the ratio can exceed 1, and SmoothStep clamps it. Halfway
				// through a fade from 1 to 0, the opacity is 0.5.
				Target.Opacity = MathHelper.SmoothStep(sourceOpacity, targetOpacity, (float)elapsed.TotalSeconds / (float)Duration.TotalSeconds);

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				Target.Opacity = targetOpacity;

				Manager.RemoveEffect(this);
			}
		}

		public override AEBaseEffect Clone()
		{
			return new AEFadeEffect(Duration, targetOpacity)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}
	}
}
