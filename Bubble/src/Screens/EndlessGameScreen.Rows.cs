/*
 * Builds and refills the bubble grid for endless mode, and saves its score. When no shot is active
 * and the rows from GRID_Y_SIZE - 10 back through handRow more rows are empty, every bubble is
 * pushed down by handRow plus any empty rows above. Fresh rows are then generated at the top from
 * percentages held in shared state, regenerated until CheckFallBobble reports nothing, and
 * positioned above the board. Wood placement is limited by a neighbour check, and the last
 * coloured kind is carried from cell to cell to make runs of one colour. Score and high score are
 * kept together under one shared state key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;

namespace Bubble.Screens
{
    /// <summary>
    /// 无尽游戏的屏幕
    /// </summary>
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// 判断当前循环位置是否要放置铁木块
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool CheckWoodHand(int x, int y)
        {
            // Returns false as soon as wood is found in the up to three rows before row x, or in
            // the cell just left of column y. SetFirstRow fills rows and columns in increasing
            // order, so these cells are already generated when it calls this method.
            int tmpI = x;
            int tmpJ = y;
            // Example: x = 5 scans rows 4, 3 and 2 in full, and x = 2 scans rows 1 and 0. Row x
            // itself is skipped by the i != tmpI test, and row width alternates: even rows have
            // GRID_X_SIZE cells, odd rows one fewer.
            for (int i = tmpI; i >= (tmpI > 3 ? tmpI - 3 : 0); i--)
            {
                for (int j = 0; j < (i % 2 == 0 ? GRID_X_SIZE : GRID_X_SIZE - 1); j++)
                {
                    if (i != tmpI && ExsitBubble[i][j] != null)
                    {
                        if (ExsitBubble[i][j].kind == BubbleKind.Wood)
                        {
                            return false;
                        }
                    }
                }
            }

            // Checks the left neighbour: y = 3 tests column 2 and y = 1 tests column 0. With y = 0
            // only column y itself is visited, and it is skipped.
            for (int j = tmpJ; j >= (tmpJ > 1 ? tmpJ - 1 : 0); j--)
            {
                if (j != tmpJ && ExsitBubble[tmpI][j] != null)
                {
                    if (ExsitBubble[tmpI][j].kind == BubbleKind.Wood)
                    {
                        return false;
                    }
                }
            }
            // maxj is the width of row x, by the same even and odd rule.
            int maxj = tmpI % 2 == 0 ? GRID_X_SIZE : GRID_X_SIZE - 1;
            for (int j = tmpJ; j < (j + 1 < maxj ? tmpJ + 1 : maxj); j++)
            {
                if (j != tmpJ && ExsitBubble[tmpI][j] != null)
                {
                    if (ExsitBubble[tmpI][j].kind == BubbleKind.Wood)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 在没有开火的基础上判断游戏界面上气泡的存在，如果没有气泡则直接给予一行气泡
        /// </summary>
        private void ResetExsitBubble()
        {
            if (fire)
            {
                return;
            }
            // Scans handRow + 1 rows, from GRID_Y_SIZE - 10 toward row 0; any single bubble there
            // cancels the refill. All GRID_X_SIZE columns are read, even on odd rows.
            for (int i = GRID_Y_SIZE - 10; i >= GRID_Y_SIZE - 10 - handRow; i--)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null)
                        return;
                }
            }
            // restCheck stays true only while HandNewBubble runs, which clears it at the end.
            restCheck = true;
            HandNewBubble();
        }


        private void HandNewBubble()
        {
            moreHandRow = 0;
            bool havebubble = false;
            // Counts the consecutive empty rows that start just above the scanned band and run
            // toward row 0, stopping at the first row that holds a bubble. These rows are added to
            // the push distance.
            for (int i = GRID_Y_SIZE - 10 - handRow - 1; i >= 0; i--)
            {
                havebubble = false;
                for (int j = 0; j < (i % 2 == 0 ? GRID_X_SIZE : GRID_X_SIZE - 1); j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        havebubble = true;
                        break;
                    }
                }
                if (havebubble)
                    break;
                moreHandRow++;
            }
            // Example: three empty rows give moreHandRow 3, which is rounded up to 4.
            if (moreHandRow % 2 != 0)    //气泡奇偶行相差
            {
                moreHandRow++;      //这样可以保持场景中固有气泡总是在偶数行开始
            }
            // Walks from the highest index down. Each destination lies handRow + moreHandRow rows
            // higher, so it has already been vacated before a cell is moved into it. A bubble
            // whose destination is still occupied stays where it is, and newGridX records the row
            // it moves to.
            for (int i = GRID_Y_SIZE - 10; i >= 0; i--)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null && ExsitBubble[i + handRow + moreHandRow][j] == null)
                    {
                        ExsitBubble[i + handRow + moreHandRow][j] = ExsitBubble[i][j];
                        ExsitBubble[i + handRow + moreHandRow][j].newGridX = i + handRow + moreHandRow;
                        ExsitBubble[i][j] = null;
                    }
                }
            }
            // rowMarkIndex accumulates every push distance and is used below to turn array rows
            // into grid coordinates.
            pushTime++;
            rowMarkIndex += handRow + moreHandRow;
            SetFirstRow();
            // SetFirstRow is rerun until CheckFallBobble returns an empty list, so only a layout
            // for which it finds nothing is kept.
            for (List<EndBubbleSprite> list = CheckFallBobble(); list.Count != 0; list = CheckFallBobble())
            {
                SetFirstRow();
            }
            for (int i = 0; i < handRow + moreHandRow; i++)
            {
                for (int j = 0; j < (i % 2 == 0 ? GRID_X_SIZE : GRID_X_SIZE - 1); j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        // gridX is the array row minus rowMarkIndex, so it is negative whenever
                        // rowMarkIndex exceeds i, and the bubble starts above the board. Example:
                        // row 0 with rowMarkIndex 4 gets gridX -4 and y = -160. Odd rows shift 21
                        // pixels right (66 instead of 45) for the staggered layout. A negative odd
                        // gridX leaves a remainder of -1, so it also takes the odd branch.
                        ExsitBubble[i][j].gridX = i - rowMarkIndex;
                        ExsitBubble[i][j].Position = ExsitBubble[i][j].gridX % 2 == 0 ?
                                                    new Vector2(
                                                        45 + ExsitBubble[i][j].gridY * 44,
                                                        ExsitBubble[i][j].gridX * 40) :
                                                    new Vector2(
                                                        66 + ExsitBubble[i][j].gridY * 44,
                                                        ExsitBubble[i][j].gridX * 40);
                    }
                    addBubbleSprite.Add(ExsitBubble[i][j]);
                }
            }
            checkAllIn = false;
            restCheck = false;
        }
        /// <summary>
        /// 随机生成新加入场景的气泡行
        /// </summary>
        private void SetFirstRow()
        {
            // All generation settings are read from shared state on every call.
            Random rd = RandomManager.Current;
            int bubbleTypeColor = StateManager.Shared.Get<int>("BubbleTypeColor");//场上气泡颜色
            int EndLessMaxRow = StateManager.Shared.Get<int>("EndLessMaxRow"); //最大产生的气泡行数
            int ProbabilitySameBubble = StateManager.Shared.Get<int>("ProbabilitySameBubble");//出现相同类型的概率
            int ProbabilityNoBubble = StateManager.Shared.Get<int>("ProbabilityNoBubble");//停止出现气泡的概率
            int OneLineHandWoodMaxNum = StateManager.Shared.Get<int>("OneLineHandWoodMaxNum");//一行出现木板的最大个数
            int ProbabilityElePro = StateManager.Shared.Get<int>("ProbabilityElePro");
            int ProbabilityBubblePro = StateManager.Shared.Get<int>("ProbabilityBubblePro");
            int ProbabilityAirPro = StateManager.Shared.Get<int>("ProbabilityAirPro");
            int ProbabilityCoinPro = StateManager.Shared.Get<int>("ProbabilityCoinPro");
            int ProbabilityHandWood = StateManager.Shared.Get<int>("ProbabilityHandWood");
            //选取场上出现的颜色气泡
            while (chooseKind.Count < bubbleTypeColor)
            {
                // Colours are drawn without repeats by moving them from allKind to chooseKind.
                // Both lists persist between calls, so later calls only add colours when
                // BubbleTypeColor grows.
                BubbleKind kind = allKind[rd.Next(allKind.Count)];
                chooseKind.Add(kind);
                allKind.Remove(kind);
            }
            // noHandTime counts the cells left empty during this call.
            noHandTime = 0;
            bool isExsitBubble = true;
            //步骤1----1
            for (int i = 0; i < handRow + moreHandRow; i++)
            {
                int totalnum = 0;
                if (i % 2 == 0)
                {
                    totalnum = GRID_X_SIZE;
                }
                else
                {
                    totalnum = GRID_X_SIZE - 1;
                }
                for (int j = 0; j < totalnum; j++)
                {
                    //步骤1----2
                    int randomNum = rd.Next(100);//取0---99之间的随机数
                    isExsitBubble = true;
                    // ProbabilityNoBubble is a percentage: with 20, about one cell in five stays
                    // empty.
                    if (randomNum < (ProbabilityNoBubble))//停止出现气泡
                    {
                        isExsitBubble = false;
                        noHandTime++;
                    }
                    //步骤1----3
                    if (isExsitBubble)
                    {
                        randomNum = rd.Next(100);//[0-99]
                        // The second roll picks the cell type: 0-89 is coloured (90%), 90 is
                        // electric, 91 is wood, 92-96 is air (5%) and 97-99 is money (3%).
                        if (randomNum >= 0 && randomNum < 90)//气泡
                        {
                            // A non-null lastBubbleKind here means the previous coloured cell
                            // asked for a repeat. This cell copies that kind, and the request is
                            // used up.
                            if (lastBubbleKind != BubbleKind.Null
                                && lastBubbleKind != BubbleKind.ElectricEffect
                                && lastBubbleKind != BubbleKind.Bomb
                                && lastBubbleKind != BubbleKind.Money
                                && lastBubbleKind != BubbleKind.Wood)//判断前面一个气泡是否出现了气泡，如果是相同类型的气泡，说明出现了相同类型的气泡
                            {
                                ExsitBubble[i][j] = new EndBubbleSprite(contentManager, lastBubbleKind, i, j); //如果是相同类型的气泡 就给予前面一种气泡
                                randomNum = rd.Next(100);
                                lastBubbleKind = BubbleKind.Null;
                            }
                            else
                            {
                                ExsitBubble[i][j] =
                                    new EndBubbleSprite(contentManager, chooseKind[rd.Next(0, chooseKind.Count)], i, j);//给予选取颜色的随机气泡
                                lastBubbleKind = ExsitBubble[i][j].kind;
                            }
                            randomNum = rd.Next(100);
                            // After each coloured cell, a roll below ProbabilitySameBubble makes
                            // the next coloured cell repeat this kind; otherwise the run ends.
                            // With 30, about three coloured cells in ten are followed by a copy.
                            // lastBubbleKind is a field, so a repeat can carry into the next row
                            // or the next call.
                            if (randomNum < ProbabilitySameBubble)//是否出现了相同类型的气泡
                            {
                                if (lastBubbleKind == BubbleKind.Null)
                                    lastBubbleKind = ExsitBubble[i][j].kind;
                            }
                            else
                            {
                                lastBubbleKind = BubbleKind.Null;
                            }
                        }
                        else if (randomNum >= 90 && randomNum < 91)//电气泡
                        {
                            ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.ElectricEffect, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                        else if (randomNum >= 91 && randomNum < 92)//木板
                        {
                            // Wood is placed only when CheckWoodHand finds no nearby wood;
                            // otherwise a random chosen colour takes the cell.
                            if (CheckWoodHand(i, j))
                            {
                                ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Wood, i, j);
                            }
                            else
                            {
                                ExsitBubble[i][j] =
                                    new EndBubbleSprite(contentManager, chooseKind[rd.Next(0, chooseKind.Count)], i, j);
                            }
                            lastBubbleKind = BubbleKind.Null;
                        }
                        else if (randomNum >= 92 && randomNum < 97)
                        {
                            ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Air, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                        else if (randomNum >= 97 && randomNum <= 100)//钱类气泡
                        {
                            ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Money, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                    }
                    else
                    {
                        // Empty cells, like the special kinds, end any pending colour run.
                        ExsitBubble[i][j] = null;
                        lastBubbleKind = BubbleKind.Null;
                    }
                }
            }
        }

        private void SetData()
        {
            // The high score is raised only when the current score beats it, while the last score
            // is always overwritten. The object is then written back under the same key.
            int score = StateManager.Shared.Get<int>("Score");
            SenceLevelData saveData = StateManager.Shared.Get<SenceLevelData>("EndLessSaveData");
            if (saveData != null)
            {
                if (score > saveData.HighScore)
                {
                    saveData.HighScore = score;
                }
                saveData.Score = score;
                StateManager.Shared.Set<SenceLevelData>("EndLessSaveData", saveData);
            }
            else
            {
                // With no saved record yet, the first score becomes both the score and the high
                // score.
                SenceLevelData tempData = new SenceLevelData();
                tempData.HighScore = score;
                tempData.Score = score;
                StateManager.Shared.Set<SenceLevelData>("EndLessSaveData", tempData);
            }
        }

        public override void UnloadContent()
        {
            // Assets loaded through this screen's own content manager are released before the base
            // screen unloads.
            contentManager.Unload();
            base.UnloadContent();
        }
    }
}
