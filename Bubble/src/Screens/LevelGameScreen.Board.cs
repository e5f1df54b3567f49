/*
 * Loads, tracks and clears the level's bubble grid. ExsitBubble is a GRID_Y_SIZE by GRID_X_SIZE
 * jagged array indexed [row][column]. HandExsitBubble fills it from the current level's row
 * strings, and AddLeaveBubble puts the checked bubble into the nearest free top-row cell.
 * GetSameKindNeighbors flood-fills through matching neighbours and tags each one with an
 * orderIndex. RemoveDisBubble and RemoveFallBubble then empty RemoveList and FallList a step at a
 * time on 0.04 s timers, add score once per batch, show popups in free scoreSprite slots and show
 * the combo labels. Score, combo, level and the "LevelUp" flag are shared through StateManager
 * keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI;
using BubbleData;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.UI.Control;
using Newtonsoft.Json.Linq;
using Bubble.Sprites;
using Bubble.Effects;
using Bubble.Class;

namespace Bubble.Screens
{
    public partial class LevelGameScreen : GameScreenObj
    {
        /// <summary>
        /// 取得場上存在的泡泡物件與坐標
        /// </summary>
        private void GetExsitBubbleSprite()
        {
            (this.Context as BubbleGame).bubbleVar.bubbleBankY.Clear();
            (this.Context as BubbleGame).bubbleVar.bubbleBankX.Clear();
            (this.Context as BubbleGame).bubbleVar.bubbleBankKind.Clear();
            // The three lists in bubbleVar were cleared above, so each call replaces the snapshot
            // instead of adding to it. The lists stay parallel, in row-major order: the same index
            // in each describes one bubble. An empty grid leaves all three empty.
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                for (int p = 0; p < GRID_X_SIZE; p++)
                {
                    if (ExsitBubble[k][p] != null)
                    {
                        (this.Context as BubbleGame).bubbleVar.bubbleBankKind.Add(ExsitBubble[k][p].kind);
                        (this.Context as BubbleGame).bubbleVar.bubbleBankX.Add(ExsitBubble[k][p].gridX);
                        (this.Context as BubbleGame).bubbleVar.bubbleBankY.Add(ExsitBubble[k][p].gridY);
                    }
                }
            }
        }

        /// <summary>
        /// base.Draw renders the screen's own layers first. The overlays then follow in a fixed
        /// order: electric arcs, line-of-sight, star particles, then win particles. Each overlay is
        /// guarded by its flag or a null check, so an effect that is off or not created costs
        /// nothing.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
            if (electricEffectStart)
            {
                // Every element of electric is drawn, so the array must be fully filled whenever
                // electricEffectStart is set.
                for (int i = 0; i < electric.Length; i++)
                {
                    electric[i].Draw(elapsedTime, totalTime);
                }
            }
            if (startEffectLineOfSight)
            {
                lineEle.Draw(elapsedTime, totalTime);
            }
            if (starTimeParticle != null)
            {
                starTimeParticle.Draw(spriteBatch);
            }
            if (winPs != null)
            {
                winPs.Draw(spriteBatch, elapsedTime, totalTime);
            }
        }

        /// <summary>
        /// 檢查是否有泡泡停留時間大於0
        /// </summary>
        private bool CheckBubbleBreath()
        {
            // Returns true at the first cell in the Breth state. It returns false only when no
            // grid cell is in that state, and an empty grid also gives false.
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                for (int p = 0; p < GRID_X_SIZE; p++)
                {
                    if (ExsitBubble[k][p] != null && ExsitBubble[k][p].state == BubbleState.Breth)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 新增停留的泡泡
        /// </summary>
        private void AddLeaveBubble()
        {
            //最接近的位置
            float[] arr = new float[GRID_X_SIZE];
            // The centre X of column i is 45 + i * (44 + offset). With offset 0 the centres are
            // 45, 89, 133 and so on. arr holds the distance from checkBubble's X to each centre.
            for (int i = 0; i < GRID_X_SIZE; i++)
            {
                arr[i] = MathHelper.Distance(45 + (i * (44 + offset)), checkBubble.Position.X);
            }

            //離指定點最近的位置 存入bux.index
            short box_index = -1;
            float box = 0;
            // A linear minimum search. The strict < keeps the lower column when two distances tie.
            // Example with offset 0 and X = 100: the distances are 55, 11, 33, ..., so box_index
            // becomes 1.
            for (int k = 0; k < arr.Length; k++)
            {
                if (k == 0)
                {
                    box_index = 0;
                    box = arr[0];
                    continue;
                }
                if (arr[k] < box)
                {
                    box = arr[k];
                    box_index = (short)k;
                }
            }
            //若有exsitBubble 則改為隔壁格
            MaskLayer.RemoveChild(checkBubble);

            CheckList.Clear();

            // If the nearest top-row cell is taken, this moves to the closest column not yet
            // tried. Only when every top-row cell is taken is the occupied cell overwritten.
            while (ExsitBubble[0][box_index] != null)
            {
                //判斷要修正到左邊格子或是右邊格子
                arr[box_index] = float.MaxValue;
                // Each column already tried was set to float.MaxValue just above, so this picks
                // the nearest untried column. next_index stays -1 once every column has been
                // tried.
                short next_index = -1;
                for (int k = 0; k < arr.Length; k++)
                {
                    if (arr[k] != float.MaxValue && (next_index == -1 || arr[k] < arr[next_index]))
                        next_index = (short)k;
                }
                if (next_index == -1)
                {
                    break;
                }
                box_index = next_index;
            }

            // The placed sprite is built fresh from checkBubble's kind at row 0, column box_index.
            // checkBubble itself was already taken off MaskLayer above.
            ExsitBubble[0][box_index] = new BubbleSprite(contentManager, checkBubble.kind, 0, box_index);

            // newBubble is a second, separate sprite with the same kind and cell. It is not added
            // to any layer here.
            newBubble = new BubbleSprite(contentManager, ExsitBubble[0][box_index].kind, 0, box_index);
            // A Bomb is still recorded in ExsitBubble, so it holds the cell, but it is not added
            // to BubbleLayer.
            if (checkBubble.kind != BubbleKind.Bomb)
                BubbleLayer.AddChild(ExsitBubble[0][box_index]);
        }

        /// <summary>
        /// 處理取得Json檔內的關卡資訊
        /// </summary>
        private void HandExsitBubble()
        {
            // The level number is stored per background under backgroundName + "_Level" and is
            // 1-based, so level 1 reads BulletEffectList[0].
            int nowLevel = StateManager.Shared.Get<int>(backgroundName + "_Level");
            levelData = levelList.BulletEffectList[nowLevel - 1];
            // Grid row k reads levelData.Row(k + 1). For example, k = 0 reads Row1 and k = 13
            // reads Row14. A row past 13 would match no case and stay an empty string.
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                string str = string.Empty;
                // k => row
                switch (k)
                {
                    case 0:
                        str = levelData.Row1;
                        break;
                    case 2:
                        str = levelData.Row3;
                        break;
                    case 4:
                        str = levelData.Row5;
                        break;
                    case 6:
                        str = levelData.Row7;
                        break;
                    case 8:
                        str = levelData.Row9;
                        break;
                    case 10:
                        str = levelData.Row11;
                        break;
                    case 12:
                        str = levelData.Row13;
                        break;
                    case 1:
                        str = levelData.Row2;
                        break;
                    case 3:
                        str = levelData.Row4;
                        break;
                    case 5:
                        str = levelData.Row6;
                        break;
                    case 7:
                        str = levelData.Row8;
                        break;
                    case 9:
                        str = levelData.Row10;
                        break;
                    case 11:
                        str = levelData.Row12;
                        break;
                    case 13:
                        str = levelData.Row14;
                        break;
                }
                for (int i = 0; i < GRID_X_SIZE; i++)
                {
                    // An empty row string leaves that whole row unchanged. Otherwise the character
                    // at position i picks the kind for column i, so each string must be at least
                    // GRID_X_SIZE long or Substring throws.
                    if (str != string.Empty)
                    {
                        //Map => BubbleKind
                        switch (str.Substring(i, 1))
                        {
                            case "Y":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Yellow, k, i);
                                    break;
                                }
                            case "R":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Red, k, i);
                                    break;
                                }
                            case "B":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Blue, k, i);
                                    break;
                                }
                            case "G":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Green, k, i);
                                    break;
                                }
                            case "D":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Dark, k, i);
                                    break;
                                }
                            case "P":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Purple, k, i);
                                    break;
                                }
                            case "O":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Orange, k, i);
                                    break;
                                }
                            case "X":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.LightBlue, k, i);
                                    break;
                                }
                            case "Z":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.LightRed, k, i);
                                    break;
                                }
                            case "I":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Money, k, i);
                                    break;
                                }
                            case "A":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Special, k, i);
                                    break;
                                }
                            case "E":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.ElectricEffect, k, i);
                                    break;
                                }
                            case "C":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Air, k, i);
                                    break;
                                }
                            case "W":
                                {
                                    ExsitBubble[k][i] = new BubbleSprite(contentManager, BubbleKind.Wood, k, i);
                                    break;
                                }
                        }
                        // A character with no case creates no sprite and leaves the cell as it
                        // was. Only non-null cells are added to BubbleLayer.
                        if (ExsitBubble[k][i] != null)
                            BubbleLayer.AddChild(ExsitBubble[k][i]);
                    }
                }
            }
            // "LevelUp" is cleared only after the whole grid has been built.
            StateManager.Shared.Set<Boolean>("LevelUp", false);
        }

        /// <summary>
        /// 取得關卡的泡泡類型
        /// </summary>
        private int GetLevleBubbleCount()
        {
            // Reads the same row strings as HandExsitBubble, with the same 1-based level lookup
            // and row mapping, but creates no sprites. It also assigns levelData as a side effect.
            int nowLevel = StateManager.Shared.Get<int>(backgroundName + "_Level");
            var BubbleCount = 0;
            levelData = levelList.BulletEffectList[nowLevel - 1];
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                string str = string.Empty;
                // k => row
                switch (k)
                {
                    case 0:
                        str = levelData.Row1;
                        break;
                    case 2:
                        str = levelData.Row3;
                        break;
                    case 4:
                        str = levelData.Row5;
                        break;
                    case 6:
                        str = levelData.Row7;
                        break;
                    case 8:
                        str = levelData.Row9;
                        break;
                    case 10:
                        str = levelData.Row11;
                        break;
                    case 12:
                        str = levelData.Row13;
                        break;
                    case 1:
                        str = levelData.Row2;
                        break;
                    case 3:
                        str = levelData.Row4;
                        break;
                    case 5:
                        str = levelData.Row6;
                        break;
                    case 7:
                        str = levelData.Row8;
                        break;
                    case 9:
                        str = levelData.Row10;
                        break;
                    case 11:
                        str = levelData.Row12;
                        break;
                    case 13:
                        str = levelData.Row14;
                        break;
                }
                for (int i = 0; i < GRID_X_SIZE; i++)
                {
                    if (str != string.Empty)
                    {
                        //Map => BubbleKind
                        switch (str.Substring(i, 1))
                        {
                            // Every character except "I" (Money) is counted, whether or not
                            // HandExsitBubble makes a sprite for it. For example, a row with two
                            // "R" and one "I" adds 2.
                            case "I":
                                break;
                            default:
                                BubbleCount++;
                                break;
                        }
                    }
                }
            }
            // Clears "LevelUp" the same way HandExsitBubble does, so calling either one resets the
            // flag.
            StateManager.Shared.Set<Boolean>("LevelUp", false);
            return BubbleCount;
        }

        /// <summary>
        /// 更換電池顏色
        /// </summary>
        /// <param name="kind">顏色對應的列舉型別</param>
        private void ChangeBatterSprite(BubbleKind kind)
        {
            // Tints batterSprite to match the kind. Special shares Purple's tint, Bomb is black,
            // and Dark and every kind not listed fall back to white.
            switch (kind)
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
        }

        /// <summary>
        /// 移除現場掉落的泡泡
        /// </summary>
        private void RemoveDisBubble(TimeSpan controlTime)
        {
            //取得該陣列的最大X座標+最大Height，拿到分數後顯示的Y位置
            float Yposition = 0;
            float Xposition = 0;
            // While RemoveList has entries, score is added once per batch. getRemoveScore blocks a
            // second award and is only reset in the else branch, once the list is empty.
            if (RemoveList.Count > 0)
            {
                if (!getRemoveScore)
                {
                    getRemoveScore = true;
                    var nowScore = StateManager.Shared.Get<int>("Score");
                    // getscore gives the score for the whole count, and 100 is then taken off for
                    // each Money bubble in the list. If GetShootScore(5) returned 500 and one
                    // entry were Money, 400 would be added.
                    var getShootScore = getscore.GetShootScore(RemoveList.Count);
                    foreach (BubbleSprite bubble in RemoveList)
                    {
                        if (bubble != null && bubble.kind == BubbleKind.Money)
                        {
                            getShootScore = getShootScore - 100;
                        }
                    }
                    StateManager.Shared.Set<Int32>("Score", nowScore + getShootScore);
                }
            // Finds the removed bubble lowest on screen, meaning the largest Y plus the layer
            // offset. Its X and screen Y place the combo label below. Because Yposition starts at
            // 0, bubbles with a screen Y of 0 or less are ignored, and if none is lower both
            // values stay 0.
            foreach (BubbleSprite bubbleSprite in RemoveList)
            {
                if ((bubbleSprite.Position.Y + BubbleLayer.Position.Y) > Yposition)
                {
                    Xposition = bubbleSprite.Position.X;
                    Yposition = bubbleSprite.Position.Y + BubbleLayer.Position.Y;
                }
            }
            // Milliseconds is only the millisecond part of controlTime, scaled here to seconds.
            // With 16 ms per call, the third call reaches 0.048 and passes the 0.04 threshold.
            // set_t is reset only when a group starts to disappear.
            set_t += controlTime.Milliseconds * 0.001f;
            if (set_t >= 0.04f)
            {
                //檢查是否有金錢泡泡
                for (int MonyeBubble = 0; MonyeBubble < RemoveList.Count; ++MonyeBubble)
                {
                    // Money bubbles are set to Disappar on every tick that passes the threshold,
                    // all at once rather than one per tick.
                    if (RemoveList[MonyeBubble] != null && RemoveList[MonyeBubble].kind == BubbleKind.Money)
                    {
                        RemoveList[MonyeBubble].state = BubbleState.Disappar;
                        continue;
                    }
                    // The first non-Money bubble not yet Disappar starts one group per tick. Every
                    // later entry with the same orderIndex (from GetSameKindNeighbors) disappears
                    // with it, and each gets a 100-point popup. The break then ends this tick.
                    if (RemoveList[MonyeBubble].state != BubbleState.Disappar)
                    {
                        for (int i = MonyeBubble + 1; i < this.RemoveList.Count; ++i)
                        {
                            if (RemoveList[MonyeBubble].orderIndex == RemoveList[i].orderIndex)
                            {
                                RemoveList[i].state = BubbleState.Disappar;
                                // A popup uses the first null slot in scoreSprite, and no popup
                                // appears if every slot is taken. Adding BubbleLayer.Position.Y
                                // puts it into TipsLayer's screen space.
                                for (int ScoreSprite = 0; ScoreSprite < scoreSprite.Length; ScoreSprite++)
                                {
                                    if (scoreSprite[ScoreSprite] == null)
                                    {
                                        scoreSprite[ScoreSprite] = new ScoreSprite(contentManager);
                                        scoreSprite[ScoreSprite].ChangePosition(RemoveList[i].Position + new Vector2(0, 10 + BubbleLayer.Position.Y));
                                        scoreSprite[ScoreSprite].SetScore = 100;
                                        scoreSprite[ScoreSprite].Scale = 0.6f;
                                        TipsLayer.AddChild(scoreSprite[ScoreSprite]);
                                        break;
                                    }
                                }

                            }
                        }
                        for (int ScoreSprite = 0; ScoreSprite < scoreSprite.Length; ScoreSprite++)
                        {
                            if (scoreSprite[ScoreSprite] == null)
                            {
                                scoreSprite[ScoreSprite] = new ScoreSprite(contentManager);
                                scoreSprite[ScoreSprite].ChangePosition(RemoveList[MonyeBubble].Position + new Vector2(0, 10 + BubbleLayer.Position.Y));
                                scoreSprite[ScoreSprite].SetScore = 100;
                                scoreSprite[ScoreSprite].Scale = 0.6f;
                                TipsLayer.AddChild(scoreSprite[ScoreSprite]);
                                break;
                            }
                        }
                        // Resetting set_t here makes the next group wait another 0.04 s.
                        set_t = 0;
                        RemoveList[MonyeBubble].state = BubbleState.Disappar;
                        break;
                    }

                }
            }

            //判斷泡泡的透明度，為0就表示已經掉落完畢
            for (int k = 0; k < RemoveList.Count; k++)
            {
                // A bubble is finished once it is Disappar and no longer Visible. It is then taken
                // off BubbleLayer and out of RemoveList.
                if (RemoveList[k].state == BubbleState.Disappar && !RemoveList[k].Visible)
                {
                    BubbleLayer.RemoveChild(RemoveList[k]);
                    RemoveList.RemoveAt(k);
                }
            }

          }
            else
            {
                // An empty list re-arms the score award for the next batch.
                getRemoveScore = false;
            }
            // isCombo is used up here, so each combo adds its score and starts its display only
            // once.
            if (isCombo)
            {
                isCombo = false;

                //舊的加分程序
                var nowScore = StateManager.Shared.Get<int>("Score");
                // The combo count is copied from StateManager into getscore before GetComboScore
                // runs. The same method gives the "+" text in comboScoreLabel below.
                getscore.Combo = StateManager.Shared.Get<int>("Combo");
                var getComboScore = getscore.GetComboScore();
                StateManager.Shared.Set<Int32>("Score", nowScore + getComboScore);

                #region Combo動畫處理
                //Combo的漂亮特效
                int type = 0;
                //避免數值重複
                List<int> list = new List<int>() { 1, 2, 3, 4 };
                // type is always 1 to 4 and never repeats the previous combo's type. The first
                // combo picks at random from four values; after that, the last value is removed
                // and the pick comes from the other three. Types 3 and 4 both use combo_3 and the
                // default colours below.
                if (lastCombNum == 0)
                {
                    type = list[RandomManager.Current.Next(list.Count)];
                    lastCombNum = type;
                }
                else
                {
                    list.Remove(lastCombNum);
                    lastCombNum = list[RandomManager.Current.Next(list.Count)];
                    list.Add(type);
                    type = lastCombNum;
                }
                switch (type)
                {
                    case 1:
                        // Config.isChinese is appended as a suffix to the asset name, so the
                        // texture variant depends on that setting.
                        comboLabel.Background = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Score\combo_1" + Config.isChinese);
                        break;
                    case 2:
                        comboLabel.Background = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Score\combo_2" + Config.isChinese);
                        break;
                    default:
                        comboLabel.Background = contentManager.Load<Texture2D>(@"Textures\PlayScreen\Score\combo_3" + Config.isChinese);
                        break;
                }

                // Clamps X into range: 360 or more becomes 340, and 40 or less becomes 40.
                if (Xposition >= 360)
                {
                    Xposition = 360 - 20;
                }
                if (Xposition <= 40)
                {
                    Xposition = 40;
                }
                // The offsets add up to X - 10 + (w/2 - (w + 20)/2 + 10), which is X - 10, and Y +
                // 40 + h/2. With w = 100 and h = 40, the label's centred origin sits at (X - 10, Y
                // + 60).
                comboLabel.Position = new Vector2(Xposition, Yposition) + new Vector2(-(comboLabel.Width + 20) / 2, 40) + new Vector2(comboLabel.Width / 2, comboLabel.Height / 2);
                // The combo label and number label start at scale 0, which draws them at zero
                // size, around a centred origin. comboScoreLabel is set the same way below.
                comboLabel.Scale = 0;
                comboLabel.Origin = new Vector2(comboLabel.Width / 2, comboLabel.Height / 2);

                comboNumLabel.Text = "x" + StateManager.Shared.Get<int>("Combo").ToString();
                comboNumLabel.Font = Get<SpriteFont>("Shared", "ComboFont");
                comboNumLabel.Origin = new Vector2(comboNumLabel.Width / 2, comboNumLabel.Height / 2);
                comboNumLabel.Scale = 0;

                // The number label's centre sits 40 pixels past the right half of the combo label,
                // on the same line.
                comboNumLabel.Position = comboLabel.Position + new Vector2(comboLabel.Width / 2 + 40, 0);

                //設定combo文字顏色
                Color comboColor = new Color();
                Color comboStrokeColor = new Color();
                switch (type)
                {
                    case 1:
                        comboColor = new Color(242, 154, 44);
                        comboStrokeColor = new Color(239, 253, 225);
                        break;
                    case 2:
                        comboColor = new Color(135, 203, 0);
                        comboStrokeColor = new Color(239, 253, 225);
                        break;
                    default:
                        comboColor = new Color(177, 57, 156);
                        comboStrokeColor = new Color(254, 244, 244);
                        break;
                }
                comboNumLabel.Color = comboColor;
                comboNumLabel.TextStrokeColor = comboStrokeColor;
                comboNumLabel.TextStrokeWidth = 1;

                // The sound plays and the labels are shown only when Combo is above 0. With Combo
                // at 0, the combo score is still added above but nothing is shown.
                if (StateManager.Shared.Get<int>("Combo") > 0)
                {
                    AudioManager.Current.PlaySoundEffect("BubbleCombo_Sound", false);
                    comboLabel.Visible = true;
                    comboNumLabel.Visible = true;
                    firstSet = true;
                    addScaleEffect = true;
                    comboScoreLabel.Text = "+" + getscore.GetComboScore().ToString();
                    comboScoreLabel.Position = comboLabel.Position + new Vector2(50, comboLabel.Height + 5);
                    comboScoreLabel.Font = Get<SpriteFont>("Shared", "ComboSmallFont");
                    comboScoreLabel.Color = comboColor;
                    comboScoreLabel.TextStrokeColor = comboStrokeColor;
                    comboScoreLabel.Origin = new Vector2(comboScoreLabel.Width / 2, comboScoreLabel.Height / 2);
                    comboScoreLabel.Visible = true;
                    comboScoreLabel.Scale = 0;
                    comboScoreLabel.TextStrokeWidth = 1;

                }
                #endregion

            }
            // While comboLabel is visible, PlayeComboEffect runs on every call. Once comboLabel is
            // hidden, the number and score labels are hidden too.
            if (comboLabel.Visible)
            {
                PlayeComboEffect(controlTime);
            }
            else
            {
                comboNumLabel.Visible = false;
                comboScoreLabel.Visible = false;
            }

            // Falling bubbles are scored once per batch, guarded by getFallScore the same way
            // RemoveList is guarded by getRemoveScore.
            if (FallList.Count > 0)
            {
                if (!getFallScore)
                {
                    getFallScore = true;
                    var nowScore = StateManager.Shared.Get<int>("Score");
                    var getfallScore = getscore.GetFallScore(FallList.Count);
                    StateManager.Shared.Set<Int32>("Score", nowScore + getfallScore);
                }
                // Uses the same 0.04 s pacing. The loop breaks as soon as FallX is set, so each
                // tick starts exactly one bubble: the last entry in FallList not yet in the Fall
                // state. set_fall_t is reset only when a bubble starts.
                set_fall_t += controlTime.Milliseconds * 0.001f;
                if (set_fall_t >= 0.04)
                {
                    float FallX = -1;
                    for (int i = FallList.Count - 1; i >= 0; i--)
                    {
                        if (FallList[i].state != BubbleState.Fall)
                        {
                            if (FallX != -1 && FallList[i].gridX == FallX)
                            {
                                set_fall_t = 0;
                                FallList[i].state = BubbleState.Fall;
                            }
                            else if (FallX == -1)
                            {
                                FallX = FallList[i].gridX;
                                set_fall_t = 0;
                                FallList[i].state = BubbleState.Fall;
                                break;
                            }
                        }
                    }

                }

                //隱藏現在掉落的泡泡
                for (int k = FallList.Count - 1; k >= 0; k--)
                {
                    // The loop walks backward so RemoveAt does not shift entries not yet visited.
                    // A bubble that is falling and no longer Visible plays the fall sound, gets a
                    // popup and is removed.
                    if (FallList[k].state == BubbleState.Fall && !FallList[k].Visible)
                    {
                        AudioManager.Current.PlaySoundEffect("BubbleFall_Sound");
                        for (int ScoreSprite = 0; ScoreSprite < scoreSprite.Length; ScoreSprite++)
                        {
                            if (scoreSprite[ScoreSprite] == null)
                            {
                                scoreSprite[ScoreSprite] = new ScoreSprite(contentManager);
                                scoreSprite[ScoreSprite].ChangePosition(FallList[k].Position + new Vector2(0, 10));
                                // The popup shows 100 * (totalFallCount - k), where k is the list
                                // index. With totalFallCount 5, index 4 shows 100 and index 0
                                // shows 500.
                                scoreSprite[ScoreSprite].SetScore = 100 * (totalFallCount - (k));
                                scoreSprite[ScoreSprite].Scale = 0.6f;
                                TipsLayer.AddChild(scoreSprite[ScoreSprite]);
                                break;
                            }
                        }
                        BubbleLayer.RemoveChild(FallList[k]);
                        FallList.RemoveAt(k);
                    }
                }
                return;
            }
            else
            {
                // An empty FallList resets totalFallCount and re-arms the fall score for the next
                // batch.
                totalFallCount = 0;
                getFallScore = false;
            }
        }

        /// <summary>
        /// 未被消除的泡泡掉落
        /// </summary>
        private void RemoveFallBubble(TimeSpan controlTime)
        {
            // Grid bubbles whose fallTime is over 0.6 are hidden, but they stay in ExsitBubble.
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                for (int p = 0; p < GRID_X_SIZE; p++)
                {
                    if (ExsitBubble[k][p] != null && ExsitBubble[k][p].fallTime > 0.6f)
                        ExsitBubble[k][p].Visible = false;
                }
            }
            if (FallList.Count > 0)
            {
                // set_fall_t is advanced here but never compared. So every call starts the next
                // bubble: the last entry not yet falling, because the loop breaks as soon as FallX
                // is set.
                set_fall_t += controlTime.Milliseconds * 0.001f;
                float FallX = -1;
                for (int i = FallList.Count - 1; i >= 0; i--)
                {
                    if (FallList[i].state != BubbleState.Fall)
                    {
                        if (FallX != -1 && FallList[i].gridX == FallX)
                        {
                            set_fall_t = 0;
                            FallList[i].state = BubbleState.Fall;
                        }
                        else if (FallX == -1)
                        {
                            FallX = FallList[i].gridX;
                            set_fall_t = 0;
                            FallList[i].state = BubbleState.Fall;
                            break;
                        }
                    }
                }

                //移除已經看不見的泡泡
                for (int k = 0; k < FallList.Count; k++)
                {
                    // playSound is reset, and so the fall sound plays, when thisRowIndex is 0 or
                    // differs from this index. A removal at the same non-zero index as the
                    // previous one plays no sound while playSound is still set.
                    if (!FallList[k].Visible)
                    {
                        if (thisRowIndex == 0 || thisRowIndex != k)
                        {
                            playSound = false;
                            thisRowIndex = k;
                        }
                        if (!playSound)
                        {
                            playSound = true;
                            AudioManager.Current.PlaySoundEffect("BubbleFall_Sound");
                        }
                        BubbleLayer.RemoveChild(FallList[k]);
                        FallList.RemoveAt(k);
                    }
                }
            }
        }

        /// <summary>
        /// 取得相連的同色泡泡
        /// </summary>
        private List<BubbleSprite> GetSameKindNeighbors(BubbleSprite ABobbleSprite)
        {
            List<BubbleSprite> sameKindList = new List<BubbleSprite>();
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                for (int p = 0; p < GRID_X_SIZE; p++)
                {
                    BubbleSprite bubble = ExsitBubble[k][p];
                    if (bubble != null)
                    {
                        bubble.destroyChecked = false;
                        // Clears destroyChecked on every grid bubble so each search starts fresh.
                        // The start is the cell whose row index equals gridX and whose column
                        // index equals gridY; it is marked visited and added first.
                        if (k == ABobbleSprite.gridX && p == ABobbleSprite.gridY)
                        {
                            bubble.destroyChecked = true;
                            sameKindList.Add(bubble);
                        }
                    }
                }
            }
            // Searches using the start bubble's own kind. The start bubble's orderIndex is not set
            // here.
            GetSameKindNeighbors(sameKindList, ABobbleSprite.gridX, ABobbleSprite.gridY, ABobbleSprite.kind, 0);
            return sameKindList;
        }

        /// <summary>
        /// 取得相連的指定顏色泡泡
        /// </summary>
        private List<BubbleSprite> GetSameKindNeighbors(BubbleSprite ABobbleSprite, BubbleKind kind)
        {
            List<BubbleSprite> sameKindList = new List<BubbleSprite>();
            for (int k = 0; k < GRID_Y_SIZE; k++)
            {
                for (int p = 0; p < GRID_X_SIZE; p++)
                {
                    BubbleSprite bubble = ExsitBubble[k][p];
                    if (bubble != null)
                    {
                        bubble.destroyChecked = false;
                        if (k == ABobbleSprite.gridX && p == ABobbleSprite.gridY)
                        {
                            bubble.destroyChecked = true;
                            sameKindList.Add(bubble);
                        }
                    }
                }
            }
            // Searches using the kind the caller passes, so the start bubble is added even when
            // its own kind differs from that kind.
            GetSameKindNeighbors(sameKindList, ABobbleSprite.gridX, ABobbleSprite.gridY, kind, 0);
            return sameKindList;
        }

        /// <summary>
        /// 遞迴搜尋相鄰的同色泡泡，特殊泡泡視為同色
        /// </summary>
        private void GetSameKindNeighbors(List<BubbleSprite> SameKindNeighbors, int gridX, int gridY, BubbleKind Kind, int OrderIndex)
        {
            // Depth-first flood fill over the cells GetNeighbors returns. Each neighbour is marked
            // visited whether or not it matches, so it is tested at most once per search. Matches
            // get the caller's OrderIndex, and the counter passed deeper rises with each match.
            // Example from 0: A gets 0 and recurses with 1, B gets 0 and recurses with 2, and A's
            // matches get 1.
            int nextOrderIndex = OrderIndex;
            foreach (BubbleSprite neighbor in GetNeighbors(gridX, gridY))
            {
                if (neighbor != null && !neighbor.destroyChecked)
                {
                    neighbor.destroyChecked = true;
                    if (neighbor.kind == Kind)
                    {
                        neighbor.orderIndex = OrderIndex;
                        SameKindNeighbors.Add(neighbor);
                        nextOrderIndex++;
                        // neighbor.kind equals Kind on this branch, so the search continues with
                        // the same target kind.
                        GetSameKindNeighbors(SameKindNeighbors, neighbor.gridX, neighbor.gridY, neighbor.kind, nextOrderIndex);
                    }
                    else if (neighbor.kind == BubbleKind.Special)
                    {
                        // A Special neighbour joins the group, and the search continues through it
                        // with the original Kind. Same-kind bubbles beyond it are therefore
                        // collected too.
                        neighbor.orderIndex = OrderIndex;
                        SameKindNeighbors.Add(neighbor);
                        nextOrderIndex++;
                        GetSameKindNeighbors(SameKindNeighbors, neighbor.gridX, neighbor.gridY, Kind, nextOrderIndex);
                    }
                }
            }
        }
    }
}
