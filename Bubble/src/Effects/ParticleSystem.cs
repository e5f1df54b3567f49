/*
 * Runs a pooled burst effect. The constructor allocates a fixed set of particle objects, all
 * waiting in a free queue, and AddParticles takes some from the queue and starts them at a point
 * with random direction, speed, acceleration, lifetime, scale and spin. Update advances only
 * active particles and returns each to the queue when its lifetime ends, while Draw renders the
 * active ones with one shared texture. EffectOver reports when no particle is active, and all
 * tuning values come from the effect data read at construction.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;
using Bubble;
namespace Bubble.Effects
{
    public class ParticleSystem
    {
        public ParticleSystem(ContentManager background, int howManyEffects, BubbleData.EffectData effectData,string particleName)
        {
            this.howManyEffects = howManyEffects;

            // Must run before the array is sized and the texture is loaded, because both use
            // maxNumParticles and textureFilename, which it sets.
            InitializeConstants(effectData);

            // Pool size is the number of effects times the maximum per burst. For example, 3
            // effects with maxNumParticles 20 give 60 particles, and no more than that can ever be
            // live at once.
            particles = new Particle[howManyEffects * maxNumParticles];

            //Create the free particle queue.
            //这个过程对于1000粒子重复1000次，以创建管理数1000粒子队列。过程仅发生在初始化。
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; ++i)
            {
                // A new Particle has Lifetime and TimeSinceStart of 0, so it is inactive, and
                // Update, Draw and EffectOver skip it until it is initialized.
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
            int particleCount = MelraRel.Android.GameFramework.RandomManager.Current.Next(2, 5);
            texture = background.Load<Texture2D>("Textures\\" + textureFilename);
            //无论是长度或宽度一半
            origin.X = texture.Width /2;
            // A centre origin makes sprites rotate and scale about their middle.
            origin.Y = texture.Height /2 ;
        }
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;


        private Texture2D texture;
        private Vector2 origin;

        private int howManyEffects;

        private Particle[] particles;

        private Queue<Particle> freeParticles;

        #region Number of particles
        /// <summary>
        /// The number of particles in the pool left that are not currently emitting particles
        /// </summary>
        public int FreeParticleCount
        {
            get
            {
                return freeParticles.Count;
            }
        }
        #endregion // Number of particles



        /// <summary>
        /// 每个特效发射的最小和最大数目的
        /// Every effect will vary (randomly) between these two numbers.
        /// </summary>
        protected int minNumParticles;
        protected int maxNumParticles;
        /////////その他の設定（エフェクト毎に異なる）//////////////////////////


        protected string textureFilename;//テクスチャのファイル名

        /// <summary>
        /// 最小初速
        /// </summary>
        protected float minInitialSpeed;//最小初速				

        /// <summary>
        /// 最大初速
        /// </summary>
        protected float maxInitialSpeed;//最大初速			

        /// <summary>
        /// 最小加速度
        /// </summary>
        protected float minAcceleration;//最小加速度

        /// <summary>
        /// 最大加速度
        /// </summary>
        protected float maxAcceleration;//最大加速度
        

        /// <summary>
        /// 最小的回転角度
        /// </summary>
        protected float minRotationSpeed; //回転角度  

        /// <summary>
        /// 最大回转角
        /// </summary>
        protected float maxRotationSpeed;


        /// <summary>
        /// 最小寿命
        /// </summary>
        protected float minLifetime;     //最小寿命

        /// <summary>
        /// 最大寿命
        /// </summary>
        protected float maxLifetime;//最大寿命

        /// <summary>
        /// 最小缩放大小
        /// </summary>
        protected float minScale;    //拡大率

        /// <summary>
        /// 最大缩放大小
        /// </summary>
        protected float maxScale;//拡大率
        /////////////////////////////////////////////////////

        protected float opactiy;    //不透明度    
        protected BlendState blendState;

        /// <summary>
        /// 从特效数据读取参数
        /// </summary>
        /// <param name="effectData"></param>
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
            blendState = BlendState.Additive;
        }

        public void AddParticles(Vector2 where)
        {
            //Get the number of particles we want，我们想要的颗粒数目
            //在两个数之间
            int particlesToUse = RandomFocatry.ARandomB(minNumParticles, maxNumParticles);

            // The count drawn is from min to max - 1, since the integer ARandomB has an exclusive
            // top. The loop stops early when the pool is empty, so a burst beyond capacity is
            // shortened.
            for (int i = 0; i < particlesToUse && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();

                InitializeParticle(p, where);
            }
        }

        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            //随机选择方向
            Vector2 direction = PickRandomDirection();

            // Acceleration shares the velocity's direction, so a positive value speeds the
            // particle along its ray and a negative one slows it and can reverse it.
            float velocity = RandomFocatry.ARandomB(minInitialSpeed, maxInitialSpeed);
            float acceleration = RandomFocatry.ARandomB(minAcceleration, maxAcceleration);
            // Because a delay of 0 is passed below, Particle.Initialize sets Lifetime to exactly
            // this value.
            float lifetime = RandomFocatry.ARandomB(minLifetime, maxLifetime);
            float scale = RandomFocatry.ARandomB(minScale, maxScale);
            float rotationSpeed = RandomFocatry.ARandomB(minRotationSpeed, maxRotationSpeed);

            //褪光现状
            float opacity = 1;

            // 一切初始化
            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed, opacity, null, 0);
        }

        protected virtual Vector2 PickRandomDirection()
        {
            // Picks an angle in thousandths of a radian from 0 up to just under 2π and turns it
            // into a unit vector.
            float radangle = RandomFocatry.ARandomB(0, 6.2831855f);
            return new Vector2((float)Math.Cos(radangle), (float)Math.Sin(radangle));
        }
        bool effectOver = true;
        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            float dt = (float)elapsedTime.TotalSeconds;//得到秒差
          
            foreach (Particle p in particles)
            {
               
                    if (p.Active)
                    {
                        // Passing true skips the particle's built-in gravity, so motion comes only
                        // from velocity and acceleration.
                        p.Update(dt,true);
                        if (!p.Active)
                        {
                            // A particle is enqueued once per activation, on the update where it
                            // turns inactive, because inactive particles are skipped above.
                            freeParticles.Enqueue(p);//如果p不为null则先排列起来
                        }
                }
            }
        }

        /// <summary>
        /// 特效都只有一种
        /// </summary>
        /// <returns></returns>
        public bool EffectOver()
        {
            // Returns true when no particle is active. This is also the case before the first
            // AddParticles and after every burst has expired.
            effectOver = true;
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    effectOver = false;
                    break;
                }
            }
            return effectOver;
        }

        /// <summary>
        /// Leaves Begin and End to the caller, and draws every particle with the system's texture
        /// rather than Particle.thisTexture.
        /// </summary>
        public virtual void Draw(AESpriteBatch AESpriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {

            foreach (Particle p in particles)
            {             
                    // Scale grows from 75% to 100% of p.Scale over the lifetime; for example,
                    // Scale 2 at half life draws at 2 * 0.875 = 1.75. Opacity is clamped to 0..1
                    // before tinting.
                    if (p.Active)
                    {
                        //如果粒子效果存在
                        float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                        //数字越大，越不太小
                        float particleScale = p.Scale * (0.75f + 0.25f * normalizedLifetime);
                        if (p.TimeSinceStart <= p.Lifetime)
                        {
                            AESpriteBatch.Draw(texture, p.Position, null,
                                Color.White * MathHelper.Clamp(p.Opacity, 0, 1),
                                 p.Rotation, origin, particleScale, SpriteEffects.None, 0.0f);
                        }
                    }
            }
        }
    }
}
