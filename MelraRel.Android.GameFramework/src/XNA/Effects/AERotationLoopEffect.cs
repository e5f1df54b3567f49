/*
 * Turns the target from its starting rotation toward a fixed angle linearly in each Cycle,
 * starting again every cycle. It never removes itself. When destroyed, it restores the starting
 * rotation.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public class AERotationLoopEffect : AELoopEffect
	{
		private Vector2 sourcePosition;
		private float sourceRotation;

		private float targetRotation;

		private int width;
		private int height;

		public AERotationLoopEffect(TimeSpan cycle, float targetRotation)
		{
			Cycle = cycle;
			this.targetRotation = targetRotation;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			sourceRotation = target.Rotation;

			sourcePosition = target.Position;

			width = target.Width;
			height = target.Height;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			if (elapsed <= Cycle)
			{
				elapsed += elapsedTime;

				// For a 1s cycle from 0 to 2π, elapsed 0.5s gives rotation π. Lerp does not clamp,
				// so the last frame of a cycle can slightly overshoot the target.
				float position = (float)elapsed.TotalSeconds / (float)Cycle.TotalSeconds;

				Target.Rotation = MathHelper.Lerp(sourceRotation, targetRotation, position);

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				// On the wrap tick, rotation is not updated and the overrun is kept, so elapsed
				// 1.05s with a 1s cycle becomes 0.05s.
				elapsed -= Cycle;
			}
		}

		public override AEBaseEffect Clone()
		{
			return new AERotationLoopEffect(Cycle, targetRotation)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}

		internal override void Destroy()
		{
			// The rotation is restored before base.Destroy clears Target.
			Target.Rotation = sourceRotation;

			base.Destroy();
		}
	}
}
