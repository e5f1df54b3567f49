/*
 * Base contract for effects ticked by EffectsManager. Initialize binds the target and sets the
 * initialized flag, Update is an empty hook, and Destroy clears the target and fires Completed.
 */
using System;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;

namespace MelraRel.Android.GameFramework.XNA.Effects
{
	public abstract class AEBaseEffect
	{
		protected bool initialized;

		public bool Paused { get; set; }

		public IDrawable Target { get; internal set; }

		public EffectsManager Manager { get; internal set; }

		public Action Completed { get; set; }

		public virtual void Initialize(IDrawable target)
		{
			Target = target;

			initialized = true;
		}

		public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{ }

		/// <summary>
		/// Called by EffectsManager.RemoveEffect. Target is already null when Completed runs.
		/// </summary>
		internal virtual void Destroy()
		{
			Target = null;

			if (Completed != null)
			{
				Completed();
			}
		}

		public abstract AEBaseEffect Clone();
	}
}
