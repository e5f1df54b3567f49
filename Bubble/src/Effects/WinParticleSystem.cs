using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Bubble;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;

namespace Bubble.Effects
{
    /// <summary>
    /// Keeps a fixed pool of particles made once in the constructor; nothing is allocated
    /// afterwards, and bursts that find the pool empty are cut short.
    /// </summary>
    public class WinParticleSystem
    {
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;

        List<Texture2D>textureList;
        Vector2 origin;
        int howManyEffects;
        Particle[] particles;
        Queue<Particle> freeParticles;

        public int FreeParticleCount { get { return freeParticles.Count; } }

		#region Particle Settings

		protected int minNumParticles;
		protected int maxNumParticles;
		
		protected string textureFilename;

		protected float minInitialSpeed;
		protected float maxInitialSpeed;

		protected float minAcceleration;
		protected float maxAcceleration;

		protected float minRotationSpeed;
		protected float maxRotationSpeed;

		protected float minLifetime;
		protected float maxLifetime;
		
		protected float minScale;
		protected float maxScale;
		
		protected float opactiy;
		protected BlendState blendState;
		protected float delayTime;
		#endregion

        #region Initialization Methods

        public WinParticleSystem(ContentManager background, int howManyEffects, BubbleData.EffectData effectData,List<Texture2D>imgList)
        {
            this.howManyEffects = howManyEffects;
			InitializeConstants(effectData);
			
            // calculate the total number of particles we will ever need, and
            // create the arrays and queues we need

            // the total number of particles we will ever need is the number of
            // effects we want running at once * the maximum number of particles
            // a single effect can have at a time

            particles = new Particle[howManyEffects * maxNumParticles];
            // Every particle starts out free. The queue holds only inactive particles, and Update
            // returns the ones that finish.
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
			
			Random rd=RandomManager.Current;
			rd.Next(2, 5);
            // The texture list is kept by reference and must not be empty, because a random index
            // into it is taken for each particle.
            textureList = imgList;
        }
		
		protected virtual void InitializeConstants(BubbleData.EffectData effectData)
		{

			textureFilename = effectData.textureFilename;

			minInitialSpeed = effectData.minInitialSpeed;
			maxInitialSpeed = effectData.maxInitialSpeed;

			minAcceleration = effectData.minAcceleration;
			maxAcceleration = effectData.maxAcceleration;

			minLifetime = effectData.minLifetime;
			maxLifetime = effectData.maxLifetime;
			
			minScale = effectData.minScale;
			maxScale = effectData.maxScale;

			minNumParticles = effectData.minNumParticles;
			maxNumParticles = effectData.maxNumParticles;

			minRotationSpeed = effectData.minRotationSpeed;
			maxRotationSpeed = effectData.maxRotationSpeed;

			delayTime = effectData.delayTime;
			// Blend state is always additive here, whatever effectData holds.
			blendState = BlendState.Additive;
		}

        #endregion

        #region Update and Draw

        /// <summary>
        /// Adds new particles to this particle system's shared pool of
        /// available particles, if there are any available.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
			// The number of particles asked for can exceed the free count; the loop stops when the
			// queue runs dry, so a burst may come out smaller.
			int count = RandomFocatry.ARandomB(minNumParticles,maxNumParticles);
            for (int i = 0; i < count && freeParticles.Count > 0; i++)
            {
                //grab a particle from the freeParticles queue, and Initialize it.
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        /// <summary>
        /// Override InitializeParticle in a derived class to change the way a
        /// Particle looks.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
			Vector2 direction = PickRandomDirection();

			float velocity = RandomFocatry.ARandomB(minInitialSpeed, maxInitialSpeed);
			float acceleration = RandomFocatry.ARandomB(minAcceleration, maxAcceleration);
			float lifetime = RandomFocatry.ARandomB(minLifetime, maxLifetime);
			float scale = RandomFocatry.ARandomB(minScale, maxScale);
			float rotationSpeed = RandomFocatry.ARandomB(minRotationSpeed, maxRotationSpeed);
			float alpha = 1.0f;
     		
            // Each particle gets its own start delay between 0 and the configured delayTime.
            float delayTime = RandomFocatry.ARandomB(0, this.delayTime);
			Texture2D texture = textureList[RandomManager.Current.Next(textureList.Count)];
            p.Initialize(
				where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed, alpha,texture, delayTime);
        }
		
		/// <summary>
		/// Override PickRandomDirection in a derived class to change the
		/// pattern particles appear from.  For example, try changing the
		/// direction into an arc instead of a circle.
		/// </summary>
		protected virtual Vector2 PickRandomDirection()
		{
			// The angle range is about 210 to 330 degrees. In screen space, where y points down, a
			// negative sine sends particles upward in an arc.
			float angle = RandomFocatry.ARandomB(3.6651917f, 5.759587f);
            Vector2 breturn = new Vector2((float)Math.Cos(angle),(float)Math.Sin(angle));
            return breturn;
		}

        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            float elapsed = (float)elapsedTime.TotalSeconds;
            foreach (Particle p in particles)
            {   
                if (p.Active)
                {
                    //update the particle
                    p.Update(elapsed, true);
                    // A particle goes back in the queue only when it turns inactive during this
                    // update, so it is never queued twice.
                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
            
        }

        public virtual void Draw(AESpriteBatch AESpriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            AESpriteBatch.Begin(SpriteSortMode.Deferred, blendState);
 
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    // lifePercent grows from 0 toward 1, so the drawn size goes from 75% to 100%
                    // of the particle's scale.
                    float lifePercent = p.TimeSinceStart / p.Lifetime;
                    float Scale = p.Scale * (.75f + .25f * lifePercent);

                    // Delayed particles stay active but are not drawn until their delay has
                    // passed, and nothing is drawn after the lifetime ends.
                    if (p.TimeSinceStart <= p.Lifetime && p.TimeSinceStart >= p.thisDelayTime)
                    {
                        // Shifting right by one halves the size, so the texture is centred; for a
                        // 64x32 texture the origin is (32,16). Odd sizes round down.
                        origin.X = p.thisTexture.Width >> 1;
                        origin.Y = p.thisTexture.Height >> 1;
                        AESpriteBatch.Draw(
                            p.thisTexture, p.Position, null,
                            Color.White * MathHelper.Clamp(p.Opacity, 0f, 1f),
                            p.Rotation, this.origin, Scale,
                            SpriteEffects.None, 0);
                    }
                }
            }
            AESpriteBatch.End();
        }
        #endregion
    }
}
