/*
 * Steps the endless board after each shot. RemoveDisBubble scores and pops matched bubbles group
 * by group, shows score and combo labels, and drops bubbles that have come loose; RemoveFallBubble
 * is a simpler drop path driven by each bubble's fallTime. Both flood fills walk the hex grid
 * ExsitBubble, indexed [row][column] as [newGridX][gridY], through GetNeighbors:
 * GetSameKindNeighbors collects a colour group and tags each hit with an orderIndex that sets the
 * pop sequence, and CheckFallBobble finds bubbles not linked to the top row. Each search clears
 * its per-sprite flag (destroyChecked or fallChecked) on every bubble before it starts.
 * CheckSpriteCollision, Correctionbits and getNearPos decide where a flying bubble stops and which
 * of six hex slots it snaps to, and CheckGameOver reads how low the board sits to end the game,
 * show danger or scroll down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Bubble;
using Bubble.Sprites;
using Bubble.Screens;
using Bubble.Class;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        #region RunningMethod

        //移除垂直球
        private void RemoveDisBubble(TimeSpan controlTime)
        {
            // removeX/removeY end up at the screen position of the lowest bubble in RemoveList;
            // they stay 0 when the list is empty, and the combo label then lands at X 40 after
            // clamping.
            float removeY = 0;
            float removeX = 0;
            #region 掉落動畫
            if (RemoveList.Count > 0)
            {
                // getRemoveScore makes each batch score only once: it is set on the first frame
                // the list has items and cleared when the list is empty again.
                if (!getRemoveScore)
                {
                    getRemoveScore = true;
                    int nScore = StateManager.Shared.Get<int>("Score");
                    // Each Money bubble in the batch takes 100 off the shoot score, so two Money
                    // bubbles lower the GetShootScore result by 200.
                    int ShootScore = getscore.GetShootScore(RemoveList.Count);
                    foreach (EndBubbleSprite item in RemoveList)
                    {
                        if (item != null)
                        {
                            if (item.kind == BubbleKind.Money)
                            {
                                ShootScore -= 100;
                            }
                        }
                    }
                    StateManager.Shared.Set<int>("Score", nScore + ShootScore);
                }
                foreach (EndBubbleSprite item in RemoveList)
                {
                    // Keeps the largest screen Y, the lowest bubble on screen, and ties keep the
                    // first one found; BubbleLayer.Position.Y is added because bubble positions
                    // are local to the layer.
                    if ((item.Position.Y + BubbleLayer.Position.Y) > removeY)
                    {
                        removeX = item.Position.X;
                        removeY = item.Position.Y + BubbleLayer.Position.Y;
                    }
                }

                // set_t counts seconds; Milliseconds is only the part below one second, which
                // equals the frame time for any frame shorter than a second.
                set_t += controlTime.Milliseconds * 0.001f;

                // One pop step every 0.04 s: a step finishes the first bubble not yet Disappar
                // together with every later bubble sharing its orderIndex, so bubbles that
                // GetSameKindNeighbors tagged alike pop in the same step.
                if (set_t >= 0.04f)
                {
                    for (int i = 0; i < RemoveList.Count; i++)
                    {
                        if (RemoveList[i] != null)
                        {
                            // Money bubbles are switched to Disappar at once with no score sprite,
                            // and they don't count as the step's group.
                            if (RemoveList[i].kind == BubbleKind.Money)
                            {
                                RemoveList[i].state = BubbleState.Disappar;
                                continue;
                            }
                        }

                        //如果不是已經消失的
                        if (RemoveList[i].state != BubbleState.Disappar)
                        {
                            //如果是同組
                            for (int j = i + 1; j < RemoveList.Count; j++)
                            {
                                if (RemoveList[i].orderIndex == RemoveList[j].orderIndex)
                                {
                                    RemoveList[j].state = BubbleState.Disappar;
                                    // Score sprites take the first empty slot of scoreSprite; when
                                    // every slot is taken no sprite appears, but the score already
                                    // added above is unaffected.
                                    for (int k = 0; k < scoreSprite.Length; k++)
                                    {
                                        if (scoreSprite[k] == null)
                                        {
                                            scoreSprite[k] = new ScoreSprite(contentManager);
                                            scoreSprite[k].ChangePosition(RemoveList[j].Position + new Vector2(0, 10 + BubbleLayer.Position.Y));
                                            scoreSprite[k].SetScore = 100;
                                            scoreSprite[k].Scale = 0.6f;
                                            TipsLayer.AddChild(scoreSprite[k]);
                                            break;
                                        }
                                    }
                                }
                            }

                            //定義分數
                            for (int k = 0; k < scoreSprite.Length; k++)
                            {
                                if (scoreSprite[k] == null)
                                {
                                    scoreSprite[k] = new ScoreSprite(contentManager);
                                    scoreSprite[k].ChangePosition(RemoveList[i].Position + new Vector2(0, 10 + BubbleLayer.Position.Y));
                                    scoreSprite[k].SetScore = 100; //獲取分數

                                    scoreSprite[k].Scale = 0.6f;
                                    TipsLayer.AddChild(scoreSprite[k]);
                                    break;
                                }
                            }
                            // Resetting set_t and breaking keeps each tick to one group, so the
                            // next group waits another 0.04 s.
                            set_t = 0;
                            RemoveList[i].state = BubbleState.Disappar;
                            break;
                        }

                    }
                }
                //檢查已經消失的Sprite
                for (int i = 0; i < RemoveList.Count; i++)
                {
                    if (RemoveList[i].state == BubbleState.Disappar &&
                        RemoveList[i].Visible == false)
                    {
                        BubbleLayer.RemoveChild(RemoveList[i]);
                        RemoveList.RemoveAt(i);
                    }
                }
            }
            else
            {
                // With the list empty the next batch gets scored again.
                getRemoveScore = false;
            }
            #endregion
            #region 連擊提示

            // isCombo is a one-shot request, cleared here so the combo score and label set-up run
            // once per combo.
            if (isCombo)
            {
                isCombo = false;
                //取得現有分數
                int nScore = StateManager.Shared.Get<int>("Score");
                // The current Combo from shared state is handed to getscore before the combo score
                // is computed.
                getscore.Combo = StateManager.Shared.Get<int>("Combo");
                int comboScore = getscore.GetComboScore();
                //計算分數
                StateManager.Shared.Set<int>("Score", nScore + comboScore);

                // comboNum chooses one of four label styles and never repeats the previous one:
                // the first time any of 1–4, afterwards lastCombNum is removed from the list and
                // one of the other three is drawn, so a last style of 2 leaves 1, 3 and 4.
                int comboNum = 0;

                List<int> comboList = new List<int>();
                comboList.Add(1);
                comboList.Add(2);
                comboList.Add(3);
                comboList.Add(4);
                List<int> list = comboList;

                if (lastCombNum == 0)
                {
                    comboNum = list[RandomManager.Current.Next(list.Count)];
                    lastCombNum = comboNum;
                }
                else
                {
                    list.Remove(lastCombNum);
                    lastCombNum = list[RandomManager.Current.Next(list.Count)];
                    list.Add(comboNum);
                    comboNum = lastCombNum;
                }


                // Styles 3 and 4 both fall to the default case, sharing the combo_3 texture and
                // the default colours.
                switch (comboNum)
                {
                    case 1:
                        comboLabel.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Score\\combo_1");
                        break;
                    case 2:
                        comboLabel.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Score\\combo_2");
                        break;
                    default:
                        comboLabel.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Score\\combo_3");
                        break;
                }

                // Keeps the label's anchor X within the board, so 380 becomes 340 and 10 becomes
                // 40.
                if (removeX >= 360)
                {
                    removeX = 340;
                }
                else if (removeX <= 40)
                {
                    removeX = 40;
                }

                // With the origin set to the centre below, the label's centre ends up about 10 px
                // left of removeX and 40 px plus half its height below removeY; removeX 200,
                // removeY 300 and a height of 40 give roughly (190, 360).
                comboLabel.Position = new Vector2(removeX, removeY) + new Vector2(-((comboLabel.Width + 20) / 2), 40) + new Vector2(comboLabel.Width / 2, comboLabel.Height / 2);
                comboLabel.Scale = 0;

                // A centred origin makes scaling and placement work about the label's middle
                // rather than its corner.
                comboLabel.Origin = new Vector2(comboLabel.Width / 2, comboLabel.Height / 2);

                comboNumLabel.Text = "x" + StateManager.Shared.Get<int>("Combo").ToString();
                comboNumLabel.Font = Get<SpriteFont>("Shared", "ComboFont");
                comboNumLabel.Origin = new Vector2(comboNumLabel.Width / 2, comboNumLabel.Height / 2);

                comboNumLabel.Scale = 0;
                // The number label sits 40 px beyond the right half of the combo label, on the
                // same line.
                comboNumLabel.Position = comboLabel.Position + new Vector2(comboLabel.Width / 2 + 40, 0);

                Color pColor;
                Color strokeColor;
                switch (comboNum)
                {
                    case 1:
                        pColor = new Color(242, 154, 44);
                        strokeColor = new Color(239, 253, 225);
                        break;
                    case 2:
                        pColor = new Color(135, 203, 0);
                        strokeColor = new Color(239, 253, 225);
                        break;
                    default:
                        pColor = new Color(177, 57, 156);
                        strokeColor = new Color(254, 244, 244);
                        break;
                }
                comboNumLabel.Color = pColor;
                comboNumLabel.TextStrokeColor = strokeColor;
                comboNumLabel.TextStrokeWidth = 1f;


                // Sound, labels and effect flags are set up only when Combo is above 0, while the
                // combo score above is added either way.
                if (StateManager.Shared.Get<int>("Combo") > 0)
                {
                    AudioManager.Current.PlaySoundEffect("BubbleCombo_Sound",false);

                    comboLabel.Visible = true;
                    comboNumLabel.Visible = true;
                    firstSet = true;
                    addScaleEffect = true;
                    comboScoreLabel.Text = "+" + getscore.GetComboScore().ToString();
                    comboScoreLabel.Position = comboLabel.Position + new Vector2(50, comboLabel.Height + 5);
                    comboScoreLabel.Font = Get<SpriteFont>("Shared", "ComboSmallFont");
                    comboScoreLabel.Color = pColor;
                    comboScoreLabel.TextStrokeColor = strokeColor;
                    comboScoreLabel.Origin = new Vector2(comboScoreLabel.Width / 2, comboScoreLabel.Height / 2);
                    comboScoreLabel.Visible = true;
                    comboScoreLabel.Scale = 0;
                    comboScoreLabel.TextStrokeWidth = 1f;
                }
            }


            // comboLabel.Visible controls its companions: PlayeComboEffect runs every frame while
            // it shows, and once it is hidden the number and score labels are hidden too.
            if (comboLabel.Visible)
            {
                PlayeComboEffect(controlTime);
            }
            else
            {
                comboNumLabel.Visible = false;
                comboScoreLabel.Visible = false;
            }

            #endregion
            #region 掉落泡泡
            if (FallList.Count > 0)
            {
                // Same once-per-batch scoring as getRemoveScore, here based on the whole FallList
                // count.
                if (!getFallScore)
                {
                    getFallScore = true;
                    int nScore = StateManager.Shared.Get<int>("Score");
                    int fallScore = getscore.GetFallScore(FallList.Count);
                    StateManager.Shared.Set<int>("Score", nScore + fallScore);
                }
                set_fall_t += controlTime.Milliseconds * 0.001f;

                // Every 0.04 s the loop walks from the end of FallList, switches the last bubble
                // not yet falling to Fall and stops, so bubbles start dropping one per tick from
                // the back of the list.
                if (set_fall_t >= 0.04)
                {
                    float posX = -1;
                    for (int i = FallList.Count - 1; i >= 0; i--)
                    {
                        if (FallList[i].state != BubbleState.Fall)
                        {

                            if (posX != -1)
                            {
                                if (FallList[i].newGridX == posX)
                                {
                                    set_fall_t = 0;
                                    FallList[i].state = BubbleState.Fall;
                                }
                            }
                            else
                            {

                                posX = FallList[i].newGridX;
                                set_fall_t = 0;
                                FallList[i].state = BubbleState.Fall;
                                break;
                            }


                        }
                    }
                }

                // Walks backward so RemoveAt never shifts an entry that hasn't been visited yet.
                for (int i = FallList.Count - 1; i >= 0; i--)
                {

                    if (FallList[i].state == BubbleState.Fall && FallList[i].Visible == false)
                    {
                        AudioManager.Current.PlaySoundEffect("BubbleFall_Sound");
                        for (int k = 0; k < scoreSprite.Length; k++)
                        {
                            if (scoreSprite[k] == null)
                            {
                                scoreSprite[k] = new ScoreSprite(contentManager);
                                scoreSprite[k].ChangePosition(FallList[i].Position + new Vector2(0, 10 + BubbleLayer.Position.Y));
                                // The shown score grows toward the front of the list: with
                                // totalFallCount 5, index 4 shows 100 and index 0 shows 500;
                                // totalFallCount is set outside this method and reset to 0 once
                                // the list empties.
                                scoreSprite[k].SetScore = 100 * (totalFallCount - i);
                                scoreSprite[k].Scale = 0.6f;
                                TipsLayer.AddChild(scoreSprite[k]);
                                break;
                            }
                        }
                        BubbleLayer.RemoveChild(FallList[i]);
                        FallList.RemoveAt(i);
                    }
                }
            }
            else
            {
                totalFallCount = 0;
                getFallScore = false;
            }
            #endregion
        }

        //移除掛起的泡泡
        private void RemoveFallBubble(TimeSpan controlTime)
        {

            // Any grid bubble whose fallTime passes 0.6 is hidden; hidden FallList entries are
            // removed further down.
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        if (ExsitBubble[i][j].fallTime > 0.6f)
                        {
                            ExsitBubble[i][j].Visible = false; //是否透明
                        }

                    }
                }
            }

            //剔除垂直球判定
            #region Remove Fall Bubble (mix)
            if (FallList.Count > 0)
            {
                // No 0.04 s threshold here: every call starts one more bubble falling, the first
                // one not yet Fall from the front of the list.
                set_fall_t += controlTime.Milliseconds * 0.001f;

                float posX = -1;
                for (int i = 0; i < FallList.Count; i++)
                {
                    if (FallList[i].state != BubbleState.Fall)
                    {

                        if (posX != -1)
                        {
                            if (FallList[i].newGridX == posX)
                            {
                                set_fall_t = 0;
                                FallList[i].state = BubbleState.Fall;
                            }
                        }
                        else
                        {

                            posX = FallList[i].newGridX;
                            set_fall_t = 0;
                            FallList[i].state = BubbleState.Fall;
                            break;
                        }


                    }
                }

                // Removes FallList bubbles as soon as they are invisible, whatever their state.
                for (int i = 0; i < FallList.Count; i++)
                {

                    if (FallList[i].Visible == false)
                    {
                        BubbleLayer.RemoveChild(FallList[i]);
                        FallList.RemoveAt(i);
                    }
                }

            }
            #endregion
        }

        //自己以外
        //可能被剔除
        public List<EndBubbleSprite> GetSameKindNeighbors(EndBubbleSprite ABobbleSprite)
        {
            EndBubbleSprite pBubbleSprite = ExsitBubble[ABobbleSprite.newGridX][ABobbleSprite.gridY];
            // Clears destroyChecked on every bubble and pre-marks the start cell, so the flood
            // fill never returns to it; the result holds the start bubble first, then the matches
            // in the order they were found.
            List<EndBubbleSprite> SameKindNeighbors = new List<EndBubbleSprite>();

            for (int i = 0; i < GRID_Y_SIZE; i++)  //17
            {
                for (int j = 0; j < GRID_X_SIZE; j++)  //11
                {
                    pBubbleSprite = ExsitBubble[i][j];
                    if (pBubbleSprite != null)
                    {
                        pBubbleSprite.destroyChecked = false; //檢查
                        if (i == ABobbleSprite.newGridX && j == ABobbleSprite.gridY) //如果等於射出的位置
                        {

                            pBubbleSprite.destroyChecked = true;
                            SameKindNeighbors.Add(pBubbleSprite);
                        }
                    }
                }
            }
            // Matches the start bubble's own kind and begins orderIndex at 0; the start bubble's
            // own orderIndex is not set here.
            GetSameKindNeighbors(SameKindNeighbors, ABobbleSprite.newGridX, ABobbleSprite.gridY, ABobbleSprite.kind, 0);

            return SameKindNeighbors;//符合消除的標記
        }

        //射中氣泡時確認該顏色
        //取得該氣泡符合相同顏色的新清單
        private List<EndBubbleSprite> GetSameKindNeighbors(EndBubbleSprite ABobbleSprite, BubbleKind kind)
        {
            EndBubbleSprite pBubbleSprite = ExsitBubble[ABobbleSprite.newGridX][ABobbleSprite.gridY];
            // Same search as the overload above, but it looks for the given kind instead of the
            // start bubble's own.
            List<EndBubbleSprite> SameKindNeighbors = new List<EndBubbleSprite>(); //創建新的集合

            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    pBubbleSprite = ExsitBubble[i][j];
                    if (pBubbleSprite != null)
                    {
                        pBubbleSprite.destroyChecked = false;
                        if (i == ABobbleSprite.newGridX && j == ABobbleSprite.gridY)
                        {
                            pBubbleSprite.destroyChecked = true;
                            SameKindNeighbors.Add(pBubbleSprite);
                        }
                    }
                }
            }
            GetSameKindNeighbors(SameKindNeighbors, ABobbleSprite.newGridX, ABobbleSprite.gridY, kind, 0);
            return SameKindNeighbors;
        }

        //此泡泡皆是相同新庫，遞迴檢查泡泡周圍
        /// <param name="SameKindNeighbors">用來存放符合條件的新產生的氣泡Class</param>
        /// <param name="newGridX">y軸</param>
        /// <param name="gridY">x軸</param>
        /// <param name="Kind">顏色</param>
        public void GetSameKindNeighbors(List<EndBubbleSprite> SameKindNeighbors, int newGridX, int gridY, BubbleKind Kind, int OrderIndex)
        {
            //逐曾記錄台球
            int tempOrderIndex = OrderIndex;

            //球球周圍泡泡
            foreach (EndBubbleSprite BubbleSprite in GetNeighbors(newGridX, gridY))
            {
                if (BubbleSprite != null)
                {
                    //檢查該球球
                    if (!BubbleSprite.destroyChecked)
                    {
                        // Every neighbour visited is marked, matching or not, so a bubble of
                        // another colour is looked at only once per search.
                        BubbleSprite.destroyChecked = true;

                        //如果是同色 就把他加進SameKindNeighbors
                        if (BubbleSprite.kind == Kind)
                        {
                            //如分類順序設定
                            BubbleSprite.orderIndex = OrderIndex;
                            SameKindNeighbors.Add(BubbleSprite);

                            short recX, recY;
                            recX = (short)BubbleSprite.newGridX;
                            recY = (short)BubbleSprite.gridY;
                            OrderIndex++;
                            GetSameKindNeighbors(SameKindNeighbors, recX, recY, BubbleSprite.kind, OrderIndex);
                        }
                        //否則如果是特殊泡泡
                        else if (BubbleSprite.kind == BubbleKind.Special)
                        {
                            // A Special bubble joins the group with the current OrderIndex, but
                            // the search through it keeps looking for Kind, so specials bridge
                            // bubbles of the target colour; its branch counts with tempOrderIndex,
                            // leaving the OrderIndex given to later matches unchanged.
                            BubbleSprite.orderIndex = OrderIndex;
                            SameKindNeighbors.Add(BubbleSprite);
                            short recX, recY;
                            recX = (short)BubbleSprite.newGridX;
                            recY = (short)BubbleSprite.gridY;
                            tempOrderIndex++;
                            GetSameKindNeighbors(SameKindNeighbors, recX, recY, Kind, tempOrderIndex);
                        }

                    }
                }
            }
        }

        //取得This的周圍鄰居  
        private List<EndBubbleSprite> GetNeighbors(int newGridX, int gridY)
        {
            // Lists only occupied cells; rows (newGridX) are bounded by GRID_Y_SIZE and columns
            // (gridY) by GRID_X_SIZE, and row parity decides which columns the diagonal neighbours
            // use.
            List<EndBubbleSprite> Neighbors = new List<EndBubbleSprite>();

            //本來位置為偶數
            if (newGridX % 2 == 0)
            {
                //如果Y大於0
                if (gridY > 0)
                {


                    // On even rows the rows above and below contribute columns gridY-1 and gridY;
                    // row 2, column 4 checks rows 1 and 3 at columns 3 and 4, plus row 2 at
                    // columns 3 and 5.
                    if (ExsitBubble[newGridX][gridY - 1] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX][gridY - 1]);
                    }
                    if (newGridX > 0)
                    {
                        if (ExsitBubble[newGridX - 1][gridY - 1] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX - 1][gridY - 1]);
                        }
                    }
                    if (newGridX < GRID_Y_SIZE - 1)
                    {
                        if (ExsitBubble[newGridX + 1][gridY - 1] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX + 1][gridY - 1]);
                        }
                    }
                }

                if (gridY < GRID_X_SIZE - 1)
                {
                    if (ExsitBubble[newGridX][gridY + 1] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX][gridY + 1]);
                    }
                    if (newGridX > 0)
                    {
                        if (ExsitBubble[newGridX - 1][gridY] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX - 1][gridY]);
                        }
                    }
                    if (newGridX < GRID_Y_SIZE - 1)
                    {
                        if (ExsitBubble[newGridX + 1][gridY] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX + 1][gridY]);
                        }
                    }
                }
            }
            //如果為奇數
            else
            {
                // On odd rows the diagonal cells sit at columns gridY and gridY+1; row 3, column 4
                // checks rows 2 and 4 at columns 4 and 5, plus row 3 at columns 3 and 5.
                if (gridY > 0)
                {
                    if (ExsitBubble[newGridX][gridY - 1] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX][gridY - 1]);
                    }
                    if (newGridX < GRID_Y_SIZE - 1)
                    {
                        if (ExsitBubble[newGridX + 1][gridY] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX + 1][gridY]);
                        }
                    }
                }
                if (gridY < GRID_X_SIZE - 1)
                {
                    if (newGridX > 0)
                    {
                        if (ExsitBubble[newGridX - 1][gridY + 1] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX - 1][gridY + 1]);
                        }
                    }
                    if (newGridX < GRID_Y_SIZE - 1)
                    {
                        if (ExsitBubble[newGridX + 1][gridY + 1] != null)
                        {
                            Neighbors.Add(ExsitBubble[newGridX + 1][gridY + 1]);
                        }
                    }
                }
                // The same-row right neighbour is checked only while gridY < GRID_X_SIZE - 2, so
                // on odd rows column GRID_X_SIZE - 2 doesn't link to the last column.
                if (gridY < GRID_X_SIZE - 2)
                {
                    if (ExsitBubble[newGridX][gridY + 1] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX][gridY + 1]);
                    }
                }
                if (newGridX > 0)
                {
                    if (ExsitBubble[newGridX - 1][gridY] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX - 1][gridY]);
                    }
                }
                if (newGridX < GRID_Y_SIZE - 1)
                {
                    if (ExsitBubble[newGridX + 1][gridY] != null)
                    {
                        Neighbors.Add(ExsitBubble[newGridX + 1][gridY]);
                    }
                }
            }
            return Neighbors;
        }

        //遞迴check fallBubble
        private List<EndBubbleSprite> CheckFallBobble()
        {
            EndBubbleSprite pBubbleSprite;
            // Returns every bubble not linked to row 0 through neighbour chains, whatever its
            // colour; when row 0 is empty every bubble on the board is returned.
            List<EndBubbleSprite> NoVisitedList = new List<EndBubbleSprite>();

            //clear 紀錄陣列
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    pBubbleSprite = ExsitBubble[i][j];
                    if (pBubbleSprite != null)
                    {
                        pBubbleSprite.fallChecked = false;//檢查是否掉落
                    }
                }
            }

            //check the first row
            //走訪最上排
            for (int i = 0; i < GRID_X_SIZE; i++)
            {
                if (ExsitBubble[0][i] != null) //確認最上方這排是否有球
                {
                    ExsitBubble[0][i].fallChecked = true;
                    FallCheck(0, i);
                }
            }
            //gather all the remaining items
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    pBubbleSprite = ExsitBubble[i][j];
                    if (pBubbleSprite != null)
                    {
                        if (!pBubbleSprite.fallChecked)  //如果fall是沒掉落氣泡
                        {
                            NoVisitedList.Add(pBubbleSprite);
                        }
                    }
                }
            }
            return NoVisitedList;
        }
        //fallCheck
        private void FallCheck(int newGridX, int gridY)
        {
            // Depth-first walk that marks each reachable bubble; marking before recursing means
            // each bubble is visited at most once, which keeps the recursion depth within the
            // bubble count.
            foreach (EndBubbleSprite Bubblesprite in GetNeighbors(newGridX, gridY))
            {
                if (Bubblesprite != null)
                {
                    if (!Bubblesprite.fallChecked)
                    {
                        Bubblesprite.fallChecked = true;
                        FallCheck(Bubblesprite.newGridX, Bubblesprite.gridY);
                    }
                }
            }
        }


        public bool CheckSpriteCollision(BubbleSprite Sprite, List<EndBubbleSprite> ExistSprite)
        {
            // Contact means centres within two radii plus offset, comparing the flying sprite in
            // screen space with each bubble's layer position shifted by BubbleLayer.Position.Y;
            // the first hit in list order goes to collisionBubbleSprite.
            foreach(var Exist in ExistSprite)
            {
                if(Exist != null && Sprite != null)
                {
                    if(Vector2.Distance(Sprite.Position,Exist.Position + new Vector2(0,BubbleLayer.Position.Y)) <= (Radius * 2) + offset)
                    {
                        collisionBubbleSprite = Exist;
                        return true;
                    }
                }
            }
            // While hasCheckThirdPos is false, a second point 84 px from the sprite, against the
            // (cos angle, sin angle) direction, is tested; a hit there only sets hasCheckThirdPos
            // and changes checkBubble.moveSpeed to 600, and the method still returns false.
            if (hasCheckThirdPos == false)
            {
                foreach( var Exist in ExistSprite)
                {
                    if(Exist != null && Sprite != null)
                    {
                        if(Vector2.Distance(new Vector2(Sprite.Position.X - 84 * (float)Math.Cos(angle), Sprite.Position.Y - 84 * (float)Math.Sin(angle)), Exist.Position + new Vector2(0, BubbleLayer.Position.Y)) <= (Radius * 2) + offset)
                        {
                            hasCheckThirdPos = true;
                            checkBubble.moveSpeed = 600;
                        }
                    }
                }
            }
            return false;
        }

        //遊戲結束
        private void CheckGameOver()
        {


            // The whole check is skipped while addBubble or moveDown is set.
            if (addBubble == true)
                return;
            if(moveDown == true)
            {
                return;
            }
            // These flags are reset on every call and set again by the scans below.
            beDangrous = false;
            endThisCheck = false;
            playLineEffect = false;
            moveDownCheck = true;
            #region check 1st row

            // Runs until checkAllIn is set: the first top-row bubble whose gridX*40 plus the layer
            // offset reaches 75 triggers HandNewBubble, and only once.
            if (checkAllIn == false)
            {
                for (int i = 0; i < GRID_X_SIZE; i++)
                {
                    if (ExsitBubble[0][i] != null)
                    {
                        if (ExsitBubble[0][i].gridX * 40 + BubbleLayer.Position.Y >= 75)
                        {
                            checkAllIn = true;
                            HandNewBubble();
                            break;
                        }
                    }
                }

            }


            #endregion

            #region check Gameover & Dangerous

            // Scans from the bottom row upward, left to right; the first bubble at screen Y 100 or
            // more decides the result: 570 or more ends the game, 470 or more brings the danger
            // pose and line effect, and otherwise the scan simply stops, while bubbles higher than
            // 100 are passed over.
            for (int i = GRID_Y_SIZE - 1; i >= 0; i--)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)  //11
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        //結束遊戲
                        if (ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y >= 570)
                        {
                            MakeRoundyCry();
                            MaskLayer.RemoveChild(nextSprite);
                            StateManager.Shared.Set<GameState>("GameState", GameState.GameOver);

                            endThisCheck = true;
                            break;
                        }
                        //危險區
                        else if (ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y >= 470)
                        {
                            beDangrous = true;
                            //魯迪狀態
                            if (roundySprite.nowStyle != RoundySprite.roundyStyle.Dangious)
                            {
                                handSprite.ChangeStyle(RoundySprite.roundyStyle.Dangious);
                                roundySprite.ChangeStyle(RoundySprite.roundyStyle.Dangious);
                            }
                            moveDownCheck = false;
                            endThisCheck = true;
                            playLineEffect = true;

                            break;
                        }
                        //安全區
                        else if (ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y >= 100)
                        {
                            moveDownCheck = false;
                            break;
                        }


                    }
                }
                // Leaves the row loop too, so only one bubble decides the outcome.
                if (endThisCheck || !moveDownCheck)
                {
                    break;
                }
            }
            //如果碰到安全區
            if (moveDownCheck)
            {
                // moveDownCheck stays true only when no bubble reached screen Y 100: a lowest
                // bubble at 90 sets moveDown and records the layer's current Y in nowPositionY.
                moveDown = true;
                nowPositionY = BubbleLayer.Position.Y;
            }

            //beDangrous==false &&  endThisCheck 為結束 &&  addBubble 打到彈跳
            if (!beDangrous && !endThisCheck && !addBubble && roundySprite.nowStyle != RoundySprite.roundyStyle.Breath)
            {
                // Returns to the breath pose only when none of the cases above applied and it
                // isn't breathing already.
                handSprite.ChangeStyle(RoundySprite.roundyStyle.Breath);
                roundySprite.ChangeStyle(RoundySprite.roundyStyle.Breath);
            }



            #endregion
        }

        //將泡泡貼齊的實作
        private int Correctionbits(Vector2 bubblePos, Vector2 collBubblePos)
        {
            // The hit bubble's stored position is layer-local; adding the layer's Y puts it in the
            // same space as bubblePos.
            collBubblePos += new Vector2(0, BubbleLayer.Position.Y);


            float[] nearPosValue = new float[6];
            Vector2[] nearPos = getNearPos(collBubblePos);
            for (int i = 0; i < nearPosValue.Length; i++)
            {
                nearPosValue[i] = Vector2.Distance(bubblePos, nearPos[i]);
            }
            // Returns the index 0–5 of the nearest slot from getNearPos; on a tie the lower index
            // wins, because only a strictly smaller distance replaces it.
            int targetIdx = -1;
            float TotalValue = 0;
            for (int i = 0; i < nearPosValue.Length; i++)
            {
                if (i == 0)
                {
                    targetIdx = 0;
                    TotalValue = nearPosValue[0];
                }
                else
                {
                    if (nearPosValue[i] < TotalValue)
                    {
                        TotalValue = nearPosValue[i];
                        targetIdx = i;
                    }
                }
            }
            return targetIdx;

        }

        //判定範圍
        private Vector2[] getNearPos(Vector2 bubblePos)
        {
            // Six slots two radii from the centre, ordered upper-left, upper-right, left, right,
            // lower-left, lower-right; diagonal slots shift X by Radius (cos 60° = 0.5) and Y by
            // about 1.732·Radius, so 20 and 34.6 for a Radius of 20.
            return new Vector2[6]
            {
                new Vector2((float)(bubblePos.X - Radius * 2 * Math.Cos(Math.PI / 3)), (float)(bubblePos.Y - Radius * 2 * Math.Sin(Math.PI / 3))),
                new Vector2((float)(bubblePos.X + Radius * 2 * Math.Cos(Math.PI / 3)), (float)(bubblePos.Y - Radius * 2 * Math.Sin(Math.PI / 3))),
                new Vector2(bubblePos.X - (Radius * 2) ,bubblePos.Y),
                new Vector2(bubblePos.X + (Radius * 2),bubblePos.Y),
                new Vector2((float)(bubblePos.X - Radius * 2 * Math.Cos(Math.PI / 3)), (float)(bubblePos.Y + Radius * 2 * Math.Sin(Math.PI / 3))),
                new Vector2((float)(bubblePos.X + Radius * 2 * Math.Cos(Math.PI / 3)), (float)(bubblePos.Y + Radius * 2 * Math.Sin(Math.PI / 3)))
            };
        }


        #endregion
    }
}
