/*
 * Rules for the bubble board held in ExsitBubble, a jagged array indexed first by row (named gridX
 * here) and then by column (gridY). Even and odd rows are offset, so each cell touches up to six
 * others. Neighbor lookups feed a recursive flood fill that marks, through the fallChecked flag,
 * every bubble connected to row 0. Bubbles left unmarked are reported as floating, or make
 * CheckSetBubble fail. Collision tests compare a moving sprite with grid bubbles shifted by
 * BubbleLayer.Position.Y, and Correctionbits with getNearPos picks the nearest of six surrounding
 * slots. The rest animates the combo labels frame by frame, tallies bubble kinds, checks for an
 * empty board, and stores score, stars and coins in StateManager.Shared.
 */
namespace Bubble.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    using MelraRel.Android.GameFramework;
    using MelraRel.Android.GameFramework.UI;
    using MelraRel.Android.GameFramework.UI.Control;

    using Bubble.Sprites;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Newtonsoft.Json;

    public partial class LevelGameScreen : GameScreenObj
    {
        /// <summary>
        /// Returns the occupied cells touching a row/column cell and skips empty (null) cells. On
        /// an even row, the rows above and below touch columns gridY-1 and gridY. On an odd row
        /// they touch gridY and gridY+1. Example: for even cell (2,3) the candidates are (2,2),
        /// (1,2), (3,2), (2,4), (1,3) and (3,3). On odd rows the same bubble can be listed twice,
        /// and FallCheck handles that by skipping bubbles it has already marked.
        /// </summary>
        List<BubbleSprite> GetNeighbors(int gridX, int gridY)
        {
            var neighbors = new List<BubbleSprite>();
            if (gridX % 2 == 0)
            {
                // The left-hand cell and both adjacent-row cells at gridY-1 exist only past column
                // 0.
                if (gridY > 0)
                {
                    if (ExsitBubble[gridX][gridY - 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY - 1]);
                    }
                    if (gridX > 0 && ExsitBubble[gridX - 1][gridY - 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY - 1]);
                    }
                    if (gridX < GRID_Y_SIZE - 1 && ExsitBubble[gridX + 1][gridY - 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY - 1]);
                    }
                }
                // The right-hand cell and the same-column cells in the adjacent rows are read only
                // below the last column.
                if (gridY < GRID_X_SIZE - 1)
                {
                    if (ExsitBubble[gridX][gridY + 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY + 1]);
                    }
                    if (gridX > 0 && ExsitBubble[gridX - 1][gridY] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY]);
                    }
                    if (gridX < GRID_Y_SIZE - 1 && ExsitBubble[gridX + 1][gridY] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                    }
                }
            }
            else
            {
                // Odd rows use the odd-row offsets from here on: adjacent-row cells sit at gridY
                // and gridY+1.
                if (gridY > 0)
                {
                    if (ExsitBubble[gridX][gridY - 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY - 1]);
                    }
                    if (gridX < GRID_Y_SIZE - 1 && ExsitBubble[gridX + 1][gridY] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                    }
                }
                if (gridY < GRID_X_SIZE - 1)
                {
                    if (gridX > 0 && ExsitBubble[gridX - 1][gridY + 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY + 1]);
                    }
                    if (gridX < GRID_Y_SIZE - 1 && ExsitBubble[gridX + 1][gridY + 1] != null)
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY + 1]);
                    }
                }
                // On odd rows the right-hand cell is read only while gridY is below GRID_X_SIZE -
                // 2. Cells in the last two columns of an odd row therefore never report a
                // right-hand neighbor.
                if (gridY < GRID_X_SIZE - 2 && ExsitBubble[gridX][gridY + 1] != null)
                {
                    neighbors.Add(ExsitBubble[gridX][gridY + 1]);
                }
                if (gridX > 0 && ExsitBubble[gridX - 1][gridY] != null)
                {
                    neighbors.Add(ExsitBubble[gridX - 1][gridY]);
                }
                if (gridX < GRID_Y_SIZE - 1 && ExsitBubble[gridX + 1][gridY] != null)
                {
                    neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                }
            }

            return neighbors;
        }

        /// <summary>
        /// Adds to the neighbors field, not a local list, every cell reachable within num steps,
        /// using the same offsets as GetNeighbors. Results build up across calls because nothing is
        /// cleared here. The entries are the grid cells themselves, so empty cells go in as null,
        /// and Contains keeps that to at most one null.
        /// </summary>
        void GetNeighPos(int gridX, int gridY, int num)
        {
            // num is the remaining depth. With num 1 only the direct cells are collected, because
            // each recursive call gets 0 and returns here. With num 2 their neighbors are added as
            // well.
            if (num <= 0)
            {
                return;
            }
            if (gridX % 2 == 0)
            {
                if (gridY > 0)
                {
                    // Contains both prevents duplicates and stops the recursion from revisiting
                    // cells. A cell first reached with little depth left is not expanded again
                    // when a shorter path reaches it later, so the order of these checks shapes
                    // the result.
                    if (!neighbors.Contains(ExsitBubble[gridX][gridY - 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY - 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX, gridY - 1, num - 1);
                        }
                    }
                    if (gridX > 0 && !neighbors.Contains(ExsitBubble[gridX - 1][gridY - 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY - 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY - 1, num - 1);
                        }
                    }
                    if (gridX < GRID_X_SIZE - 1 && !neighbors.Contains(ExsitBubble[gridX + 1][gridY - 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY - 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY - 1, num - 1);
                        }
                    }
                }
                if (gridY < GRID_X_SIZE - 1)
                {
                    if (!neighbors.Contains(ExsitBubble[gridX][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX, gridY + 1, num - 1);
                        }
                    }
                    if (gridX > 0 && !neighbors.Contains(ExsitBubble[gridX - 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY, num - 1);
                        }
                    }
                    if (gridX < GRID_Y_SIZE - 1 && !neighbors.Contains(ExsitBubble[gridX + 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY, num - 1);
                        }
                    }
                }
            }
            else
            {
                // Odd rows look at columns gridY and gridY+1 in the rows above and below, matching
                // GetNeighbors.
                if (gridY > 0)
                {
                    if (!neighbors.Contains(ExsitBubble[gridX][gridY - 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY - 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX, gridY - 1, num - 1);
                        }
                    }
                    if (gridX > 0 && !neighbors.Contains(ExsitBubble[gridX - 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY, num - 1);
                        }
                    }
                    if (gridX < GRID_Y_SIZE - 1 && !neighbors.Contains(ExsitBubble[gridX + 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY, num - 1);
                        }
                    }
                }
                else
                {
                    // At column 0 there is no left-hand cell, so only the same-column cells in the
                    // adjacent rows are collected.
                    if (!neighbors.Contains(ExsitBubble[gridX - 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY, num - 1);
                        }
                    }
                    if (!neighbors.Contains(ExsitBubble[gridX + 1][gridY]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY, num - 1);
                        }
                    }
                }
                // The right-hand cell and the adjacent-row cells at gridY+1 are grouped under the
                // bound GRID_X_SIZE - 2.
                if (gridY < GRID_X_SIZE - 2)
                {
                    if (!neighbors.Contains(ExsitBubble[gridX][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX, gridY + 1, num - 1);
                        }
                    }
                    if (gridX > 0 && !neighbors.Contains(ExsitBubble[gridX - 1][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY + 1, num - 1);
                        }
                    }
                    if (gridX < GRID_Y_SIZE - 1 && !neighbors.Contains(ExsitBubble[gridX + 1][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY + 1, num - 1);
                        }
                    }
                }
                else
                {
                    // On the last two columns of an odd row the right-hand cell is skipped, but
                    // the adjacent-row cells at gridY+1 are still collected.
                    if (!neighbors.Contains(ExsitBubble[gridX - 1][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX - 1][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX - 1, gridY + 1, num - 1);
                        }
                    }
                    if (!neighbors.Contains(ExsitBubble[gridX + 1][gridY + 1]))
                    {
                        neighbors.Add(ExsitBubble[gridX + 1][gridY + 1]);
                        if (num >= 1)
                        {
                            GetNeighPos(gridX + 1, gridY + 1, num - 1);
                        }
                    }
                }
            }
        }

        //檢查有沒有浮空的泡泡
        List<BubbleSprite> CheckFallBobble()
        {
            // Works in three passes: clear every fallChecked flag, flood-fill from each occupied
            // top-row cell, then collect whatever stayed unmarked. The first pass matters because
            // the flags live on the sprites between calls. Without it, bubbles marked by an
            // earlier check would never be reported. The result is in row-major order and is empty
            // when nothing floats or the board is empty.
            BubbleSprite tmp;
            var fall = new List<BubbleSprite>();
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    tmp = ExsitBubble[i][j];
                    if (tmp != null)
                    {
                        tmp.fallChecked = false;
                    }
                }
            }
            // Row 0 is the anchor. Each top-row bubble is marked before FallCheck runs, so the
            // fill never re-enters it. The loop runs over columns, hence the GRID_X_SIZE bound.
            for (int i = 0; i < GRID_X_SIZE; i++)
            {
                if (ExsitBubble[0][i] != null)
                {
                    ExsitBubble[0][i].fallChecked = true;
                    FallCheck(0, i);
                }
            }

            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    tmp = ExsitBubble[i][j];
                    if (tmp != null && !tmp.fallChecked)
                    {
                        fall.Add(tmp);
                    }
                }
            }
            return fall;
        }

        /// <summary>
        /// Uses the same marking as CheckFallBobble, but only covers the first GRID_Y_SIZE -
        /// ReduseRow rows. Rows past that limit are neither cleared nor collected. It returns true
        /// only when no bubble in those rows is cut off from row 0. With ReduseRow 0 it checks the
        /// whole board.
        /// </summary>
        bool CheckSetBubble()
        {
            BubbleSprite tmp;
            var fall = new List<BubbleSprite>();
            // ReduseRow is read from StateManager on every loop test, not once before the loop.
            for (int i = 0; i < GRID_Y_SIZE - StateManager.Shared.Get<int>("ReduseRow"); i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    tmp = ExsitBubble[i][j];
                    if (tmp != null)
                    {
                        tmp.fallChecked = false;
                    }
                }
            }
            for (int i = 0; i < GRID_X_SIZE; i++)
            {
                if (ExsitBubble[0][i] != null)
                {
                    ExsitBubble[0][i].fallChecked = true;
                    FallCheck(0, i);
                }
            }

            for (int i = 0; i < GRID_Y_SIZE - StateManager.Shared.Get<int>("ReduseRow"); i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    tmp = ExsitBubble[i][j];
                    if (tmp != null && !tmp.fallChecked)
                    {
                        fall.Add(tmp);
                    }
                }
            }
            if (fall.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first flood fill over GetNeighbors. Each unmarked neighbor is marked before the
        /// recursive call, so every bubble is entered at most once and the recursion ends. The
        /// caller clears the flags and marks the start cell first. Recursion depth can reach the
        /// size of the connected group.
        /// </summary>
        void FallCheck(int gridX, int gridY)
        {
            var neighbors = GetNeighbors(gridX, gridY);
            foreach (var tmp in neighbors)
            {
                if (tmp != null && !tmp.fallChecked)
                {
                    tmp.fallChecked = true;
                    FallCheck(tmp.gridX, tmp.gridY);
                }
            }
        }

        //Position Label Position
        void CheckComboScoreLabel(TimeSpan time)
        {
            // While the combo label shows, this keeps the score label 40 units to its right and
            // one label height plus 5 below it. Once the combo label is hidden, the score label is
            // hidden too; this is how PlayeComboEffect ends all three labels.
            if (comboLabel.Visible)
            {
                comboScoreLabel.Position = comboLabel.Position + new Vector2(40, comboLabel.Height + 5);
            }
            else
            {
                comboScoreLabel.Visible = false;
            }
        }

        /// <summary>
        /// Returns the distinct kinds on the board in first-seen row-major order. ElectricEffect,
        /// Bomb, Money, Air and Wood are left out. An empty board gives an empty list.
        /// </summary>
        List<BubbleKind> CountBoardBubbles()
        {
            var kind = new List<BubbleKind>();
            BubbleSprite tmp;
            for (int m = 0; m < Bubble.Screens.LevelGameScreen.GRID_Y_SIZE; m++)
            {
                for (int n = 0; n < Bubble.Screens.LevelGameScreen.GRID_X_SIZE; n++)
                {
                    tmp = ExsitBubble[m][n];
                    if (tmp != null && tmp.kind != BubbleKind.ElectricEffect && tmp.kind != BubbleKind.Bomb && tmp.kind != BubbleKind.Money && tmp.kind != BubbleKind.Air && tmp.kind != BubbleKind.Wood)
                    {
                        if (!kind.Contains(tmp.kind))
                            kind.Add(tmp.kind);
                    }
                }
            }
            return kind;
        }

        /// <summary>
        /// Same scan as CountBoardBubbles, except Money and Air kinds are counted. Only
        /// ElectricEffect, Bomb and Wood are left out.
        /// </summary>
        List<BubbleKind> CountBoard_Bubbles()
        {
            var kind = new List<BubbleKind>();
            BubbleSprite tmp;
            for (int m = 0; m < Bubble.Screens.LevelGameScreen.GRID_Y_SIZE; m++)
            {
                for (int n = 0; n < Bubble.Screens.LevelGameScreen.GRID_X_SIZE; n++)
                {
                    tmp = ExsitBubble[m][n];
                    if (tmp != null && tmp.kind != BubbleKind.ElectricEffect && tmp.kind != BubbleKind.Bomb && tmp.kind != BubbleKind.Wood)
                    {
                        if (!kind.Contains(tmp.kind))
                            kind.Add(tmp.kind);
                    }
                }
            }
            return kind;
        }

        //ComboEffect

        void PlayeComboEffect(TimeSpan controlTime)
        {
            // Per-frame combo animation in two phases. In phase one, while addScaleEffect is set,
            // the three labels grow by 0.1 a frame until the combo label reaches 1.4. They then
            // shrink by 0.1 while above 1.1 and snap to exactly 1. Phase two starts only once the
            // scale equals 1 and the grow flag is off: the combo label then rises toward a point
            // 40 above where it began.
            if (comboLabel.Visible)
            {
                if (comboLabel.Scale < 1.4f && addScaleEffect)
                {
                    comboLabel.Scale += 0.1f;
                    comboNumLabel.Scale += 0.1f;
                    comboScoreLabel.Scale += 0.1f;
                }
                else
                {
                    // This method clears addScaleEffect but never sets it back to true.
                    if (comboLabel.Scale >= 1.4f)
                    {
                        addScaleEffect = false;
                    }
                    if (comboLabel.Scale > 1.1f && !addScaleEffect)
                    {
                        comboLabel.Scale -= 0.1f;
                        comboNumLabel.Scale -= 0.1f;
                        comboScoreLabel.Scale -= 0.1f;
                    }
                    else
                    {
                        // Snapping to exactly 1 lets the equality test below succeed despite
                        // rounding from the 0.1 float steps.
                        comboLabel.Scale = 1;
                        comboNumLabel.Scale = 1;
                        comboScoreLabel.Scale = 1;
                    }
                }
                if (!addScaleEffect && comboLabel.Scale == 1)
                {
                    // firstSet fixes the target once per rise, 40 units above the current Y. At
                    // 0.8 per frame that is about 50 frames.
                    if (firstSet)
                    {
                        firstSet = false;
                        comboPosY = comboLabel.Position.Y - 40;
                    }
                    // Within one step of the target, both labels hide and firstSet and comboPosY
                    // reset, ready for the next combo.
                    if (comboLabel.Position.Y - 0.8 <= comboPosY)
                    {
                        comboLabel.Visible = false;
                        comboNumLabel.Visible = false;
                        comboPosY = 0;
                        firstSet = true;
                    }
                    else
                    {
                        comboLabel.Position = new Vector2(comboLabel.Position.X, comboLabel.Position.Y - 0.8f);
                        // The number label follows the combo label, half its width plus 40 to the
                        // right.
                        comboNumLabel.Position = comboLabel.Position + new Vector2((comboLabel.Width / 2) + 40, 0);
                    }
                    // Runs on every frame of the rise so the score label tracks the moving combo
                    // label. On the frame the combo label hides, it hides the score label too.
                    CheckComboScoreLabel(controlTime);
                }
            }
        }

        /// <summary>
        /// Returns true on the first grid bubble whose center, shifted down by the layer's Y, lies
        /// within two radii plus offset of the sprite. That bubble is stored in
        /// collisionBubbleSprite. For instance, if Radius were 20 and offset 2, centers 42 or fewer
        /// units apart would count.
        /// </summary>
        public bool CheckSpriteCollision(BubbleSprite Sprite, List<BubbleSprite> ExistSprite)
        {
            foreach (var tmp in ExistSprite)
            {
                if (tmp != null && Sprite != null)
                {
                   if (Vector2.Distance(Sprite.Position, tmp.Position + new Vector2(0, BubbleLayer.Position.Y)) <= Radius * (float)2 + offset)
                    {
                        collisionBubbleSprite = tmp;

                        return true;
                    }
                }
            }
            // When nothing touches yet, a second pass probes the point 84 units from the sprite,
            // opposite the direction given by angle. A hit there sets checkBubble.moveSpeed to 600
            // and sets hasCheckThirdPos, so the probe stops running while that flag stays set.
            // This pass never reports a collision, and the method still returns false.
            if (!hasCheckThirdPos)
            {
                foreach (var tmp in ExistSprite)
                {
                    if (tmp != null && Sprite != null)
                    {
                        if (Vector2.Distance(Sprite.Position - new Vector2(84f * (float)Math.Cos(angle), 84f * (float)Math.Sin(angle)), tmp.Position + new Vector2(0, BubbleLayer.Position.Y)) <= Radius * (float)2 + offset)
                        {
                            hasCheckThirdPos = true;
                            checkBubble.moveSpeed = 600d;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the result for the current level under backgroundName + "_Level" + the level id.
        /// Score is always written, and HighScore is raised on a loss as well as a win. Stars are
        /// counted from score against totalBubbleScore. Only new stars beyond the best so far add
        /// to the scene's star total and to GetMoney.
        /// </summary>
        void SetLevelStarNum(bool win)
        {
            var levelId = StateManager.Shared.Get<int>(backgroundName + "_Level");
            var score = StateManager.Shared.Get<int>("Score");
            var record = StateManager.Shared.Get<SenceLevelData>(backgroundName + "_Level" + levelId.ToString());
            if (record != null)
            {
                if (score > record.HighScore)
                {
                    record.HighScore = score;
                }
                record.Score = score;
                int StarNum;
                // Thresholds use integer division. For totalBubbleScore 800 they are 200, 500 and
                // 800, so a score of 450 earns 1 star and 800 or more earns 3.
                if (score < totalBubbleScore / 4)
                {
                    StarNum = 0;
                }
                else if (score < totalBubbleScore * 5 / 8)
                {
                    StarNum = 1;
                }
                else if (score < totalBubbleScore)
                {
                    StarNum = 2;
                }
                else
                {
                    StarNum = 3;
                }
                // A win pays only the stars above the stored best. Going from a best of 1 to 3
                // adds 2 to the star total and pays 2 * GRID_X_SIZE coins. Matching or falling
                // below the best pays nothing but still records this run's stars.
                if (win)
                {
                    if (StarNum > record.MaxStarNum)
                    {
                        StateManager.Shared.Set<int>(backgroundName + "_TotalStarNum", StateManager.Shared.Get<int>(backgroundName + "_TotalStarNum") - record.MaxStarNum + StarNum);
                        record.GetCoin = (StarNum - record.MaxStarNum) * GRID_X_SIZE;
                        record.MaxStarNum = StarNum;
                        StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") + record.GetCoin);
                    }
                    else
                    {
                        record.GetCoin = 0;
                    }
                    record.StarNum = StarNum;
                }
                else
                {
                    // A loss records 0 stars and 0 coins but leaves MaxStarNum and the totals
                    // untouched.
                    record.StarNum = 0;
                    record.GetCoin = 0;
                }
                StateManager.Shared.Set<SenceLevelData>(backgroundName + "_Level" + levelId.ToString(), record);
            }
            else
            {
                // First result for this level: both scores start at this score, and a win adds all
                // its stars to the total with StarNum * GRID_X_SIZE coins.
                var LevelDataItem = new SenceLevelData();
                LevelDataItem.HighScore = score;
                LevelDataItem.Score = score;
                int StarNum;
                if (score < totalBubbleScore / 4)
                {
                    StarNum = 0;
                }
                else if (score < totalBubbleScore * 5 / 8)
                {
                    StarNum = 1;
                }
                else if (score < totalBubbleScore)
                {
                    StarNum = 2;
                }
                else
                {
                    StarNum = 3;
                }
                if (win)
                {
                    StateManager.Shared.Set<int>(backgroundName + "_TotalStarNum", StateManager.Shared.Get<int>(backgroundName + "_TotalStarNum") + StarNum);
                    LevelDataItem.StarNum = StarNum;
                    LevelDataItem.MaxStarNum = StarNum;
                    LevelDataItem.GetCoin = StarNum * GRID_X_SIZE;
                    StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") + LevelDataItem.GetCoin);
                }
                else
                {
                    LevelDataItem.StarNum = 0;
                    LevelDataItem.MaxStarNum = 0;
                    LevelDataItem.GetCoin = 0;
                }
                StateManager.Shared.Set<SenceLevelData>(backgroundName + "_Level" + levelId.ToString(), LevelDataItem);
            }
        }

        /// <summary>
        /// True only when checkBubble is null and every grid cell is empty. Any occupied cell ends
        /// the scan early with false.
        /// </summary>
        bool ReadyLevelUp()
        {
            if (checkBubble != null)
            {
                return false;
            }
            for (var i = 0; i < GRID_Y_SIZE; i++)
            {
                for (var j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the index, from 0 to 5, of the getNearPos slot around collBubblePos that lies
        /// closest to bubblePos. Example: collBubblePos (100,200) after the shift and bubblePos
        /// (80,240) give slot 4 at (79,242), about 2.2 away, against slot 5 at (121,242), about 41
        /// away, so the result is 4.
        /// </summary>
        int Correctionbits(Vector2 bubblePos, Vector2 collBubblePos)
        {
            // The collided bubble is shifted by the layer's Y, the same way CheckSpriteCollision
            // does, so both points are compared in one frame.
            collBubblePos = collBubblePos + new Vector2(0f, BubbleLayer.Position.Y);
            float[] distance = new float[6];
            var Positions = getNearPos(collBubblePos);
            for (int h = 0; h < distance.Length; h++)
            {
                distance[h] = Vector2.Distance(bubblePos, Positions[h]);
            }
            int index = -1;
            float min = 0;
            // Index 0 seeds the minimum, and a later slot wins only when it is strictly closer, so
            // ties go to the lower index. The fixed length of 6 means index never stays -1.
            for (int i = 0; i < distance.Length; i++)
            {
                if (i == 0)
                {
                    index = 0;
                    min = distance[0];
                }
                else if (distance[i] < min)
                {
                    min = distance[i];
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns six centers around a bubble in the hex layout: 44 apart within the same row, and
        /// 21 to each side in the rows 42 above and below. Slots 0 and 1 are the pair at smaller Y,
        /// 2 and 3 are the same row, and 4 and 5 are the pair at larger Y, each left then right.
        /// Correctionbits relies on this order.
        /// </summary>
        Vector2[] getNearPos(Vector2 bubblePos)
        {
            var posArrs = new Vector2[6];

            posArrs[0] = new Vector2((float)(bubblePos.X - 21f), (float)(bubblePos.Y - 42f));
            posArrs[1] = new Vector2((float)(bubblePos.X + 21f), (float)(bubblePos.Y - 42f));
            posArrs[2] = new Vector2((float)(bubblePos.X - 44f), (float)(bubblePos.Y));
            posArrs[3] = new Vector2((float)(bubblePos.X + 44f), (float)(bubblePos.Y));
            posArrs[4] = new Vector2((float)(bubblePos.X - 21f), (float)(bubblePos.Y + 42f));
            posArrs[5] = new Vector2((float)(bubblePos.X + 21f), (float)(bubblePos.Y + 42f));
            return posArrs;
        }
    }
}
