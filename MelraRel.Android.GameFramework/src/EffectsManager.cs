/*
 * Runs timed effects once per game frame. AddEffect binds an effect to this manager and its
 * target, Update ticks each registered effect, and RemoveEffect drops an effect and destroys it.
 * GetEffects returns the effects whose Target is the given drawable.
 */
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;
using MelraRel.Android.GameFramework.XNA.Effects;

namespace MelraRel.Android.GameFramework
{
	public sealed class EffectsManager : GameComponent
	{
		private List<AEBaseEffect> effects = new List<AEBaseEffect>();

		public EffectsManager(Game context) : base(context)
		{ }

		public override void Update(GameTime gameTime)
		{
			// Iterating a snapshot is needed because effects call Manager.RemoveEffect from inside
			// their own Update, which would otherwise change the list while it is being
			// enumerated.
			AEBaseEffect[] es = effects.ToArray();
			foreach (AEBaseEffect e in es)
			{
				e.Update(gameTime.ElapsedGameTime, gameTime.TotalGameTime);
			}

			base.Update(gameTime);
		}

		public void AddEffect(AEBaseEffect effect, IDrawable target)
		{
			effect.Manager = this;
			effect.Initialize(target);

			effects.Add(effect);
		}

		public void RemoveEffect(AEBaseEffect effect)
		{
			effects.Remove(effect);

			effect.Destroy();
		}

		public AEBaseEffect[] GetEffects(IDrawable target)
		{
			return effects.Where((e) => e.Target == target).ToArray();
		}
	}
}
