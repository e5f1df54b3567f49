/*
 * Changes nothing on its target; it waits for Duration and then removes itself, so its Completed
 * callback fires after a delay.
 */
using System;

using MelraRel.Android.GameFramework.Interface;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public class AEDelayEffect : AEFiniteTimeEffect
	{
		public AEDelayEffect(TimeSpan duration)
		{
			Duration = duration;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			// Removal happens on the first tick after elapsed exceeds Duration. For 1s at 0.4s per
			// frame, elapsed goes 0.4, 0.8, 1.2, and removal happens on the fourth tick.
			if (elapsed <= Duration)
			{
				elapsed += elapsedTime;

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				Manager.RemoveEffect(this);
			}
		}

		public override AEBaseEffect Clone()
		{
			return new AEDelayEffect(Duration)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}
	}
}
