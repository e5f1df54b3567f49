/*
 * Runs the per-frame logic of the endless bubble-shooter screen, advancing timers, effects and the
 * GameState value kept in the shared StateManager. While playing, it scrolls the bubble layer
 * down, feeds queued bubbles into it, and spawns the loaded and preview bubbles. Once a shot is
 * fired, it tests the shot against every bubble in the ExsitBubble grid and resolves a hit by the
 * kind of bubble shot or struck. Popped bubbles go to RemoveList and unsupported ones to FallList,
 * and both lists are animated later in the same frame. On game over it drops the lower bubbles,
 * then opens the game-over screen. After the state switch it rolls the score and money labels
 * toward the values held in StateManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI.Control;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// Called once per frame with that frame's elapsed time. All game logic sits inside the
        /// Enabled check. The Money and Air hit branches leave the method early, which skips the
        /// label roll-up and base.Update for that frame.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (this.Enabled)
            {
                // The explosion sprite hides and disables itself once its animation reaches frame
                // (2,2), so a bomb blast plays once and then leaves nothing on screen.
                if (this.bombo_Sprite.Visible && this.bombo_Sprite.CurrentFrame == new Point(2, 2))
                {
                    this.bombo_Sprite.Visible = false;
                    this.bombo_Sprite.Enabled = false;
                }

                // The variableBank flag is cleared before the pause handler is called, so each
                // deactivation triggers the pause only once, not again on every following frame.
                if((this.Context as BubbleGame).variableBank.hasDeactivated==true)
                {
                    (this.Context as BubbleGame).variableBank.hasDeactivated = false;
                    this.PauseButton_Released(this, TouchEventArgs.Empty);
                }

                if (electricEffectStart)
                {
                    // Adds the frame's Milliseconds component as seconds. At about 16 ms per frame
                    // that is 0.016 per frame, so the bolts last roughly 30 frames before the 0.5
                    // s limit clears them.
                    eleEffectLastTime += elapsedTime.Milliseconds * 0.001f;
                    if (eleEffectLastTime >= 0.5f)
                    {
                        // Once 0.5 s has passed, every emitter drops its flows and the effect flag
                        // turns off. The emitter update loop below still runs in that same frame.
                        for (int i = 0; i < electric.Length; i++)
                        {
                            electric[i].ClearFlows();
                        }
                        
                        eleEffectLastTime = 0;
                        electricEffectStart = false;
                    }
                    for (int i = 0; i < electric.Length; i++)
                    {
                        electric[i].Update(elapsedTime, totalTime);
                    }
                }

                if (startEffectLineOfSight)
                {                    
                    lineEle.Update(elapsedTime, totalTime);
                }
                // The phase is read from the shared StateManager, so other code can change it.
                // Only Start, Playing and GameOver are handled in this switch; any other value
                // skips straight to the label roll-up.
                switch (StateManager.Shared.Get<GameState>("GameState"))
                {
                    case GameState.Start:
                        {
                            // The ready-go effect plays while its sprite is visible. Once the
                            // sprite is hidden, the phase is set to Playing, and the Playing
                            // branch first runs on the next frame.
                            if (!ReadyGo.Visible)
                            {
                                StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                            }
                            else
                                PlayReadyGoEffect(elapsedTime);
                        } break;
                    case GameState.Playing:
                        {
                            //設定Shoot2對話區的顯示

                            if (StateManager.Shared.Get<int>("ShootType") == 2)
                            {
                                // ShootType 2 shows the shoot sprite and any other value hides it.
                                // Visible is changed only when it differs from the wanted value.
                                if (!shootSprite.Visible)
                                    shootSprite.Visible = true;
                            }
                            else
                            {
                                if (shootSprite.Visible)
                                    shootSprite.Visible = false;
                            }

                            if (comboLabel.Visible == true)
                            {
                                // The combo label stays up for 2 seconds of accumulated frame
                                // time, then hides and its timer resets. A missed shot also hides
                                // it at once, in the hit branches further down.
                                comboShowTime += elapsedTime.Milliseconds * 0.001f;

                                if (comboShowTime >= 2f)
                                {
                                    comboShowTime = 0;
                                    comboLabel.Visible = false;
                                }                         
                            }
                           
                            ChangeBackground();

                            // Outside a push-down, the layer drifts down by downSpeed every frame.
                            // While restCheck is false, ResetExsitBubble also runs every frame.
                            if (!moveDown)
                                BubbleLayer.Position += new Vector2(0, downSpeed);
                            if (!restCheck)
                                ResetExsitBubble();

                            // A push-down slides the layer 2 units per frame until the next step
                            // would reach nowPositionY + 120, then snaps to exactly that Y, ends
                            // the push, clears nowPositionY and adds 1000 to Score. Example: with
                            // nowPositionY 300 and layer Y 417, 419 is below 420, so the layer
                            // moves to 419; next frame 421 is not below 420, so it snaps to 420.
                            if (moveDown)
                            {
                                if (BubbleLayer.Position.Y + 2 < nowPositionY + 120)
                                    BubbleLayer.Position = new Vector2(0, BubbleLayer.Position.Y + 2);
                                else
                                {
                                    moveDown = false;
                                    resetDownDistance = false;
                                    BubbleLayer.Position = new Vector2(0, nowPositionY + 120);
                                    nowPositionY = 0;
                                    StateManager.Shared.Set<int>("Score",StateManager.Shared.Get<int>("Score")+1000);
                                }
                            }

                            // The delay timer runs every frame even when the queue is empty, so
                            // after an idle spell the first queued bubble is added at once; after
                            // that, at most one bubble joins BubbleLayer every 0.05 s.
                            delayAddTime += elapsedTime.Milliseconds * 0.001f;
                            if (addBubbleSprite.Count != 0&&delayAddTime>=0.05f)
                            {
                                delayAddTime = 0;
                                // The scan runs from the end, takes the last non-null entry, adds
                                // it to the layer, removes it from the queue and stops. Queued
                                // bubbles therefore enter in reverse list order.
                                for (int i = addBubbleSprite.Count - 1; i >= 0; i--)
                                {
                                    if (addBubbleSprite[i] != null)
                                    {
                                        BubbleLayer.AddChild(addBubbleSprite[i]);
                                        addBubbleSprite.Remove(addBubbleSprite[i]);
                                        break;
                                    }
                                }
                            }

                            //分數
                            for (int i = 0; i < scoreSprite.Length; i++)
                            {
                                // A score popup frees its slot once it turns invisible: it is
                                // removed from TipsLayer and its array entry is set to null.
                                if (scoreSprite[i] != null)
                                {
                                    if (!scoreSprite[i].Visible)
                                    {
                                        TipsLayer.RemoveChild(scoreSprite[i]);
                                        scoreSprite[i] = null;
                                    }
                                }

                            }


                            //金幣
                            for (int i = 0; i < coinSprite.Length; i++)
                            {
                                if (coinSprite[i] != null)
                                {
                                    // When a coin reports IsDie, countC counts the coin slots
                                    // still occupied, including this coin, and shows that count as
                                    // "+n". The label text is set only if the label is not already
                                    // showing. Each finished coin adds 1 to GetMoney regardless of
                                    // the label. Example: three coins in flight and one finishes,
                                    // so the label reads "+3" and GetMoney rises by 1.
                                    if (coinSprite[i].IsDie)
                                    {
                                        int countC = 0;
                                        foreach(var cs in coinSprite)
                                        {
                                            if(cs!=null)
                                                countC++;
                                        }

                                        if (!coinAddLabel.Visible)
                                        {
                                            coinAddLabel.Text = "+"+ countC.ToString();
                                            coinAddLabel.Visible = true;
                                            coinAddLabel.Opacity = 1;
                                            // The popup starts just right of and above the money
                                            // label, at an offset of (25, -10) from its position.
                                            coinAddLabel.Position = moneyLabel.Position+( new Vector2(25, -10));
                                        }

                                        StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") + 1);
                                        MaskLayer.RemoveChild(coinSprite[i]);
                                        coinSprite[i] = null;
                                    }
                                }
                            }

                            // The +n label loses 0.01 opacity and rises 0.4 units per frame. From
                            // full opacity it hides after about 100 frames, roughly 40 units
                            // higher.
                            if (coinAddLabel.Visible)
                            {
                                if (coinAddLabel.Opacity - 0.01 <= 0)
                                    coinAddLabel.Visible = false;
                                else
                                {
                                    coinAddLabel.Opacity -= 0.01f;
                                    coinAddLabel.Position = new Vector2(coinAddLabel.Position.X, coinAddLabel.Position.Y - 0.4f);
                                }
                            }


                            //下一個泡泡要射出來
                           
                            if (playerSprite == null && nextSprite == null)
                            {
                                // With neither a loaded bubble nor a preview present, a loaded
                                // bubble of currentKind is created with grid indices -1,-1, given
                                // the current aim angle, and added to MaskLayer.
                                playerSprite = new BubbleSprite(contentManager, currentKind, -1, -1);

                                playerSprite.MoveAngle = angle;
                                MaskLayer.AddChild(playerSprite);

                                // The batter is tinted by the loaded bubble's kind. Special and
                                // Purple share the same color, and any kind not listed gets white.
                                switch (currentKind)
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
                                        batterSprite.ChangeColor(new Color(226, 160, 000));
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
                                        batterSprite.ChangeColor(new Color(215, 214, 214));
                                        break;
                                    case BubbleKind.Special:
                                        batterSprite.ChangeColor(new Color(178, 23, 232));
                                        break;
                                    case BubbleKind.Bomb:
                                        batterSprite.ChangeColor(new Color(0, 0, 0));
                                        break;
                                    default:
                                        {
                                            batterSprite.ChangeColor(Color.White);
                                        }break;
                                }
                            }
                            else if (playerSprite == null && nextSprite != null)
                            {
                                // While the loaded bubble is gone but a preview exists, the batter
                                // is marked as firing and AddBubbleEffect is called. This happens
                                // on every frame in which that condition holds.
                                batterSprite.fire = true;

                                if (roundySprite.nowStyle != RoundySprite.roundyStyle.Normal||roundySprite.nowStyle != RoundySprite.roundyStyle.Dangious)
                                {
                                    AddBubbleEffect();
                                }
                            }

                            // currentKind takes nextKind every frame, so the next loaded bubble
                            // uses the kind last assigned to the preview.
                            currentKind = nextKind;

                            // A preview is made only when none exists and GetBubbleKind returns
                            // something other than Null. It has grid indices -2,-2 and ZIndex 7.
                            if (GetBubbleKind() != BubbleKind.Null && nextSprite == null)
                            {
                                nextKind = GetBubbleKind();
                                nextSprite = new BubbleSprite(contentManager, nextKind, -2, -2);
                                nextSprite.ZIndex = 7;
                                MaskLayer.AddChild(nextSprite);
                            }

                            //泡泡射出來
                           

                            if (fire)
                            {
                                // On the first frame of a shot, the loaded bubble is replaced by a
                                // moving checkBubble of the same kind and angle. setAngle stops
                                // this from repeating until a hit is resolved. playerSprite must
                                // still exist here, because its kind is read before it is set to
                                // null.
                                if (!setAngle)
                                {
                                    if (checkBubble != null)
                                        MaskLayer.RemoveChild(checkBubble);
                                    checkBubble = new BubbleSprite(contentManager, playerSprite.kind, -1, -1);
                                    checkBubble.ChangeState(BubbleState.Move);
                                    MaskLayer.AddChild(checkBubble);
                                    MaskLayer.RemoveChild(playerSprite);
                                    playerSprite = null;
                                    checkBubble.MoveAngle = angle;
                                    setAngle = true;
                                }

                                CheckShootBubble();

                                // CheckList is filled once per shot with every grid bubble, bottom
                                // row first. Each hit branch clears it, so the next shot rebuilds
                                // it from the current grid.
                                if (CheckList.Count == 0)
                                {
                                    for (int i = GRID_Y_SIZE - 1; i >= 0; i--)
                                    {
                                        for (int j = 0; j < GRID_X_SIZE; j++)
                                        {
                                            if (ExsitBubble[i][j] != null)
                                            {
                                                CheckList.Add(ExsitBubble[i][j]);
                                            }
                                        }
                                    }
                                }

                                // After a hit, branches are tried in order: ElectricEffect target,
                                // Money target, Bomb shot, Air target, Special shot or target,
                                // then any other hit. The first match wins, so a Bomb shot that
                                // strikes an ElectricEffect bubble clears a row instead of
                                // exploding.
                                if (CheckSpriteCollision(checkBubble, CheckList))
                                {
                                    if (collisionBubbleSprite.kind == BubbleKind.ElectricEffect)
                                    {
                                        // Striking an ElectricEffect bubble consumes the shot and
                                        // plays the electric sound. Bolts are then drawn across
                                        // the hit bubble's row.
                                        MaskLayer.RemoveChild(checkBubble);
                                        CheckList.Clear();
                                        checkBubble = null;
                                        AudioManager.Current.PlaySoundEffect("Ele_Sound", false);

                                        for (int i = 0; i < electric.Length; i++)
                                        {
                                            // Each emitter gets a 0.2 s flow of 12 nodes. The
                                            // nodes start at x 10 and are spaced 48 units apart,
                                            // so the last one sits at x 538. Their Y is the hit
                                            // bubble's screen Y, which is its position plus the
                                            // layer's Y, with emitters stacked 20 units apart
                                            // starting 10 above that Y.
                                            ElectricFlow test = electric[i].AddFlow(TimeSpan.FromSeconds(0.2f));
                                            Vector2 p1 = new Vector2(10, collisionBubbleSprite.Position.Y + BubbleLayer.Position.Y - 10+(20*i));
                                            int n = 12;
                                            for (int j = 0; j < n; j++)
                                            {
                                                
                                                // offsetX forms a tent shape. With n = 12 the center
                                                // is 5.5, so j = 0 and j = 11 give 0, j = 5 and j =
                                                // 6 give 50, and each step toward the center adds
                                                // 10.
                                                float offsetX = ((n - 1f) / 2f - Math.Abs(j - (n - 1f) / 2f)) * 10;
                                                test.AddNode(p1, offsetX, 1f);
                                                p1.X += 48;
                                                p1.Y += 0;
                                            }
                                        }

                                        // The whole ExsitBubble row indexed by the hit bubble's
                                        // newGridX is emptied. Each bubble in it is marked
                                        // WillFall with effect set, added to RemoveList, and
                                        // cleared from the grid.
                                        int gx = collisionBubbleSprite.newGridX;
                                        for (int i = 0; i < GRID_X_SIZE; i++)
                                        {
                                            
                                            if (ExsitBubble[gx][i] != null)
                                            {
                                                ExsitBubble[gx][i].state = BubbleState.WillFall;
                                                ExsitBubble[gx][i].effect = true;
                                                RemoveList.Add(ExsitBubble[gx][i]);
                                                ExsitBubble[gx][i] = null;
                                            }
                                        }

                                        // CheckFallBobble returns the bubbles left unsupported, or
                                        // null. Each one still in the grid is marked WillFall,
                                        // added to FallList and cleared. totalFallCount takes the
                                        // list's full count, including any entry no longer in the
                                        // grid.
                                        fallKindNeighbors = CheckFallBobble();

                                        if (fallKindNeighbors != null)
                                        {
                                            
                                            for (int i = 0; i < fallKindNeighbors.Count; i++)
                                            {
                                                int tempGridX = fallKindNeighbors[i].newGridX;
                                                int tempGridY = fallKindNeighbors[i].gridY;

                                                if (ExsitBubble[tempGridX][tempGridY] != null)
                                                {
                                                    ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                    FallList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                    ExsitBubble[tempGridX][tempGridY] = null;
                                                }
                                            }
                                            totalFallCount = fallKindNeighbors.Count;
                                        }
                                        // fire turns off here. setAngle and addFirstRow are reset
                                        // after the branches, and electricEffectStart starts the
                                        // 0.5 s bolt timer checked at the top of Update.
                                        fire = false;
                                        electricEffectStart = true;
                                    }
                                    else if (collisionBubbleSprite.kind == BubbleKind.Money)
                                    {
                                        //檢查是否有空位給予移動金幣 

                                        AudioManager.Current.PlaySoundEffect("GetMoney_Sound", false);
                                        // The coin goes into the first empty coinSprite slot. If
                                        // every slot is taken, no coin is made, but the Money
                                        // bubble is still removed. The start is the bubble's
                                        // screen position and the end is 40 units lower, both
                                        // offset by the layer's Y.
                                        for (int i = 0; i < coinSprite.Length; i++)
                                        {
                                            if (coinSprite[i] == null)
                                            {
                                                coinSprite[i] = new CoinSprite(collisionBubbleSprite.Position + new Vector2(0, BubbleLayer.Position.Y),
                                                                                collisionBubbleSprite.Position + new Vector2(0, 40)+new Vector2(0,BubbleLayer.Position.Y),
                                                                                contentManager.Load<Texture2D>("Textures\\PlayScreen\\Score\\goldcoin"));
                                                coinSprite[i].MoveSpeed1 = 4f;
                                                coinSprite[i].MoveSpeed = 3f;
                                                MaskLayer.AddChild(coinSprite[i]);
                                                break;
                                            }
                                        }

                                        // Removing the Money bubble leaves fire and setAngle set,
                                        // so checkBubble keeps flying and is tested again next
                                        // frame. The return skips RemoveDisBubble, CheckGameOver,
                                        // the label roll-ups, the layerPositionY update and
                                        // base.Update for this frame.
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY].effect = true;
                                        BubbleLayer.RemoveChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY]);
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY] = null;
                                        CheckList.Clear();
                                        collisionBubbleSprite = null;
                                        hitCoinBubble = true;
                                        return;
                                    }
                                    else if (checkBubble.kind == BubbleKind.Bomb)
                                    {
                                        MaskLayer.RemoveChild(checkBubble);
                                        CheckList.Clear();

                                        // The explosion restarts from frame (0,0) at checkBubble's
                                        // position. That position must be read before checkBubble
                                        // is set to null below.
                                        bombo_Sprite.Visible = true;
                                        bombo_Sprite.Enabled = true;
                                        bombo_Sprite.CurrentFrame = new Point(0, 0);
                                        bombo_Sprite.Position = checkBubble.Position;

                                        checkBubble = null;
                                        nearBombNeighbors.Clear();
                                        // The old list is cleared and then replaced by the result
                                        // of RemoveNearBombBubble, called with the bubble that was
                                        // hit.
                                        nearBombNeighbors = RemoveNearBombBubble(collisionBubbleSprite);
                                        AudioManager.Current.PlaySoundEffect("Bombo_Sound", false);

                                        // Combo is raised and nextKind re-rolled only when the
                                        // blast catches at least one bubble. An empty blast leaves
                                        // both unchanged and goes straight to turning fire off.
                                        if (nearBombNeighbors.Count > 0)
                                        {
                                            isCombo = true;
                                            StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);

                                            for (int i = 0; i < nearBombNeighbors.Count; i++)
                                            {
                                                // Null entries are removed first. i steps back after
                                                // each removal so the entry shifted into slot i is
                                                // also checked.
                                                if (nearBombNeighbors[i] == null)
                                                {
                                                    nearBombNeighbors.Remove(nearBombNeighbors[i]);
                                                    i--;
                                                }
                                            }
                                            for (int i = 0; i < nearBombNeighbors.Count; i++)
                                            {
                                                if (nearBombNeighbors[i] != null)
                                                {
                                                    // Each remaining neighbor is indexed straight into
                                                    // ExsitBubble without a null check. This requires
                                                    // that every bubble RemoveNearBombBubble returns is
                                                    // still in the grid at that point.
                                                    int tempGridX = nearBombNeighbors[i].newGridX;
                                                    int tempGridY = nearBombNeighbors[i].gridY;

                                                    ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                    ExsitBubble[tempGridX][tempGridY].effect = true;
                                                    RemoveList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                    ExsitBubble[tempGridX][tempGridY] = null;
                                                }

                                            }
                                            //計算掉落後的連鎖
                                            fallKindNeighbors = CheckFallBobble();
                                            if (fallKindNeighbors != null)
                                            {
                                                // The unsupported bubbles after the blast are moved
                                                // to FallList as in the other branches. Here null
                                                // entries in the fall list are skipped.
                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    if (fallKindNeighbors[i] != null)
                                                    {
                                                        int tempGridX = fallKindNeighbors[i].newGridX;
                                                        int tempGridY = fallKindNeighbors[i].gridY;

                                                        if (ExsitBubble[tempGridX][tempGridY] != null)
                                                        {
                                                            ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                            FallList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                            ExsitBubble[tempGridX][tempGridY] = null;
                                                        }
                                                    }
                                                }
                                                //計算掉落分數
                                                totalFallCount = fallKindNeighbors.Count;
                                            }
                                            nextKind = GetBubbleKind();
                                        }

                                        fire = false;
                                    }
                                    else if (collisionBubbleSprite.kind == BubbleKind.Air)
                                    {
                                        // A struck Air bubble simply leaves the grid and the
                                        // layer. As in the Money case, the shot keeps flying and
                                        // the rest of this frame's Update is skipped.
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY].effect = true;
                                        BubbleLayer.RemoveChild(ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY]);
                                        ExsitBubble[collisionBubbleSprite.newGridX][collisionBubbleSprite.gridY] = null;
                                        CheckList.Clear();
                                        collisionBubbleSprite = null;
                                        return;
                                    } else if (checkBubble.kind == BubbleKind.Special && collisionBubbleSprite.kind != BubbleKind.Air ||
                                        collisionBubbleSprite.kind == BubbleKind.Special)
                                    {
                                        MaskLayer.RemoveChild(checkBubble);
                                        CheckList.Clear();
                                        // Correctionbits turns the shot and target positions into
                                        // a placement type for AddNewBubble. Placement is skipped
                                        // while addFirstRow is set. When drawLineOfSight is on,
                                        // the aim line is redrawn using GetCurrentKindColor on
                                        // playerSprite.
                                        int type = Correctionbits(checkBubble.Position, collisionBubbleSprite.Position);
                                        if (!addFirstRow)
                                        {
                                            AddNewBubble(type);
                                        }

                                        if (drawLineOfSight)
                                        {
                                            SetLineOfSight(GetCurrentKindColor(playerSprite));
                                        }
                                        checkBubble = null;

                                        // A fresh group is built from newBubble's neighbors. The
                                        // scan stops at the first neighbor whose group has more
                                        // than two members, so at most one group is gathered per
                                        // shot.
                                        sameKindNeighbors = new List<EndBubbleSprite>();

                                        if (newBubble != null)
                                        {
                                            foreach (EndBubbleSprite es in GetNeighbors(newBubble.newGridX,newBubble.gridY))
                                            {
                                                
                                                if (es.kind == BubbleKind.Special)
                                                {
                                                    // A Special neighbor beside a plain placed bubble
                                                    // grows a group from itself using the placed
                                                    // bubble's kind.
                                                    if (newBubble.kind != BubbleKind.Special)
                                                    {
                                                        if (GetSameKindNeighbors(es, newBubble.kind).Count > 2)
                                                        {

                                                            foreach (EndBubbleSprite ses in GetSameKindNeighbors(es, newBubble.kind))
                                                            {
                                                                if (!sameKindNeighbors.Contains(ses))
                                                                {
                                                                    sameKindNeighbors.Add(ses);
                                                                }
                                                            }
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // When the placed bubble is also Special, tempKind
                                                        // becomes the first non-Special neighbor of the
                                                        // Special neighbor. If the placed bubble has more
                                                        // than one neighbor, tempKind is replaced by the
                                                        // placed bubble's own first non-Special neighbor. It
                                                        // stays Null if neither search finds one. Example: a
                                                        // Special placed next to a Special and a Red gives
                                                        // Red.
                                                        BubbleKind tempKind = BubbleKind.Null;
                                                        foreach (EndBubbleSprite tes in GetNeighbors(es.newGridX, es.gridY))
                                                        {
                                                            if (tes.kind != BubbleKind.Special)
                                                            {
                                                                tempKind = tes.kind;
                                                                break;
                                                            }
                                                        }

                                                        if (GetNeighbors(newBubble.newGridX, newBubble.gridY).Count > 1)
                                                        {
                                                            foreach (EndBubbleSprite ges in GetNeighbors(newBubble.newGridX, newBubble.gridY))
                                                            {
                                                                if (ges.kind != BubbleKind.Special)
                                                                {
                                                                    tempKind = ges.kind;
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                        
                                                        if (GetSameKindNeighbors(es, tempKind).Count > 2)
                                                        {
                                                            foreach (EndBubbleSprite ses in GetSameKindNeighbors(es, tempKind))
                                                            {
                                                                if (!sameKindNeighbors.Contains(ses))
                                                                {
                                                                    sameKindNeighbors.Add(ses);
                                                                }

                                                            }
                                                            break;

                                                        }
                                                    }
                                                    
                                                }
                                                else if(GetSameKindNeighbors(es).Count > 2)
                                                {
                                                    foreach (EndBubbleSprite ses in GetSameKindNeighbors(es))
                                                    {
                                                        if (!sameKindNeighbors.Contains(ses))
                                                        {
                                                            sameKindNeighbors.Add(ses);
                                                        }
                                                    }
                                                    break;
                                                }
                                                
                                            }
                                        }


                                        // Three or more gathered bubbles pop: each one still in
                                        // the grid is marked WillFall with effect set, added to
                                        // RemoveList and cleared. Fewer is a miss: Combo is set to
                                        // -1, so the next pop raises it to 0, and all combo labels
                                        // hide.
                                        if (sameKindNeighbors.Count >= 3)
                                        {
                                            AudioManager.Current.PlaySoundEffect("BubbleDis_Sound", false);

                                            isCombo = true;
                                            StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                            for (int i = 0; i < sameKindNeighbors.Count; i++)
                                            {
                                                int tempGridX = sameKindNeighbors[i].newGridX;
                                                int tempGridY = sameKindNeighbors[i].gridY;
                                                if (ExsitBubble[tempGridX][tempGridY] != null)
                                                {
                                                    ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                    ExsitBubble[tempGridX][tempGridY].effect = true;
                                                    RemoveList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                    ExsitBubble[tempGridX][tempGridY] = null;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound", false);

                                            isCombo = false;
                                            StateManager.Shared.Set<int>("Combo", -1);
                                            comboLabel.Visible = false;
                                            comboNumLabel.Visible = false;
                                            comboScoreLabel.Visible = false;
                                        }

                                        // The unsupported-bubble check runs after a miss as well
                                        // as after a pop.
                                        fallKindNeighbors = CheckFallBobble();

                                        if (fallKindNeighbors != null)
                                        {
                                            for (int i = 0; i < fallKindNeighbors.Count; i++)
                                            {
                                                int tempGridX = fallKindNeighbors[i].newGridX;
                                                int tempGridY = fallKindNeighbors[i].gridY;

                                                if (ExsitBubble[tempGridX][tempGridY] != null)
                                                {
                                                    ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                    FallList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                    ExsitBubble[tempGridX][tempGridY] = null;
                                                }

                                            }
                                            totalFallCount = fallKindNeighbors.Count;
                                        }
                                        fire = false;

                                        // nextKind is re-rolled and breathBubbleList emptied
                                        // before BrethEffects is called with 6 and 0.05.
                                        nextKind = GetBubbleKind();
                                        breathBubbleList.Clear();
                                        BrethEffects(6, 0.05f);
                                    }else
                                    {

                                        // A plain hit places the bubble as in the Special case. It
                                        // then looks for an ElectricEffect neighbor of the placed
                                        // bubble; the first one found is stored in
                                        // collisionBubbleSprite and switches this shot to the
                                        // row-clearing path instead of color matching.
                                        MaskLayer.RemoveChild(checkBubble);
                                        CheckList.Clear();
                                        int type = Correctionbits(checkBubble.Position, collisionBubbleSprite.Position);
                                        if (!addFirstRow)
                                        {
                                            

                                            AddNewBubble(type);
                                        }

                                        if (drawLineOfSight)
                                        {
                                            SetLineOfSight(GetCurrentKindColor(playerSprite));
                                        }
                                        checkBubble = null;

                                        bool isElectric = false;
                                        foreach (EndBubbleSprite es in GetNeighbors(newBubble.newGridX, newBubble.gridY))
                                        {
                                            if (es != null)
                                            {
                                                if (es.kind == BubbleKind.ElectricEffect)
                                                {
                                                    isElectric = true;
                                                    collisionBubbleSprite = es;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!isElectric)
                                        {
                                            // The placed bubble's same-kind group decides between
                                            // a pop and a miss. If newBubble is null,
                                            // sameKindNeighbors keeps the list it already held.
                                            if (newBubble != null)
                                                sameKindNeighbors = GetSameKindNeighbors(newBubble);
                                            if (sameKindNeighbors != null)
                                            {
                                                if (sameKindNeighbors.Count >= 3)
                                                {
                                                    AudioManager.Current.PlaySoundEffect("BubbleDis_Sound", false);

                                                    isCombo = true;
                                                    StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                                    for (int i = 0; i < sameKindNeighbors.Count; i++)
                                                    {
                                                        int tempGridX = sameKindNeighbors[i].newGridX;
                                                        int tempGridY = sameKindNeighbors[i].gridY;
                                                        if (ExsitBubble[tempGridX][tempGridY] != null)
                                                        {
                                                            ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                            ExsitBubble[tempGridX][tempGridY].effect = true;
                                                            RemoveList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                            ExsitBubble[tempGridX][tempGridY] = null;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound", false);

                                                    isCombo = false;
                                                    StateManager.Shared.Set<int>("Combo", -1);
                                                    comboNumLabel.Visible = false;
                                                    comboLabel.Visible = false;
                                                    comboScoreLabel.Visible = false;
                                                }
                                                fallKindNeighbors = CheckFallBobble();

                                                if (fallKindNeighbors != null)
                                                {
                                                    for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                    {
                                                        int tempGridX = fallKindNeighbors[i].newGridX;
                                                        int tempGridY = fallKindNeighbors[i].gridY;

                                                        if (ExsitBubble[tempGridX][tempGridY] != null)
                                                        {
                                                            ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                            FallList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                            ExsitBubble[tempGridX][tempGridY] = null;
                                                        }

                                                    }
                                                    totalFallCount = fallKindNeighbors.Count;
                                                }

                                                // On this branch, nextKind and the breath effect are
                                                // refreshed only when no ElectricEffect neighbor was
                                                // found.
                                                nextKind = GetBubbleKind();
                                                breathBubbleList.Clear();
                                                BrethEffects(6, 0.05f);
                                            }
                                        }
                                        else
                                        {
                                            
                                            // Touching an ElectricEffect bubble draws the same
                                            // bolts as striking one directly, along that bubble's
                                            // row. Here the cleared bubbles only get effect set
                                            // before going to RemoveList; their state is not
                                            // changed.
                                            AudioManager.Current.PlaySoundEffect("Ele_Sound", false);
                                            for (int i = 0; i < electric.Length; i++)
                                            {
                                                ElectricFlow test = electric[i].AddFlow(TimeSpan.FromSeconds(0.2f));
                                                Vector2 p1 = new Vector2(10, collisionBubbleSprite.Position.Y + BubbleLayer.Position.Y - 10 + (20 * i));
                                                int n = 12;
                                                for (int j = 0; j < n; j++)
                                                {
                                                    float offsetX = ((n - 1f) / 2f - Math.Abs(j - (n - 1f) / 2f)) * 10;
                                                    test.AddNode(p1, offsetX, 1f);
                                                    p1.X += 48;
                                                    p1.Y += 0;
                                                }
                                            }

                                            //電泡
                                            int gx = collisionBubbleSprite.newGridX;
                                            for (int i = 0; i < GRID_X_SIZE; i++)
                                            {

                                                if (ExsitBubble[gx][i] != null)
                                                {
                                                    ExsitBubble[gx][i].effect = true;
                                                    RemoveList.Add(ExsitBubble[gx][i]);
                                                    ExsitBubble[gx][i] = null;
                                                }
                                            }

                                            // Unsupported bubbles after the row clear are moved to
                                            // FallList, and totalFallCount records how many were
                                            // found.
                                            fallKindNeighbors = CheckFallBobble();

                                            if (fallKindNeighbors != null)
                                            {

                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    int tempGridX = fallKindNeighbors[i].newGridX;
                                                    int tempGridY = fallKindNeighbors[i].gridY;

                                                    if (ExsitBubble[tempGridX][tempGridY] != null)
                                                    {
                                                        ExsitBubble[tempGridX][tempGridY].state = BubbleState.WillFall;
                                                        FallList.Add(ExsitBubble[tempGridX][tempGridY]);
                                                        ExsitBubble[tempGridX][tempGridY] = null;
                                                    }

                                                }
                                               totalFallCount = fallKindNeighbors.Count;
                                            }
                                            // Starting the electric timer makes the bolts clear
                                            // themselves 0.5 s later, at the top of Update.
                                            electricEffectStart = true;

                                        }

                                        fire = false;
                                    }

                                    // Both flags reset after every resolved hit that did not
                                    // return early. The next fired shot then builds a fresh
                                    // checkBubble, and AddNewBubble can run again.
                                    setAngle = false;
                                    addFirstRow = false;
                                }
                            }

                            // These run on every Playing frame after any hit handling, so bubbles
                            // added to RemoveList or FallList this frame start animating at once.
                            RemoveDisBubble(elapsedTime);
                            CheckGameOver();
                            PlayLineEffect();

                        }
                        break;
                    case GameState.GameOver:
                        {
                            // The game-over setup runs once. Rows are scanned from the bottom, and
                            // each bubble whose screen Y (its position plus the layer's Y) is at
                            // least 60 joins FallList. The first bubble found above 60 ends both
                            // loops. SetData runs after the scan.
                            if (setGameOverEffect)
                            {
                                setGameOverEffect = false;
                                bool isNormal = false;
                                for (int i = GRID_Y_SIZE - 1; i >= 0; i--)
                                {
                                    for (int j = 0; j < GRID_X_SIZE; j++)
                                    {
                                        if (ExsitBubble[i][j] != null)
                                        {
                                            if (ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y >=60)
                                                FallList.Add(ExsitBubble[i][j]);
                                            else if(ExsitBubble[i][j].Position.Y + BubbleLayer.Position.Y < 60)
                                            {
                                                isNormal = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (isNormal)
                                        break;
                            }
                                SetData();
                            }
                            // RemoveFallBubble animates the falling bubbles each frame. Once
                            // FallList is empty, navigation to the game-over screen starts with
                            // the arguments false and 2.
                            RemoveFallBubble(elapsedTime);

                            if (FallList.Count == 0)
                                Navigate(new GameOverScreen(false, 2));
                        }
                        break;
                }

                // When lastUpdate is true the score label has caught up. Each frame then reads
                // Score into lastScore and, if the label differs, starts a roll in this same
                // frame. lastScore is not refreshed during a roll, so points scored mid-roll
                // appear after the earlier target is reached.
                if (lastUpdate)
                {
                    lastScore = StateManager.Shared.Get<int>("Score");
                    if (Convert.ToInt32(yourScoreLabel.Text) != lastScore)
                    {
                        lastUpdate = false;
                    }
                }

                
                if (!lastUpdate)
                {
                    // The label text is parsed with Convert.ToInt32 every frame, so it must always
                    // hold an integer.
                    int tempscore = Convert.ToInt32(yourScoreLabel.Text);

                    // Upward rolls step a fifth of the gap, or 1 when the gap is under 5. Example:
                    // label 100 with target 200 goes to 120, then 136, then 148. getScorePass
                    // gains a fifth of the gap left after the step, at least 1, so the first step
                    // adds 16.
                    if (tempscore < lastScore)
                    {
                        if ((float)(lastScore - (float)tempscore) / 5 < 1)
                            tempscore += 1;
                        else
                            tempscore += (lastScore - tempscore) / 5;
                        getScorePass += (lastScore - tempscore) / 5 < 1?1: (lastScore - tempscore) / 5;
                        yourScoreLabel.Text = (tempscore).ToString();
                        // The origin is reset after each change to half the width and the full
                        // height, keeping the number anchored as its width changes.
                        yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height);
                    }
                    else if (tempscore > lastScore)
                    {
                        // Downward rolls step a fifth of the gap, or 1 when the gap is under 5.
                        // Example: label 210 with target 200 goes to 208, then 207, and after the
                        // gap reaches 5 it steps 1 per frame.
                        if ((float)(tempscore - (float)lastScore) / 5 < 1 && (float)(tempscore - (float)lastScore) / 5 != 0)
                            tempscore -= 1;
                        else
                            tempscore -= (tempscore - lastScore) / 5;
                        yourScoreLabel.Text = (tempscore).ToString();
                        yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height);
                    }
                    // Reaching the target sets lastUpdate again, so the next frame reads Score
                    // afresh.
                    if ((tempscore) == lastScore)    //update標記
                    {
                        lastUpdate = true;
                    }
                }


                // The money label only counts up toward GetMoney, by a fifth of the gap per frame
                // or by 1 when the gap is under 5. Example: label 0 with GetMoney 12 goes to 2,
                // then 4, then 5. When the label is at or above GetMoney, nothing changes.
                int tempMoney = Convert.ToInt32(moneyLabel.Text);

                if (tempMoney < StateManager.Shared.Get<int>("GetMoney"))
                {


                    if ((float)(StateManager.Shared.Get<int>("GetMoney") - (float)tempMoney ) / 5 < 1 )
                            tempMoney += 1;
                        else
                        tempMoney += (StateManager.Shared.Get<int>("GetMoney")- tempMoney) / 5;
                    moneyLabel.Text = (tempMoney).ToString();


                    // The money label keeps its origin at the center of its current size, so its
                    // center stays fixed as the digits change.
                    moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);
                }

                (this.Context as BubbleGame).variableBank.layerPositionY = BubbleLayer.Position.Y;
                    
            
            }
            // base.Update runs whether or not the screen is enabled. It is skipped only on frames
            // where the Money or Air branch returned early.
            base.Update(elapsedTime, totalTime);
        }
    }
}
