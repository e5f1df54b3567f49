/*
 * Eases the target's Rotation from its value at Initialize to a fixed angle with SmoothStep, then
 * snaps to the exact angle and removes itself. Duration comes either from the constructor or from
 * an angular speed at Initialize.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public class AERotationEffect : AEFiniteTimeEffect
	{
		private Vector2 sourcePosition;
		private float sourceRotation;

		private float targetRotation;

		private int width;
		private int height;

		private float angularSpeed;

		public AERotationEffect(TimeSpan duration, float targetRotation)
		{
			Duration = duration;
			this.targetRotation = targetRotation;
		}

		/// <summary>
		/// Duration stays zero here until Initialize derives it from the speed.
		/// </summary>
		public AERotationEffect(float angularSpeed, float targetRotation)
		{
			this.angularSpeed = angularSpeed;
			this.targetRotation = targetRotation;
		}

		public override void Initialize(IDrawable target)
		{
			elapsed = TimeSpan.Zero;

			sourceRotation = target.Rotation;

			// Duration is the angle distance divided by speed, ignoring sign. For 0 to 3 radians
			// at speed 1.5 (or -1.5), Duration is 2 seconds.
			if (angularSpeed != 0)
				Duration = TimeSpan.FromSeconds(Math.Abs(targetRotation - sourceRotation) / Math.Abs(angularSpeed));

			sourcePosition = target.Position;

			width = target.Width;
			height = target.Height;

			base.Initialize(target);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			if (!initialized || Paused)
				return;

			if (elapsed <= Duration)
			{
				elapsed += elapsedTime;

				float position = (float)elapsed.TotalSeconds / (float)Duration.TotalSeconds;

				Target.Rotation = MathHelper.SmoothStep(sourceRotation, targetRotation, position);

				base.Update(elapsedTime, totalTime);
			}
			else
			{
				Target.Rotation = targetRotation;

				Manager.RemoveEffect(this);
			}
		}

		public override AEBaseEffect Clone()
		{
			// The clone uses the duration constructor with the current Duration and has
			// angularSpeed 0, so its Initialize keeps that Duration rather than recomputing it.
			return new AERotationEffect(Duration, targetRotation)
			{
				elapsed = elapsed,
				Paused = Paused
			};
		}
	}
}
