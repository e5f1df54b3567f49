/*
 * Shows a floating score number drawn through an ImageNumbers image rather than the sprite's own
 * texture. SetScore passes nonzero values to the image. While Visible, the first Update only
 * records the starting Y. Each later Update lowers Opacity and the image's Alpha by 0.02 and moves
 * the sprite up 0.8 units, until the next step would reach 0 and the sprite hides itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.Sprite;
using static MelraRel.Android.GameFramework.StateManager;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;

namespace Bubble.Sprites
{
    /// <summary>
    /// 分數sprite類別
    /// </summary>
    public class ScoreSprite : UserSprite
    {

        /// <summary>
        /// 圖片
        /// </summary>
        private ImageNumbers image;
        
        /// <summary>
        /// 縮放值
        /// </summary>
        public float setScale;

        /// <summary>
        /// 時間控制器
        /// </summary>
        private TimeContrl timeControl = new TimeContrl(0.1f);

        /// <summary>
        /// 是否已經第一次顯示?
        /// </summary>
        public bool firstShow;

        /// <summary>
        /// y座標
        /// </summary>
        public float PositionY;

        /// <summary>
        /// ZIndex 100 and an image scale of 0.7 are the defaults. When setScale is nonzero, Update
        /// applies it to the image each frame.
        /// </summary>
        public ScoreSprite(ContentManager content):base(true)
        {
            // 新增圖片
            image = new ImageNumbers(true);

            // 載入圖片
            image.Texture = content.Load<Texture2D>("Textures\\PlayScreen\\Score\\score_1");

            // 間隔
            image.Margin = new Vector2(15, 0);

            // 縮放比例
            image.Scale = 0.7f;

            image.Numbers = 0;

            ZIndex = 100;
        }

        private float score;
        public float SetScore
        {
            get { return score; }
            set 
            { 
                // A zero value is stored in score but not passed to the image. The image therefore
                // keeps its previous number, and Draw keeps showing it if that number was nonzero.
                score = value;
                // 若為0時，就不動
                if (value != 0)
                {
                    // 設定轉成int
                    image.Numbers = (int)SetScore;
                    image.Update();
                }
            }
        }
        
        /// <summary>
        /// If Opacity starts at 1, the sprite hides after about 49 fading updates, having risen
        /// about 39 units.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // 設定縮放值（若有設定的話）
            if (setScale != 0)
                image.Scale = setScale;

            // 若為顯示時
            if (Visible)
            {
                // firstShow is never cleared here, so only the first visible period records
                // PositionY and skips one fade step.
                if (!firstShow)
                {
                    firstShow = true;
                    PositionY = Position.Y;
                }

                // 若透明度即將小於0時
                else if (Opacity - 0.02 <= 0.0)
                    Visible = false;
                else
                {
                    // 遞減透明度
                    Opacity -= 0.02f;

                    // 圖片透明度也遞減
                    image.Alpha -= 0.02f;

                    // 持續向上遞減
                    Position = new Vector2(Position.X, Position.Y - 0.8f);
                }

                // The image is realigned on every visible update so it follows the upward drift,
                // staying 10 units left of Position.
                image.Position = Position - new Vector2(10, 0);
            }

            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// base.Draw is not called, so only the number image appears.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // 只有顯示時才繪 && 數字不為0
            if (Visible && image.Numbers != 0)
            {
                // 繪製
                image.Draw(spriteBatch);

            }

        }


        /// <summary>
        /// 轉換位置
        /// </summary>
        /// <param name="position"></param>
        public void ChangePosition(Vector2 position)
        {
            // Moves the image together with the sprite so the 10-unit offset is kept.
            Position = position;
            image.Position = Position - new Vector2(10, 0);

        }
    }
}
