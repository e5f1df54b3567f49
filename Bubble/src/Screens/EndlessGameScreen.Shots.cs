/*
 * Handles the fired bubble and the board in endless mode: it bounces a bubble in flight off the
 * side walls, re-places a bubble at a corrected angle after a collision, and gathers the cells a
 * bomb clears. It also raises the difficulty every 20 shots by adjusting StateManager.Shared
 * values and downSpeed, maps bubble kinds to tint colours, and picks the next bubble kind from the
 * kinds on the board. The methods share the ExsitBubble grid, where the first index is the row
 * (bounded by GRID_Y_SIZE) and the second the column (bounded by GRID_X_SIZE), along with
 * checkBubble, angle, offsetDis, shootNum and downSpeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// 子彈遇到碰撞需調整
        /// </summary>
        private void RetryAddNewBubble()
        {
            // Gets an integer angle from Correctionbits using the player position and the bubble
            // that was hit, then hands it to AddNewBubble so the bubble is added again along that
            // angle rather than the original one.
            int realAngle = Correctionbits(playerSprite.Position, collisionBubbleSprite.Position);
            AddNewBubble(realAngle);
        }
        /// <summary>
        /// 查看射出去的子弹
        /// </summary>
        private void CheckShootBubble()
        {
            // Does nothing while no bubble is in flight. The two wall tests exclude each other, so
            // each call handles at most one wall.
            if (checkBubble != null)
            {
                //計算子彈寬度
                int bubbleWidth = checkBubble.kind == BubbleKind.Bomb ? 48 : 44;
                // The right limit keeps the bubble's edge inside the 480 px width: for a normal
                // bubble 480 - 22 - offsetDis, for a bomb 480 - 24 - offsetDis, because 44/2 and
                // 48/2 are integer halves.
                if (checkBubble.Position.X > 480 - bubbleWidth / 2 - offsetDis)
                {
                    // Pulls X back onto the wall and moves Y by the overshoot times tan(angle),
                    // using the angle field rather than MoveAngle. For example, a 10 px overshoot
                    // with tan(angle) = 1 lowers Y by 10.
                    checkBubble.Position = new Vector2(480 - bubbleWidth / 2 - offsetDis, checkBubble.Position.Y - (checkBubble.Position.X - 480 + bubbleWidth / 2 + offsetDis) * (float)Math.Tan(angle));
                    //子彈射出去的軌道運動角度
                    checkBubble.MoveAngle = System.Math.Abs(Math.PI - checkBubble.MoveAngle);
                }
                else if (checkBubble.Position.X < bubbleWidth / 2 + offsetDis)
                {
                    // Mirror of the right-wall case: X is set to the left limit and the overshoot
                    // times tan(angle) is added to Y instead of subtracted.
                    checkBubble.Position = new Vector2(bubbleWidth / 2 + offsetDis, checkBubble.Position.Y + (bubbleWidth / 2 + offsetDis - checkBubble.Position.X) * (float)Math.Tan(angle));
                    // |π - MoveAngle| flips only the horizontal direction. π/3 (60°) becomes 2π/3
                    // (120°) and 2π/3 becomes π/3, so the vertical motion carries on unchanged.
                    checkBubble.MoveAngle = System.Math.Abs(Math.PI - checkBubble.MoveAngle);
                }
            }
        }
        /// <summary>
        /// 炸弹产生全方位的相邻火花气泡效果
        /// </summary>
        /// <param name="bombSprite"></param>
        /// <returns></returns>
        private List<EndBubbleSprite> RemoveNearBombBubble(EndBubbleSprite bombSprite) {
           // Collects the grid entries a bomb clears. Entries are added without a null check, so
           // the list can hold nulls for empty cells, and the caller must skip them.
           List<EndBubbleSprite> exsitList = new List<EndBubbleSprite>();
            // gridx is the bomb's row (newGridX) and gridy its column (gridY), matching the
            // ExsitBubble[row][column] order used below.
            int gridx =bombSprite.newGridX;
            int gridy = bombSprite.gridY;

            // Rows strictly between the first and last row can reach one row above and below. The
            // first row and the last (or higher) rows are handled in the two later branches.
            if(bombSprite.newGridX>0 && bombSprite.newGridX < GRID_Y_SIZE - 1)
            {
                // A column greater than 0 can look one column to the left; column 0 is handled by
                // the gridY == 0 branch. A column out of range matches neither branch and adds
                // only the bomb's own cell at the end.
                if(bombSprite.gridY>0 && bombSprite.gridY <GRID_X_SIZE)
                {
                    // Neighbouring rows use different column offsets depending on whether the
                    // bomb's row index is even or odd, so each parity has its own pattern.
                    if(bombSprite.newGridX %2 == 0)
                    {
                        // For an even row, the adjacent rows are read at columns gy-1 and gy.
                        exsitList.Add(ExsitBubble[gridx-1][gridy-1]);
                        exsitList.Add(ExsitBubble[gridx-1][gridy]);
                        exsitList.Add(ExsitBubble[gridx][gridy-1]);

                        // Every gy+1 read is guarded so that the last column, GRID_X_SIZE - 1,
                        // never indexes past the row.
                        if (bombSprite.gridY < GRID_X_SIZE - 1) {
                            exsitList.Add(ExsitBubble[gridx][gridy+1]);
                        }

                        exsitList.Add(ExsitBubble[gridx+1][gridy-1]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy]);

                        // Rows two away are added only if they exist: newGridX > 1 keeps gx-2 at 0
                        // or more, and newGridX < GRID_Y_SIZE - 2 keeps gx+2 below GRID_Y_SIZE.
                        if (bombSprite.newGridX > 1) {
                            exsitList.Add(ExsitBubble[gridx-2][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx-2][gridy]);

                            if (bombSprite.gridY < GRID_X_SIZE - 1) {
                                exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                            }
                        }

                        if(bombSprite.newGridX <GRID_Y_SIZE-2)
                        {
                            exsitList.Add(ExsitBubble[gridx+2][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx+2][gridy]);

                            if (bombSprite.gridY < GRID_X_SIZE - 1) {
                                exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                            }
                        }

                        // Cells two columns away need gridY > 1 on the left and gridY <
                        // GRID_X_SIZE - 2 on the right to stay inside the row.
                        if (bombSprite.gridY > 1) {
                            exsitList.Add(ExsitBubble[gridx-1][gridy-2]);
                            exsitList.Add(ExsitBubble[gridx][gridy-2]);
                        }

                        if (bombSprite.gridY < GRID_X_SIZE - 2) {
                            exsitList.Add(ExsitBubble[gridx-1][gridy+2]);
                            exsitList.Add(ExsitBubble[gridx][gridy+2]);

                        }

                        // Adds the gy+1 cells of the adjacent rows, which are not covered above,
                        // so no cell in the even-row pattern is added twice.
                        if (bombSprite.gridY < GRID_X_SIZE - 1) {
                            exsitList.Add(ExsitBubble[gridx - 1][gridy + 1]);
                            exsitList.Add(ExsitBubble[gridx + 1][gridy + 1]);
                        }


                    }
                    else
                    {
                        // For an odd row that is not in the last column, the adjacent rows are
                        // read at gy and gy+1, shifted one column right compared with even rows.
                        if (bombSprite.gridY < GRID_X_SIZE - 1) {
                            exsitList.Add(ExsitBubble[gridx-1][gridy]);
                            exsitList.Add(ExsitBubble[gridx-1][gridy+1]);
                            exsitList.Add(ExsitBubble[gridx][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx][gridy+1]);
                            exsitList.Add(ExsitBubble[gridx+1][gridy]);
                            exsitList.Add(ExsitBubble[gridx+1][gridy+1]);

                            // Same guards for the rows two away as in the even case, here covering
                            // three columns, gy-1 to gy+1.
                            if (bombSprite.newGridX > 1) {
                                exsitList.Add(ExsitBubble[gridx-2][gridy-1]);
                                exsitList.Add(ExsitBubble[gridx-2][gridy]);
                                exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                            }

                            if(bombSprite.newGridX <GRID_Y_SIZE-2)
                            {
                                exsitList.Add(ExsitBubble[gridx+2][gridy-1]);
                                exsitList.Add(ExsitBubble[gridx+2][gridy]);
                                exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                            }

                            // The gy-1 cells of the adjacent rows extend the blast to the left.
                            // This is safe because this branch already has gridY > 0.
                            exsitList.Add(ExsitBubble[gridx-1][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx+1][gridy-1]);

                            if (bombSprite.gridY > 1) {
                                exsitList.Add(ExsitBubble[gridx][gridy-2]);
                            }

                            if (bombSprite.gridY < GRID_X_SIZE - 2) {
                                exsitList.Add(ExsitBubble[gridx-1][gridy+2]);
                                exsitList.Add(ExsitBubble[gridx][gridy+2]);
                                exsitList.Add(ExsitBubble[gridx+1][gridy+2]);
                            }
                        }
                        else
                        {
                            // Last column of an odd row: every read at gy+1 or beyond is dropped,
                            // and only cells at or left of the bomb's column are taken.
                            exsitList.Add(ExsitBubble[gridx-1][gridy]);
                            exsitList.Add(ExsitBubble[gridx][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx+1][gridy]);

                            if (bombSprite.newGridX > 1) {
                                exsitList.Add(ExsitBubble[gridx-2][gridy-1]);
                                exsitList.Add(ExsitBubble[gridx-2][gridy]);
                            }

                            if(bombSprite.newGridX <GRID_Y_SIZE-2)
                            {
                                exsitList.Add(ExsitBubble[gridx+2][gridy-1]);
                                exsitList.Add(ExsitBubble[gridx+2][gridy]);
                            }

                            // Read without the gridY > 1 guard used elsewhere, so it relies on the
                            // last column index being at least 2.
                            exsitList.Add(ExsitBubble[gridx][gridy-2]);
                            exsitList.Add(ExsitBubble[gridx-1][gridy-1]);
                            exsitList.Add(ExsitBubble[gridx+1][gridy-1]);
                        }


                    }
                }
                else if(bombSprite.gridY == 0)
                {
                    // Column 0 inside the middle rows: nothing to the left is read, and the
                    // pattern reaches right to gy+2.
                    if(bombSprite.newGridX %2 == 0)
                    {
                        // With gridY == 0, the offsets 0, 1 and 2 are always within a row of at
                        // least three columns, so only the row checks are needed.
                        exsitList.Add(ExsitBubble[gridx-1][gridy]);
                        exsitList.Add(ExsitBubble[gridx][gridy+1]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy]);

                        if (bombSprite.newGridX > 1) {
                            exsitList.Add(ExsitBubble[gridx-2][gridy]);
                            exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                        }

                        if (bombSprite.newGridX < GRID_Y_SIZE - 2) {
                            exsitList.Add(ExsitBubble[gridx+2][gridy]);
                            exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                        }

                        exsitList.Add(ExsitBubble[gridx][gridy+2]);
                        exsitList.Add(ExsitBubble[gridx-1][gridy+1]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy+1]);
                    }
                    else
                    {
                        // Odd row at column 0: the adjacent rows take columns 0, 1 and 2, one
                        // further right than the even-row pattern.
                        exsitList.Add(ExsitBubble[gridx-1][gridy]);
                        exsitList.Add(ExsitBubble[gridx-1][gridy+1]);
                        exsitList.Add(ExsitBubble[gridx][gridy+1]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy+1]);

                        if (bombSprite.newGridX > 1) {
                            exsitList.Add(ExsitBubble[gridx-2][gridy]);
                            exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                        }

                        if (bombSprite.newGridX < GRID_Y_SIZE - 2) {
                            exsitList.Add(ExsitBubble[gridx+2][gridy]);
                            exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                        }

                        exsitList.Add(ExsitBubble[gridx][gridy+2]);
                        exsitList.Add(ExsitBubble[gridx-1][gridy+2]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy+2]);
                    }
                }
            }
            else if(bombSprite.newGridX == 0) {
                // First row: there is nothing above, so rows gx+1 and gx+2 are read. Row 0 is
                // even, so it uses the even-row column offsets.
                if (bombSprite.gridY >0 && bombSprite.gridY <GRID_X_SIZE) {
                    exsitList.Add(ExsitBubble[gridx][gridy - 1]);

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx][gridy+1]);
                    }

                    exsitList.Add(ExsitBubble[gridx+1][gridy-1]);
                    exsitList.Add(ExsitBubble[gridx+1][gridy]);
                    // Rows gx+1 and gx+2 are read without a size check, so this branch assumes the
                    // grid has at least three rows.
                    exsitList.Add(ExsitBubble[gridx+2][gridy-1]);
                    exsitList.Add(ExsitBubble[gridx+2][gridy]);

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                    }

                    if (bombSprite.gridY > 1) {
                        exsitList.Add(ExsitBubble[gridx][gridy-2]);
                        exsitList.Add(ExsitBubble[gridx+1][gridy-2]);

                    }

                    if (bombSprite.gridY < GRID_X_SIZE - 2) {
                        exsitList.Add(ExsitBubble[gridx][gridy+2]);
                    }

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx+1][gridy+1]);
                    }

                }
                else{

                    // Column 0 of the first row, or a column out of range: a fixed set of cells to
                    // the right and below.
                    exsitList.Add(ExsitBubble[gridx][gridy+1]);
                    exsitList.Add(ExsitBubble[gridx+1][gridy]);
                    exsitList.Add(ExsitBubble[gridx][gridy+2]);
                    exsitList.Add(ExsitBubble[gridx+1][gridy+1]);
                    exsitList.Add(ExsitBubble[gridx+2][gridy]);
                    exsitList.Add(ExsitBubble[gridx+2][gridy+1]);
                }

            }
            else
            {
                // Reached for rows at GRID_Y_SIZE - 1 or above: only rows gx-1 and gx-2 are read,
                // with one pattern whatever the row's parity.
                if (bombSprite.gridY >0 && bombSprite.gridY <GRID_X_SIZE) {
                    exsitList.Add(ExsitBubble[gridx][gridy - 1]);

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx][gridy+1]);
                    }

                    // Rows gx-1 and gx-2 are read without checks, which relies on the bomb row
                    // being at least 2.
                    exsitList.Add(ExsitBubble[gridx-1][gridy-1]);
                    exsitList.Add(ExsitBubble[gridx-1][gridy]);
                    exsitList.Add(ExsitBubble[gridx-2][gridy-1]);
                    exsitList.Add(ExsitBubble[gridx-2][gridy]);

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                    }

                    if (bombSprite.gridY > 1) {
                        exsitList.Add(ExsitBubble[gridx][gridy-2]);
                        exsitList.Add(ExsitBubble[gridx-1][gridy-2]);

                    }

                    if (bombSprite.gridY < GRID_X_SIZE - 2) {
                        exsitList.Add(ExsitBubble[gridx][gridy+2]);
                    }

                    if (bombSprite.gridY < GRID_X_SIZE - 1) {
                        exsitList.Add(ExsitBubble[gridx-1][gridy+1]);
                    }

                }
                else{

                    // Column 0 of the last row: a fixed set of cells to the right and above.
                    exsitList.Add(ExsitBubble[gridx][gridy+1]);
                    exsitList.Add(ExsitBubble[gridx-1][gridy]);
                    exsitList.Add(ExsitBubble[gridx][gridy+2]);
                    exsitList.Add(ExsitBubble[gridx-1][gridy+1]);
                    exsitList.Add(ExsitBubble[gridx-2][gridy]);
                    exsitList.Add(ExsitBubble[gridx-2][gridy+1]);
                }

            }
            // The bomb's own cell is always added last. This happens even when no neighbour branch
            // matched.
            exsitList.Add(ExsitBubble[gridx][gridy]);
            // The list has at most 20 entries (in the odd-row, in-range case) and can hold null
            // entries.
            return exsitList;
        }

        /// <summary>
        /// 无限模式 投擲數到特定的限制提升難度
        /// </summary>
        private void UpDifficult()
        {
            // Runs only after 20 or more shots. shootNum is reset to 0, so the next step comes
            // after another 20 shots.
            if (shootNum >= 20)
            {
                // difNum is the level before the increment. The checks below use difNum + 1, the
                // new level.
                int difNum = StateManager.Shared.Get<int>("Difficult");
                StateManager.Shared.Set("Difficult", difNum + 1);
                shootNum = 0;

                //同一種類的氣泡機率降低
                int probSame = StateManager.Shared.Get<int>("ProbabilitySameBubble");
                // Drops in steps of 5 only while above 20, so the last value can land below 20.
                // For example, 23 becomes 18 and then stays there.
                if (probSame > 20)
                    StateManager.Shared.Set("ProbabilitySameBubble", probSame - 5);
                //出現白球的機率
                int probNull = StateManager.Shared.Get<int>("ProbabilityNoBubble");
                // Drops by 2 while above 20. For example, 21 becomes 19 and then stops.
                if (probNull > 20)
                    StateManager.Shared.Set("ProbabilityNoBubble", probNull - 2);
                //氣泡下降速度遞增
                if(downSpeed < 0.1f)
                {
                    // A speed below 0.1 rises by 0.01 only if the result stays under 0.1, so it
                    // never crosses 0.1 through this branch.
                    if (downSpeed + 0.01f < 0.1f)
                        downSpeed += 0.01f;
                }
                else
                {
                    // A speed at or above 0.1 rises by 0.005 until the next step would reach 0.15.
                    // At that point it is set to exactly 0.15, which is the cap.
                    if (downSpeed + 0.005f < 0.15f)
                        downSpeed += 0.005f;
                    else
                        downSpeed = 0.15f;
                }

                // Falls by 1 on every fourth level, for example when the new level is 4, 8 or 12,
                // and never goes below 3.
                int probAir = StateManager.Shared.Get<int>("ProbabilityAirPro");
                // For example, when difNum is 3 the new level is 4, so a value of 5 becomes 4.
                if (probAir > 3 && (difNum+1)%4 == 0)
                    StateManager.Shared.Set("ProbabilityAirPro", probAir - 1);

                //氣泡種類遞增
                if ((difNum + 1) % 3 == 0 && StateManager.Shared.Get<int>("BubbleTypeColor") < 9)
                    StateManager.Shared.Set("BubbleTypeColor",StateManager.Shared.Get<int>("BubbleTypeColor") + 1);

                //開始後會出現木頭
                if ((difNum + 1) % 3 == 0)
                {
                    // Rises by 1 on every third level, up to a maximum of 5. The same third-level
                    // step raises BubbleTypeColor by 1, up to 9.
                    int probHandWood = StateManager.Shared.Get<int>("ProbabilityHandWood");
                    if (probHandWood < 5)
                        StateManager.Shared.Set("ProbabilityHandWood", probHandWood + 1);
                }
                    
            }
        }
       
        /// <summary>
        /// get current bubble and correct kind color
        /// </summary>
        /// <param name="thisSprite"></param>
        /// <returns></returns>
        private Color GetCurrentKindColor(BubbleSprite thisSprite)
        {
            // White is the result for a null sprite, for Dark, and for any kind not listed.
            Color kindColor = Color.White;
            if (thisSprite != null)
            {
                switch (thisSprite.kind)
                {
                    case BubbleKind.LightBlue:
                        kindColor = new Color(0, 227, 227);
                        break;
                    case BubbleKind.Blue:
                        kindColor = new Color(0, 172, 255);
                        break;
                    case BubbleKind.Red:
                        kindColor = new Color(213, 0, 0);
                        break;
                    case BubbleKind.LightRed:
                        kindColor = new Color(237, 8, 219);
                        break;
                    case BubbleKind.Orange:
                        kindColor = new Color(226, 160, 0);
                        break;
                    case BubbleKind.Purple:
                        kindColor = new Color(178, 23, 232);
                        break;
                    case BubbleKind.Yellow:
                        kindColor = new Color(246, 232, 0);
                        break;
                    case BubbleKind.Green:
                        kindColor = new Color(7, 207, 1);
                        break;
                    case BubbleKind.Dark:
                        kindColor = Color.White;
                        break;
                    // Special uses the same tint as Purple.
                    case BubbleKind.Special:
                        kindColor = new Color(178, 23, 232);
                        break;
                    // Bomb is the only kind tinted black.
                    case BubbleKind.Bomb:
                        kindColor = Color.Black;
                        break;
                    default:
                        kindColor = Color.White;
                        break;
                }
            }
            return kindColor;
        }
        /// <summary>
        /// get missBubble
        /// </summary>
        /// <param name="num">-1:get current screen not have -2: get full screen not have</param>
        /// <returns></returns>
        private List<BubbleKind> CountBoardBubbles(int num)
        {
            // Holds each qualifying kind once, in the order first found while scanning row by row,
            // and only kinds actually present on the board.
            List<BubbleKind> noExsit = new List<BubbleKind>();
            EndBubbleSprite endSprite;
            // The threshold is compared with the on-screen Y (sprite Y plus layer Y). Any num
            // other than -1 or -2 leaves it at 0.
            int bubbleY = 0;
            //only get current screen not have
            if (num == -1)
            {
                // -1 counts only bubbles whose on-screen Y is at least 75.
                bubbleY = 75;//繪製的區域 (有50為重疊區)
            }
            else if(num == -2)
            {
                // -2 lowers the threshold to -125, so bubbles partly above the visible area are
                // counted too.
                bubbleY = -125;
            }

            // Scans every cell. Empty cells are null and skipped.
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {

                    endSprite = ExsitBubble[i][j];
                    if (endSprite != null)
                    {
                        // Effect, bomb, money, air and wood kinds are never returned, so only
                        // colour kinds can be picked for the next shot.
                        if (endSprite.Position.Y + BubbleLayer.Position.Y >= bubbleY)
                            if (endSprite.kind != BubbleKind.ElectricEffect && endSprite.kind != BubbleKind.Bomb && endSprite.kind != BubbleKind.Money && endSprite.kind != BubbleKind.Air && endSprite.kind != BubbleKind.Wood && !noExsit.Contains(endSprite.kind))
                                noExsit.Add(endSprite.kind);
                    }

                }
            }

            // Returns an empty list when no qualifying bubble passes the threshold.
            return noExsit;
        }
        /// <summary>
        /// count bubbleKind from screen
        /// </summary>
        /// <returns>bubbleKind</returns>
        private BubbleKind GetBubbleKind()
        {
            // Picks uniformly from the kinds inside the 75 threshold first, so the new bubble
            // matches something the player can see.
            List<BubbleKind> noExsit = CountBoardBubbles(-1);
            if (noExsit.Count != 0)
            {
                // A new Random is created on each call and used for a single draw.
                Random ran = new Random();
                return noExsit[ran.Next(noExsit.Count)];
            }
            else
            {
                //偵測全畫面 確認一定有子彈
                noExsit = CountBoardBubbles(-2);
                // Falls back to the wider -125 area when the visible area has no colour kind.
                if (noExsit.Count != 0)
                {
                    Random ran = new Random();
                    return noExsit[ran.Next(noExsit.Count)];
                }
            }
            // BubbleKind.Null is returned when no colour kind is left anywhere above the -125
            // threshold.
            return BubbleKind.Null;
        }
    }
}
