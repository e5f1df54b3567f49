/*
 * Handles drawing and touch input for the endless-mode play screen, all working on shared fields
 * of the partial class. Touch moves turn the launcher toward the finger. Releases either swap the
 * current and next bubbles or fire, and the Shoot button can also fire, depending on the
 * "ShootType" and "ChooseType" values in StateManager.Shared. The fire and hasPlayedEffect flags
 * gate every action that changes the loaded bubble, so nothing can be swapped or fired while a
 * bubble is in flight. The Bomb and Special buttons replace the loaded bubble and count down their
 * stock. AddLeaveBubble snaps a finished shot into the top grid row.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// Calls the base screen first, so the electric effect and the aiming line are painted over
        /// whatever the base draws.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);

            // The electric sprites are drawn only while electricEffectStart is set, and the whole
            // electric array is walked each frame.
            if (electricEffectStart)
            {
                for (int i = 0; i < electric.Length; i++)
                {
                    electric[i].Draw(elapsedTime, totalTime);
                }
            }

            // lineEle holds the aiming line that SetLineOfSight builds, and it is drawn only while
            // startEffectLineOfSight is true.
            if (startEffectLineOfSight)
            {
                lineEle.Draw(elapsedTime, totalTime);
            }
        }

        #region 按钮的事件
        /// <summary>
        /// On press, the Shoot button switches to a two-frame "on" sheet that plays in a loop until
        /// it is released.
        /// </summary>
        void Button_Shoot_Pressed(object sender, TouchEventArgs e)
        {
            shootSprite.Texture = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Button\btn_shoot_on");
            // The sheet is two frames side by side, so each frame is half the texture width and
            // its full height.
            shootSprite.FrameSize = new Point(shootSprite.Texture.Width / 2, shootSprite.Texture.Height);
            shootSprite.SheetSize = new Point(2, 1);
            shootSprite.CurrentFrame = new Point(0, 0);
            // 1,666,666 ticks of 100 ns each comes to about 166.7 ms per frame, so the two frames
            // alternate roughly six times a second.
            shootSprite.TimeSpanPerFrame = TimeSpan.FromTicks(1666666);
            shootSprite.IsFrameLoop = true;
        }

        /// <summary>
        /// Puts back the single-frame idle texture before any firing check, so the button always
        /// looks released even when no shot follows.
        /// </summary>
        void Button_Shoot_Released(object sender, TouchEventArgs e)
        {
            shootSprite.Texture = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Button\btn_shoot");
            shootSprite.FrameSize = new Point(shootSprite.Texture.Width, shootSprite.Texture.Height);
            shootSprite.SheetSize = new Point(1, 1);
            shootSprite.CurrentFrame = new Point(0, 0);
            shootSprite.IsFrameLoop = false;

            // fire is true while a bubble is in flight, so a second shot cannot start until
            // AddLeaveBubble clears it.
            if (!fire)
            {
                // While hasPlayedEffect is set, the shot is refused after the texture reset, and
                // no sound, score change or counter update happens.
                if (this.hasPlayedEffect)
                {
                    return;
                }
                AudioManager.Current.PlaySoundEffect("BubbleShoot_Sound");
                // Each shot costs 100 points while the score is positive, so 300 becomes 200; a
                // score of zero or less is set to 0.
                if (StateManager.Shared.Get<int>("Score") <= 0)
                {
                    StateManager.Shared.Set<int>("Score", 0);
                }
                else
                {
                    StateManager.Shared.Set<int>("Score", StateManager.Shared.Get<int>("Score") - 100);
                }
                // fire is set only when a bubble is loaded, but shootNum and UpDifficult still run
                // when playerSprite is null.
                if (playerSprite != null)
                {
                    fire = true;
                }
                shootNum++;
                this.UpDifficult();
            }

        }

        /// <summary>
        /// Turns the loaded bubble into a Bomb, using one from the bomb stock, but only while
        /// nothing is in flight and the loaded bubble is not already a Bomb.
        /// </summary>
        void bomboSprite_Released(object sender, TouchEventArgs e)
        {
            if (!fire)
            {
                if (playerSprite != null)
                {
                    if (playerSprite.kind != BubbleKind.Bomb)
                    {
                        // The old sprite is removed from MaskLayer before the replacement is
                        // added, so only one loaded bubble is shown.
                        MaskLayer.RemoveChild(playerSprite);
                        playerSprite = new BubbleSprite(contentManager, BubbleKind.Bomb, -1, -1);
                        MaskLayer.AddChild(playerSprite);
                        // When the stock reaches zero the button and its counter label are taken
                        // off TipsLayer, and bomboSprite is set to null. Otherwise the label shows
                        // the count that is left.
                        bobmoNum--;
                        if (bobmoNum <= 0)
                        {
                            TipsLayer.RemoveChild(bomboSprite);
                            TipsLayer.RemoveChild(BomboNumLabel);
                            bomboSprite = null;
                        }
                        else
                        {
                            BomboNumLabel.Text = bobmoNum.ToString();
                        }


                        // playerSprite was just made a Bomb, so this switch takes the Bomb case
                        // and tints the launcher black.
                        switch (playerSprite.kind)
                        {
                            case BubbleKind.LightBlue:
                                batterSprite.ChangeColor(new Color(0, 227, 227));
                                break;
                            case BubbleKind.Blue:
                                batterSprite.ChangeColor(new Color(0, 172, 255));
                                break;
                            case BubbleKind.Red:
                                batterSprite.ChangeColor(new Color(213, 0, 0));
                                break;
                            case BubbleKind.LightRed:
                                batterSprite.ChangeColor(new Color(237, 8, 219));
                                break;
                            case BubbleKind.Orange:
                                batterSprite.ChangeColor(new Color(226, 160, 0));
                                break;
                            case BubbleKind.Purple:
                                batterSprite.ChangeColor(new Color(178, 23, 232));
                                break;
                            case BubbleKind.Yellow:
                                batterSprite.ChangeColor(new Color(246, 232, 0));
                                break;
                            case BubbleKind.Green:
                                batterSprite.ChangeColor(new Color(7, 207, 1));
                                break;
                            case BubbleKind.Dark:
                                batterSprite.ChangeColor(Color.White);
                                break;
                            case BubbleKind.Special:
                                batterSprite.ChangeColor(new Color(178, 23, 232));
                                break;
                            case BubbleKind.Bomb:
                                batterSprite.ChangeColor(Color.Black);
                                break;
                            default:
                                batterSprite.ChangeColor(Color.White);
                                break;
                        }

                        // Rebuilds the aiming line in the new bubble's colour, so the line matches
                        // the loaded bubble.
                        if (this.drawLineOfSight)
                        {
                            this.SetLineOfSight(this.GetCurrentKindColor(playerSprite));
                        }
                    }                   
                }
            }
        }

        /// <summary>
        /// Works the same way as the bomb handler, but loads a Special bubble and draws on baidaNum
        /// and its label.
        /// </summary>
        void baidaSprite_Released(object sender, TouchEventArgs e)
        {
            if (!fire)
            {
                if (playerSprite != null)
                {
                    if (playerSprite.kind != BubbleKind.Special)
                    {
                        MaskLayer.RemoveChild(playerSprite);
                        playerSprite = new BubbleSprite(contentManager, BubbleKind.Special, -1, -1);
                        MaskLayer.AddChild(playerSprite);
                        baidaNum--;
                        // When the Special stock is used up, the button and label are removed and
                        // baidaSprite is set to null, so the button cannot be used again.
                        if (baidaNum <= 0)
                        {
                            TipsLayer.RemoveChild(baidaSprite);
                            TipsLayer.RemoveChild(BaidaNumLabel);
                            baidaSprite = null;
                        }
                        else
                        {
                            BaidaNumLabel.Text = baidaNum.ToString();
                        }


                        // The loaded kind is always Special here, which tints the launcher (178,
                        // 23, 232), the same value used for Purple.
                        switch (playerSprite.kind)
                        {
                            case BubbleKind.LightBlue:
                                batterSprite.ChangeColor(new Color(0, 227, 227));
                                break;
                            case BubbleKind.Blue:
                                batterSprite.ChangeColor(new Color(0, 172, 255));
                                break;
                            case BubbleKind.Red:
                                batterSprite.ChangeColor(new Color(213, 0, 0));
                                break;
                            case BubbleKind.LightRed:
                                batterSprite.ChangeColor(new Color(237, 8, 219));
                                break;
                            case BubbleKind.Orange:
                                batterSprite.ChangeColor(new Color(226, 160, 0));
                                break;
                            case BubbleKind.Purple:
                                batterSprite.ChangeColor(new Color(178, 23, 232));
                                break;
                            case BubbleKind.Yellow:
                                batterSprite.ChangeColor(new Color(246, 232, 0));
                                break;
                            case BubbleKind.Green:
                                batterSprite.ChangeColor(new Color(7, 207, 1));
                                break;
                            case BubbleKind.Dark:
                                batterSprite.ChangeColor(Color.White);
                                break;
                            case BubbleKind.Special:
                                batterSprite.ChangeColor(new Color(178, 23, 232));
                                break;
                            case BubbleKind.Bomb:
                                batterSprite.ChangeColor(Color.Black);
                                break;
                            default:
                                batterSprite.ChangeColor(Color.White);
                                break;
                        }

                        if (this.drawLineOfSight)
                        {
                            this.SetLineOfSight(this.GetCurrentKindColor(playerSprite));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts back the idle pause texture that PauseButton_Pressed swapped out, then opens the
        /// pause popup and passes it this screen.
        /// </summary>
        void PauseButton_Released(object sender, TouchEventArgs e)
        {
            PauseButton.Background = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Button\btn_pause");

            this.Popup(new PauseScreen(null, this));
        }

        /// <summary>
        /// Pausing turns Enabled off, and GamePlayScreen_Released checks Enabled first, so release
        /// input is ignored until Pause(false) turns it back on.
        /// </summary>
        public override void Pause(bool isPasue)
        {
            base.Enabled = !isPasue;
            base.Pause(isPasue);
        }

        void PauseButton_Pressed(object sender, TouchEventArgs e)
        {
            PauseButton.Background = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Button\btn_pause_on");
        }
        #endregion

        /// <summary>
        /// Aims the launcher at the touch point. The launcher pivots at (245, 670), and touches in
        /// the bottom control strip are ignored.
        /// </summary>
        void GamePlayScreen_Moved(object sender, TouchEventArgs e)
        {
            // When ChooseType is 1, only the bottom-left part (y > 590 and x < 320) is ignored;
            // otherwise the whole strip below y = 590 is ignored.
            if (StateManager.Shared.Get<int>("ChooseType") == 1)
            {
                if (e.Position.Y > 590f && e.Position.X < 320f)
                {
                    return;
                }
            }
            else
            {
                if (e.Position.Y > 590f)
                {
                    return;
                }
            }

            float TouchX = e.Position.X;
            float TouchY = e.Position.Y;

            // The distance is zero only when the touch is exactly on the pivot. The angle is then
            // set to 0, which avoids dividing by zero below.
            if (Math.Sqrt((670 - TouchY) * (670 - TouchY) + (245 - TouchX) * (245 - TouchX)) <= 0)
            {
                angle = 0;
            }
            else
            {
                // The arc cosine of the horizontal offset over the distance gives an angle from 0
                // to π, measured from the leftward direction. A touch at (245, 470) gives acos(0)
                // = π/2 (straight up), and one at (45, 670) gives acos(1) = 0.
                angle = (float)Math.Acos((245 - TouchX) / (Math.Sqrt((670 - TouchY) * (670 - TouchY) + (245 - TouchX) * (245 - TouchX))));
            }

            if (this.drawLineOfSight)
            {
                // Below y = 590, which can only happen here when ChooseType is 1, the aiming line
                // is cleared instead of redrawn.
                if (e.Position.Y <= 590f)
                {
                    this.SetLineOfSight(this.GetCurrentKindColor(playerSprite));
                }
                else
                {
                    this.lineEle.ClearFlows();
                }
            }

            // Subtracting π/2 makes straight up a rotation of 0; a touch at (45, 670) turns the
            // launcher by −π/2.
            batterSprite.Rotation = ((float)angle - MathHelper.PiOver2);
        }
        
        #region OnBackKeyPress
        /// <summary>
        /// The hardware back key opens the same pause popup as the on-screen pause button.
        /// </summary>
        void GamePlayScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            this.Popup(new PauseScreen(null, this));
        }
        #endregion

        #region OnReleased
        /// <summary>
        /// Release handler. When ShootType is 1 it can either swap bubbles or fire; in other modes
        /// it only swaps, and firing goes through the Shoot button.
        /// </summary>
        void GamePlayScreen_Released(object sender, TouchEventArgs e)
        {
            // Enabled is off while paused (see Pause), so releases are dropped then.
            if (!this.Enabled)
            {
                return;
            }

            #region ChangeBubbleImg
            // Hides the swap-preview labels that GameScreen_Pressed showed, whatever area the
            // finger is lifted in.
            if (changeBubbleLabel_1.Visible)
            {
                changeBubbleLabel_2.Visible = false;
                changeBubbleLabel_1.Visible = false;
            }
            #endregion

            if (StateManager.Shared.Get<int>("ShootType") == 1)
            {
                float TouchX = e.Position.X;
                float TouchY = e.Position.Y;

                if (!fire)
                {
                    if (this.hasPlayedEffect)
                    {
                        return;
                    }
                    // The bottom-left box (y ≥ 580, x < 180) is the swap area, the same box
                    // GameScreen_Pressed checks.
                    if ((e.Position.Y >= 580f) && (e.Position.X < 180f))
                    {
                        if (playerSprite != null)
                        {
                            if (!fire)
                            {
                                AudioManager.Current.PlaySoundEffect("ChangeBubble_Sound", false);

                                // middeBubble keeps the current kind, so it can become the next
                                // bubble after the loaded bubble takes the next one's kind.
                                this.middeBubble = playerSprite.kind;

                                this.MaskLayer.RemoveChild(playerSprite);

                                playerSprite = new BubbleSprite(contentManager, nextSprite.kind, -1, -1);
                                playerSprite.state = BubbleState.Normal;
                                // In this mode the new loaded bubble sits at y = 690; the other
                                // branch uses y = 670.
                                playerSprite.Position = new Vector2(245, 690);
                                this.MaskLayer.AddChild(playerSprite);

                                this.MaskLayer.RemoveChild(nextSprite);

                                // The next bubble is rebuilt with the saved kind and placed at the
                                // preview spot (125, 678).
                                nextSprite = new BubbleSprite(contentManager, middeBubble, -2, -2);
                                nextSprite.state = BubbleState.Normal;
                                nextSprite.Position = new Vector2(125, 678);
                                this.MaskLayer.AddChild(nextSprite);

                                // Tints the launcher to match the kind just loaded; Dark and
                                // unlisted kinds use white.
                                switch (playerSprite.kind)
                                {
                                    case BubbleKind.LightBlue:
                                        batterSprite.ChangeColor(new Color(0, 227, 227));
                                        break;
                                    case BubbleKind.Blue:
                                        batterSprite.ChangeColor(new Color(0, 172, 255));
                                        break;
                                    case BubbleKind.Red:
                                        batterSprite.ChangeColor(new Color(213, 0, 0));
                                        break;
                                    case BubbleKind.LightRed:
                                        batterSprite.ChangeColor(new Color(237, 8, 219));
                                        break;
                                    case BubbleKind.Orange:
                                        batterSprite.ChangeColor(new Color(226, 160, 0));
                                        break;
                                    case BubbleKind.Purple:
                                        batterSprite.ChangeColor(new Color(178, 23, 232));
                                        break;
                                    case BubbleKind.Yellow:
                                        batterSprite.ChangeColor(new Color(246, 232, 0));
                                        break;
                                    case BubbleKind.Green:
                                        batterSprite.ChangeColor(new Color(7, 207, 1));
                                        break;
                                    case BubbleKind.Dark:
                                        batterSprite.ChangeColor(Color.White);
                                        break;
                                    case BubbleKind.Special:
                                        batterSprite.ChangeColor(new Color(178, 23, 232));
                                        break;
                                    case BubbleKind.Bomb:
                                        batterSprite.ChangeColor(Color.Black);
                                        break;
                                    default:
                                        batterSprite.ChangeColor(Color.White);
                                        break;
                                }

                                if (this.drawLineOfSight)
                                {
                                    this.SetLineOfSight(this.GetCurrentKindColor(playerSprite));
                                }
                            }
                        }
                    }
                    else if (e.Position.Y < 580f && e.Position.Y >= 75f)
                    {
                        AudioManager.Current.PlaySoundEffect("BubbleShoot_Sound");
                        // Takes the same 100-point shot cost as Button_Shoot_Released.
                        if (StateManager.Shared.Get<int>("Score") <= 0)
                        {
                            StateManager.Shared.Set<int>("Score", 0);
                        }
                        else
                        {
                            StateManager.Shared.Set<int>("Score", StateManager.Shared.Get<int>("Score") - 100);
                        }
                        // Recomputes the aim from the release point. y < 580 puts the touch at
                        // least 90 units above the pivot, so the distance cannot be zero.
                        angle = (float)Math.Acos((245 - TouchX) / (Math.Sqrt((670 - TouchY) * (670 - TouchY) + (245 - TouchX) * (245 - TouchX))));
                        batterSprite.Rotation = ((float)angle - MathHelper.PiOver2);
                        if (playerSprite != null)
                        {
                            fire = true;
                        }
                        shootNum++;
                        this.UpDifficult();
                    }
                }
            }
            else
            {
                // In modes other than ShootType 1, a release only handles a swap; firing is left
                // to Button_Shoot_Released.
                if (!fire)
                {
                    if (this.hasPlayedEffect)
                    {
                        return;
                    }
                    if ((e.Position.Y >= 580f) && (e.Position.X < 180f))
                    {
                        if (playerSprite != null)
                        {
                            if (!fire)
                            {
                                AudioManager.Current.PlaySoundEffect("ChangeBubble_Sound", false);

                                this.middeBubble = playerSprite.kind;

                                this.MaskLayer.RemoveChild(playerSprite);

                                playerSprite = new BubbleSprite(contentManager, nextSprite.kind, -1, -1);
                                playerSprite.state = BubbleState.Normal;
                                // In this mode the loaded bubble is placed at (245, 670), right on
                                // the launcher pivot used for aiming.
                                playerSprite.Position = new Vector2(245, 670);
                                this.MaskLayer.AddChild(playerSprite);

                                this.MaskLayer.RemoveChild(nextSprite);

                                nextSprite = new BubbleSprite(contentManager, middeBubble, -2, -2);
                                nextSprite.state = BubbleState.Normal;
                                nextSprite.Position = new Vector2(125, 678);
                                this.MaskLayer.AddChild(nextSprite);

                                switch (playerSprite.kind)
                                {
                                    case BubbleKind.LightBlue:
                                        batterSprite.ChangeColor(new Color(0, 227, 227));
                                        break;
                                    case BubbleKind.Blue:
                                        batterSprite.ChangeColor(new Color(0, 172, 255));
                                        break;
                                    case BubbleKind.Red:
                                        batterSprite.ChangeColor(new Color(213, 0, 0));
                                        break;
                                    case BubbleKind.LightRed:
                                        batterSprite.ChangeColor(new Color(237, 8, 219));
                                        break;
                                    case BubbleKind.Orange:
                                        batterSprite.ChangeColor(new Color(226, 160, 0));
                                        break;
                                    case BubbleKind.Purple:
                                        batterSprite.ChangeColor(new Color(178, 23, 232));
                                        break;
                                    case BubbleKind.Yellow:
                                        batterSprite.ChangeColor(new Color(246, 232, 0));
                                        break;
                                    case BubbleKind.Green:
                                        batterSprite.ChangeColor(new Color(7, 207, 1));
                                        break;
                                    case BubbleKind.Dark:
                                        batterSprite.ChangeColor(Color.White);
                                        break;
                                    case BubbleKind.Special:
                                        batterSprite.ChangeColor(new Color(178, 23, 232));
                                        break;
                                    case BubbleKind.Bomb:
                                        batterSprite.ChangeColor(Color.Black);
                                        break;
                                    default:
                                        batterSprite.ChangeColor(Color.White);
                                        break;
                                }

                                if (this.drawLineOfSight)
                                {
                                    this.SetLineOfSight(this.GetCurrentKindColor(playerSprite));
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region OnPressed
        /// <summary>
        /// A press in the swap box shows a preview before the release does the swap: label 1 takes
        /// the next bubble's colour and label 2 the loaded bubble's.
        /// </summary>
        void GameScreen_Pressed(object sender, TouchEventArgs e)
        {
            // Uses the same in-flight and effect guards as the release handler, so the preview
            // appears only when a swap could really happen.
            if (!fire)
            {
                if (this.hasPlayedEffect)
                {
                    return;
                }
                if ((e.Position.Y >= 580f) && (e.Position.X < 180f))
                {
                    if (nextSprite != null)
                    {
                        changeBubbleLabel_1.ChangeColor(this.GetCurrentKindColor(nextSprite));
                    }
                    // Each label is recoloured only if its sprite exists, but both labels are
                    // shown either way.
                    if (playerSprite != null)
                    {
                        changeBubbleLabel_2.ChangeColor(this.GetCurrentKindColor(playerSprite));
                    }

                    changeBubbleLabel_1.Visible = true;
                    changeBubbleLabel_2.Visible = true;
                }
            }
        }
        #endregion

        #region AddLeaveBubble
        /// <summary>
        /// Places the bubble that finished its flight (checkBubble) into the top grid row, at the
        /// free column nearest its x position. It also resets the firing state, so another shot can
        /// be made.
        /// </summary>
        private void AddLeaveBubble()
        {
            float[] dis = new float[GRID_X_SIZE];
            for (int i = 0; i < GRID_X_SIZE; i++)
            {
                // The centre of column i is at 45 + i × (44 + offset). With offset 0, column 3 is
                // at 177 and column 4 at 221.
                dis[i] = MathHelper.Distance(45 + i * (44 + offset), checkBubble.Position.X);
            }

            int X = -1;
            float distance = 0;
            // Linear search for the nearest column. Because the test is strictly less-than, a tie
            // keeps the lower index. A bubble at x = 190 is 13 from column 3 and 31 from column 4,
            // so X = 3.
            for (int i = 0; i < dis.Length; i++)
            {
                if (i == 0)
                {
                    X = 0;
                    distance = dis[0];
                }
                else
                {
                    if (dis[i] < distance)
                    {
                        distance = dis[i];
                        X = i;
                    }
                }
            }

            // Clearing fire here is what lets the Shoot button and the release handler fire again.
            fire = false;
            // checkBubble is taken off MaskLayer but is still read below for its position and
            // kind.
            this.MaskLayer.RemoveChild(checkBubble);
            CheckList.Clear();
            setAngle = false;
            // While the chosen cell is taken, the search looks one column further out on both
            // sides and takes a free column, preferring the one whose centre is closer to the
            // bubble.
            int startX = X;
            for (int step = 1; ExsitBubble[0][X] != null && step < GRID_X_SIZE; step++)
            {
                int left = startX - step;
                int right = startX + step;
                bool leftFree = left >= 0 && ExsitBubble[0][left] == null;
                bool rightFree = right < GRID_X_SIZE && ExsitBubble[0][right] == null;
                if (leftFree && rightFree)
                {
                    // When both neighbours are free and equally far away, the comparison is false,
                    // so the right-hand column is chosen.
                    X = MathHelper.Distance(45 + right * (44 + offset), checkBubble.Position.X) > MathHelper.Distance(45 + left * (44 + offset), checkBubble.Position.X) ? left : right;
                }
                else if (leftFree)
                {
                    X = left;
                }
                else if (rightFree)
                {
                    X = right;
                }
            }
            // A new EndBubbleSprite with checkBubble's kind is created for row 0, column X, and is
            // stored in the grid.
            ExsitBubble[0][X] = new EndBubbleSprite(contentManager, checkBubble.kind, 0, X);

            // newBubble points to the bubble just placed, so other code can work on the latest
            // placement.
            newBubble = ExsitBubble[0][X];

            // A Bomb is stored in the grid but is not added to BubbleLayer, so it is never drawn
            // as a resting bubble.
            if (checkBubble.kind != BubbleKind.Bomb)
            {
                BubbleLayer.AddChild(ExsitBubble[0][X]);
            }
        }
        #endregion
    }
}
