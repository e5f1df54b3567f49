/*
 * Builds a one-shot burst of sprites that fly outward from a single point, keeping each particle's
 * texture, direction, speed, rotation, remaining time and alpha in parallel lists indexed by
 * particle number. The constructor fills every list with one entry per particle. Update then
 * moves, spins and fades all of them by fixed steps per call, and Draw renders them additively
 * around their texture centres. Both Update and Draw do work only while IsGoOn reports that some
 * particle has a non-zero scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;
using MelraRel.Android.GameFramework;
namespace Bubble.Class
{
    public class FeverTimeParticle
    {
        #region 变量声明
        /// <summary>
        /// Source textures supplied by the caller; each particle picks one of them at random in the
        /// constructor.
        /// </summary>
        List<Texture2D> particleImageList;
        List<Texture2D> particleList; //绘制的特效列表
        List<Vector2> particleMoveDirectionList;//粒子移动方向
        List<Vector2> particlePositionList;//粒子位置
        List<float> particleExistTimeList;//粒子存在时间
        List<float> particleScaleList;//粒子缩放大小
        List<float> particleSubScaleList;//粒子递减大小
        List<float> particleMoveSpeedList;//粒子移动速度
        List<float> particleRotationSpeedList;//粒子旋转速度
        List<float> particleRotationList;//粒子旋转角度
        List<float> particleAlpha;//粒子透明度
        List<float> particleAlphaSubList;//粒子透明度衰减速度
        Vector2 particleEffectPosition;//粒子效果坐标
        int particleCount;//粒子总个数
        /// <summary>
        /// Exclusive upper bound of the speed draw, so speeds fall between 2 and 12.
        /// </summary>
        int moveSpeedRatio;
        float particleScale;//整体粒子的大小
        /// <summary>
        /// Number of lifetime bands the particles are split into by index; see the band selection
        /// in the constructor.
        /// </summary>
        int layerCount;
        int MaxSpeedParticleCount;//每层中最大速度的粒子数
        int speedTemp;
        /// <summary>
        /// Latched by IsGoOn; nothing here ever sets it back to false.
        /// </summary>
        bool goOn;
        #endregion
        /// <summary>
        /// Every list must end up with exactly count entries, because Update, Draw and IsGoOn index
        /// them all with the same i from 0 to particleCount - 1.
        /// </summary>
        public FeverTimeParticle(Vector2 position, int count, List<Texture2D> imageList, float particlescale)
        {
            particleEffectPosition = position;
            particleCount = count;
            moveSpeedRatio = 13;
            particleScale = particlescale;
            goOn = false;
            layerCount = 3;
            MaxSpeedParticleCount = 2;
            particleList = new List<Texture2D>();
            particleMoveDirectionList = new List<Vector2>();
            particleExistTimeList = new List<float>();
            particlePositionList = new List<Vector2>();
            particleSubScaleList = new List<float>();
            particleScaleList = new List<float>();
            particleMoveSpeedList = new List<float>();
            particleRotationSpeedList = new List<float>();
            particleRotationList = new List<float>();
            particleAlpha = new List<float>();
            particleAlphaSubList = new List<float>();
            // The list is kept by reference and must hold at least one texture: with an empty
            // list, Next(0, 0) yields 0 and the indexer then throws.
            particleImageList = imageList;

            Random r_ = new Random();       
            for (int i = 0; i < particleCount; i++)
            {
                int rIndex = r_.Next(0, particleImageList.Count);//指示粒子绘制的类型
                particleList.Add(particleImageList[rIndex]);
                particleScaleList.Add(particleScale);

                /////////设置移动速度范围////////
                int tCount = 0;
                do
                {
                    // Draws an integer speed from 2 to 12 pixels per Update call, since the upper
                    // bound of Next is exclusive.
                    speedTemp = r_.Next(2, moveSpeedRatio);
                    if (speedTemp > 10)
                    {
                        tCount++;
                    }
                } while (tCount > MaxSpeedParticleCount);
                particleMoveSpeedList.Add(speedTemp);

                /////////设置旋转速度范围////////
                float rotationSpeedRatio = 0.3f;
                particleRotationSpeedList.Add(rotationSpeedRatio);

                ///////////设置旋转
                particleRotationList.Add(0.0f);

                // Random components in -100 to 99 give a direction, which is then normalized to
                // unit length so that the speed alone sets the pixels moved per step.
                int directionX = r_.Next(-100, 100);
                int directionY = r_.Next(-100, 100);
                Vector2 directionV = new Vector2(directionX, directionY);
                directionV.Normalize();
                particleMoveDirectionList.Add(directionV);

                float rReduceTime;
                // Splits particles into three bands by index. With count 30, indices 0-10 get
                // 500-999, indices 11-20 get 1000-1499 and indices 21-29 get 1500-1999.
                if (i > 2 * particleCount / layerCount)//第三层
                {
                    rReduceTime = r_.Next(1500, 2000);
                }
                else if (i > particleCount / layerCount)//第二层
                {
                    rReduceTime = r_.Next(1000, 1500);
                }
                else//第一层
                {
                    rReduceTime = r_.Next(500, 1000);
                }
                particleExistTimeList.Add(rReduceTime);
                particleSubScaleList.Add(1.0f / rReduceTime);

                particleAlpha.Add(1.0f);
                // Alpha drops by a fixed amount on each Update call. For example, rReduceTime 1000
                // gives 0.002 per call, so alpha reaches zero after 500 calls.
                particleAlphaSubList.Add(1.0f / (rReduceTime / 2));

                // Every particle starts at the effect's origin.
                particlePositionList.Add(position);
            }

        }



        public void Update(TimeSpan elapsedTime)
        {
            if (IsGoOn())
            {
                for (int i = 0; i < particleCount; i++)
                {
                    // Each call counts down a fixed 33 whatever elapsedTime is. A particle with
                    // 1000 therefore goes negative on its 31st call.
                    particleExistTimeList[i] -= 33;
                    if (particleExistTimeList[i] < 0)
                    {
                        // Once its time has run out, the particle's direction gains 0.1 in Y on
                        // each call, so its path curves toward larger Y, which is downward on
                        // screen.
                        particleMoveDirectionList[i] += new Vector2(0, 0.1f);
                        particleMoveDirectionList[i].Normalize();
                    }
                    // Position moves by direction times speed on each call, with no scaling by
                    // elapsed time.
                    particlePositionList[i] += particleMoveDirectionList[i] * particleMoveSpeedList[i];
                    particleRotationList[i] += particleRotationSpeedList[i];
                    particleAlpha[i] -= particleAlphaSubList[i];
                }
            }
        }


        public void Draw(AESpriteBatch batch)
        {
            if (IsGoOn())
            {
                // Additive blending makes overlapping sparks brighter. This method opens and
                // closes its own batch.
                batch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);
                for (int i = 0; i < particleCount; i++)
                {
                    if (particleScaleList[i] > 0)
                    {
                        // An origin at the texture centre makes rotation spin each sprite in
                        // place, and White multiplied by alpha fades it.
                        batch.Draw(particleList[i],
                            particlePositionList[i],
                            null, Color.White * particleAlpha[i],
                            particleRotationList[i],
                            new Vector2(particleList[i].Width / 2, particleList[i].Height / 2),
                            particleScaleList[i], SpriteEffects.None, 0.0f);
                    }

                }
                batch.End();
            }
        }

        /// <summary>
        /// Returns true as soon as any particle has a non-zero scale and stores that in goOn, so
        /// once true it stays true. With count 0 it returns the stored value, which starts as
        /// false.
        /// </summary>
        private bool IsGoOn()
        {

            for (int i = 0; i < particleCount; i++)
            {
                if (particleScaleList[i] != 0)
                {
                    goOn = true;
                    return goOn;
                }
            }
            return goOn;
        }
    }

}
