using System;

#if WINDOWS_PHONE
using System.Windows;
#else
using Android.App;
using Newtonsoft.Json;
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI;

using DrawingPoint = Microsoft.Xna.Framework.Point;
using System.ComponentModel;
using MelraRel.Android.GameFramework.UI.Control;
using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class LevelGameScreen : GameScreenObj
    {
        #region 按钮事件

        private void Button_Shoot_Pressed(object sender, TouchEventArgs e)
        {
            shootSprite.Texture = contentManager.Load<Texture2D>("Textures" + "\\" + "PlayScreen" + "\\" + "Button" + "\\" + "btn_shoot_on" + Config.isChinese);
            shootSprite.FrameSize = new DrawingPoint(shootSprite.Texture.Width / 2, shootSprite.Texture.Height);
            shootSprite.SheetSize = new DrawingPoint(2, 1);
            shootSprite.CurrentFrame = new DrawingPoint(0, 0);
            shootSprite.IsFrameLoop = false;
        }

        private void Button_Shoot_Released(object sender, TouchEventArgs e)
        {
            if (playRoationHand == false && StudyLayer.Visible == true && StateManager.Shared.Get<int>(backgroundName + "_Level") == 1 && !ShowTwice)
            {
                ShowTwice = true;
                CircleLable.Visible = false;
                HandLable.Visible = false;
                switch (StateManager.Shared.Get<int>(backgroundName + "_Level"))
                {
                    case 0: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_1 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_1;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_1 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_1; break;
                    case 1: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_2 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_2;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_2 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_2; break;
                    case 2: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_3 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_3;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_3 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_3; break;
                    case 3: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_4 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_4;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_4 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_4; break;
                    case 4: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_5 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_5;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_5 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_5; break;
                    default: tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_6 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_6;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_6 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_6; break;
                }
                if (Config.needChinese)
                {
                    tipsLabel_1.Position = new Vector2(100, 280);
                    tipsLabel_2.Position = new Vector2(60, 320);
                }
                else
                {
                    tipsLabel_1.Position = new Vector2(80, 280);
                    tipsLabel_2.Position = new Vector2(60, 320);
                }
                
                showStudyLayer = false;
            }
            shootSprite.Texture = contentManager.Load<Texture2D>("Textures" + "\\" + "PlayScreen" + "\\" + "Button" + "\\" + "btn_shoot" + "" + Config.isChinese);
            shootSprite.FrameSize = new DrawingPoint(shootSprite.Texture.Width, shootSprite.Texture.Height);
            shootSprite.SheetSize = new DrawingPoint(1, 1);
            shootSprite.CurrentFrame = new DrawingPoint(0, 0);
            shootSprite.IsFrameLoop = false;

            if (fire == false)
            {
                if (hasPlayedEffect == true)
                {
                    return;
                }
                else
                {
                    AudioManager.Current.PlaySoundEffect("BubbleShoot_Sound");
                    if (StateManager.Shared.Get<int>("Score") <= 0)
                    {
                        StateManager.Shared.Set<int>("Score", 0);
                    }
                    else
                    {
                        StateManager.Shared.Set<int>("Score", StateManager.Shared.Get<int>("Score") - 100);
                    }
                }
                if (playerSprite != null)
                {
                    if (unAddNum != 0)
                    {
                        unAddNum--;
                    }
                    else
                    {
                        useBubble += 1;
                    }
                    fire = true;
                }
            }
        }

        private void bomboSprite_Released(object sender, TouchEventArgs e)
        {
            if (!fire)
            {
                if (playerSprite != null)
                {
                    if (playerSprite.kind != BubbleKind.Bomb)
                    {
                        MaskLayer.RemoveChild(playerSprite);
                        playerSprite = new BubbleSprite(contentManager, BubbleKind.Bomb, -1, -1);
                        MaskLayer.AddChild(playerSprite);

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

                        switch (playerSprite.kind)
                        {
                            case BubbleKind.LightBlue: batterSprite.ChangeColor(new Color(0, 227, 227)); break;
                            case BubbleKind.Blue: batterSprite.ChangeColor(new Color(0, 172, 255)); break;
                            case BubbleKind.Red: batterSprite.ChangeColor(new Color(213, 0, 0)); break;
                            case BubbleKind.LightRed: batterSprite.ChangeColor(new Color(237, 8, 219)); break;
                            case BubbleKind.Orange: batterSprite.ChangeColor(new Color(226, 160, 0)); break;
                            case BubbleKind.Purple: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                            case BubbleKind.Yellow: batterSprite.ChangeColor(new Color(246, 232, 0)); break;
                            case BubbleKind.Green: batterSprite.ChangeColor(new Color(7, 207, 1)); break;
                            case BubbleKind.Dark: batterSprite.ChangeColor(Color.White); break;
                            case BubbleKind.Special: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                            case BubbleKind.Bomb: batterSprite.ChangeColor(Color.Black); break;
                            default: batterSprite.ChangeColor(Color.White); break;
                        }

                        if (drawLineOfSight)
                            SetLineOfSight(GetCurrentKindColor(playerSprite));
                    }
                }
            }
        }

        private void PauseButton_Released(object sender, TouchEventArgs e)
        {
            PauseButton.Background = contentManager.Load<Texture2D>("Textures" + "\\" + "PlayScreen" + "\\" + "Button" + "\\" + "btn_pause");
            base.Popup(new PauseScreen(this, null));
        }

        private void PauseButton_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            PauseButton.Background = contentManager.Load<Texture2D>("Textures" + "\\" + "PlayScreen" + "\\" + "Button" + "\\" + "btn_pause_on");
        }

        private void GamePlayScreen_Moved(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<int>("ChooseType") == 1)
            {
                if (e.Position.Y > 590 && e.Position.X < 320)
                {
                    return;
                }
            }
            else
            {
                if (e.Position.Y > 590)
                {
                    return;
                }
            }
            float x = e.Position.X;
            float y = e.Position.Y;

            if (Math.Sqrt((670 - y) * (670 - y) + (245 - x) * (245 - x)) <= 0)
            {
                angle = 0;
            }
            else
            {
                angle = (float)Math.Acos((245 - x) / Math.Sqrt((670 - y) * (670 - y) + (245 - x) * (245 - x)));
            }

            if (drawLineOfSight)
            {
                if (e.Position.Y <= 590)
                {
                    SetLineOfSight(GetCurrentKindColor(playerSprite));
                }
                else
                {
                    lineEle.ClearFlows();
                }
            }

            batterSprite.Rotation = (float)angle - (float)Math.PI / 2;
        }

        private void GamePlayScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            base.Popup(new PauseScreen(this, null));
        }

        private void GamePlayScreen_Released(object sender, TouchEventArgs e)
        {
            if (!Enabled) return;
            if (playRoationHand == false && StudyLayer.Visible == true && StateManager.Shared.Get<int>(backgroundName + "_Level") == 1 && !ShowTwice)
            {
                ShowTwice = true;
                CircleLable.Visible = false;
                HandLable.Visible = false;
                switch (StateManager.Shared.Get<int>(backgroundName + "_Level"))
                {
                    case 0:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_1 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_1;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_1 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_1; break;
                    case 1:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_2 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_2;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_2 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_2; break;
                    case 2:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_3 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_3;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_3 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_3; break;
                    case 3:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_4 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_4;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_4 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_4; break;
                    case 4:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_5 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_5;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_5 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_5; break;
                    default:
                        tipsLabel_1.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpUp_6 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpUp_6;
                        tipsLabel_2.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.TipsHelpDown_6 : AndroidBubble.Bubble.Resource.Resource_en_US.TipsHelpDown_6; break;
                }
                if (Config.needChinese)
                {
                    tipsLabel_1.Position = new Vector2(100, 280);
                    tipsLabel_2.Position = new Vector2(60, 320);
                }
                else
                {
                    tipsLabel_1.Position = new Vector2(80, 280);
                    tipsLabel_2.Position = new Vector2(60, 320);
                }
                showStudyLayer = false;
            }
            if (changeBubbleLabel_1.Visible == true)
            {
                changeBubbleLabel_2.Visible = false;
                changeBubbleLabel_1.Visible = false;
            }

            if (StateManager.Shared.Get<int>("ShootType") == 1)
            {
                float x = e.Position.X;
                float y = e.Position.Y;
                if (fire == false)
                {
                    if (hasPlayedEffect == true)
                    {
                        return;
                    }
                    if (e.Position.Y >= 580 &&
                    e.Position.X < 180)
                    {
                        if (playerSprite != null)
                        {
                            if (fire == false)
                            {
                                if (playRoationHand == true && StudyLayer.Visible == true)
                                {
                                    StudyLayer.Visible = false;
                                }
                                AudioManager.Current.PlaySoundEffect("ChangeBubble_Sound", false);
                                middeBubble = playerSprite.kind;

                                MaskLayer.RemoveChild(playerSprite);

                                playerSprite = new BubbleSprite(contentManager, nextSprite.kind, -1, -1);
                                playerSprite.state = BubbleState.Normal;
                                playerSprite.Position = new Vector2(245, 690);
                                MaskLayer.AddChild(playerSprite);

                                MaskLayer.RemoveChild(nextSprite);
                                nextSprite = new BubbleSprite(contentManager, middeBubble, -2, -2);
                                nextSprite.state = BubbleState.Normal;
                                nextSprite.Position = new Vector2(125, 678);
                                MaskLayer.AddChild(nextSprite);

                                switch (playerSprite.kind)
                                {
                                    case BubbleKind.LightBlue: batterSprite.ChangeColor(new Color(0, 227, 227)); break;
                                    case BubbleKind.Blue: batterSprite.ChangeColor(new Color(0, 172, 255)); break;
                                    case BubbleKind.Red: batterSprite.ChangeColor(new Color(213, 0, 0)); break;
                                    case BubbleKind.LightRed: batterSprite.ChangeColor(new Color(237, 8, 219)); break;
                                    case BubbleKind.Orange: batterSprite.ChangeColor(new Color(226, 160, 0)); break;
                                    case BubbleKind.Purple: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                                    case BubbleKind.Yellow: batterSprite.ChangeColor(new Color(246, 232, 0)); break;
                                    case BubbleKind.Green: batterSprite.ChangeColor(new Color(7, 207, 1)); break;
                                    case BubbleKind.Dark: batterSprite.ChangeColor(Color.White); break;
                                    case BubbleKind.Special: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                                    case BubbleKind.Bomb: batterSprite.ChangeColor(Color.Black); break;
                                    default: batterSprite.ChangeColor(Color.White); break;
                                }

                                if (drawLineOfSight)
                                    SetLineOfSight(GetCurrentKindColor(playerSprite));
                            }
                        }
                    }
                    else if (e.Position.Y < 580 &&
                        e.Position.Y >= 75)
                    {
                        AudioManager.Current.PlaySoundEffect("BubbleShoot_Sound");
                        if (StateManager.Shared.Get<int>("Score") <= 0)
                        {
                            StateManager.Shared.Set<int>("Score", 0);
                        }
                        else
                        {
                            StateManager.Shared.Set<int>("Score", StateManager.Shared.Get<int>("Score") - 100);
                        }

                        angle = (float)Math.Acos((245 - x) / Math.Sqrt((670 - y) * (670 - y) + (245 - x) * (245 - x)));
                        batterSprite.Rotation = (float)angle - (float)Math.PI / 2;
                        if (playerSprite != null)
                        {
                            if (unAddNum != 0)
                            {
                                unAddNum--;
                            }
                            else
                            {
                                useBubble += 1;
                            }
                            fire = true;
                        }
                    }
                }

            }
            else
            {
                if (fire == false)
                {
                    if (hasPlayedEffect == true)
                    {
                        return;
                    }
                    if (e.Position.Y >= 580 &&
                        e.Position.X < 180)
                    {
                        if (playerSprite != null)
                        {
                            if (fire == false)
                            { 
                                if (playRoationHand == true && StudyLayer.Visible == true)
                                {
                                    StudyLayer.Visible = false;
                                }
                                AudioManager.Current.PlaySoundEffect("ChangeBubble_Sound", false);
                                middeBubble = playerSprite.kind;

                                MaskLayer.RemoveChild(playerSprite);

                                playerSprite = new BubbleSprite(contentManager, nextSprite.kind, -1, -1);
                                playerSprite.state = BubbleState.Normal;
                                playerSprite.Position = new Vector2(245, 670);
                                MaskLayer.AddChild(playerSprite);

                                MaskLayer.RemoveChild(nextSprite);
                                nextSprite = new BubbleSprite(contentManager, middeBubble, -2, -2);
                                nextSprite.state = BubbleState.Normal;
                                nextSprite.Position = new Vector2(125, 678);
                                MaskLayer.AddChild(nextSprite);

                                switch (playerSprite.kind)
                                {
                                    case BubbleKind.LightBlue: batterSprite.ChangeColor(new Color(0, 227, 227)); break;
                                    case BubbleKind.Blue: batterSprite.ChangeColor(new Color(0, 172, 255)); break;
                                    case BubbleKind.Red: batterSprite.ChangeColor(new Color(213, 0, 0)); break;
                                    case BubbleKind.LightRed: batterSprite.ChangeColor(new Color(237, 8, 219)); break;
                                    case BubbleKind.Orange: batterSprite.ChangeColor(new Color(226, 160, 0)); break;
                                    case BubbleKind.Purple: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                                    case BubbleKind.Yellow: batterSprite.ChangeColor(new Color(246, 232, 0)); break;
                                    case BubbleKind.Green: batterSprite.ChangeColor(new Color(7, 207, 1)); break;
                                    case BubbleKind.Dark: batterSprite.ChangeColor(Color.White); break;
                                    case BubbleKind.Special: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                                    case BubbleKind.Bomb: batterSprite.ChangeColor(Color.Black); break;
                                    default: batterSprite.ChangeColor(Color.White); break;
                                }

                                if (drawLineOfSight)
                                    SetLineOfSight(GetCurrentKindColor(playerSprite));
                            }
                        }
                    }
                }
            }
        }

        private void LevelGameScreen_Pressed(object sender, TouchEventArgs e)
        {
            if (!fire)
            {
                if (hasPlayedEffect == true)
                {
                    return;
                }
                else if (e.Position.Y >= 580 &&
                    e.Position.X < 180)
                {
                    if (nextSprite != null)
                    {
                        changeBubbleLabel_1.ChangeColor(GetCurrentKindColor(nextSprite));
                    }

                    if (playerSprite != null)
                    {
                        changeBubbleLabel_2.ChangeColor(GetCurrentKindColor(playerSprite));

                    }

                    changeBubbleLabel_1.Visible = true;
                    changeBubbleLabel_2.Visible = true;
                }
            }
        }

        private void baidaSprite_Released(object sender, TouchEventArgs e)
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

                        switch (playerSprite.kind)
                        {
                            case BubbleKind.LightBlue: batterSprite.ChangeColor(new Color(0, 227, 227)); break;
                            case BubbleKind.Blue: batterSprite.ChangeColor(new Color(0, 172, 255)); break;
                            case BubbleKind.Red: batterSprite.ChangeColor(new Color(213, 0, 0)); break;
                            case BubbleKind.LightRed: batterSprite.ChangeColor(new Color(237, 8, 219)); break;
                            case BubbleKind.Orange: batterSprite.ChangeColor(new Color(226, 160, 0)); break;
                            case BubbleKind.Purple: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                            case BubbleKind.Yellow: batterSprite.ChangeColor(new Color(246, 232, 0)); break;
                            case BubbleKind.Green: batterSprite.ChangeColor(new Color(7, 207, 1)); break;
                            case BubbleKind.Dark: batterSprite.ChangeColor(Color.White); break;
                            case BubbleKind.Special: batterSprite.ChangeColor(new Color(178, 23, 232)); break;
                            case BubbleKind.Bomb: batterSprite.ChangeColor(Color.Black); break;
                            default: batterSprite.ChangeColor(Color.White); break;
                        }

                        if (drawLineOfSight)
                            SetLineOfSight(GetCurrentKindColor(playerSprite));
                    }
                }
            }
        }
        #endregion
    }
}
