/*
 * Starts a ripple of the Breth wobble on the bubbles around newBubble once it has landed in the
 * ExsitBubble grid; the first index is the row (gridX) and the second the column (gridY).
 * BrethEffects first restarts the landed bubble itself. It then picks one hand-written neighbour
 * table by row (0, 1 to 28, or anything else), by row parity and by whether the column sits at the
 * low edge, inside, or at the high end, because each case can index only certain offsets. Every
 * neighbour reached gets a direction angle in BrethAngle, BubbleState.Breth and the caller's
 * delayBreathTime. Only when that delay is exactly zero are the newly started neighbours also
 * appended to the shared breathBubbleList.
 */
using System;
using MelraRel.Android.GameFramework;
using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class LevelGameScreen
    {
        /// <summary>
        /// Reads newBubble and ExsitBubble and writes into bubbles and breathBubbleList; it returns
        /// nothing and changes no grid cell. delayBreathTime is copied unchanged onto every
        /// neighbour it starts, and the value 0 is the only one that also puts them into
        /// breathBubbleList. With a delay of 0.5, for example, the same bubbles wobble but the list
        /// is left as it was. Cells that are touching get firstSpeed 0.6, while cells two steps
        /// away keep whatever firstSpeed they already held. It expects newBubble.gridX and gridY to
        /// be valid grid indices.
        /// </summary>
        private void BrethEffects(int index, float delayBreathTime)
        {
            // Once the game is over no wobble starts at all, not even on the landed bubble.
            if (StateManager.Shared.Get<GameState>("GameState") == GameState.GameOver)
            {
                return;
            }

            // With no landed bubble nothing at all is changed, so callers may invoke this before
            // any shot without a null check of their own.
            if (newBubble != null)
            {
                // The landed cell is tested separately from the neighbours; if it is empty the
                // centre is skipped, but the neighbour tables below still run, because they depend
                // only on the coordinates of newBubble.
                if (ExsitBubble[newBubble.gridX][newBubble.gridY] != null)
                {
                    // 3π/2 evaluates to about 4.712 radians (270 degrees). Unlike every neighbour,
                    // the landed bubble has no state test, so it is restarted with this angle even
                    // when it is already in Breth. It gets no delayBreathTime and is never put
                    // into breathBubbleList.
                    ExsitBubble[newBubble.gridX][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                    // firstSpeed is set here before ChangeState is called, so the 0.6 is already
                    // in place when the state switches; for the neighbours further down the state
                    // switches first and the delay and speed are written after it.
                    ExsitBubble[newBubble.gridX][newBubble.gridY].firstSpeed = 0.6f;
                    ExsitBubble[newBubble.gridX][newBubble.gridY].ChangeState(BubbleState.Breth);
                }
                // Rows 1 to 28 use the full tables, which read row gridX−1 with no further test,
                // so row 0 has to be handled on its own further down. A landed row of 29 or above,
                // or a negative one, matches neither branch and only the centre bubble is
                // restarted. Inside this branch gridX+1 is at most 29.
                if (newBubble.gridX > 0 && newBubble.gridX < 29)
                {
                    //如果小球是在偶数行中  x为行数
                    if ((newBubble.gridX % 2) == 0)
                    {
                        // Even-row interior columns 1 to 8. Here the touching cells in the rows
                        // above and below are columns y−1 and y. For example, landing at (4,3)
                        // touches (3,2), (3,3), (4,2), (4,4), (5,2) and (5,3). Columns 1 to 8 let
                        // y−1 and y+1 be read with no further test.
                        if (newBubble.gridY > 0 && newBubble.gridY < 9)
                        {
                            // Row above, column left: angle 4π/3, about 4.189 radians (240
                            // degrees). Each block has the same shape: the cell must hold a bubble
                            // that is not already in Breth. A bubble already in Breth keeps its
                            // angle, delay and speed and is not listed again.
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                // The test is an exact float comparison. A delay of 0.0001
                                // therefore counts as delayed and the bubble is not listed, while
                                // 0 or 0.0 lists it at once.
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1]);
                                }
                            }
                            // Row above, same column: 11π/6, about 5.760 radians (330 degrees).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 11) / 6;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY]);
                                }
                            }
                            // Same row, one column lower: angle π, about 3.142 radians (180
                            // degrees), with firstSpeed 0.6 like every touching cell.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 1]);
                                }
                            }
                            // Same row, one column higher. (π·8)/4 works out as 25.133/4 = 6.283,
                            // which is 2π (a full 360 degrees). Since y is at most 8 here, y+1 is
                            // at most 9.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 8) / 4;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 1]);
                                }
                            }
                            if (newBubble.gridX < 29)
                            {
                                // Row below, column left: 2π/3, about 2.094 radians (120 degrees).
                                // The row x+1 is readable because this branch is limited to rows
                                // below 29.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1]);
                                    }
                                }
                                // Row below, same column: π/3, about 1.047 radians (60 degrees).
                                // This is the last touching cell for even interior landings; from
                                // here on the cells are two steps away and get no firstSpeed.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1) / 3;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                                    }
                                }
                            }
                            //大于等于第二列
                            if (newBubble.gridX >= 2)
                            {
                                // Two rows up, same column, at 3π/2, the same angle as the landed
                                // bubble. It is only reached if at least one of the two row x−1
                                // cells between it and the centre, (x−1,y) or (x−1,y−1), holds a
                                // bubble. With both empty, a bubble at (x−2,y) stays still even
                                // though it is in range.
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                        }
                                    }
                                }

                                // Two rows up, column left (4π/3), linked only through (x−1,y−1).
                                // For example, landing at (6,4) needs (5,3) filled before (4,3)
                                // wobbles. The gridX ≥ 2 test above keeps x−2 at row 0 or more.
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1]);
                                    }
                                }

                                // Two rows up, column right (11π/6), linked only through (x−1,y).
                                // Since y is at most 8 here, y+1 stays at most 9.
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            // Rows below 28 leave room for x+2: landing in row 28 would need row
                            // 30, so the whole group is skipped and only the touching row x+1
                            // cells are used.
                            if (newBubble.gridX < 28)
                            {
                                // Two rows down, same column, at π/2, about 1.571 radians (90
                                // degrees). Either row x+1 cell, (x+1,y) or (x+1,y−1), can serve
                                // as the link, mirroring the test above the centre.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                        }
                                    }
                                }

                                // Two rows down, column left, with the same 2π/3 as the touching
                                // cell (x+1,y−1), which must also be its link.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1]);
                                    }
                                }

                                // Two rows down, column right, at π/3, the angle of its link
                                // (x+1,y).
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            //上上位置有值
                            if (newBubble.gridY >= 2 && ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // Two columns lower in the same row, at π, reached only through
                                // the filled cell (x,y−1). Its gridY ≥ 2 test keeps y−2 at column
                                // 0 or more, so a landing at column 1 skips it.
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 2]);
                                }
                            }

                            // Two columns higher in the same row at 2π, reached through (x,y+1).
                            // gridY < 7 keeps y+2 at most 8, so landings at columns 7 and 8 skip
                            // it even though column 9 is read elsewhere.
                            if (newBubble.gridY < 7 && ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 8) / 4;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 2]);
                                }
                            }

                            //当前位置位于第三行或大于第三行
                            if (newBubble.gridY >= 2)
                            {
                                // Row above, two columns lower: 5π/6, about 2.618 radians (150
                                // degrees). The link is either the same-row cell (x,y−1) or the
                                // touching row-above cell (x−1,y−1). The enclosing gridY ≥ 2 test
                                // keeps y−2 non-negative.
                                if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5) / 6;
                                        ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2]);
                                        }
                                    }
                                }

                                // Row below, two columns lower: 11π/6. Its link is (x,y−1) or the
                                // touching row-below cell (x+1,y−1). For example, landing at (4,3)
                                // can start (5,1) through either (4,2) or (5,2).
                                if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 11) / 6;
                                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2]);
                                        }
                                    }
                                }
                            }

                            // Row above, one column higher. In an even row this cell is not
                            // touching, so it is a two-step cell at 23π/12, about 6.021 radians
                            // (345 degrees). The link is (x,y+1) or (x−1,y). No column test is
                            // needed because y+1 is at most 9.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 23) / 12;
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            // Row below, one column higher, at π/6, about 0.524 radians (30
                            // degrees). The link test and the occupancy test are joined in one
                            // condition, but the effect is the same as the nested form above: a
                            // link (x,y+1) or (x+1,y) plus a free, non-wobbling target.
                            if ((ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null) && (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth))
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = Math.PI / 6;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                    return;
                                }
                            }
                        }
                        else if (newBubble.gridY == 0)
                        {
                            // Even row, column 0. There is no column −1, so only offsets at
                            // columns y, y+1 and y+2 appear, and the touching row-above cell is
                            // (x−1,0) at 11π/6. For example, landing at (4,0) touches (3,0), (4,1)
                            // and (5,0).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 11) / 6;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY]);
                                }
                            }
                            // Same row, column 1, at 2π with firstSpeed 0.6, like the interior
                            // table.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 8) / 4;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 1]);
                                }
                            }
                            // Row below, column 0, at π/3. No row test is needed here because the
                            // whole branch already has gridX < 29.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                                }
                            }

                            // At column 0 the link for two rows up can only be (x−1,y); the
                            // interior table's other choice, (x−1,y−1), would be column −1 and is
                            // left out of both tests in this group.
                            if (newBubble.gridX >= 2)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                    }
                                }

                                // Two rows up, column 1, at 11π/6, also linked only through
                                // (x−1,0).
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            // Rows below 28 keep x+2 at most 29, as in the interior table.
                            if (newBubble.gridX < 28)
                            {
                                // Two rows down, column 0, at π/2, linked only through (x+1,0).
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                    }
                                }

                                // Two rows down, column 1, at π/3. Here either (x+1,0) or (x+1,1)
                                // can serve as the link.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1]);
                                        }
                                    }
                                }
                            }

                            // Row above, column 1, at 23π/12, linked through (x,1) or (x−1,0). For
                            // example, landing at (6,0) starts (5,1) if (6,1) or (5,0) holds a
                            // bubble.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 23) / 12;
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            // Row below, column 1, at π/6, linked through (x,1) or (x+1,0).
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = Math.PI / 6;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                    }
                                }
                            }

                            // Same row, column 2, at 2π, reached through (x,1). Column 2 needs no
                            // bound test because y is 0 in this branch.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 8) / 4;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 2]);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Even row with any column other than 0 to 8, in practice the high end
                            // such as column 9. Only offsets toward lower columns are read, since
                            // y+1 would leave the grid. Row above, column left, at 4π/3 is the
                            // first touching cell.
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1]);
                                }
                            }
                            // Same row, one column lower, at π, with firstSpeed 0.6.
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 1]);
                                }
                            }
                            // Row below, column left, at 2π/3. Its gridX < 29 test is inline here
                            // instead of wrapping a group.
                            if (newBubble.gridX < 29 && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1]);
                                }
                            }

                            // The only touching cell in row x−1 in this branch is (x−1,y−1), so it
                            // is the sole link for the two-rows-up cells. (x−1,y) is not consulted
                            // at all here.
                            if (newBubble.gridX >= 2)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                    }
                                }

                                // Two rows up, column left, at 4π/3, also linked through
                                // (x−1,y−1).
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            // Rows below 28 keep x+2 in range.
                            if (newBubble.gridX < 28)
                            {
                                // Two rows down, same column, at π/2, linked only through
                                // (x+1,y−1), the one touching row-below cell of this branch.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                    }
                                }

                                // Two rows down, column left, at 2π/3, with the same link.
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            // Row above, two columns lower, at 7π/6, about 3.665 radians (210
                            // degrees). The link is (x−1,y−1) or (x,y−1). No gridY ≥ 2 test
                            // appears because this branch starts at column 9.
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 7) / 6;
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 2]);
                                    }
                                }
                            }

                            // Row below, two columns lower, at 5π/6, linked through (x+1,y−1) or
                            // (x,y−1).
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5) / 6;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2]);
                                    }
                                }
                            }

                            //上上位置有值
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // Same row, two columns lower, at π, reached through (x,y−1). For
                                // example, landing at (4,9) starts (4,7) only if (4,8) holds a
                                // bubble.
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 2]);
                                    return;
                                }
                            }
                        }
                    }
                    else if (newBubble.gridY > 0 && newBubble.gridY < 8)//当前小球在奇数行中
                    {
                        // Odd-row interior columns 1 to 7. Here the touching cells in the rows
                        // above and below are columns y and y+1, shifted one column up from even
                        // rows. For example, landing at (5,3) touches (4,3), (4,4), (5,2), (5,4),
                        // (6,3) and (6,4). The first is row above, column right, at 11π/6.
                        if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1]);
                            }
                        }
                        // Row above, same column, at 4π/3. This is the same angle the even-row
                        // table gives to its row-above cell at column y−1, the left-hand touching
                        // cell.
                        if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 4) / 3;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY]);
                            }
                        }
                        // Same row, one column lower, at π. y is at least 1, so y−1 is at least 0.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 1]);
                            }
                        }
                        // Same row, one column higher, at 2π. y is at most 7, so y+1 is at most 8.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 8) / 4;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 1]);
                            }
                        }
                        if (newBubble.gridX < 29)
                        {
                            // Row below, column right, at π/3. The gridX < 29 wrapper holds on
                            // every path into this branch, since the branch is entered only from
                            // rows 1 to 28.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                }
                            }
                            // Row below, same column, at 2π/3, completing the six touching cells
                            // with firstSpeed 0.6.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                                }
                            }
                        }

                        //大于等于第二列
                        if (newBubble.gridX >= 2)
                        {
                            // Two rows up, same column, at 3π/2, linked through either touching
                            // row-above cell, (x−1,y) or (x−1,y+1).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                    }
                                }
                            }

                            // Two rows up, column left, at 4π/3, linked only through (x−1,y).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1]);
                                }
                            }

                            // Two rows up, column right, at 11π/6, linked only through (x−1,y+1).
                            // With y at most 7, y+1 stays at most 8.
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1]);
                                }
                            }
                        }

                        if (newBubble.gridX < 28)
                        {
                            // Two rows down, same column, at π/2, linked through (x+1,y) or
                            // (x+1,y+1); the surrounding gridX < 28 test keeps x+2 at most 29.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                    }
                                }
                            }

                            // Two rows down, column left, at 2π/3, linked through (x+1,y).
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1]);
                                }
                            }

                            // Two rows down, column right, at π/3, linked through (x+1,y+1).
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1]);
                                }
                            }
                        }

                        // Same row, two columns lower, at π, through (x,y−1). gridY ≥ 2 excludes a
                        // landing at column 1, where y−2 would be −1.
                        if (newBubble.gridY >= 2 && ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 2].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 2]);
                            }
                        }

                        // Same row, two columns higher, at 2π, through (x,y+1). gridY < 7 keeps
                        // y+2 at most 8.
                        if (newBubble.gridY < 7 && ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 8) / 4;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 2]);
                            }
                        }

                        // In odd rows the row-above cell at column y−1 is not touching, so it is a
                        // two-step cell at 7π/6. Its link is (x,y−1) or (x−1,y).
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null)
                        {
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 7) / 6;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1]);
                                }
                            }
                        }

                        // Row below, column left, at 5π/6, linked through (x,y−1) or (x+1,y).
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null)
                        {
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 5) / 6;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1]);
                                }
                            }
                        }

                        // gridY < 7 keeps the y+2 reads below at column 8 at most; a landing at
                        // column 7 skips both.
                        if (newBubble.gridY < 7)
                        {
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null)
                            {
                                // Row above, two columns higher, at 23π/12, linked through (x,y+1)
                                // or (x−1,y+1). For example, landing at (5,3) starts (4,5) through
                                // (5,4) or (4,4).
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 23) / 12;
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2]);
                                    }
                                }
                            }

                            // Row below, two columns higher, at π/6. The link test (x,y+1) or
                            // (x+1,y+1) and the target test are joined in one condition.
                            if ((ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null) && (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].state != BubbleState.Breth))
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].BrethAngle = Math.PI / 6;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2]);
                                    return;
                                }
                            }
                        }
                    }
                    else if (newBubble.gridY == 0)
                    {
                        // Odd row, column 0. The touching row-above cells are (x−1,0) and (x−1,1),
                        // so nothing below column 0 is read. The first is at 4π/3.
                        if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 4) / 3;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY]);
                            }
                        }
                        // Row above, column 1, at 11π/6 with firstSpeed 0.6.
                        if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1]);
                            }
                        }
                        // Same row, column 1, at 2π. There is no y−1 cell to start at column 0.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 8) / 4;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 1]);
                            }
                        }
                        if (newBubble.gridX < 29)
                        {
                            // Row below, column 0, at 2π/3, inside a gridX < 29 wrapper.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                                }
                            }
                            // Row below, column 1, at π/3, the last touching cell for this
                            // landing.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                }
                            }
                        }

                        if (newBubble.gridX >= 2)
                        {
                            // Two rows up, column 0, at 3π/2, linked through (x−1,1) or (x−1,0).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                    }
                                }
                            }

                            // Two rows up, column 1, at 11π/6, linked through (x−1,1).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY + 1]);
                                }
                            }
                        }

                        if (newBubble.gridX < 28)
                        {
                            // Two rows down, column 0, at π/2, linked through (x+1,1) or (x+1,0),
                            // with gridX < 28 keeping x+2 in range.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                    }
                                }
                            }

                            // Two rows down, column 1, at π/3. The condition tests (x−1,y+1) for a
                            // bubble together with the target cell itself.
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1]);
                                }
                            }
                        }

                        // Row above, column 2, at 23π/12, linked through (x,1) or (x−1,1).
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null)
                        {
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 23) / 12;
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 2]);
                                }
                            }
                        }

                        // Row below, column 2, at π/6, linked through (x,1) or (x+1,1).
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null)
                        {
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].BrethAngle = Math.PI / 6;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 2]);
                                }
                            }
                        }

                        // Same row, column 2, at 2π, reached through (x,1). No bound test is
                        // needed since y is 0.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 8) / 4;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 2]);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Odd row with any column other than 0 to 7, such as 8 or 9. Row above,
                        // same column, here at 7π/6. For example, landing at (5,8) touches (4,8),
                        // (4,9), (5,7), (6,8) and (6,9).
                        if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 7) / 6;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY]);
                            }
                        }
                        // gridY ≤ 8 lets a landing at column 8 reach column 9 but stops a landing
                        // at column 9 from reading column 10.
                        if (newBubble.gridY <= 8 && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 11) / 6;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1]);
                            }
                        }
                        // Same row, one column lower, at π. No y+1 same-row cell is started in
                        // this branch.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 1]);
                            }
                        }
                        // The gridX < 29 wrapper encloses all remaining cells of this branch, not
                        // only the row-below ones.
                        if (newBubble.gridX < 29)
                        {
                            // Row below, same column, at 2π/3 with firstSpeed 0.6.
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                                }
                            }
                            // Row below, column right, at π/3, with the same gridY ≤ 8 limit as
                            // the row-above cell.
                            if (newBubble.gridY <= 8 && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                }
                            }

                            //大于等于第二列
                            if (newBubble.gridX >= 2)
                            {
                                // Two rows up, same column, at 3π/2, linked through (x−1,y) or
                                // (x−1,y+1).
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX - 1][newBubble.gridY + 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3) / 2;
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY]);
                                        }
                                    }
                                }

                                // Two rows up, column left, at 4π/3, linked through (x−1,y).
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 4) / 3;
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 2][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            if (newBubble.gridX < 28)
                            {
                                // Two rows down, same column, at π/2. The link is (x+1,y) or
                                // (x+1,y−1).
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                                        }
                                    }
                                }

                                // Two rows down, column left, at 2π/3, linked through (x+1,y).
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            // Row above, column left, at 7π/6, linked through (x−1,y) or (x,y−1).
                            if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 7) / 6;
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX - 1][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            // Row below, column left, at 5π/6, linked through (x+1,y) or (x,y−1).
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 5) / 6;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1]);
                                    }
                                }
                            }

                            //上上位置有值
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // Same row, two columns lower, at π, reached through (x,y−1); with
                                // y at least 8, y−2 is at least 6.
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 2]);
                                    return;
                                }
                            }
                        }
                    }
                }
                else if ((newBubble.gridX == 0))
                {
                    // Row 0 has no row above, so only rows 0, 1 and 2 are read, and row 2 needs no
                    // test. The column is split instead: gridY > 0 for the lower-column side and
                    // gridY < 9 for the higher-column side.
                    if (newBubble.gridY > 0)
                    {
                        // Same row, one column lower, at π with firstSpeed 0.6.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 1]);
                            }
                        }

                        // Row 1, column left, at 2π/3. Row 0 uses the even-row layout, so the
                        // touching row-1 cells are columns y−1 and y.
                        if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                            ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1]);
                            }
                        }

                        // Row 2, column left, at 2π/3. It gets a delay but no firstSpeed, and its
                        // condition looks only at the target cell.
                        if (ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2) / 3;
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY - 1]);
                            }
                        }

                        // gridY > 1 keeps y−2 at column 0 or more.
                        if (newBubble.gridY > 1)
                        {
                            // Row 0, two columns lower, at π, reached through (0,y−1).
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY - 2]);
                                }
                            }

                            // Row 1, two columns lower, at 5π/6, linked through (0,y−1) or
                            // (1,y−1). For example, landing at (0,4) starts (1,2) through (0,3) or
                            // (1,3).
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null)
                            {
                                if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5) / 6;
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 2]);
                                    }
                                }
                            }
                        }
                    }

                    // gridY < 9 keeps every y+1 read in this group at column 9 or less.
                    if (newBubble.gridY < 9)
                    {
                        // Row 0, one column higher, at 2π with firstSpeed 0.6.
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 8) / 4;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.gridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 1]);
                            }
                        }

                        // Row 1, column right, at 5π/6, linked through (0,y+1) or (1,y).
                        if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null)
                        {
                            if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 5) / 6;
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY + 1]);
                                }
                            }
                        }

                        // Row 2, column right, at π/3, linked through (1,y).
                        if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1) / 3;
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY + 1]);
                            }
                        }

                        // gridY < 8 keeps y+2 at column 9 or less; landings at columns 8 and 9
                        // skip it.
                        if (newBubble.gridY < 8)
                        {
                            // Row 0, two columns higher, at 2π, reached through (0,y+1).
                            if (ExsitBubble[newBubble.gridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.gridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 8) / 4;
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.gridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.gridX][newBubble.gridY + 2]);
                                }
                            }
                        }
                    }

                    // Row 1, same column, at π/3 with firstSpeed 0.6. It runs for every row-0
                    // landing, since column y is always valid.
                    if (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 1][newBubble.gridY].state != BubbleState.Breth)
                    {
                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1) / 3;
                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                        ExsitBubble[newBubble.gridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                        if (delayBreathTime == 0)
                        {
                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 1][newBubble.gridY]);
                        }
                    }
                    // Row 2, same column, at π/2. The ternary picks the link set: at gridY 3
                    // either (1,3) or (1,2) will do, while at gridY 0 only (1,0) is tested,
                    // because (1,−1) does not exist.
                    if (((newBubble.gridY > 0 ? (ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.gridX + 1][newBubble.gridY - 1] != null) : ExsitBubble[newBubble.gridX + 1][newBubble.gridY] != null) && (ExsitBubble[newBubble.gridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.gridX + 2][newBubble.gridY].state != BubbleState.Breth)))
                    {
                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].BrethAngle = Math.PI / 2;
                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                        ExsitBubble[newBubble.gridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                        if (delayBreathTime == 0)
                        {
                            breathBubbleList.Add(ExsitBubble[newBubble.gridX + 2][newBubble.gridY]);
                        }
                    }
                }
            }
        }
    }
}
