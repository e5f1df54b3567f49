/*
 * Plays a two-phase pop on a single-frame image once a caller makes it visible. It first swells to
 * about 1.4 scale and settles near 1, then holds for 0.8 s. It then swells to about 1.6, drops
 * below 0.9 and hides itself. Update moves between the phases through shared flags, PlayEffect
 * does the per-frame scaling, and Rest clears everything once the sprite is hidden after the
 * second phase has begun.
 */
using MelraRel.Android.GameFramework.Sprite;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bubble.Sprites
{
    public class ComboSprite:UserSprite
    {
        public ComboSprite(Texture2D texture)
        {
            Texture = texture;
            CurrentFrame = new Point(0, 0);
            FrameSize = new Point(texture.Width, texture.Height);
            SheetSize = new Point(1, 1);
            IsFrameLoop = false;
            Scale = 0f;
            Visible = false;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Visible)
            {
                if (!endEffect)
                {
                    PlayEffect(endScale);
                }
                else
                {
                    // Hold between phases: after 0.8 s the second phase is armed by setting the
                    // endScale field to 0.8 and endPlayEffect, so the next pop ends by hiding the
                    // sprite.
                    stayTime += elapsedTime.Milliseconds * 0.001f;
                    if (stayTime >= 0.8f)
                    {
                        stayTime = 0;
                        endScale = 0.8f;
                        endEffect = false;
                        addScale = true;
                        endPlayEffect = true;
                    }
                }
            }
            else if (endScale != 1.4f)
            {
                Rest();
            }
            base.Update(elapsedTime, totalTime);
        }

        private bool addScale = true;
        private float endScale = 1.4f;
        private float stayTime;
        private bool endEffect;
        private bool endPlayEffect;

        /// <summary>
        /// The parameter shadows the endScale field, so the peak and floor values worked out below
        /// stay local. A 0.8 argument means speed 0.2, peak 1.6 and floor 0.8; anything else means
        /// speed 0.15, peak 1.4 and floor 1. Scale climbs by the speed until it reaches the peak,
        /// possibly passing it by up to 0.1, then falls by the speed and the phase ends once Scale
        /// is at or below floor plus 0.1. For example, phase two from 1.05 goes 1.25, 1.45, 1.65,
        /// then 1.45, 1.25, 1.05, 0.85 and hides.
        /// </summary>
        private void PlayEffect(float endScale)
        {
            float speed = 0f;
            if (endScale == 0.8f)
            {
                speed = 0.2f;
            }
            else
            {
                speed = 0.15f;
            }
            if (!endEffect)
            {
                endScale = endScale == 1.4f ? endScale : 1.6f;
                if (Scale + speed <= endScale + 0.1f && addScale)
                {
                    Scale += speed;
                }
                if (Scale >= endScale)
                {
                    addScale = false;
                }
                endScale = endScale == 1.4f ? 1f : 0.8f;
                if (Scale - speed >= endScale - 0.1f && !addScale)
                {
                    Scale -= speed;
                }
                if (Scale <= endScale + 0.1f && !addScale)
                {
                    endEffect = true;
                    if (endPlayEffect)
                        Visible = false;
                }
            }
        }

        private void Rest()
        {
            addScale = true;
            stayTime = 0f;
            endEffect = false;
            endScale = 1.4f;
            endPlayEffect = false;
            Scale = 0f;

        }
    }
}
