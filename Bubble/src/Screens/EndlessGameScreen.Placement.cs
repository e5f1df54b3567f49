/*
 * Places a newly landed bubble into the ExsitBubble grid beside the bubble it struck. When a coin
 * bubble was hit, it also moves the bubbles that CheckFallBobble reports out of the grid and into
 * FallList. AddNewBubble reads collisionBubbleSprite's newGridX (the first array index) and gridY
 * (the second). Its index argument picks a set of neighbouring cells, and their offsets also
 * depend on whether newGridX is odd or even. The first empty candidate gets a new EndBubbleSprite
 * of checkBubble.kind, which is stored in the grid, kept in newBubble and added to BubbleLayer.
 * collisionBubbleSprite and checkBubble must already be set when AddNewBubble is called.
 */
using MelraRel.Android.GameFramework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        //新泡泡出現在上方陣列中index補集的位置出現
        private void AddNewBubble(int index)
        {
            // The index picks which neighbour cells of the collided bubble are candidates; below,
            // [r][c] means ExsitBubble[newGridX][gridY] of collisionBubbleSprite. Each case tests
            // its candidates in a fixed order behind bounds checks and fills only the first empty
            // one it reaches, so at most one bubble is placed per call. If every reachable
            // candidate is taken or out of range, or index is outside 0 to 5, nothing is placed
            // and newBubble keeps whatever it held before.
            switch (index)
            {
                // Candidates: for odd newGridX, [r-1][c] first, then [r][c-1] if gridY is above 0;
                // for even newGridX, [r-1][c-1] alone.
                case 0: //0外
                    // Parity decides the gridY offset of the newGridX - 1 neighbour: an odd
                    // newGridX reaches it at the same gridY, an even one at gridY - 1. Example: a
                    // hit at [3][2] first tries [2][2], then [3][1]; a hit at [4][2] tries only
                    // [3][1].
                    if (collisionBubbleSprite.newGridX % 2 != 0) //奇數行
                    {
                        // An odd newGridX is at least 1, so newGridX - 1 cannot go negative here;
                        // only the gridY - 1 fallback needs this guard.
                        if (collisionBubbleSprite.gridY > 0) //不是第一行
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] == null)
                            {
                                // The constructor is given gridX - 1 and gridY, while the array
                                // slot is addressed by newGridX - 1. The next line writes newGridX
                                // onto the sprite so that it records the first index of the cell
                                // it actually occupies.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
                                // This assignment is what ties the sprite's newGridX to its slot.
                                // Lookups by newGridX and gridY, like the fall loop at the end of
                                // this method, depend on that match.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX - 1;
                                // newBubble now refers to the placed sprite; on paths where
                                // nothing is placed it is left untouched.
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY];
                                // Storing in ExsitBubble and adding to BubbleLayer are separate
                                // steps: the grid holds the board state, while the layer holds the
                                // sprite as a child. Every placement in this switch does both.
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY]);
                            }
                            else if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null)
                            {
                                // This is the fallback when [r-1][c] is taken: the same newGridX
                                // at gridY - 1, which the gridY > 0 test above keeps in range.
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                // As with every placement here, newGridX is overwritten to the
                                // slot's first index, because the constructor received gridX
                                // rather than newGridX.
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                            }
                        }
                        else //是第一行
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] == null)
                            {
                                // At gridY 0 the gridY - 1 fallback would index -1, so this branch
                                // tries [r-1][0] alone and places nothing if it is taken.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX - 1;
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY];
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY]);
                            }
                        }
                    }
                    else //偶數行
                    {
                        // An even newGridX reaches its target at [r-1][c-1], so both indices must
                        // be at least 1, and a hit at newGridX 0 or gridY 0 places nothing.
                        // Example: [2][0] fails the guard, while [2][3] tries [1][2].
                        if (collisionBubbleSprite.newGridX >= 1 && collisionBubbleSprite.gridY >= 1)
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY - 1] == null)
                            {
                                // No fallback exists on this side, so an occupied [r-1][c-1]
                                // leaves the grid unchanged.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY - 1);
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX - 1;
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY - 1];
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY - 1]);
                            }
                        }
                    }
                    // Each case ends with break, so control goes straight to the coin check below
                    // whether or not a bubble was placed.
                    break;
                case 1: //1外
                    // Candidates: an odd newGridX tries [r-1][c+1], then [r][c+1] when gridY is
                    // below GRID_X_SIZE - 2; an even newGridX tries [r-1][c] alone. Throughout
                    // this method gridY is compared against GRID_X_SIZE and newGridX against
                    // GRID_Y_SIZE.
                    if (collisionBubbleSprite.newGridX % 2 != 0)
                    {
                        // A gridY of at most GRID_X_SIZE - 2 keeps gridY + 1 at most GRID_X_SIZE -
                        // 1. At exactly GRID_X_SIZE - 2, [r-1][c+1] is tried, but the [r][c+1]
                        // fallback is skipped by the stricter less-than test that follows.
                        if (collisionBubbleSprite.gridY <= GRID_X_SIZE - 2)
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1] == null)
                            {
                                // An odd newGridX reaches the newGridX - 1 neighbour on this side
                                // at gridY + 1. Example: a hit at [3][2] tries [2][3] first.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX - 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1];
                            }
                            else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
                            {
                                //先確定是否已有泡泡
                                if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                                {
                                    // This is the fallback on the same newGridX. With the hit at
                                    // [3][2] and [2][3] taken, this fills [3][3].
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                                }
                            }
                        }
                        else
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX - 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY + 1];
                            }
                        }
                    }
                    else
                    {
                        // An even newGridX finds this neighbour at [r-1][c]. It needs newGridX of
                        // at least 1 and gridY below GRID_X_SIZE - 1, otherwise nothing is placed.
                        // Example: a hit at [4][2] tries [3][2].
                        if (collisionBubbleSprite.newGridX >= 1 && collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
                        {
                            //先確定是否已有泡泡
                            if (ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] == null)
                            {
                                // An even newGridX has no fallback here, so a taken [r-1][c]
                                // leaves the grid unchanged.
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
                                ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX - 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX - 1][collisionBubbleSprite.gridY];
                            }
                        }
                    }
                    break;
                // Candidates: [r][c-1] first, then the newGridX + 1 neighbour, which is at gridY -
                // 1 for an even newGridX and at gridY for an odd one. At gridY 0 only [r+1][0] is
                // tried.
                case 2: //2外
                    if (collisionBubbleSprite.gridY > 0)
                    {
                        if (collisionBubbleSprite.gridY < GRID_X_SIZE)
                        {
                            // The same-newGridX neighbour at gridY - 1 takes priority over any
                            // newGridX + 1 cell.
                            if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null)
                            {
                                // Placed beside the hit on the same newGridX, so the new sprite's
                                // newGridX equals the collided bubble's.
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                            }
                            else if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                // The gridY of the newGridX + 1 neighbour depends on parity; the
                                // enclosing test keeps newGridX + 1 below GRID_Y_SIZE. Example: a
                                // hit at [2][3] with [2][2] taken tries [3][2]; a hit at [3][3]
                                // with [3][2] taken tries [4][3].
                                if (collisionBubbleSprite.newGridX % 2 == 0)
                                {
                                    if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] == null)
                                    {
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                        BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1]);
                                        newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1];
                                    }
                                }
                                else
                                {
                                    if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                                    {
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                        BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                        newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no gridY - 1 cell at gridY 0, only [r+1][0] is tried, and only when
                        // newGridX is below GRID_Y_SIZE - 1, so a hit at [GRID_Y_SIZE - 1][0]
                        // places nothing.
                        if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                        {
                            if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                            }
                        }
                    }
                    break;
                // Candidates: [r][c+1] first, then a newGridX + 1 cell, which is [r+1][c+1] for an
                // odd newGridX and [r+1][c] for an even one. At the last gridY of an even
                // newGridX, the newGridX + 1 cell is taken at gridY - 1 instead.
                case 3: //3外
                    if (collisionBubbleSprite.newGridX % 2 != 0)
                    {
                        // An odd newGridX uses GRID_X_SIZE - 2 as its limit for stepping to gridY
                        // + 1, while the even branch below uses GRID_X_SIZE - 1. Example: a hit at
                        // [3][2] tries [3][3], then [4][3].
                        if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
                        {
                            if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                            }
                            else if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                // Tried only when [r][c+1] is taken; the enclosing test keeps
                                // newGridX + 1 below GRID_Y_SIZE.
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1];
                                }
                            }
                        }
                        else
                        {
                            // With gridY at GRID_X_SIZE - 2 or beyond, the [r][c+1] step is
                            // skipped and only [r+1][c+1] is tried.
                            if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1];
                                }
                            }
                        }
                    }
                    else
                    {
                        // Example: a hit at [2][2] tries [2][3], then [3][2].
                        if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
                        {
                            if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                            }
                            else if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                                }
                            }
                        }
                        else //最後一行
                        {
                            // With no gridY + 1 cell, the fallback moves to [r+1][c-1]. Example: a
                            // hit at [2][GRID_X_SIZE - 1] tries [3][GRID_X_SIZE - 2]. A hit on the
                            // last newGridX places nothing here.
                            if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1];
                                }
                            }
                        }
                    }
                    break;
                // Candidates favour the newGridX + 1 side. An odd newGridX tries [r+1][c], then
                // [r][c-1] when gridY is above 0, or [r+1][c+1] when gridY is 0; at the last
                // newGridX only [r][c-1] is tried. An even newGridX with gridY above 0 tries
                // [r+1][c-1], [r][c-1] and [r+1][c] in turn; at gridY 0 it tries [r+1][0].
                case 4: //4外
                    if (collisionBubbleSprite.newGridX % 2 != 0)
                    {
                        if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                        {
                            if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                            }
                            else if (collisionBubbleSprite.gridY > 0)
                            {
                                // Reached when [r+1][c] is taken and gridY is above 0. If [r][c-1]
                                // is taken too, nothing is placed, because the [r+1][c+1] branch
                                // below runs only for gridY 0.
                                if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                                }
                            }
                            else if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] == null)
                            {
                                // For gridY 0 with [r+1][0] taken, the odd-parity neighbour
                                // [r+1][1] is tried instead.
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1];
                            }
                        }
                        else
                        {
                            // On the last newGridX there is no newGridX + 1 cell. The &&
                            // short-circuits, so at gridY 0 the cell at index -1 is never read.
                            if (collisionBubbleSprite.gridY > 0 && ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null) //檢查左方是否有泡泡
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                            }
                        }
                    }
                    else
                    {
                        if (collisionBubbleSprite.gridY > 0)
                        {
                            if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                // There are three candidates, tried in order. Example: a hit at
                                // [2][3] tries [3][2], then [2][2], then [3][3].
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1];
                                }
                                else if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                                }
                                else if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                                }
                            }
                            else
                            {
                                // On the last newGridX, only the same-newGridX cell at gridY - 1
                                // is left.
                                if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY - 1];
                                }
                            }
                        }
                        else
                        {
                            // An even newGridX at gridY 0 has no gridY - 1 neighbours, so only
                            // [r+1][0] is tried, and nothing is placed at the last newGridX.
                            if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                            {
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                }
                            }
                        }
                    }
                    break;
                // Candidates: an odd newGridX tries [r+1][c+1], then [r][c+1] if gridY is below
                // GRID_X_SIZE - 2, else [r+1][c]; at the last newGridX only [r][c+1], under the
                // same gridY limit. An even newGridX tries [r+1][c], [r][c+1], then [r+1][c-1]
                // when gridY is above 0; at its last gridY only [r+1][c-1]; at the last newGridX
                // only [r][c+1].
                case 5: //5外
                    if (collisionBubbleSprite.newGridX % 2 != 0)
                    {
                        if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                        {
                            // Example: a hit at [3][2] tries [4][3] first.
                            if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY + 1];
                            }
                            else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
                            {
                                // With gridY below GRID_X_SIZE - 2, a taken [r][c+1] ends the
                                // search. The [r+1][c] branch below is reached only when gridY is
                                // GRID_X_SIZE - 2 or more.
                                if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                    ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                                }
                            }
                            else if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                            {
                                // Example: with gridY at GRID_X_SIZE - 2 and [r+1][c+1] taken,
                                // this fills [r+1][GRID_X_SIZE - 2].
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                            }
                        }
                        else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
                        {
                            // On the last odd newGridX, only the same-newGridX cell at gridY + 1
                            // remains, within the GRID_X_SIZE - 2 limit.
                            if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                            }
                        }
                    }
                    else
                    {
                        if (collisionBubbleSprite.newGridX < GRID_Y_SIZE - 1)
                        {
                            if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
                            {
                                // Example: a hit at [2][3] tries [3][3], then [2][4], then [3][2].
                                if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] == null)
                                {
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
                                    ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY].newGridX = collisionBubbleSprite.newGridX + 1;
                                    BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY]);
                                    newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY];
                                }
                                else if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                                {
                                    if (ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null)
                                    {
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                        BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                        newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                                    }
                                }
                                else if (collisionBubbleSprite.gridY > 0)
                                {
                                    // This is the third choice. The gridY > 0 guard keeps gridY -
                                    // 1 in range, so at gridY 0 with both earlier cells taken
                                    // nothing is placed.
                                    if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] == null)
                                    {
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                        BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1]);
                                        newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1];
                                    }
                                }
                            }
                            else
                            {
                                // At the last gridY there is no gridY + 1 cell, leaving [r+1][c-1]
                                // as the only candidate, and none at gridY 0.
                                if (collisionBubbleSprite.gridY > 0)
                                {
                                    if (ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] == null)
                                    {
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
                                        ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1].newGridX = collisionBubbleSprite.newGridX + 1;
                                        BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1]);
                                        newBubble = ExsitBubble[collisionBubbleSprite.newGridX + 1][collisionBubbleSprite.gridY - 1];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the last newGridX only [r][c+1] is tried; the && stops the array
                            // read when gridY is already the last one.
                            if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1 && ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] == null) //檢查下方
                            {
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1] = new EndBubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
                                ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1].newGridX = collisionBubbleSprite.newGridX;
                                BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1]);
                                newBubble = ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY + 1];
                            }
                        }
                    }
                    break;
            }

            // Coin handling runs after the switch, so CheckFallBobble is called with any newly
            // placed bubble already stored in ExsitBubble.
            if (hitCoinBubble)
            {
                // The flag is cleared before the fall pass so that the pass runs once per coin
                // hit. A later AddNewBubble call skips it unless the flag is set again.
                hitCoinBubble = false;

                // The result is used as a list of positions: each entry's newGridX and gridY
                // select a grid cell to detach.
                fallKindNeighbors = CheckFallBobble();

                if (fallKindNeighbors != null)
                {
                    // For each entry, the sprite is marked WillFall and added to FallList before
                    // its cell is set to null. Reversing that order would drop the grid's
                    // reference before the sprite reached FallList.
                    for (int i = 0; i < fallKindNeighbors.Count; i++)
                    {
                        int newGridX = fallKindNeighbors[i].newGridX, GridY = fallKindNeighbors[i].gridY;
                        // Each entry must name an occupied cell and appear only once. A second
                        // entry for the same cell would find null there after the first iteration
                        // clears it, and reading state would then throw.
                        ExsitBubble[newGridX][GridY].state = BubbleState.WillFall;

                        FallList.Add(ExsitBubble[newGridX][GridY]);

                        // Clearing the cell makes later grid checks treat the position as empty,
                        // while FallList still holds the sprite.
                        ExsitBubble[newGridX][GridY] = null;
                    }
                }
                // totalFallCount counts only the entries detached by this pass, not whatever
                // FallList held before it.
                totalFallCount = fallKindNeighbors.Count;
            }
        }
    }
}
