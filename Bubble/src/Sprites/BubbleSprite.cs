/*
 * Drives one bubble, either in the hex-offset grid or in fixed launcher slots chosen by negative
 * gridX. Initialize picks the texture from kind and the "BubbleTypeContainsNum" flag in
 * StateManager, then places the sprite, so it must run before Update or Draw use Texture. Update
 * is a state machine. Normal snaps the bubble to its slot, Move flies it along MoveAngle, Fall
 * lifts it briefly then drops it with gravity G and fades it, Disappar shrinks it and emits
 * particles, Breth nudges it out and back, and Effect carries it along a three-point Bezier curve.
 * ChangeState switches the state and seeds whatever start data that state needs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;
using Bubble.Effects;
using Bubble.Class;


namespace Bubble.Sprites
{
    /// <summary>
    /// 气泡精灵
    /// </summary>
    public class BubbleSprite : UserSprite
    {
        /// <summary>
        /// gridX is the row and sets Y; gridY is the column and sets X. Negative gridX values -1 to
        /// -4 select fixed slots off the grid.
        /// </summary>
        public int gridX, gridY;
        public BubbleState state;
        //气泡半径
        private float Radius;
        public BubbleKind kind;
        /// <summary>
        /// 判断气泡是否要产生消失效果
        /// </summary>
        public bool effect=false;

        public bool destroyChecked;//标记是否已查找到
        public bool fallChecked;//标记是否已查找到

        /// <summary>
        /// These are pixels per second and are subtracted from Position in Move. They are
        /// recomputed from MoveAngle whenever MoveAngle is nonzero; otherwise values set from
        /// outside are used as they are.
        /// </summary>
        public double xMoveSpeed;
        public double yMoveSpeed;
        /// <summary>
        /// X拱起时的方向
        /// </summary>
        private double xBrethSpeed;
        /// <summary>
        /// Y轴方向
        /// </summary>
        private double yBrethSpeed;
        /// <summary>
        /// Grid spacing is 44 + offset = 44 pixels between columns and 40 + offsetY = 38 pixels
        /// between rows.
        /// </summary>
        private float offset = 0;
        private float offsetY=-2;
        /// <summary>
        /// Fall polls this through Run and lowers Opacity by 0.01 only on calls where it returns
        /// true.
        /// </summary>
        private Class.TimeContrl reduseTime = new Class.TimeContrl(0.05f);

        private ParticleSystem ps;
        private ContentManager content;

        public bool beginMove = false;

        

        public double MoveAngle = 0;//移动的角度-----

        /// <summary>
        /// Move starts at 1200 pixels per second. After the first 0.1 s it slows by speedUp, 400
        /// per second, and is then held at 1000.
        /// </summary>
        public double moveSpeed = 1200;
        private double speedUp = 400;

        public double BrethAngle = 0;//拱起角度-----

        public int orderIndex = -1;


        float moveTime = 0;
        float effectTime = 0;

        #region 新添加的动画

        /// <summary>
        /// G is created lazily: float.MinValue marks it unset, and the first read stores
        /// 124.999985. With no setter, it stays fixed after that.
        /// </summary>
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

        private float g=float.MinValue;
        /// <summary>
        /// 是否已经添加了同色气泡
        /// </summary>
        public bool hasAddSameKind=false;

        /// <summary>
        /// 延时时间
        /// </summary>
        public float delayBreathTime =0.1f;
        /// <summary>
        /// 气泡掉落时间
        /// </summary>
        public float fallTime = 0;

        /// <summary>
        /// Time accumulated in Breth, compared against delayBreathTime. It is cleared when Breth
        /// ends.
        /// </summary>
        float brethDelaytime = 0;
        /// <summary>
        /// 拱起动画时间
        /// </summary>
        int brethTime = 0;

        /// <summary>
        /// 原来第一段的速度
        /// </summary>
        public double firstSpeed = 0.3f;

        #endregion

        /// <summary>
        /// The Bezier parameter for Effect, running from 0 toward 1.
        /// </summary>
        float t = 0;

        /// <summary>
        /// The constructor only records content, kind and grid slot. Texture loading and
        /// positioning wait for Initialize.
        /// </summary>
        public BubbleSprite(ContentManager backgroundContent, BubbleKind bubbleKind, int PointX, int PointY):base(false)
        {
            content = backgroundContent;
            kind = bubbleKind;
            gridX = PointX;
            gridY = PointY;

            Scale = 1f;

            Visible = true;
            state = BubbleState.Normal;
        }
        /// <summary>
        /// 是否已经播放完成加粒子效果
        /// </summary>
        public bool effectPlayOver = false;
        public override void Initialize()
        {
            if (kind == BubbleKind.Bomb)
            {
                // The bomb uses a two-frame strip, so each frame is half the width. Its origin is
                // 40/216 of the width and 33/54 of the height, which for a 216x54 texture gives
                // (40, 33). 1666666 ticks is about 0.167 s per frame.
                Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_zhadan");
                FrameSize = new Point(Texture.Width / 2, Texture.Height);
                CurrentFrame = new Point(0, 0);
                SheetSize = new Point(2, 1);
                Origin = new Vector2(Texture.Width * 40 / 216, Texture.Height * 33 / 54);

                IsFrameLoop = true;
                TimeSpanPerFrame = TimeSpan.FromTicks(1666666);
                
            }
            else
            {
                // With the flag set, the colour kinds load their "s" variants. The other kinds
                // load the same asset in both branches. A kind missing from both switches leaves
                // Texture unchanged, and if that is null, the Texture.Width read below throws.
                if (StateManager.Shared.Get<bool>("BubbleTypeContainsNum")) //如果有数字，图集有数字；
                {
                    switch (kind)
                    {
                        case BubbleKind.Yellow:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_6s");
                            break;
                        case BubbleKind.Red:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_9s");
                            break;
                        case BubbleKind.Dark:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_1s");
                            break;
                        case BubbleKind.Blue:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_4s");
                            break;
                        case BubbleKind.LightBlue:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_7s");
                            break;
                        case BubbleKind.LightRed:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_2s");
                            break;
                        case BubbleKind.Green:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_8s");
                            break;
                        case BubbleKind.Purple:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_3s");
                            break;
                        case BubbleKind.Orange:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_5s");
                            break;
                        case BubbleKind.ElectricEffect:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_shandian");
                            break;
                        case BubbleKind.Wood:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_wood");
                            break;
                        case BubbleKind.Money:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_jinbi");
                            break;
                        case BubbleKind.Air:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_0");
                            break;
                        case BubbleKind.Special:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_baida");
                            break;
                        case BubbleKind.ProBom:
                            Texture = content.Load<Texture2D>("Textures\\btn_boom");
                            break;
                        case BubbleKind.ProSep:
                            Texture = content.Load<Texture2D>("Textures\\btn_baida");
                            break;
                    }
                }
                else
                {
                    switch (kind)
                    {
                        case BubbleKind.Yellow:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_6");
                            break;
                        case BubbleKind.Red:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_9");
                            break;
                        case BubbleKind.Dark:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_1");
                            break;
                        case BubbleKind.Blue:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_4");
                            break;
                        case BubbleKind.LightBlue:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_7");
                            break;
                        case BubbleKind.LightRed:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_2");
                            break;
                        case BubbleKind.Green:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_8");
                            break;
                        case BubbleKind.Purple:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_3");
                            break;
                        case BubbleKind.Orange:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_5");
                            break;
                        case BubbleKind.ElectricEffect:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_shandian");
                            break;
                        case BubbleKind.Wood:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_wood");
                            break;
                        case BubbleKind.Money:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_jinbi");
                            break;
                        case BubbleKind.Air:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_0");
                            break;
                        case BubbleKind.Special:
                            Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_baida");
                            break;
                        case BubbleKind.ProBom:
                            Texture = content.Load<Texture2D>("Textures\\btn_boom");
                            break;
                        case BubbleKind.ProSep:
                            Texture = content.Load<Texture2D>("Textures\\btn_baida");
                            break;
                    }

                }
                FrameSize = new Point(Texture.Width, Texture.Height);
                SheetSize = new Point(1, 1);
                CurrentFrame = new Point(0, 0);
                Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            }


            // Integer division, so an odd-width texture gives a radius rounded down.
            Radius = Texture.Width / 2;


           

            // Even rows start at x = 45 and odd rows at x = 66, offset by 21. For example, gridX =
            // 3, gridY = 2 gives (66 + 2 * 44, 3 * 38) = (154, 114).
            if (gridX >= 0)
            {
                float AA= 0;
                if (gridX%2==0 )
                {
                 AA=45;
                }else
                {
                 AA =66;
                }
                Position = new Vector2(AA + gridY * (44 + offset), gridX * (40+offsetY));
            }
            else if (gridX == -1)
            {
                moveTime = 0;
                Position = new Vector2(245, 670);
            }
            else if (gridX == -2)
            {
                Position = new Vector2(125, 670);
            }
            else if (gridX == -3)
            {
                Position = new Vector2(435, 695);
            }
            else if (gridX==-4)
            {
                Position = new Vector2(435, 640);
            }

            base.Initialize();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {

            if (kind != BubbleKind.Null)
            {
                // Special bubbles spin 4 degrees per Update call, so the spin speed follows frame
                // rate.
                if (kind == BubbleKind.Special)
                {
                    Rotation += MathHelper.ToRadians(4);
                }
            }

            switch (state)
            {
                case BubbleState.Normal:
                    // Normal rewrites Position every frame from the slot, so any offset left by
                    // another state is erased once the bubble returns here.
                    if (gridX >= 0)
                    {
                        if (gridX % 2 == 0)
                        {
                            Position = new Vector2(45 + gridY * (44 + offset), gridX * (40+offsetY));
                        }
                        else
                        {
                            Position = new Vector2(66 + gridY * (44 + offset), gridX * (40+offsetY));
                        }

                    }
                    else if (gridX == -1)
                    {
                        moveTime = 0;
                        Position = new Vector2(245, 670);
                    }
                    else if (gridX == -2)
                    {
                        Position = new Vector2(125, 670);
                    }

                    break;

                case BubbleState.Move:
                    // With 50 ms frames, after the first 0.1 s each frame takes 20 off the speed,
                    // reaching 1000 about ten frames later. Because the check runs before
                    // subtracting, the speed may dip just under 1000 for one frame before being
                    // pinned.
                    if (MoveAngle != 0)
                    {
                        moveTime += elapsedTime.Milliseconds * 0.001f;
                        if (moveTime > 0.1f)
                        {
                            if (moveSpeed <= 1000)
                            {
                                moveSpeed = 1000;
                            }
                            else
                            {
                                moveSpeed = moveSpeed - speedUp * elapsedTime.Milliseconds * 0.001f;
                            }
                        }
                        AngleHelper angle =AngleHelper.DeltaXYFromAngle(moveSpeed, MoveAngle);
                        xMoveSpeed = angle.X;
                        yMoveSpeed = angle.Y;
                    }

                    // The deltas are subtracted, so a positive yMoveSpeed moves the bubble up the
                    // screen. Like elsewhere, only the Milliseconds component of elapsedTime is
                    // used.
                    Position -= new Vector2((float)xMoveSpeed * elapsedTime.Milliseconds * 0.001f, (float)yMoveSpeed * elapsedTime.Milliseconds * 0.001f);
                    break;
                case BubbleState.Fall:
                    // Each frame's step is 0.5 * G * fallTime², applied cumulatively rather than
                    // as a closed-form path. In the first 0.2 s the bubble rises; at fallTime 0.1
                    // it moves up 0.625 pixels that frame.
                    fallTime += elapsedTime.Milliseconds * 0.001f;
                    if (fallTime <= 0.2f)
                    {
                        Position = Position - new Vector2(0, 0.5f * G * fallTime * fallTime);
                    }
                    else
                    {
                        // When opacity reaches 0, the bubble is hidden on the next Update, so a
                        // landing takes two frames to disappear.
                        if (Opacity <= 0)//--更改Opacity值，减少循环
                        {
                            Opacity = 0;
                            Visible = false;
                        }
                        else if ((Position.X < 320) && (Position.Y + 0.5f * G * (fallTime - 0.2f) * (fallTime - 0.2f)) >= 590)
                        {
                            Position = new Vector2(Position.X, 590);
                            Opacity = 0;
                        }
                        else if ((Position.X > 320) && (Position.Y + 0.5f * G * (fallTime - 0.2f) * (fallTime - 0.2f)) >= 680)
                        {
                            Position = new Vector2(Position.X, 680);
                            Opacity = 0;
                        }
                        else
                        {
                            if (reduseTime.Run(elapsedTime) == true)
                            {
                                Opacity = Opacity - 0.01f;
                            }

                            // The downward step is measured from the end of the rise, so it starts
                            // near zero and grows with the square of the time since then.
                            Position = Position + new Vector2(0, 0.5f * G * (fallTime - 0.2f) * (fallTime - 0.2f));
                        }
                    }
                    break;
                case BubbleState.Disappar:
                    // Scale drops by 0.05 per frame, so a bubble at scale 1 is hidden after about
                    // 20 frames.
                    if (Scale - 0.05f >= 0)
                    {
                        Scale -= 0.05f;
                    }
                    else
                    {
                        Scale = 0;
                        Visible = false;
                    }
                    effectTime += elapsedTime.Milliseconds * 0.001f;
                    // The effect flag is one-shot and is cleared as the particles spawn. This
                    // needs Context to be a BubbleGame with a non-empty el.BulletEffectList. When
                    // effect is false, ps stays null and no particles appear.
                    if (effect == true)
                    {
                        effect = false;
                        ps = new ParticleSystem(content, 1,
                            (Context as BubbleGame).el.BulletEffectList[0], "lizi1");

                        ps.AddParticles(Position);
                    }

                    // After 1.2 s of accumulated effectTime, the particles are dropped and the
                    // state returns to Normal. The bubble keeps Visible false and scale 0.
                    if (effectTime >= 1.2f) 
                    {
                        ps = null;
                        state = BubbleState.Normal;
                    }

                    break;
                case BubbleState.Breth:
                    if (brethTime <= 0)
                    {
                        BrethAngle = 0;
                        brethDelaytime = 0;
                        firstSpeed = 0.3f;

                        ChangeState(BubbleState.Normal);
                    }

                    else
                    {
                        brethDelaytime += elapsedTime.Milliseconds * 0.001f;

                        if (brethDelaytime > delayBreathTime)
                        {
                            // With BrethAngle 0, the step reuses the last computed xBrethSpeed and
                            // yBrethSpeed.
                            if (BrethAngle != 0)
                            {
                                AngleHelper angle = AngleHelper.DeltaXYFromAngle(firstSpeed, BrethAngle);
                                xBrethSpeed = angle.X;
                                yBrethSpeed = angle.Y;
                            }

                            // This moves one step per frame once the delay has passed, so the
                            // nudge length is counted in frames, not seconds.
                            if (brethTime > 9)
                            {
                                Position += new Vector2((float)xBrethSpeed, (float)yBrethSpeed);
                            }
                            else
                            {
                                Position -= new Vector2((float)xBrethSpeed, (float)yBrethSpeed);
                            }


                            brethTime -= 1;
                        }
                    }
                    break;
                case BubbleState.Effect:
                    // The curve is rebuilt from scratch each frame as the Bernstein-weighted sum
                    // of the control points, using t before its increment.
                    if (!effectPlayOver)
                    {

                        riseTime += elapsedTime.Milliseconds * 0.001f;
                       

                        Position = Vector2.Zero;
                        for (int i = 0; i < Vector2s.Count; i++)
                        {
                            Position = Position + AAA(i, Vector2s.Count - 1, t) * Vector2s[i];
                        }
                        // The step added to t grows with riseTime, so the motion speeds up. With
                        // 50 ms frames, the steps are 0.025, 0.05, 0.075 and so on, so t reaches 1
                        // after about 9 frames. The last drawn point is the one computed before t
                        // reached 1.
                        t += (float) (riseTime*AddSpeed);
                        if (t>=1)
                        {
                            effectPlayOver = true;
                        }
                    }
                    break;
            }

            // Particles update in every state, so they play on after Disappar ends, until ps is
            // set to null.
            if (ps != null)
            {
                ps.Update(elapsedTime, totalTime); 
            }


            base.Update(elapsedTime, totalTime);
        }

        List<Vector2> Vector2s = new List<Vector2>();
        float AddSpeed = 0.5f;

        public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
 
            // The particles are drawn after the bubble, so they appear on top of it.
            base.Draw(spriteBatch, elapsedTime, totalTime);
            if (ps != null)
            {
                ps.Draw(spriteBatch, elapsedTime, totalTime);
            }
        }


        /// <summary>
        /// Only the cases below set start data. Other states just change the state field.
        /// </summary>
        public void ChangeState(BubbleState State)
        {
            state = State;
            switch (state)
            {
                case BubbleState.Breth:
                    // Sets 20 steps, which Breth splits into 11 outward and 9 return moves.
                    brethTime = 20;
                    break;
                case BubbleState.Effect:
                    // Control points go from slot -2 through (200, 620) to slot -1, making the
                    // bubble arc 50 pixels upward between the two launcher slots.
                    Vector2s.Add(new Vector2(125, 670));
                    Vector2s.Add(new Vector2(200, 620));
                    Vector2s.Add(new Vector2(245,670));
                    t = 0;
                    break;
                case BubbleState.Move:
                    // Every Move starts from the launcher slot (245, 670), whatever the current
                    // Position.
                    Position = new Vector2(245, 670);
                    break;
                case BubbleState.Disappar:
                    break;
                case BubbleState.Down:
                    break;
            }
        }

        /// <summary>
        /// 改变气泡类型
        /// </summary>
        public void ChangeTexture(BubbleKind kind)
        {
            // kind always changes, but only the seven colour kinds reload a texture, and always
            // the plain variant regardless of the "BubbleTypeContainsNum" flag. FrameSize and
            // Origin keep their earlier values.
            this.kind = kind;
            switch (kind)
            {
                case BubbleKind.Yellow:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_6");
                    break;
                case BubbleKind.Red:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_9");
                    break;
                case BubbleKind.Dark:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_1");
                    break;
                case BubbleKind.Blue:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_4");
                    break;
                case BubbleKind.Green:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_8");
                    break;
                case BubbleKind.Purple:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_3");
                    break;
                case BubbleKind.Orange:
                    Texture = content.Load<Texture2D>("Textures\\Bubble\\bubbles_5");
                    break;
            }
        }
        public void PlayAddBubbleEffect(TimeSpan elapsedTime)
        {

        }

        #region 球形平滑移动
        /// <summary>        
        /// 绘制坐标数列里的第n个坐标点
        /// </summary>        
        /// <param name="n">代表坐标数列里第几个点(从0开始)</param>
        /// <param name="m">代表坐标点数量</param>
        /// <param name="t">代表插值度</param>
        /// <returns>要绘制的坐标点</returns> 
        public static float AAA(int n, int m, float t)
        {
            return (float)(BBB(n, m) * Math.Pow(t, n) * Math.Pow(1 - t, m - n));
        }

        /// <summary> 
        /// 求出从m个中选n个的方法数 
        /// </summary> 
        /// <param name="n">方法m中的选项</param> 
        /// <param name="m">方法n中的总项</param> 
        /// <returns>排列组合数</returns> 
        private static int BBB(int n, int m)
        {
            int mTMP = 1;
            int nTMP = 1;
            for (int i = 0; i < n; ++i)
            {
                mTMP *= (m - i);
                nTMP *= (i + 1);
            }
            return mTMP / nTMP;
        }

        #endregion

        /// <summary>
        /// Seconds spent in Effect. It scales each frame's step added to t.
        /// </summary>
        float riseTime = 0;
    }
}
