using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;

namespace Bubble.Effects
{
    /// <summary>
    /// One pooled particle. It is reused through Initialize, which resets the per-use state.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        private float lifetime;

        /// <summary>
        /// How long this particle has been alive
        /// </summary>
        private float timeSinceStart;
        public Texture2D thisTexture;
        #region Properties

        public float Lifetime
        {
            get
            {
                return lifetime;
            }
            set
            {
                lifetime = value;
            }
        }

        public float TimeSinceStart
        {
            get
            {
                return timeSinceStart;
            }
            set
            {
                timeSinceStart = value;
            }
        }

        private float opacity;
        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        private float scale;
        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        private float rotation;
        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        private float rotationSpeed;
        public float RotationSpeed
        {
            get
            {
                return rotationSpeed;
            }
            set
            {
                rotationSpeed = value;
            }
        }

        #endregion // Properties

        /// <summary>
        /// Whether this particle is active (still alive).
        /// We use a weird convention here -- a particle is active if it's been
        /// alive for less than its lifetime.  This is a strange way of defining
        /// it, but since the particle's lifetime is going to be random anyway,
        /// making it derive from the lifetime time just defines an equivalent
        /// probability distribution over the particles.  It saves us from having
        /// to spend time writing an "IsActive" property and clutter up our other
        /// classes with (p.Active = false) calls, and all it costs us is a few
        /// design philosophy points, which I can cope with.
        /// </summary>
        public bool Active
        {
            get
            {
                // With Lifetime 0 the particle is never active. Fresh pool entries therefore start
                // inactive.
                return TimeSinceStart < Lifetime;
            }
        }

        #region Constructors

        /// <summary>
        /// Sets the initialized state of a particle.
        /// These parameters all come from the particle system.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="velocity"></param>
        /// <param name="acceleration"></param>
        /// <param name="lifetime"></param>
        /// <param name="scale"></param>
        /// <param name="rotationSpeed"></param>
        /// <param name="opacity"></param>
        /// <param name="texture"></param>
        /// <param name="delayTime"></param>
        public void Initialize(
            Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed, float opacity, Texture2D texture,float delayTime)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            Opacity = opacity;
            TimeSinceStart = 0.0f;
            thisTexture = texture;
            // A random start angle in [0, 2π) to the nearest thousandth.
            Rotation = RandomFocatry.ARandomB(0, 6.2831855f); 
            thisDelayTime = delayTime;
            // RistTime is only set when there is a delay. Otherwise it keeps whatever a previous
            // use of this pooled object left.
            if (delayTime != 0)
            {
                RistTime = lifetime*2/3  ;
            }
            // The delay is added so the particle still moves for its full lifetime after waiting.
            // Delay 0.2 and lifetime 1 give Lifetime 1.2, with movement between 0.2 and 1.2.
            Lifetime = delayTime == 0 ? lifetime : delayTime + lifetime;
        }
        public float G
        {
            get
            {
                // float.MinValue marks the value as not yet computed, so it is worked out once:
                // 240 / 0.5² = 960 per second squared.
                if (g.Equals(float.MinValue))
                {
                    g = 240 / (JumpUp_Time * 0.001f * JumpUp_Time * 0.001f);
                }
                return g;
            }
        }
        float g = float.MinValue;
        float JumpUp_Time = 500; 

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Updates the particle once its delay has passed.
        /// </summary>
        public void Update(float dt,bool add)
        {
            // Until the delay has passed, motion and rotation are frozen and only the clock runs.
            // Velocity is updated before Position, so this step's acceleration already moves it.
            if (TimeSinceStart > thisDelayTime)
            {
                Velocity += Acceleration * (float)dt;
                if (!add)
                {
                    // When add is false, G pulls positive Y, which is downward on screen.
                    Velocity = new Vector2(Velocity.X, Velocity.Y + G * dt);
                }
                Position += Velocity * (float)dt;
                Rotation += RotationSpeed * (float)dt;

            }
                // The clock runs during the delay too, which is what ends both the delay and
                // Active.
                TimeSinceStart += dt;
        }
        public float thisDelayTime;
        public float RistTime;
        #endregion // Methods
    }
}
