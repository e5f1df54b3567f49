/*
 * Runs the per-shot logic of the level screen: it bounces the flying bubble off the side walls,
 * collects the grid cells a bomb clears, checks how close the bubbles are to the bottom to pick a
 * game-over, warning or descent state, picks the kind of the next bubble from what is left on the
 * board, and maps a bubble kind to a tint colour. The board is the jagged ExsitBubble array,
 * indexed first by a sprite's gridX, bounded by GRID_Y_SIZE, then by its gridY, bounded by
 * GRID_X_SIZE. Screen heights are the bubble's Position.Y plus BubbleLayer.Position.Y.
 * CheckGameOver shares many flags with the rest of the screen, and they steer its early exits.
 */
namespace Bubble.Screens
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  using MelraRel.Android.GameFramework;
  using MelraRel.Android.GameFramework.UI;

  using Bubble.Sprites;

  public partial class LevelGameScreen : GameScreenObj
  {
    /// <summary>
    /// Keeps the moving bubble inside the 480-pixel-wide field. When the bubble passes a wall, it
    /// is put back on the wall line and its direction is mirrored. Nothing happens when no bubble
    /// is in flight.
    /// </summary>
    private void CheckShootBubble()
    {
      if (checkBubble != null)
      {
        // Half of this value, with integer division, is the gap kept from each wall: 22 for a
        // plain bubble and 24 for a bomb, plus offsetDis.
        int bubbleRadio = 44;
        if (checkBubble.kind == BubbleKind.Bomb)
          bubbleRadio = 48;

        if (checkBubble.Position.X > 480 - bubbleRadio / 2 - offsetDis)
        {
          // Clamps X to the right limit and moves Y back along the slope by the overshoot times
          // tan(angle). Y uses the angle field, not the bubble's own MoveAngle.
          checkBubble.Position = new Vector2(480 - bubbleRadio / 2 - offsetDis, checkBubble.Position.Y - (checkBubble.Position.X - 480 + bubbleRadio / 2 + offsetDis) * (float)Math.Tan(angle));
          // Mirrors the horizontal direction. For example, a MoveAngle of π/3 becomes 2π/3, and
          // 2π/3 becomes π/3.
          checkBubble.MoveAngle = Math.Abs(Math.PI - checkBubble.MoveAngle);
        }
        else if (checkBubble.Position.X < bubbleRadio / 2 + offsetDis)
        {
          // Left-wall counterpart: X is clamped to the left limit, and the same
          // overshoot-times-tan(angle) term is added to Y instead of subtracted.
          checkBubble.Position = new Vector2(bubbleRadio / 2 + offsetDis, checkBubble.Position.Y + (bubbleRadio / 2 + offsetDis - checkBubble.Position.X) * (float)Math.Tan(angle));
          checkBubble.MoveAngle = Math.Abs(Math.PI - checkBubble.MoveAngle);
        }
      }
    }

    /// <summary>
    /// Builds the list of cells a bomb at (gridX, gridY) clears: its neighbours up to two steps
    /// away on the offset grid, then the bomb's own cell. Cells are read without a null check, so
    /// empty cells come back as null entries. The caller must skip those nulls.
    /// </summary>
    private List<BubbleSprite> RemoveNearBombBubble(BubbleSprite bombSprite)
    {
      List<BubbleSprite> neeRemovedBubbles = new List<BubbleSprite>();

      int gridX = bombSprite.gridX;
      int gridY = bombSprite.gridY;

      // Splits on the first index: interior rows, row 0, and every other value, which is handled
      // as the last row. Each case then splits on gridY, and gridY 0 gets its own shape.
      if (bombSprite.gridX > 0 && bombSprite.gridX < GRID_Y_SIZE - 1)
      {
        if (bombSprite.gridY > 0 && bombSprite.gridY < GRID_X_SIZE)
        {
          // Rows alternate their offset. For an even row, the neighbouring rows are read at
          // columns gridY-1 and gridY. For an odd row, they are read at gridY and gridY+1. Away
          // from the edges, both parities yield 18 neighbours plus the bomb cell, 19 entries.
          if (bombSprite.gridX % 2 == 0)
          {
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 1]);
            // The literal 9 keeps gridY+1 at or below 9. Likewise, 8 keeps gridY+2 at or below 9,
            // and 28 keeps gridX+2 at or below 29.
            if (bombSprite.gridY < 9)
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY - 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);

            // Rows two steps away are added only when they exist: gridX > 1 for gridX-2, and gridX
            // < 28 for gridX+2.
            if (bombSprite.gridX > 1)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
              if (bombSprite.gridY < 9)
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
            }
            if (bombSprite.gridX < 28)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
              if (bombSprite.gridY < 9)
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
            }
            if (bombSprite.gridY > 1)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 2]);
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 2]);
            }
            if (bombSprite.gridY < 8)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 2]);
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
            }
            if (bombSprite.gridY < 9)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
            }


          }
          else
          {
            // Odd-row interior case, using the gridY/gridY+1 pairing for the neighbouring rows.
            // The gridY-2 cell is taken only when gridY > 1, and the three gridY+2 cells only when
            // gridY < 8.
            if (bombSprite.gridY < 9)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
              if (bombSprite.gridX > 1)
              {
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY - 1]);
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
              }
              if (bombSprite.gridX < 28)
              {
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY - 1]);
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
              }
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY - 1]);
              if (bombSprite.gridY > 1)
                neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 2]);
              if (bombSprite.gridY < 8)
              {
                neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 2]);
                neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
                neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 2]);
              }
            }
            else
            {
              // Odd row with gridY of 9 or more: the own-row right neighbour and all gridY+2 cells
              // are left out, and the gridY-2 cell is taken unconditionally.
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
              if (bombSprite.gridX > 1)
              {
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY - 1]);
                neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
              }
              if (bombSprite.gridX < 28)
              {
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY - 1]);
                neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
              }
              neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 2]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 1]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY - 1]);
            }
          }
        }
        else if (bombSprite.gridY == 0)
        {
          // Column 0 has no cells to its left, so only gridY, gridY+1 and gridY+2 are read. The
          // even/odd split still decides which columns of the neighbouring rows are used.
          if (bombSprite.gridX % 2 == 0)
          {
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);

            if (bombSprite.gridX > 1)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
            }
            if (bombSprite.gridX < 28)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
            }
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
          }
          else
          {
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
            if (bombSprite.gridX > 1)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
            }
            if (bombSprite.gridX < 28)
            {
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
              neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
            }
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 2]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 2]);
          }
        }
      }
      else if (bombSprite.gridX == 0)
      {
        // Row 0 has no rows before it, so only rows gridX+1 and gridX+2 are read, with the
        // even-row column pairing and no parity check.
        if (bombSprite.gridY > 0 && bombSprite.gridY < GRID_X_SIZE)
        {
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 1]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY - 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY - 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
          if (bombSprite.gridY > 1)
          {
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 2]);
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY - 2]);
          }
          if (bombSprite.gridY < 8)
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
        }
        else
        {
          // Corner at row 0, column 0: six cells to the right and below, plus the bomb cell added
          // at the end.
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 1][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX + 2][gridY + 1]);
        }
      }
      else
      {
        // Any gridX not handled above, in practice the last row, mirrors the row-0 case using rows
        // gridX-1 and gridX-2.
        if (bombSprite.gridY > 0 && bombSprite.gridY < GRID_X_SIZE)
        {
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 1]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY - 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
          if (bombSprite.gridY > 1)
          {
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY - 2]);
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY - 2]);
          }
          if (bombSprite.gridY < 8)
            neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
          if (bombSprite.gridY < 9)
            neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
        }
        else
        {
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX][gridY + 2]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 1][gridY + 1]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY]);
          neeRemovedBubbles.Add(ExsitBubble[gridX - 2][gridY + 1]);
        }
      }

      // The bomb's own cell is always added last, whichever branch ran. For a gridY outside
      // 0..GRID_X_SIZE-1, it is the only entry.
      neeRemovedBubbles.Add(ExsitBubble[gridX][gridY]);
      return neeRemovedBubbles;
    }

    /// <summary>
    /// Decides, once per pass, whether the board has reached the bottom (game over or the save-me
    /// prompt), is close to it (danger look), or has no bubble at screen height 70 or more (start a
    /// descent). It is skipped while a bubble is being added, after the game-over check has ended,
    /// or while a descent is running.
    /// </summary>
    private void CheckGameOver()
    {
      if (addBubble)
        return;

      if (endCheckGameOver)
        return;

      if (moveDown)
        return;

      // These flags are per-pass results and are reset before each scan, so a warning clears once
      // the bubbles move back up.
      beDangrous = false;
      endThisCheck = false;
      playLineEffect = false;

      moveDownCheck = true;

      // Scans rows from the highest index down and columns left to right. The first occupied cell
      // with a screen height of 70 or more decides the outcome. Cells above 70 are passed over.
      for (int i = LevelGameScreen.GRID_Y_SIZE - 1; i >= 0; --i)
      {
        for (int j = 0; j < LevelGameScreen.GRID_X_SIZE; ++j)
        {
          if (ExsitBubble[i][j] != null)
          {
            // Screen height is the bubble's Y plus the layer's offset. For example, a bubble at
            // 540 on a layer at 40 gives 580, which reaches the 570 bottom line.
            if ((ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y) >= 570f)
            {
              // The first time the bottom is reached, and save-me is not in use, the state becomes
              // WillOver and the method returns at once. The rest of the pass, including the
              // descent and breathing updates, is skipped.
              if (!(Context as BubbleGame).variableBank.willOver && !(Context as BubbleGame).variableBank.usingSaveMe)
              {
                StateManager.Shared.Set<GameState>("GameState", GameState.WillOver);
                (Context as BubbleGame).variableBank.willOver = true;
                return;
              }
              else
              {
                // A pending life-prop choice is consumed here, and usingProtoSave then keeps later
                // passes from ending the game.
                if (StateManager.Shared.Get<bool>("ChooseLifePro"))
                {
                  StateManager.Shared.Set<bool>("ChooseLifePro", false);
                  usingLifePro = true;
                  usingProtoSave = true;
                }
                else
                {
                  // Without a protective save, the game ends: stars are set, the cry animation and
                  // sound play, the next-bubble sprite is removed, and the state becomes GameOver.
                  if (!usingProtoSave)
                  {
                    SetLevelStarNum(false);
                    MakeRoundyCry();
                    MaskLayer.RemoveChild(nextSprite);
                    AudioManager.Current.PlaySoundEffect("RoundyCry_Sound");
                    StateManager.Shared.Set<GameState>("GameState", GameState.GameOver);
                    endThisCheck = true;
                  }
                }
                moveDownCheck = false;
                break;
              }
            }
            else
            {
              // Between 470 and 570 the board is in danger. For example, 450 plus a layer at 30
              // gives 480. The hand and Roundy sprites switch to the danger style only if they are
              // not already in it.
              if ((ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y) >= 470f)
              {
                beDangrous = true;
                if (roundySprite.nowStyle != RoundySprite.roundyStyle.Dangious)
                {
                  handSprite.ChangeStyle(RoundySprite.roundyStyle.Dangious);
                  roundySprite.ChangeStyle(RoundySprite.roundyStyle.Dangious);
                }
                endThisCheck = true;
                playLineEffect = true;
                moveDownCheck = false;
                break;
              }
              else if ((ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y) >= 70)
              {
                // A bubble between 70 and 470 means no warning and no descent.
                moveDownCheck = false;
                break;
              }
            }
          }
        }

        // The inner breaks leave only the column loop, so this check stops the row loop as well.
        if (endThisCheck || !moveDownCheck)
          break;
      }

      // moveDownCheck stays true only when no occupied cell reached 70, including an empty board.
      // A descent starts only after save-me has been used, and the layer's current Y is recorded
      // as the starting point.
      if (moveDownCheck && (Context as BubbleGame).variableBank.hasUsedSaveMe)
      {
        moveDown = true;
        unAddNum = 24;
        useBubble = 0f;
        nowPositionY = BubbleLayer.Position.Y;
      }

      // The breathing style is restored only when the pass found no danger and no end, no bubble
      // is being added, and Roundy is not in the bombing style.
      if (!beDangrous && !endThisCheck && !addBubble && roundySprite.nowStyle != RoundySprite.roundyStyle.Bombing)
      {
        handSprite.ChangeStyle(RoundySprite.roundyStyle.Breath);
        roundySprite.ChangeStyle(RoundySprite.roundyStyle.Breath);
      }
    }

    /// <summary>
    /// Chooses the kind of the next bubble from the kinds CountBoardBubbles reports. An empty list
    /// gives Green.
    /// </summary>
    private BubbleKind GetBubbleKind()
    {
      int nowKincIndex = RandomManager.Current.Next(0, 100);

      List<BubbleKind> boardBubbles = CountBoardBubbles();
      if (boardBubbles.Count > 0)
      {
        bool haveBomb = false;
        foreach (BubbleKind kind in boardBubbles)
          if (kind != BubbleKind.Special)
          {
            haveBomb = true;
            break;
          }

        // Every reported kind is Special, so a colour is drawn at random once and kept in
        // toHandKind. Later calls return the same kind until toHandKind is set back to Null.
        if (!haveBomb)
        {
          if (toHandKind == BubbleKind.Null)
          {
            // Next(0, 9) yields 0 through 8. Values 0 to 7 map to the listed colours, and 8 falls
            // to the default, Blue.
            int randomKind = RandomManager.Current.Next(0, 9);
            switch (randomKind)
            {
              case 0:
                toHandKind = BubbleKind.Green;
                break;
              case 1:
                toHandKind = BubbleKind.Yellow;
                break;
              case 2:
                toHandKind = BubbleKind.Red;
                break;
              case 3:
                toHandKind = BubbleKind.LightBlue;
                break;
              case 4:
                toHandKind = BubbleKind.LightRed;
                break;
              case 5:
                toHandKind = BubbleKind.Orange;
                break;
              case 6:
                toHandKind = BubbleKind.Purple;
                break;
              case 7:
                toHandKind = BubbleKind.Dark;
                break;
              default:
                toHandKind = BubbleKind.Blue;
                break;
            }
          }
          return toHandKind;
        }
        else
        {
          // Picks a random list entry, retrying while it is Null or Special. Every entry is
          // equally likely, so a kind listed more often is returned more often.
          Random random = new Random();

          BubbleKind thisKind = BubbleKind.Null;
          while (thisKind == BubbleKind.Null || thisKind == BubbleKind.Special)
            thisKind = boardBubbles[random.Next(boardBubbles.Count)];

          return thisKind;
        }
      }

      return BubbleKind.Green;
    }

    /// <summary>
    /// Returns the tint for a sprite's kind. A null sprite, Null, Dark, and any unlisted kind give
    /// White. Special uses the same RGB as Purple, and Bomb gives black.
    /// </summary>
    private Color GetCurrentKindColor(BubbleSprite thisSprite)
    {
      Color currentColor = Color.White;

      if (thisSprite != null)
      {
        switch (thisSprite.kind)
        {
          case BubbleKind.Null:
            currentColor = Color.White;
            break;
          case BubbleKind.LightBlue:
            currentColor = new Color(0, 227, 227);
            break;
          case BubbleKind.Blue:
            currentColor = new Color(0, 172, 255);
            break;
          case BubbleKind.Red:
            currentColor = new Color(213, 0, 0);
            break;
          case BubbleKind.LightRed:
            currentColor = new Color(237, 8, 219);
            break;
          case BubbleKind.Orange:
            currentColor = new Color(226, 160, 0);
            break;
          case BubbleKind.Purple:
            currentColor = new Color(178, 23, 232);
            break;
          case BubbleKind.Yellow:
            currentColor = new Color(246, 232, 0);
            break;
          case BubbleKind.Green:
            currentColor = new Color(7, 207, 1);
            break;
          case BubbleKind.Dark:
            currentColor = Color.White;
            break;
          case BubbleKind.Special:
            currentColor = new Color(178, 23, 232);
            break;
          case BubbleKind.Bomb:
            currentColor = Color.Black;
            break;
        }
      }
      return currentColor;
    }

    public override void Pause(bool isPasue)
    {
      // Enabled is cleared while paused and set again on resume, before the base class handles its
      // own pause logic.
      Enabled = !isPasue;
      base.Pause(isPasue);
    }
  }
}
