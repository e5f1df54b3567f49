/*
 * Animates a coin that flies along a LineMove path from a start point, through a middle point, to
 * Config.CoinPosition offset by (0, 10), while cycling through a 12-frame strip. Each Update
 * copies the path's position and rotation onto the sprite. While the path's isStep2 is false the
 * coin grows to 0.8 scale, and once it is true the coin shrinks toward zero. IsDie is raised when
 * the path reports completion.
 */
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;
using Bubble.Class;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Bubble.Sprites
{
    public class CoinSprite : UserSprite
    {
        #region 构造
        public CoinSprite(Vector2 startpos, Vector2 midpos,Texture2D texture)
        {
            Move = new LineMove(new Vector2[]{startpos,midpos,Config.CoinPosition+new Vector2(0,10)});
            Texture = texture;
            FrameSize = new Point(Texture.Width / 12, Texture.Height);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(12, 1);
            Origin = new Vector2(25, 25);
            // 10,000,000 ticks is one second and Next(10, 15) returns 10 to 14, so each frame
            // lasts about 71 to 100 ms.
            TimeSpanPerFrame = new TimeSpan(10000000 / RandomManager.Current.Next(10, 15));
            Scale = 0f;
            IsFrameLoop = true;
            // Starts far off screen at zero scale, so nothing shows before the first Update places
            // it on the path.
            Position = new Vector2(-1000, -1000);

        }
        #endregion
        #region  属性
        private MoveObj Move
        {
            get;
            set;
        }

        public bool IsDie
        {
            get;
            set;
        }

        private float moveSpeed;
        public float MoveSpeed1;
        public float MoveSpeed
        {
            get { return moveSpeed; }
            set
            {
                // The path gets both speeds at once, MoveSpeed1 first and the new value second, so
                // MoveSpeed1 has to be assigned before MoveSpeed for it to reach the path.
                moveSpeed = value;
                ((Move as LineMove)).SetSpeed(new float[] { MoveSpeed1,value});
            }
        }
        #endregion
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Update(elapsedTime, totalTime);
            if (Enabled && Move!=null)
            {
                MoveReslut m = Move.Run(elapsedTime);
                Position = m.Position;
                Rotation = m.Roation;
                if (Move.IsComplete)
                {
                    IsDie = true;
                }
                if ((Move as LineMove).isStep2)
                {
                    // Once isStep2 is true the frame time is re-rolled every update, so the spin
                    // rate jumps around inside the same 10 to 14 frames per second range.
                    TimeSpanPerFrame = new TimeSpan(10000000 / RandomManager.Current.Next(10, 15));
                }
                if(!(Move as LineMove).isStep2)
                {
                // Growth of 0.1 per update reaches 0.8 in 8 updates, while the later shrink of
                // 0.01 per update takes 80 updates to go from 0.8 to 0.
                if(Scale+0.1f<=0.8f)
                    {
                      Scale += 0.1f;
                    }else
                    {
                        Scale = 0.8f;
                    }
                }else 
                 {
                    if(Scale-0.01f>=0f)
                    {
                        Scale -= 0.01f;
                    }else
                    {
                        Scale = 0f;
                    }
                    }
            }
        }
    }
}
