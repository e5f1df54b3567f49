/*
 * Base for one-shot effects: elapsed counts up toward Duration.
 */
using System;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public abstract class AEFiniteTimeEffect : AEBaseEffect
	{
		protected TimeSpan elapsed;

		public TimeSpan Duration { get; set; }
	}
}
