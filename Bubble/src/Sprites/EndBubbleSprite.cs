/*
 * Models one bubble in a row-offset grid whose per-frame behaviour is picked by its state. Normal
 * pins it to its grid cell, Fall lifts it briefly and then drops it under a fixed gravity while
 * fading, and Disappar shrinks it and plays a particle burst. Breth pushes it out and back along
 * an angle, and Effect flies it along a curve shaped by three fixed points. ChangeState prepares
 * the data a state needs before switching. Initialize picks the texture and Radius, which the grid
 * placement in Update depends on, and Update and Draw also drive and draw the particle system.
 */
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;
using Bubble.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Bubble.Sprites
{
    public class EndBubbleSprite : MelraRel.Android.GameFramework.Sprite.UserSprite
    {
        #region 变量
        public int gridX, gridY;
        public BubbleState state = BubbleState.BeforeReady;
        /// <summary>
        /// Half the texture width in whole pixels; one grid column is twice this wide.
        /// </summary>
        private float Radius;
        public BubbleKind kind;
        public bool effect;
        public bool destroyChecked;
        public bool fallChecked;
        public double xMoveSpeed;
        public double yMoveSpeed;
        private double xBrethSpeed;
        private double yBrethSpeed;
        public int newGridX, newGridY;
        ParticleSystem ps;

        private ContentManager content;
        /// <summary>
        /// float.MinValue marks the value as not yet set; the G getter fills in its constant on
        /// first read and returns the stored value afterwards.
        /// </summary>
        private float g=float.MinValue;

        public float G
        {
            get
            {
                if (g.Equals(float.MinValue))
                {
                    g = 124.999985f;
                }
                return g;
            }
        }

        public double moveSpeed = 1200;
        public double MoveAngle;
        public double BrethAngle = 0;

        /// <summary>
        /// Gates the fade in Fall: Opacity drops by 0.01 only on updates where this timer reports
        /// true.
        /// </summary>
        private Class.TimeContrl reduseTime = new TimeContrl(0.05f);
        public int orderIndex = -1;
        private float effectTime;

        /// <summary>
        /// Control points of the Effect curve; each ChangeState(Effect) call appends three more, so
        /// entering Effect twice gives a six-point, higher-degree curve.
        /// </summary>
        private List<Vector2> Vector2s = new List<Vector2>();
        public bool hasAddSameKind;
        /// <summary>
        /// Scales riseTime into the per-update growth of the curve parameter t.
        /// </summary>
        private float AddSpeed = 0.5f;
        #endregion

        #region 使用布偶还原位置的参数
        /// <summary>
        /// Seconds Breth waits before moving; brethDelaytime is not cleared between steps, so once
        /// the wait has passed every update takes a step.
        /// </summary>
        public float delayBreathTime = 0.1f;
        /// <summary>
        /// Length of each Breth step, split into x and y parts by AngleHelper; it is put back to
        /// the same value when a breath ends.
        /// </summary>
        public double firstSpeed = 0.30000001192092896f;
        /// <summary>
        /// Seconds spent in Fall; the first 0.2 s are the upward lift and the rest is the drop.
        /// </summary>
        public float fallTime;
        private float brethDelaytime;
        private BubbleState laststate;
        /// <summary>
        /// Breath steps left; ChangeState(Breth) sets it to 20 and each step counts down one.
        /// </summary>
        private int brethTime;
        /// <summary>
        /// Curve parameter for Effect, starting at 0; the effect counts as played once it reaches
        /// 1.
        /// </summary>
        private float t;
        public bool effectPlayOver = false;// 特效播放完毕
        
        #endregion
        #region 构造方法
        /// <summary>
        /// Only stores the content, kind and grid cell, with textures loaded later in Initialize;
        /// the state is set to Normal here, replacing the BeforeReady field default.
        /// </summary>
        public EndBubbleSprite(ContentManager backgroundContent,BubbleKind bubbleKind, int PointX, int PointY):base(false)
        {
            content = backgroundContent;
            kind = bubbleKind;
            gridX = PointX;
            gridY = PointY;
            newGridX = PointX;
            newGridY = PointY;
            Scale = 1f;
            Visible = true;
            state = BubbleState.Normal;
        }
#endregion
        public override void Initialize()
        {
            if(kind == BubbleKind.Bomb)
            {
                Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_zhadan");
                // Two-frame looping sheet; 1,666,666 ticks is about 0.167 s per frame, and the
                // origin is a fixed fraction of the sheet size rather than its centre.
                FrameSize = new Point(Texture.Width / 2, Texture.Height);
                CurrentFrame = new Point(0, 0);
                SheetSize = new Point(2, 1);

                Origin = new Vector2((float)Texture.Width * 40 / 216, (float)Texture.Height *33/54);

                IsFrameLoop = true;
                TimeSpanPerFrame = TimeSpan.FromTicks(1666666);
                Scale = 0.8f;
            }else
            {
                // The flag in the shared StateManager picks between two texture sets for the same
                // kinds; a kind with no case keeps whatever Texture already holds.
                if (StateManager.Shared.Get<bool>(GameRes.BubbleTypeContainsNum))
                {
                    switch (kind)
                    {
                        case BubbleKind.Yellow: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_6s"); break;
                        case BubbleKind.Red: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_9s"); break;
                        case BubbleKind.Dark: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_1s"); break;
                        case BubbleKind.Blue: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_4s"); break;
                        case BubbleKind.LightBlue: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_7s"); break;
                        case BubbleKind.LightRed: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_2s"); break;
                        case BubbleKind.Green: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_8s"); break;
                        case BubbleKind.Purple: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_3s"); break;
                        case BubbleKind.Orange: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_5s"); break;
                        case BubbleKind.ElectricEffect: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_shandian"); break;
                        case BubbleKind.Wood: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_wood"); break;
                        case BubbleKind.Money: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_jinbi"); break;
                        case BubbleKind.Air: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_0"); break;
                        case BubbleKind.Special: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_baida"); break;
                        case BubbleKind.ProBom: Texture = content.Load<Texture2D>(@"Textures\btn_boom"); break;
                        case BubbleKind.ProSep: Texture = content.Load<Texture2D>(@"Textures\btn_baida"); break;
                    }
                }else
                {
                    switch (kind)
                    {
                        case BubbleKind.Yellow: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_6"); break;
                        case BubbleKind.Red: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_9"); break;
                        case BubbleKind.Dark: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_1"); break;
                        case BubbleKind.Blue: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_4"); break;
                        case BubbleKind.LightBlue: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_7"); break;
                        case BubbleKind.LightRed: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_2"); break;
                        case BubbleKind.Green: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_8"); break;
                        case BubbleKind.Purple: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_3"); break;
                        case BubbleKind.Orange: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_5"); break;
                        case BubbleKind.ElectricEffect: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_shandian"); break;
                        case BubbleKind.Wood: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_wood"); break;
                        case BubbleKind.Money: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_jinbi"); break;
                        case BubbleKind.Air: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_0"); break;
                        case BubbleKind.Special: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_baida"); break;
                        case BubbleKind.ProBom: Texture = content.Load<Texture2D>(@"Textures\btn_boom"); break;
                        case BubbleKind.ProSep: Texture = content.Load<Texture2D>(@"Textures\btn_baida"); break;
                    }
                }
                
                FrameSize = new Point(Texture.Width, Texture.Height);
                SheetSize = new Point(1, 1);
                CurrentFrame = new Point(0, 0);
                Origin = new Vector2((float)Texture.Width / 2, (float)Texture.Height / 2);
            }
            Radius = Texture.Width / 2;
            // Even rows start at x 45 and odd rows at 66, so rows interleave, and y is 40 per row;
            // gridX is the row and gridY the column. Example: Radius 21, gridX 3, gridY 2 gives
            // (66 + 2 * 42, 3 * 40) = (150, 120).
            Position = (gridX % 2 == 0) ? new Vector2(45 + gridY * (int)(Radius*2), gridX * 40) : new Vector2(66 + gridY * (int)(Radius*2), gridX * 40);
            base.Initialize();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            #region 气泡根据状态做操作
            if(kind!=BubbleKind.Null)
            {
                if (kind == BubbleKind.Special)
                {
                    // A fixed angle is added per update, so the spin speed depends on the frame
                    // rate.
                    Rotation += 0.06981317f;
                }
            }
            switch (state)
            {
                // Recomputed every frame from the grid cell, so changing gridX or gridY moves the
                // bubble at once, and any offset left by other states is snapped away.
                case BubbleState.Normal: Position =  (gridX % 2 == 0) ? new Vector2(45 + gridY * (int) (Radius*2), gridX * 40) : new Vector2(66 + gridY * (int)(Radius*2), gridX * 40); break;
                case BubbleState.Fall: 
                    // elapsedTime.Milliseconds is the millisecond part of the frame time, turned
                    // into seconds here.
                    fallTime += elapsedTime.Milliseconds * 0.001f;
                    if(fallTime <= 0.2f)
                    {
                        // Lift: each frame moves up by 0.5 * G * t^2 at the current time, so the
                        // steps grow; at t = 0.1 the step is about 0.6 px.
                        Position -= new Vector2(0f, (0.5f*G*fallTime*fallTime));
                    }else if (Opacity <= 0f)
                    {
                        // Reached after the floor case below has zeroed Opacity, so a landed
                        // bubble disappears one frame after touching the floor.
                        Opacity = 0f;
                        Visible = false;
                    }else if(Position.X<320f&&Position.Y+0.5f*G*((fallTime-0.2f)*(fallTime-0.2f))+(Context as BubbleGame).variableBank.layerPositionY >= 590)
                    {
                        // Floor hit: the y tested is the position after the next drop step plus
                        // layerPositionY. Left of x 320 the floor is 590 and right of it 680, and
                        // the bubble is pinned there with layerPositionY taken back out. At
                        // exactly x 320 neither floor test applies and it keeps falling.
                        Position = new Vector2(Position.X , 590-(Context as BubbleGame).variableBank.layerPositionY);
                        Opacity = 0f;
                    }else if (Position.X > 320f && Position.Y+0.5f*G*((fallTime-0.2f)*(fallTime-0.2f)) + (Context as BubbleGame).variableBank.layerPositionY >= 680)
                    {
                        Position = new Vector2(Position.X , 680-(Context as BubbleGame).variableBank.layerPositionY);
                        Opacity = 0f;
                    }
                    else
                    {
                        if (reduseTime.Run(elapsedTime))
                        {
                            Opacity -= 0.01f;
                        }
                        // Drop: each frame moves down by 0.5 * G * (t - 0.2)^2; at t = 0.4 that is
                        // 0.5 * 125 * 0.04, about 2.5 px.
                        Position += new Vector2(0f, 0.5f * G * ((fallTime-0.2f) * (fallTime-0.2f)));
                    }
                    break;
                case BubbleState.Disappar:
                    // Shrinks by 0.05 per update, so from scale 1 it is hidden after 20 updates.
                    if (Scale - 0.05f >= 0f)
                    {
                        Scale -= 0.05f;
                    }
                    else
                    {
                        Scale = 0f;
                        Visible = false;
                    }
                    effectTime += elapsedTime.Milliseconds * 0.001f;
                    // effect is a one-shot request: it is cleared here, so the particle system is
                    // built once, at the bubble's position, from the game's first BulletEffectList
                    // entry.
                    if(effect)
                    {
                        effect = false;
                        ps = new ParticleSystem(content, 1, (Context as BubbleGame).el.BulletEffectList[0], "lizi1");
                        ps.AddParticles(Position);
                    }
                    // After 1.2 s the particles are dropped and the state goes back to Normal; the
                    // bubble stays hidden because Visible is not restored.
                    if (effectTime >= 1.2f)
                    {
                        ps = null;
                        state = BubbleState.Normal;
                    }
                    break;
                case BubbleState.Breth:
                    if (brethTime <= 0)
                    {
                        // When the count runs out, the breath values are restored and the bubble
                        // returns to Normal, whose grid snap removes any leftover offset.
                        BrethAngle = 0d; brethDelaytime = 0;firstSpeed = 0.30000001192092896f;
                        ChangeState(BubbleState.Normal);
                    }
                    else
                    {
                        brethDelaytime += elapsedTime.Milliseconds * 0.001f;
                        if (brethDelaytime > delayBreathTime)
                        {
                            // A zero angle skips the recalculation and keeps the previous step
                            // parts, which are zero before any breath has run.
                            if (BrethAngle != 0)
                            {
                                var tmpspeed= AngleHelper.DeltaXYFromAngle(firstSpeed, BrethAngle);
                                xBrethSpeed = tmpspeed.X;
                                yBrethSpeed = tmpspeed.Y;
                            }
                            // brethTime from 20 down to 10 gives 11 outward steps and from 9 down
                            // to 1 gives 9 steps back, so two steps of offset remain until Normal
                            // snaps the bubble to the grid.
                            if (brethTime > 9)
                            {
                                Position += new Vector2((float)xBrethSpeed, (float)yBrethSpeed);
                            }
                            else
                            {
                                Position -= new Vector2((float)xBrethSpeed, (float)yBrethSpeed);
                            }
                            brethTime--;    
                        }
                    }
                    break;
                case BubbleState.Effect: if (!effectPlayOver)
                    {
                        // riseTime grows each update and t grows by riseTime * AddSpeed, so the
                        // bubble speeds up: with 16 ms frames t gains 0.008, 0.016, 0.024 and so
                        // on, passing 1 after about 16 updates.
                        riseTime += elapsedTime.Milliseconds * 0.001f;
                        Position = Vector2.Zero;
                        // Bezier sum: each control point is weighted by AAA; with the three points
                        // at t = 0.5 the weights are 0.25, 0.5 and 0.25, giving (192.5, 645).
                        for (int i = 0; i < Vector2s.Count; i++)
                        {
                            Position += AAA(i, Vector2s.Count - 1, t) * Vector2s[i];
                        }
                        t += (float)(riseTime * AddSpeed);
                        if (t >= 1f)
                        {
                            effectPlayOver =true;
                        }
                    } break; 
            }
            #endregion
            // Once created in Disappar, the particle system is updated every frame whatever the
            // state, until Disappar clears it.
            if (ps != null)
                ps.Update(elapsedTime, totalTime);
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Particles are drawn after the bubble so they appear on top of it.
            base.Draw(spriteBatch, elapsedTime, totalTime);
            if (ps != null)
            {
                ps.Draw(spriteBatch, elapsedTime, totalTime);
            }
        }

        /// <summary>
        /// Sets up state-specific data before switching: Breth gets 20 steps, Effect appends the
        /// curve points and restarts t, and Move places the bubble at the curve's end point (245,
        /// 670); other states just switch.
        /// </summary>
        public void ChangeState(BubbleState State)
        {
            switch(State)
            {
                case BubbleState.Breth:
                    laststate = state;
                    brethTime = 20;
                    break;
                case BubbleState.Effect:
                    Vector2s.Add(new Vector2(125, 670));
                    Vector2s.Add(new Vector2(200, 620));
                    Vector2s.Add(new Vector2(245, 670));
                    t = 0;
                    break;
                case BubbleState.Move:
                    Position = new Vector2(245, 670);
                    break;
             }
            state = State;
        }

        /// <summary>
        /// Swaps only the seven colour kinds, and always from the plain texture set; any other kind
        /// updates kind but keeps the current texture, and the frame size and origin from
        /// Initialize stay unchanged.
        /// </summary>
        public void ChangeTexture(BubbleKind kind)
        {
            this.kind = kind;
            switch (kind)
            {
                case BubbleKind.Yellow: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_6"); break;
                case BubbleKind.Red: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_9"); break;
                case BubbleKind.Dark: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_1"); break;
                case BubbleKind.Blue: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_4"); break;
                case BubbleKind.Green: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_8"); break;
                case BubbleKind.Purple: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_3"); break;
                case BubbleKind.Orange: Texture = content.Load<Texture2D>(@"Textures\Bubble\bubbles_5"); break;
            }
        }

        public void PlayAddBubbleEffect(TimeSpan elapsedTime)
        {
        }
        /// <summary>
        /// Binomial coefficient C(m, n) as a running product: BBB(1, 2) = 2 / 1 = 2, and BBB(2, 2)
        /// = (2 * 1) / (1 * 2) = 1.
        /// </summary>
        static int BBB(int n, int m)//don't use large numbers
        {
            int i, numerator = 1, denominator = 1;
            for (i = 0; i < n; i++)
            {
                numerator *= (m - i);
                denominator *= (i + 1);
            }
            return numerator / denominator;
        }

        /// <summary>
        /// Bernstein weight C(m, n) * t^n * (1 - t)^(m - n) for control point n of a degree-m
        /// curve; for m = 2 the weights are (1 - t)^2, 2t(1 - t) and t^2, which sum to 1.
        /// </summary>
        public static float AAA(int n, int m, float t)
        {
            return (float)(BBB(n, m) * Math.Pow(t, n) * Math.Pow((1 - t), (m - n)));
        }

        /// <summary>
        /// Seconds gathered in Effect, added each update and fed into the growth of t.
        /// </summary>
        private float riseTime;
    }
}
