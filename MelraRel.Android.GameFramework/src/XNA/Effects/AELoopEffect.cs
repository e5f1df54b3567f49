/*
 * Base for repeating effects: elapsed counts within each Cycle.
 */
using System;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public abstract class AELoopEffect : AEBaseEffect
	{
		protected TimeSpan elapsed;

		public TimeSpan Cycle { get; set; }
	}
}
