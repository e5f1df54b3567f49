/*
 * Starts a ripple of breathing motion around a bubble that has just settled into the grid.
 * BrethEffects reads the shared newBubble and the ExsitBubble grid, whose first index is
 * newBubble.newGridX (bounded by GRID_Y_SIZE) and whose second is newBubble.gridY (bounded by
 * GRID_X_SIZE), and moves nearby occupied cells into BubbleState.Breth. Each such cell gets a
 * BrethAngle picked by its offset from the landed cell, plus the caller's delay. A zero delay also
 * appends the cell to the shared breathBubbleList. Row parity, the first and last columns and the
 * first row each select their own set of offsets, because alternate rows are shifted against each
 * other.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.Sprite;
using Bubble;
using Bubble.Screens;
using Bubble.Sprites;


#endregion


namespace Bubble.Screens
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public partial class EndlessGameScreen : GameScreenObj
    {

        /// <summary>
        /// Marks the landed bubble and up to two rings of occupied cells around it as breathing.
        /// The inner ring is the cells touching the landed cell, and these also get firstSpeed
        /// 0.6f. The outer ring is the cells two steps away. Most outer cells are set only if an
        /// inner cell lying between it and the landed cell is non-null, so an outer cell behind an
        /// empty gap is left alone. Every neighbor check skips a cell already in Breth, so a
        /// breathing cell keeps its current angle and delay and is not listed again by this method.
        /// </summary>
        private void BrethEffects(int index, float delayBreathTime)
        {
            // Once the game is over (key "GameState"), bubbles stop breathing.
            if (StateManager.Shared.Get<GameState>("GameState") == GameState.GameOver)
            {
                // Returning here leaves every cell's state, angle and delay unchanged and adds
                // nothing to breathBubbleList, even if newBubble is set.
                return;

            }


            // With no newBubble there is no landed cell to work from, so the method does nothing.
            // Every cell below is an offset from the pair (newBubble.newGridX, newBubble.gridY).
            // The examples below write cells as (newGridX, gridY).
            if (newBubble != null)
            {

                // The landed cell is set without the Breth state check and without a delay, so it
                // restarts breathing even if it was already in Breth. It is never added to
                // breathBubbleList here. Its angle 3π/2 (about 4.71 rad) is the same value given
                // below to the cell two rows back, (newGridX − 2, gridY).
                if (ExsitBubble[newBubble.newGridX][newBubble.gridY] != null)
                {
                    ExsitBubble[newBubble.newGridX][newBubble.gridY].BrethAngle = Math.PI * 3 / 2;
                    // 0.6f is the same firstSpeed given to every inner-ring cell below. Outer-ring
                    // cells never have firstSpeed written, so they keep whatever value they
                    // already held.
                    ExsitBubble[newBubble.newGridX][newBubble.gridY].firstSpeed = 0.6f;
                    // ChangeState runs here after both the angle and the speed are written. The
                    // neighbor blocks below call ChangeState right after BrethAngle, before they
                    // write delayBreathTime and firstSpeed.
                    ExsitBubble[newBubble.newGridX][newBubble.gridY].ChangeState(BubbleState.Breth);
                }



                //偶0
                //偶n
                //偶1-n-2
                if ((newBubble.newGridX > 0) && (newBubble.newGridX < GRID_Y_SIZE - 1))
                {
                    //偶次行
                    if (newBubble.newGridX % 2 == 0)
                    {
                        //偶mid
                        if ((newBubble.gridY > 0) && (newBubble.gridY < GRID_X_SIZE - 1))
                        {
                            //left
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // Case: 0 < newGridX < GRID_Y_SIZE − 1, newGridX even, 0 < gridY <
                                // GRID_X_SIZE − 1. In an even row, the touching cells in the rows
                                // on either side sit at columns gridY − 1 and gridY. For a landing
                                // at (4, 3) the inner ring is (3, 2), (3, 3), (4, 2), (4, 4), (5,
                                // 2) and (5, 3). This cell is (newGridX − 1, gridY − 1), and its
                                // angle is 2π − 2π/3 = 4π/3, about 4.19 rad.
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                // Each neighbor block follows the same steps: set BrethAngle,
                                // switch to Breth, copy the caller's delay, and, for inner-ring
                                // cells only, set firstSpeed 0.6f. Once the cell is in Breth, any
                                // later check in this method skips it for as long as it stays in
                                // that state.
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                // delayBreathTime is copied unchanged to every neighbor this call
                                // sets, inner or outer, so the whole ripple shares one delay. The
                                // landed cell is the only one that does not receive it.
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                // The test is exact float equality. A delay of 0 lists the cell
                                // now, while any other value, even 0.001f, leaves the cell marked
                                // as breathing but off breathBubbleList.
                                if (delayBreathTime == 0)
                                {
                                    // breathBubbleList is a shared field and is appended to, never
                                    // cleared, by this method. The Breth check in the condition
                                    // above keeps this method from appending a cell that is
                                    // already breathing.
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1]);
                                }

                            }

                            // (newGridX − 1, gridY) is the other touching cell in the previous
                            // row. Its angle is 2π − π/6 = 11π/6, about 5.76 rad. For a landing at
                            // (4, 3) this is (3, 3). In both previous-row cells, the one at the
                            // higher column gets the larger angle.
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY]);
                                }

                            }

                            // This is the same-row neighbor (newGridX, gridY − 1). The
                            // lower-column side gets π and the higher-column side, (newGridX,
                            // gridY + 1), gets 2π. The two directions along a row are therefore
                            // half a turn apart. For a landing at (4, 3) this is (4, 2).
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 1]);
                                }

                            }

                            //right
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // 2π is a full turn and equals 0 as an angle. gridY + 1 stays in
                                // range because this case requires gridY < GRID_X_SIZE − 1. For a
                                // landing at (4, 3) this is (4, 4).
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].BrethAngle = Math.PI * 2;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 1]);
                                }

                            }



                            // Row newGridX + 1 can be read here because the enclosing case already
                            // requires newGridX < GRID_Y_SIZE − 1.
                            if (newBubble.newGridX < GRID_Y_SIZE - 1)
                            {

                                // (newGridX + 1, gridY − 1) gets 2π/3 (about 2.09 rad) and
                                // (newGridX + 1, gridY) gets π/3 (about 1.05 rad). Both lie
                                // between π/2, the angle given to newGridX + 2, and the
                                // row-direction angles π and 2π. For a landing at (4, 3) these are
                                // (5, 2) and (5, 3).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1]);
                                    }

                                }

                                // This is the higher-column cell of the next row, so it takes the
                                // smaller angle π/3, mirroring how 11π/6 and 4π/3 are split in the
                                // previous row.
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1 / 3);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                                    }

                                }
                            }






                            //外圈


                            /*******left***********/
                            if (newBubble.newGridX >= 2)
                            {
                                // Outer ring, previous side. newGridX ≥ 2 keeps newGridX − 2 a
                                // valid row. (newGridX − 2, gridY) lies behind both previous-row
                                // inner cells, so either (newGridX − 1, gridY) or (newGridX − 1,
                                // gridY − 1) being non-null lets it through. The gate tests only
                                // for null, not state, so an inner cell that was already breathing
                                // still passes the ripple on.
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null)
                                 {

                                     // Outer-ring cells get the angle, the state and the delay but
                                     // no firstSpeed. 3π/2 here matches the landed cell's own
                                     // angle. For a landing at (4, 3), this sets (2, 3) when (3,
                                     // 3) or (3, 2) is occupied.
                                     if (ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                     {
                                         ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                         ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                         ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                         if (delayBreathTime == 0)
                                         {
                                             breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                         }

                                     }
                                 }



                                // (newGridX − 2, gridY − 1) lies behind the single inner cell
                                // (newGridX − 1, gridY − 1), which alone gates it, and it takes
                                // that cell's 4π/3. For a landing at (4, 3) this is (2, 2),
                                // reached via (3, 2). Rows newGridX and newGridX − 2 share parity,
                                // so their columns line up again.
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1]);
                                    }

                                }
                                
                                

                                // (newGridX − 2, gridY + 1) is gated by (newGridX − 1, gridY) and
                                // shares its 11π/6. For a landing at (4, 3) this is (2, 4),
                                // reached via (3, 3). gridY + 1 is in range because this case
                                // needs gridY < GRID_X_SIZE − 1.
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1]);
                                    }

                                }
                            }


                            /*******right********/

                            if (newBubble.newGridX < GRID_Y_SIZE - 2)
                            {


                                // Outer ring, next side, mirroring the previous-side blocks.
                                // newGridX < GRID_Y_SIZE − 2 keeps newGridX + 2 in range.
                                // (newGridX + 2, gridY) is reached through either next-row inner
                                // cell and gets π/2, the opposite of the 3π/2 used for newGridX −
                                // 2. For a landing at (4, 3) this is (6, 3), via (5, 3) or (5, 2).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null)
                                {
                                    if (ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                    {
                                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                        if (delayBreathTime == 0)
                                        {
                                            breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                        }
                                    }
                                }




                                // (newGridX + 2, gridY − 1) lies behind (newGridX + 1, gridY − 1)
                                // and shares its 2π/3. For a landing at (4, 3) this is (6, 2),
                                // reached via (5, 2).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1]);
                                    }

                                }

                                // (newGridX + 2, gridY + 1) lies behind (newGridX + 1, gridY) and
                                // shares its π/3. For a landing at (4, 3) this is (6, 4), reached
                                // via (5, 3).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1]);
                                    }

                                }
                            }


                            /****mid*****/
                            if ((newBubble.gridY >= 2) && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // This is the same row, two columns back. It is read only when
                                // gridY ≥ 2 and the cell between them, (newGridX, gridY − 1), is
                                // non-null. The gridY ≥ 2 test comes first in the &&, so a
                                // negative column is never indexed. It shares π with its gate. For
                                // a landing at (4, 3) this is (4, 1).
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].BrethAngle = (Math.PI);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 2]);
                                }

                            }


                            if ((newBubble.gridY < GRID_X_SIZE - 3) && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                // This is the same row, two columns forward, behind (newGridX,
                                // gridY + 1), with angle 2π. The guard gridY < GRID_X_SIZE − 3
                                // means that with a GRID_X_SIZE of 10 it runs only for gridY up to
                                // 6, reaching at most column 8. For a landing at (4, 3) this is
                                // (4, 5).
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 2);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 2]);
                                }

                            }


                            /*******mid_left******/

                            if ((newBubble.gridY >= 2) && ((ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].state != BubbleState.Breth))
                            {
                                // (newGridX − 1, gridY − 2) touches two cells of the inner ring,
                                // (newGridX, gridY − 1) and (newGridX − 1, gridY − 1), and is
                                // reached through either. Its angle is 5π/6, about 2.62 rad. For a
                                // landing at (4, 3) this is (3, 1). As with the mid cells, gridY ≥
                                // 2 is tested before any gridY − 2 index.
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2]);
                                }

                            }

                            if ((newBubble.gridY >= 2) && ((ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].state != BubbleState.Breth))
                            {
                                // (newGridX + 1, gridY − 2) is the next-row counterpart, reached
                                // through (newGridX, gridY − 1) or (newGridX + 1, gridY − 1). Its
                                // angle is 2π − π/6 = 11π/6. For a landing at (4, 3) this is (5,
                                // 1).
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2]);
                                }

                            }


                            if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 1, gridY + 1) is reached through (newGridX, gridY +
                                // 1) or (newGridX − 1, gridY). Its angle is 2π − 0.5π/6 = 23π/12,
                                // about 6.02 rad. It has no column guard of its own, because gridY
                                // < GRID_X_SIZE − 1 already keeps gridY + 1 in range. For a
                                // landing at (4, 3) this is (3, 4).
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 0.5 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1]);
                                }

                            }


                            /*******mid_right********/

                            if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX + 1, gridY + 1) is reached through (newGridX, gridY +
                                // 1) or (newGridX + 1, gridY), with angle π/6, about 0.52 rad. For
                                // a landing at (4, 3) this is (5, 4). With every guard passing,
                                // the even middle case covers 6 inner cells and 12 outer cells: 3
                                // behind each neighboring row, 2 along the row and 4 on the
                                // diagonals.
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }
                        }//偶mid
                        else if (newBubble.gridY == 0)
                        {
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                // Case: even row with gridY == 0. No column −1 exists, so the
                                // inner ring reduces to (newGridX − 1, 0), (newGridX, 1) and
                                // (newGridX + 1, 0). For a landing at (4, 0) these are (3, 0), (4,
                                // 1) and (5, 0). This cell keeps the 11π/6 that (newGridX − 1,
                                // gridY) gets in the middle case.
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY]);
                                }

                            }

                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX, 1) gets 2π and firstSpeed, as gridY + 1 does in the
                                // middle case. For a landing at (4, 0) this is (4, 1).
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].BrethAngle = Math.PI * 2;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 1]);
                                }

                            }

                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                // (newGridX + 1, 0) gets π/3. No row guard is needed, because the
                                // enclosing case keeps newGridX + 1 at most GRID_Y_SIZE − 1.
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                                }

                            }



                            /*******left***********/
                            if (newBubble.newGridX >= 2)
                            {


                                // On the column-0 edge, both previous-side outer cells share one
                                // gate, (newGridX − 1, 0), because the other candidate would be
                                // column −1. (newGridX − 2, 0) gets 3π/2. For a landing at (4, 0)
                                // this is (2, 0), reached via (3, 0).
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                    }

                                }


                                // (newGridX − 2, 1) is gated by the same cell (newGridX − 1, 0)
                                // and gets 11π/6. For a landing at (4, 0) this is (2, 1).
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1]);
                                    }

                                }
                            }

                            /*******right********/
                            if (newBubble.newGridX < GRID_Y_SIZE - 2)
                            {


                                // Next side. (newGridX + 2, 0) is reached via (newGridX + 1, 0)
                                // and gets π/2. For a landing at (4, 0) this is (6, 0), reached
                                // via (5, 0).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                    }

                                }

                                // (newGridX + 2, 1) gets π/3 and is reached through (newGridX + 1,
                                // 0) or (newGridX + 1, 1). (newGridX + 1, 1) is itself an outer
                                // cell of this landing, set further down, yet it counts as a gate
                                // here because only null is tested. For a landing at (4, 0) this
                                // is (6, 1).
                                if ((ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1]);
                                    }

                                }
                            }

                            if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 1, 1) is reached through (newGridX, 1) or (newGridX
                                // − 1, 0) and gets 23π/12, matching (newGridX − 1, gridY + 1) in
                                // the middle case. For a landing at (4, 0) this is (3, 1).
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 0.5 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1]);
                                }

                            }

                            if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX + 1, 1) is reached through (newGridX, 1) or (newGridX
                                // + 1, 0) and gets π/6. For a landing at (4, 0) this is (5, 1).
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }

                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                // (newGridX, 2) lies behind (newGridX, 1) and gets 2π. For a
                                // landing at (4, 0) this is (4, 2). In total the even column-0
                                // case covers up to 3 inner and 7 outer cells.
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 2);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 2]);
                                }

                            }


                        }
                        else
                        {

                            /*******mid_left******/
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // Case: even row whose gridY is neither 0 nor below GRID_X_SIZE −
                                // 1, so for an in-range column it is the last one. The inner cells
                                // set here are (newGridX − 1, gridY − 1), (newGridX, gridY − 1)
                                // and (newGridX + 1, gridY − 1), with the middle case's angles
                                // 4π/3, π and 2π/3. With a GRID_X_SIZE of 10 and a landing at (4,
                                // 9), these are (3, 8), (4, 8) and (5, 8).
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1]);
                                }

                            }

                            // gridY − 1 is a valid column here, because this case is reached only
                            // when gridY is not 0.
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].BrethAngle = (Math.PI);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 1]);
                                }

                            }
                            // (newGridX + 1, gridY − 1) gets 2π/3 and firstSpeed. For a landing at
                            // (4, 9) this is (5, 8).
                            if ((newBubble.newGridX < GRID_Y_SIZE - 1) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1]);
                                }

                            }

                            /*******left***********/
                            if (newBubble.newGridX >= 2)
                            {
                                // Both previous-side outer cells are gated by (newGridX − 1, gridY
                                // − 1). (newGridX − 2, gridY) gets 3π/2 and (newGridX − 2, gridY −
                                // 1) gets 4π/3. For a landing at (4, 9) these are (2, 9) and (2,
                                // 8), both reached via (3, 8).
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                    }

                                }


                                // This is the second cell behind the same gate (newGridX − 1,
                                // gridY − 1). It takes that gate's 4π/3, as in the middle case.
                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1]);
                                    }

                                }

                            }

                            /*******right********/
                            if (newBubble.newGridX < GRID_Y_SIZE - 2)
                            {
                                // The next side mirrors this, with (newGridX + 1, gridY − 1) as
                                // the gate. (newGridX + 2, gridY) gets π/2 and (newGridX + 2,
                                // gridY − 1) gets 2π/3. For a landing at (4, 9) these are (6, 9)
                                // and (6, 8), both reached via (5, 8).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                    }

                                }

                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1]);
                                    }

                                }
                            }

                            if ((ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // (newGridX − 1, gridY − 2) is reached through (newGridX − 1,
                                // gridY − 1) or (newGridX, gridY − 1) and gets 7π/6, about 3.67
                                // rad. The middle case gives the same offset 5π/6 instead. For a
                                // landing at (4, 9) this is (3, 7).
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 7 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 2]);
                                }

                            }

                            if ((ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // (newGridX + 1, gridY − 2) is reached through (newGridX + 1,
                                // gridY − 1) or (newGridX, gridY − 1) and gets 5π/6. For a landing
                                // at (4, 9) this is (5, 7).
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2]);
                                }

                            }




                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // (newGridX, gridY − 2) lies behind (newGridX, gridY − 1) and gets
                                // π. For a landing at (4, 9) this is (4, 7), reached via (4, 8).
                                // This case covers up to 3 inner and 7 outer cells.
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].BrethAngle = (Math.PI);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 2]);
                                }

                            }


                        }
                    }//左闭右开偶次行

                    //左闭右开奇数行
                    //顶部
                    else if ((newBubble.gridY > 0) && (newBubble.gridY < GRID_X_SIZE - 2))
                    {

                        /*******mid_left******/
                        if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            // Case: odd newGridX with 0 < gridY < GRID_X_SIZE − 2. Odd rows sit on
                            // the other offset, so their touching cells in the neighboring rows
                            // are at gridY and gridY + 1. For a landing at (5, 3) the inner ring
                            // is (4, 3), (4, 4), (5, 2), (5, 4), (6, 3) and (6, 4). The bound
                            // GRID_X_SIZE − 2 keeps gridY + 1 at most GRID_X_SIZE − 2.
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1]);
                            }
                        }

                        if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            // In odd rows (newGridX − 1, gridY) gets 4π/3, the value that even
                            // rows give to (newGridX − 1, gridY − 1). In both parities, the
                            // lower-column cell of the previous row gets 4π/3 and the
                            // higher-column cell gets 11π/6.
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY]);
                            }
                        }

                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // Same-row neighbors use π and 2π in both row parities, because the
                            // row offset only shifts which columns of the neighboring rows touch.
                            // For a landing at (5, 3) this is (5, 2).
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 1]);
                            }

                        }

                        /*******mid_right********/
                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            // (newGridX, gridY + 1) gets 2π. For a landing at (5, 3) this is (5,
                            // 4).
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].BrethAngle = Math.PI * 2;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 1]);
                            }

                        }



                        if (newBubble.newGridX < GRID_Y_SIZE - 1)
                        {
                            // (newGridX + 1, gridY + 1) gets π/3 and (newGridX + 1, gridY) gets
                            // 2π/3. As in even rows, the higher-column cell of the next row gets
                            // the smaller angle. For a landing at (5, 3) these are (6, 4) and (6,
                            // 3).
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }


                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                                }

                            }
                        }


                        //外圈


                        /*******left***********/
                       if (newBubble.newGridX >= 2)
                        {
                            //yyy
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null)
                            {

                                // Outer ring, previous side, odd row. (newGridX − 2, gridY) lies
                                // behind both previous-row inner cells, (newGridX − 1, gridY) and
                                // (newGridX − 1, gridY + 1), and is reached through either. Its
                                // angle is 3π/2. For a landing at (5, 3) this is (3, 3), via (4,
                                // 3) or (4, 4).
                                if (ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                    }

                                }

                            }


                            //yxy
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 2, gridY − 1) is reached only via (newGridX − 1,
                                // gridY) and gets 4π/3. For a landing at (5, 3) this is (3, 2),
                                // reached via (4, 3). Rows two apart share parity, so this is the
                                // same column offset the even case uses.
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1]);
                                }

                            }

                            //xyy
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 2, gridY + 1) is reached via (newGridX − 1, gridY +
                                // 1) and gets 11π/6. For a landing at (5, 3) this is (3, 4),
                                // reached via (4, 4).
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1]);
                                }

                            }
                        }


                        /*******right********/
                        if (newBubble.newGridX < GRID_Y_SIZE - 2)
                        {
                            //yyy
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null)
                            {
                                // The next side mirrors the previous side, with π/2, 2π/3 and π/3.
                                // (newGridX + 2, gridY) is reached through either next-row inner
                                // cell. For a landing at (5, 3) this is (7, 3), via (6, 3) or (6,
                                // 4).
                                if (ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                    }
                                }
                            }

                            //yxy
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // (newGridX + 2, gridY − 1) is reached via (newGridX + 1, gridY).
                                // For a landing at (5, 3) this is (7, 2), reached via (6, 3).
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1]);
                                }

                            }

                            //xyy
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX + 2, gridY + 1) is reached via (newGridX + 1, gridY +
                                // 1). For a landing at (5, 3) this is (7, 4), reached via (6, 4).
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1]);
                                }

                            }
                        }


                        /****mid*****/
                        if ((newBubble.gridY >= 2) && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].state != BubbleState.Breth)
                        {
                            // (newGridX, gridY − 2) lies behind (newGridX, gridY − 1) and gets π.
                            // The gridY ≥ 2 test comes first, so a landing at gridY 1 skips this
                            // cell without indexing column −1. For a landing at (5, 3) this is (5,
                            // 1).
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].BrethAngle = (Math.PI);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 2]);
                            }
                        }


                        if ((newBubble.gridY < GRID_X_SIZE - 3) && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            // (newGridX, gridY + 2) lies behind (newGridX, gridY + 1), under the
                            // same gridY < GRID_X_SIZE − 3 guard as in even rows. For a landing at
                            // (5, 3) this is (5, 5), reached via (5, 4).
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 2);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 2]);
                            }

                        }


                        /*******mid_left******/


                        if ((ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (newGridX − 1, gridY − 1) is an outer cell in odd rows, though it is
                            // inner in even rows. It is reached through (newGridX, gridY − 1) or
                            // (newGridX − 1, gridY) and gets 7π/6. For a landing at (5, 3) this is
                            // (4, 2). gridY − 1 is valid because this case needs gridY > 0.
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 7 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1]);
                            }

                        }

                        if ((ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (newGridX + 1, gridY − 1) is reached through (newGridX, gridY − 1)
                            // or (newGridX + 1, gridY) and gets 5π/6. 7π/6 and 5π/6 sit either
                            // side of π, the angle of the gridY − 1 direction. For a landing at
                            // (5, 3) this is (6, 2).
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 5 / 6);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1]);
                            }

                        }

                        if (newBubble.gridY < GRID_X_SIZE - 3)
                        {
                            // (newGridX − 1, gridY + 2) is reached through (newGridX, gridY + 1)
                            // or (newGridX − 1, gridY + 1) and gets 23π/12. The gridY <
                            // GRID_X_SIZE − 3 guard keeps gridY + 2 in range; with a GRID_X_SIZE
                            // of 10, gridY may be at most 6. For a landing at (5, 3) this is (4,
                            // 5).
                            if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 2 - Math.PI * 0.5 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2]);
                                }

                            }
                        }




                        /*******mid_right********/
                        if (newBubble.gridY < GRID_X_SIZE - 3)
                        {
                            if (((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].state != BubbleState.Breth))
                            {
                                // (newGridX + 1, gridY + 2) is reached through (newGridX, gridY +
                                // 1) or (newGridX + 1, gridY + 1) and gets π/6. For a landing at
                                // (5, 3) this is (6, 5). When all guards pass, the odd middle case
                                // covers 6 inner and 12 outer cells, like the even case but
                                // shifted by the row offset.
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2]);
                                }

                            }
                        }

                    }
                    else if (newBubble.gridY == 0)
                    {
                        if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            // Case: odd row at column 0. Odd rows touch columns gridY and gridY +
                            // 1 of the neighboring rows, so both cells survive at column 0. The
                            // inner ring is (newGridX − 1, 0), (newGridX − 1, 1), (newGridX, 1),
                            // (newGridX + 1, 0) and (newGridX + 1, 1). For a landing at (5, 0)
                            // these are (4, 0), (4, 1), (5, 1), (6, 0) and (6, 1).
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY]);
                            }

                        }

                        if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            // (newGridX − 1, 1) gets 11π/6, the previous row's higher-column
                            // angle, as in the odd middle case.
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1]);
                            }

                        }


                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            // (newGridX, 1) gets 2π. No same-row cell is set on the column-0 side.
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 2);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 1]);
                            }

                        }

                        if (newBubble.newGridX < GRID_Y_SIZE - 1)
                        {
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                // The next-row pair takes the odd middle case's angles: (newGridX
                                // + 1, 0) gets 2π/3 and (newGridX + 1, 1) gets π/3. For a landing
                                // at (5, 0) these are (6, 0) and (6, 1).
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                                }

                            }

                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }
                        }



                        //left
                        if (newBubble.newGridX >= 2)
                        {
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null)
                            {

                                // With newGridX ≥ 2, (newGridX − 2, 0) is reached through either
                                // previous-row inner cell and gets 3π/2. (newGridX − 2, 1) is
                                // checked only inside that same gate and also needs (newGridX − 1,
                                // 1). For a landing at (5, 0) these are (3, 0) and (3, 1).
                                if (ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                    }

                                }



                                if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].state != BubbleState.Breth)
                                {
                                    // (newGridX − 2, 1) shares 11π/6 with its gate (newGridX − 1,
                                    // 1).
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY + 1]);
                                    }

                                }
                            }
                        }

                        //right
                        if (newBubble.newGridX < GRID_Y_SIZE - 2)
                        {
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null)
                            {

                                // (newGridX + 2, 0) is reached through (newGridX + 1, 1) or
                                // (newGridX + 1, 0) and gets π/2. For a landing at (5, 0) this is
                                // (7, 0).
                                if (ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                    }

                                }
                            }



                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1]);
                                }

                            }
                        }

                        if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            // (newGridX − 1, 2) is reached through (newGridX, 1) or (newGridX − 1,
                            // 1) and gets 23π/12. For a landing at (5, 0) this is (4, 2).
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 2 - Math.PI * 0.5 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 2]);
                            }

                        }

                        if ((ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            // (newGridX + 1, 2) is reached through (newGridX, 1) or (newGridX + 1,
                            // 1) and gets π/6. For a landing at (5, 0) this is (6, 2).
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].BrethAngle = (Math.PI * 1 / 6);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 2]);
                            }
                        }

                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].state != BubbleState.Breth)
                        {
                            // (newGridX, 2) lies behind (newGridX, 1) and gets 2π. For a landing
                            // at (5, 0) this is (5, 2). The odd column-0 case covers up to 5 inner
                            // and 7 outer cells.
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 2);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 2]);
                            }

                        }

                    }//左闭右开奇数行顶部
                    //左闭右开奇数行底部

                    else
                    {
                        /*******mid_left******/
                        if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].state != BubbleState.Breth)
                        {
                            // Case: odd row whose gridY is neither 0 nor below GRID_X_SIZE − 2,
                            // which for an in-range column means one of the last two. (newGridX −
                            // 1, gridY) gets 7π/6 here, while the odd middle case gives the same
                            // cell 4π/3. For a landing at (5, 8) this is (4, 8).
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].BrethAngle = (Math.PI * 7 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY]);
                            }

                        }

                        // This case spans two columns, so every gridY + 1 read below is guarded by
                        // gridY ≤ GRID_X_SIZE − 2. With a GRID_X_SIZE of 10, a landing at gridY 8
                        // also checks column 9, while one at gridY 9 skips it.
                        if (newBubble.gridY <= GRID_X_SIZE - 2)
                        {
                            if ((ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 1, gridY + 1) gets 11π/6. For a landing at (5, 8)
                                // this is (4, 9).
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 2 - Math.PI * 1 / 6);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1]);
                                }
                            }
                        }

                        if ((ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (newGridX, gridY − 1) gets π. gridY − 1 is valid because this case
                            // is never reached with gridY at 0.
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].BrethAngle = Math.PI;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 1]);
                            }

                        }


                        if (newBubble.newGridX < GRID_Y_SIZE - 1)
                        {
                            // (newGridX + 1, gridY) gets 2π/3. (newGridX + 1, gridY + 1) gets π/3
                            // only when the column guard allows it. With a GRID_X_SIZE of 10 and a
                            // landing at (5, 8), these are (6, 8) and (6, 9).
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                                }
                            }
                            //yyy
                            if ((newBubble.gridY <= GRID_X_SIZE - 2) && (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].firstSpeed = 0.6f;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }
                        }

                        

                        //left
                        if (newBubble.newGridX >= 2)
                        {
                            //yyy
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null || ((newBubble.gridY <= GRID_X_SIZE - 2) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY + 1] != null))
                            {

                                // (newGridX − 2, gridY) is reached through (newGridX − 1, gridY),
                                // or through (newGridX − 1, gridY + 1) when the column guard
                                // inside the || allows it. That guard keeps the column past the
                                // last one from being read. Its angle is 3π/2. For a landing at
                                // (5, 8) this is (3, 8).
                                if (ExsitBubble[newBubble.newGridX - 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].BrethAngle = (Math.PI * 3 / 2);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX - 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY]);
                                    }

                                }

                            }


                            //yxy
                            if (ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // (newGridX − 2, gridY − 1) is reached via (newGridX − 1, gridY)
                                // and gets 4π/3. For a landing at (5, 8) this is (3, 7), reached
                                // via (4, 8).
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 - Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 2][newBubble.gridY - 1]);
                                }

                            }




                        }


                        /*******right********/
                        if (newBubble.newGridX < GRID_Y_SIZE - 2)
                        {
                            //yyy
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null)
                            {
                                // (newGridX + 2, gridY) is reached through (newGridX + 1, gridY)
                                // or (newGridX + 1, gridY − 1) and gets π/2. For a landing at (5,
                                // 8) this is (7, 8).
                                if (ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                                    }
                                }
                            }

                            //yxy
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                            {
                                // (newGridX + 2, gridY − 1) is reached via (newGridX + 1, gridY)
                                // and gets 2π/3. For a landing at (5, 8) this is (7, 7), reached
                                // via (6, 8).
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1]);
                                }

                            }

                        }


                        if ((ExsitBubble[newBubble.newGridX - 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (newGridX − 1, gridY − 1) is reached via (newGridX − 1, gridY) or
                            // (newGridX, gridY − 1) and gets 7π/6, the same as in the odd middle
                            // case. For a landing at (5, 8) this is (4, 7).
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 7 / 6);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX - 1][newBubble.gridY - 1]);
                            }

                        }

                        if ((ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null) && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (newGridX + 1, gridY − 1) is reached via (newGridX + 1, gridY) or
                            // (newGridX, gridY − 1) and gets 5π/6. For a landing at (5, 8) this is
                            // (6, 7).
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 5 / 6);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1]);
                            }

                        }




                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].state != BubbleState.Breth)
                        {
                            // (newGridX, gridY − 2) lies behind (newGridX, gridY − 1) and gets π.
                            // For a landing at (5, 8) this is (5, 6). This ends the handling of
                            // rows strictly between the first and the last.
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].BrethAngle = (Math.PI);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 2]);
                            }

                        }


                    }//左闭右开奇数行底部
                }


                    //非强制坐标
                else if (newBubble.newGridX == 0)
                {
                    if (newBubble.gridY > 0)
                    {
                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // Case: newGridX == 0. Row 0 is even, so its row-1 neighbors are at
                            // gridY − 1 and gridY, and there is no row −1 to visit. With gridY > 0
                            // this sets (0, gridY − 1) with π; for a landing at (0, 3) that is (0,
                            // 2). A landing in row GRID_Y_SIZE − 1 matches neither this case nor
                            // the one above, so only the landed cell breathes.
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].BrethAngle = (Math.PI);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 1]);
                            }

                        }

                        if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (1, gridY − 1) gets 2π/3 and the inner-ring firstSpeed. For a
                            // landing at (0, 3) this is (1, 2).
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1]);
                            }

                        }
                        if (ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].state != BubbleState.Breth)
                        {
                            // (2, gridY − 1) gets 2π/3 but no firstSpeed. Unlike the other cells
                            // two rows away, it is set without any gate cell. For a landing at (0,
                            // 3) this is (2, 2).
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].BrethAngle = (Math.PI * 2 / 3);
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY - 1]);
                            }

                        }

                        //外圈
                        if (newBubble.gridY > 1)
                        {
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].state != BubbleState.Breth)
                            {
                                // With gridY > 1, (0, gridY − 2) lies behind (0, gridY − 1) and
                                // gets π. For a landing at (0, 3) this is (0, 1).
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].BrethAngle = (Math.PI);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY - 2]);
                                }

                            }

                            //顶部的mid左侧上方
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY - 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null)
                            {
                                // (1, gridY − 2) is reached through (0, gridY − 1) or (1, gridY −
                                // 1) and gets 5π/6. For a landing at (0, 3) this is (1, 1).
                                if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].state != BubbleState.Breth)
                                {
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].BrethAngle = (Math.PI * 5 / 6);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].ChangeState(BubbleState.Breth);
                                    ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2].delayBreathTime = delayBreathTime;
                                    if (delayBreathTime == 0)
                                    {
                                        breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 2]);
                                    }

                                }
                            }

                        }

                    }



                    //底部左侧下方

                    if (newBubble.gridY < GRID_X_SIZE - 1)
                    {

                        // When a column exists past gridY, (0, gridY + 1) gets 2π and firstSpeed.
                        // For a landing at (0, 3) this is (0, 4).
                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].BrethAngle = (Math.PI * 2);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            ExsitBubble[newBubble.newGridX][newBubble.gridY + 1].firstSpeed = 0.6f;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 1]);
                            }

                        }
                        if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null)
                        {
                            // (1, gridY + 1) is reached through (0, gridY + 1) or (1, gridY) and
                            // gets 5π/6. For a landing at (0, 3) this is (1, 4).
                            if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].BrethAngle = (Math.PI * 5 / 6);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY + 1]);
                                }

                            }
                        }
                        if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].state != BubbleState.Breth)
                        {
                            // (2, gridY + 1) lies behind (1, gridY) and gets π/3. For a landing at
                            // (0, 3) this is (2, 4).
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].BrethAngle = (Math.PI * 1 / 3);
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].ChangeState(BubbleState.Breth);
                            ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1].delayBreathTime = delayBreathTime;
                            if (delayBreathTime == 0)
                            {
                                breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY + 1]);
                            }

                        }


                        if (newBubble.gridY < GRID_X_SIZE - 2)
                        {
                            // (0, gridY + 2) lies behind (0, gridY + 1) and is set only when gridY
                            // < GRID_X_SIZE − 2. With a GRID_X_SIZE of 10, gridY may be at most 7,
                            // which reaches column 9.
                            if (ExsitBubble[newBubble.newGridX][newBubble.gridY + 1] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2] != null && ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].state != BubbleState.Breth)
                            {
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].BrethAngle = (Math.PI * 2);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].ChangeState(BubbleState.Breth);
                                ExsitBubble[newBubble.newGridX][newBubble.gridY + 2].delayBreathTime = delayBreathTime;
                                if (delayBreathTime == 0)
                                {
                                    breathBubbleList.Add(ExsitBubble[newBubble.newGridX][newBubble.gridY + 2]);
                                }

                            }
                        }
                    }//底部左侧下方

                    //非强制坐标底部右侧
                    if (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].state != BubbleState.Breth)
                    {
                        // (1, gridY) is set for any column, with π/3 and firstSpeed. For a landing
                        // at (0, 3) this is (1, 3).
                        ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].BrethAngle = (Math.PI * 1 / 3);
                        ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].ChangeState(BubbleState.Breth);
                        ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].delayBreathTime = delayBreathTime;
                        ExsitBubble[newBubble.newGridX + 1][newBubble.gridY].firstSpeed = 0.6f;
                        if (delayBreathTime == 0)
                        {
                            breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 1][newBubble.gridY]);
                        }

                    }

                    // (2, gridY) is reached through (1, gridY), and when gridY > 0 also through
                    // (1, gridY − 1). The conditional operator keeps column −1 from being read at
                    // gridY 0. Its angle is π/2. For a landing at (0, 3) this is (2, 3). For a
                    // landing at (0, 0) it is (2, 0), reached via (1, 0) alone.
                    if (((newBubble.gridY > 0) ? (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null || ExsitBubble[newBubble.newGridX + 1][newBubble.gridY - 1] != null) : (ExsitBubble[newBubble.newGridX + 1][newBubble.gridY] != null)) && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY] != null && ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].state != BubbleState.Breth)
                    {
                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].BrethAngle = (Math.PI / 2);
                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].ChangeState(BubbleState.Breth);
                        ExsitBubble[newBubble.newGridX + 2][newBubble.gridY].delayBreathTime = delayBreathTime;
                        if (delayBreathTime == 0)
                        {
                            breathBubbleList.Add(ExsitBubble[newBubble.newGridX + 2][newBubble.gridY]);
                        }

                    }



                }

            }
        }
    }
}
