/*
 * Runs the per-frame effects and the start-up grid for the endless bubble screen, as one part of
 * the EndlessGameScreen partial class. Most methods are meant to be called once per update. They
 * move scale, opacity or position by a fixed step per call and use boolean fields (addScale,
 * addScaleEffect, reduseOp, changeTexture and the handoff flags) to remember their phase between
 * calls, so their speed is per frame rather than per second. AddBubbleEffect hands the waiting
 * next bubble to the launcher once its effect ends, and SetLineOfSight rebuilds the aim line as
 * nodes that can turn back at one side wall and stop at the first bubble. ChangeBackground drives
 * VisibleBack, ChangeTexture and ChangeDownTexture to fade-swap background sets once getScorePass
 * reaches 50000, and HandEndlessBubble fills the ExsitBubble grid, repairs it and places the
 * sprites on BubbleLayer.
 */
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI.Control;
using Bubble.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;

namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// Hands the waiting nextSprite over to the launcher in steps spread over repeated calls.
        /// The first call of a cycle (hasPlayOnce false) adjusts the two character styles and
        /// starts nextSprite's effect once. Every call then checks whether that effect has ended or
        /// the sprite is back in Normal state, and only then builds playerSprite, resets the cycle
        /// flags and clears nextSprite. nextSprite must be non-null on each call because it is read
        /// before any check, so after a handoff a new one has to be assigned before calling again.
        /// </summary>
        private void AddBubbleEffect()
        {
            // addBubble is raised here and lowered again at the handoff, so it stays true while a
            // handoff is pending.
            if (!addBubble)
            {
                addBubble = true;
            }
            if (!playAddEffect)
            {
                playAddEffect = true;
            }
            // hasPlayOnce limits the style change and the effect start to the first call of each
            // cycle; it is cleared at the handoff so the next bubble repeats them.
            if (!hasPlayOnce)
            {
                hasPlayOnce = true;
                // Styles other than Dangious, Normal and Serious fall back to Normal, Dangious
                // moves to Serious, and Normal and Serious are left as they are. The hand and the
                // character always get the same style.
                if (this.roundySprite.nowStyle != RoundySprite.roundyStyle.Dangious && this.roundySprite.nowStyle != RoundySprite.roundyStyle.Normal && this.roundySprite.nowStyle != RoundySprite.roundyStyle.Serious)
                {
                    this.handSprite.ChangeStyle(RoundySprite.roundyStyle.Normal);
                    this.roundySprite.ChangeStyle(RoundySprite.roundyStyle.Normal);
                }
                else
                {
                    if (this.roundySprite.nowStyle == RoundySprite.roundyStyle.Dangious && this.roundySprite.nowStyle != RoundySprite.roundyStyle.Normal && this.roundySprite.nowStyle != RoundySprite.roundyStyle.Serious)
                    {
                        this.handSprite.ChangeStyle(RoundySprite.roundyStyle.Serious);
                        this.roundySprite.ChangeStyle(RoundySprite.roundyStyle.Serious);
                    }
                }
                // The effect is started only when nextSprite has not already finished one and is
                // not already in Effect state, and hasPlayedEffect keeps ChangeState(Effect) to at
                // most once per cycle.
                if (!nextSprite.effectPlayOver && nextSprite.state != BubbleState.Effect)
                {
                    this.handSprite.ChangePlayEffect();
                    this.roundySprite.ChangePlayEffect();
                    if (!hasPlayedEffect)
                    {
                        hasPlayedEffect = true;
                        nextSprite.ChangeState(BubbleState.Effect);
                    }
                }
            }
            if (playAddEffect)
            {
                // Either signal ends the wait: the effect reporting that it is over, or the sprite
                // already being in Normal state.
                if (nextSprite.effectPlayOver || nextSprite.state == BubbleState.Normal)
                {
                    // The launched bubble is a new sprite of the same kind with grid position -1,
                    // -1, since it is not in the grid yet; nextSprite itself is removed from
                    // MaskLayer rather than reused.
                    playerSprite = new BubbleSprite(this.contentManager, this.nextSprite.kind, -1, -1);
                    this.MaskLayer.RemoveChild(nextSprite);
                    this.addFirstRow = false;
                    // Copies the current aim angle so the new bubble starts in the direction the
                    // aim line shows.
                    playerSprite.MoveAngle = angle;
                    this.MaskLayer.AddChild(playerSprite);
                    // Resetting the four cycle flags and hasCheckThirdPos here lets the next call
                    // with a new nextSprite start a fresh cycle from the top.
                    hasPlayedEffect = false;
                    playAddEffect = false;
                    addBubble = false;
                    hasPlayOnce = false;
                    this.hasCheckThirdPos = false;
                    this.batterSprite.fire = false;
                    // Tints batterSprite to match the launched kind. Special shares Purple's
                    // color, Dark and any unlisted kind use white, and Bomb uses black.
                    switch (nextSprite.kind)
                    {
                        case BubbleKind.LightBlue:
                            this.batterSprite.ChangeColor(new Color(0, 227, 227));
                            break;
                        case BubbleKind.Blue:
                            this.batterSprite.ChangeColor(new Color(0, 172, 255));
                            break;
                        case BubbleKind.Red:
                            this.batterSprite.ChangeColor(new Color(213, 0, 0));
                            break;
                        case BubbleKind.LightRed:
                            this.batterSprite.ChangeColor(new Color(237, 8, 219));
                            break;
                        case BubbleKind.Orange:
                            this.batterSprite.ChangeColor(new Color(226, 160, 0));
                            break;
                        case BubbleKind.Purple:
                            this.batterSprite.ChangeColor(new Color(178, 23, 232));
                            break;
                        case BubbleKind.Yellow:
                            this.batterSprite.ChangeColor(new Color(246, 232, 0));
                            break;
                        case BubbleKind.Green:
                            this.batterSprite.ChangeColor(new Color(7, 207, 1));
                            break;
                        case BubbleKind.Dark:
                            this.batterSprite.ChangeColor(Color.White);
                            break;
                        case BubbleKind.Special:
                            this.batterSprite.ChangeColor(new Color(178, 23, 232));
                            break;
                        case BubbleKind.Bomb:
                            this.batterSprite.ChangeColor(Color.Black);
                            break;
                        default:
                            this.batterSprite.ChangeColor(Color.White);
                            break;
                    }
                    // Cleared last because the switch above still reads nextSprite.kind.
                    this.nextSprite = null;
                }
            }
        }
        /// <summary>
        /// Runs the Ready/Go pulse one step per call. The scale grows by 0.05 while addScale is set
        /// and the scale is at most 1.2, then shrinks by 0.05 down to 0.9, then holds. The grow
        /// step can pass 1.2 by up to one step before the check below flips the direction. Nothing
        /// here resets addScale or stayTime, so the pulse plays once unless they are reset
        /// elsewhere.
        /// </summary>
        private void PlayReadyGoEffect(TimeSpan time) 
        {
            if(ReadyGo.Scale <= 1.2f && addScale)
            {
                ReadyGo.Scale += 0.05f;
            }
            else if (ReadyGo.Scale > 0.9f && !addScale)
            {
                ReadyGo.Scale -= 0.05f;
            }

            if (ReadyGo.Scale >= 1.2f)
            {
                addScale = false;
            }

            // The shrink can go below 0.9 by less than one step, so the scale is snapped back to
            // 0.9 before the hold starts.
            if (ReadyGo.Scale <= 0.9f && !addScale)
            {
                ReadyGo.Scale = 0.9f;
                // TimeSpan.Milliseconds is only the milliseconds part (0 to 999) of the frame
                // time, here turned into seconds. With 16 ms frames each call adds 0.016, so the
                // label hides after about 32 held frames.
                this.stayTime += time.Milliseconds * 0.001f;

                if (stayTime > 0.5f)
                {
                    ReadyGo.Visible = false;
                }
            }
        }
        private void MakeRoundyCry()
        {
            roundySprite.ChangeStyle(RoundySprite.roundyStyle.Cry);
        }
        /// <summary>
        /// Animates the combo labels while comboLabel is visible. All three labels scale by 0.1 per
        /// call up to 1.4, shrink back past 1.1 and are then snapped to exactly 1. Only after that
        /// does comboLabel drift upward 0.8 pixels per call for 40 pixels, with the number label
        /// following, before both are hidden.
        /// </summary>
        private void PlayeComboEffect(TimeSpan controlTime)
        {
            if (comboLabel.Visible)
            {
                // comboLabel's scale drives the phase, and the number and score labels are stepped
                // with it so all three stay the same size.
                if (comboLabel.Scale < 1.4f && addScaleEffect)
                {
                    this.comboLabel.Scale += 0.1f;
                    this.comboNumLabel.Scale += 0.1f;
                    this.comboScoreLabel.Scale += 0.1f;
                }
                else
                {
                    // The 1.4 check sits in the else branch, so the direction flips on the call
                    // after the grow step crosses it.
                    if (comboLabel.Scale >= 1.4f)
                    {
                        addScaleEffect = false;
                    }
                    if (comboLabel.Scale > 1.1f && !addScaleEffect)
                    {
                        this.comboLabel.Scale -= 0.1f;
                        this.comboNumLabel.Scale -= 0.1f;
                        this.comboScoreLabel.Scale -= 0.1f;
                    }
                    else
                    {
                        // Snapping to exactly 1f lets the float equality test below succeed. From
                        // 1.4 the shrink goes roughly 1.3, 1.2, 1.1 and then lands here.
                        this.comboLabel.Scale = 1f;
                        this.comboNumLabel.Scale = 1f;
                        this.comboScoreLabel.Scale = 1f;
                    }
                }

                if (!addScaleEffect && comboLabel.Scale == 1f)
                {
                    // firstSet records the drift target once per animation: 40 pixels above where
                    // the label sat when its scale settled. It is set back to true when the drift
                    // ends, so the next combo records a new target.
                    if(firstSet)
                    {
                        this.firstSet = false;
                        this.comboPosY = comboLabel.Position.Y - 40;
                    }

                    // Stops when one more 0.8-pixel step would reach the target, so a 40-pixel
                    // drift takes about 50 calls.
                    if (this.comboLabel.Position.Y - 0.8 <= comboPosY)
                    {
                        this.comboLabel.Visible = false;
                        this.comboNumLabel.Visible = false;
                        this.comboPosY = 0;
                        this.firstSet = true;
                    }
                    else
                    {
                        this.comboLabel.Position = new Vector2(comboLabel.Position.X, comboLabel.Position.Y - 0.8f);
                        // The number label stays on the same line, offset from the combo label by
                        // half its width plus 40 pixels.
                        this.comboNumLabel.Position = comboLabel.Position + new Vector2(comboLabel.Width / 2 + 40, 0);
                    }
                    // Called after the hide step, so the score label disappears on the same call
                    // as the other two.
                    CheckComboScoreLabel(controlTime);
                }
            }
        }
        /// <summary>
        /// While comboLabel is shown, keeps comboScoreLabel 40 pixels right of it and 5 pixels
        /// below its bottom edge; otherwise hides it.
        /// </summary>
        private void CheckComboScoreLabel(TimeSpan time)
        {
            if(comboLabel.Visible)
            {
                this.comboScoreLabel.Position = comboLabel.Position + new Vector2(40, comboLabel.Height + 5);
            }
            else
            {
                this.comboScoreLabel.Visible = false;
            }
        }

        /// <summary>
        /// Makes linelabel[1] blink while playLineEffect is set, moving its opacity by 0.03 per
        /// call between 0 and 1. With reduseOp true the label fades out, and with it false it fades
        /// in; one full fade takes about 34 calls. When the flag is off the label is hidden and its
        /// opacity restored to 1, so the next blink starts from full.
        /// </summary>
        private void PlayLineEffect()
        {
            if (playLineEffect)
            {
                if (!linelabel[1].Visible)
                {
                    // Showing the label starts a fade-out, because its opacity starts at 1.
                    reduseOp = true;
                    linelabel[1].Visible = true;
                    linelabel[1].Opacity = 1f;
                }
                if (linelabel[1].Visible)
                {
                    if (linelabel[1].Opacity <= 1 && reduseOp)
                    {
                        linelabel[1].Opacity -= 0.03f;
                    }
                    if (linelabel[1].Opacity >= 0 && !reduseOp)
                    {
                        linelabel[1].Opacity += 0.03f;
                    }
                    // Clamps the overshoot below 0 (and, in the next block, above 1) and flips the
                    // direction, which produces the blink.
                    if (linelabel[1].Opacity <= 0 && reduseOp)
                    {
                        linelabel[1].Opacity = 0;
                        reduseOp = false;
                    }
                    if (linelabel[1].Opacity >= 1 && !reduseOp)
                    {
                        linelabel[1].Opacity = 1;
                        reduseOp = true;
                    }
                }
            }
            else
            {
                linelabel[1].Visible = false;
                linelabel[1].Opacity = 1;
            }
        }
        /// <summary>
        /// Rebuilds the aim line as a single ElectricFlow of nodes spaced bubbleWidth (30) pixels
        /// apart, starting from the launcher point (245, 670) along angle. The line stops at the
        /// first point that comes within Radius * 2 + 10 of a grid bubble or reaches y &lt;= 75. If
        /// it reaches a side wall first, a node is placed on the wall and a second section
        /// continues from that node, mirrored in x. Every node gets thisColor.
        /// </summary>
        private void SetLineOfSight(Color thisColor)
        {
            // Old flows and the old bubble list are cleared first, so the line reflects only the
            // current grid.
            this.lineEle.ClearFlows();
            this.lineCheckList.Clear();
            ElectricFlow ele = this.lineEle.AddFlow(TimeSpan.FromSeconds(0.2));

            float maxY = 0;

            // Every occupied cell is collected into lineCheckList, so each candidate node below is
            // tested against all bubbles.
            for (int i = GRID_Y_SIZE - 1; i >= 0; i--)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if(ExsitBubble[i][j] != null)
                    {
                        this.lineCheckList.Add(ExsitBubble[i][j]);
                        if(ExsitBubble[i][j].Position.Y > maxY)
                        {
                            maxY = ExsitBubble[i][j].Position.Y;
                        }
                    }
                }
            }

            // endAddFlow is set when a node hits a bubble. It is not cleared between the sections,
            // so a hit in the first section also stops the second one before it adds a node.
            this.endAddFlow = false;
            int bubbleWidth = 30;
            int offsetLine = 10;

            //第一区间
            if (Math.Sin(angle) > 0 && Math.Cos(angle) > 0)
            {
                // First section, for sin and cos both positive: the point moves left and up. The
                // loop bound is the number of 30-pixel steps the horizontal distance to the left
                // wall allows. Steps 0 to 2 are skipped, so the line starts 120 pixels from the
                // launcher. At angle pi/3 the first node is (245 - 120 * 0.5, 670 - 120 * 0.866) =
                // (185, about 566).
                for (int i = 0; i < (245f - bubbleWidth / 2 - offsetDis) / (bubbleWidth * Math.Cos(angle)); i++)
                {
                    if(i > 2)
                    {
                        Vector2 thisPos = new Vector2(245f, 670f) - new Vector2(bubbleWidth * (i + 1) * (float)Math.Cos(angle), bubbleWidth * (i + 1) * (float)Math.Sin(angle));

                        // y = 75 is the top limit of the line.
                        if (thisPos.Y <= 75)
                        {
                            break;
                        }

                        foreach (EndBubbleSprite sprite in this.lineCheckList)
                        {
                            // Sprite positions are relative to BubbleLayer, so the layer's
                            // vertical offset is added before measuring the distance to the node.
                            if (Vector2.Distance(new Vector2(0, this.BubbleLayer.Position.Y) + sprite.Position, thisPos) <= Radius * 2 + offsetLine)
                            {
                                this.endAddFlow = true;
                                break;
                            }
                        }

                        if (this.endAddFlow)
                        {
                            break;
                        }
                        // Past the left wall, the node is replaced by the point where the ray
                        // meets x = bubbleWidth / 2 + offsetDis. The horizontal run 245 - 15 -
                        // offsetDis times tan(angle) gives how far the ray has risen by then.
                        if (thisPos.X < bubbleWidth / 2 + offsetDis)
                        {
                            ele.AddNode(new Vector2(bubbleWidth / 2 + offsetDis, 670f - (245f - bubbleWidth / 2 - offsetDis) * (float)Math.Tan(angle)), 0, 0);
                            break;
                        }
                        ele.AddNode(thisPos, 0, 0);
                        ele.SetColor(thisColor);
                    }
                }
                //第二区间
                if (ele.ElectricNodes.Count > 0)
                {
                    // The second section starts from the last node, which is the wall point when
                    // the wall was reached, and moves right and up with the same step, mirrored in
                    // x. Its bound allows steps across a width of 480 minus one bubble and two
                    // offsets.
                    Vector2 secondPos = ele.ElectricNodes[ele.ElectricNodes.Count - 1].Position;
                    for (int i = 0; i < (480 - bubbleWidth - offset * 2f) / (bubbleWidth * Math.Cos(angle)); i++)
                    {
                        Vector2 thisPos = secondPos - new Vector2(-bubbleWidth * (i + 1) * (float)Math.Cos(angle), bubbleWidth * (i + 1) * (float)Math.Sin(angle));

                        if (thisPos.Y <= 75)
                        {
                            break;
                        }

                        foreach (EndBubbleSprite sprite in this.lineCheckList)
                        {
                            if (Vector2.Distance(new Vector2(0, this.BubbleLayer.Position.Y) + sprite.Position, thisPos) <= Radius * 2 + offsetLine)
                            {
                                this.endAddFlow = true;
                                break;
                            }
                        }

                        if (this.endAddFlow)
                        {
                            break;
                        }
                        ele.AddNode(thisPos, 0, 0);
                        ele.SetColor(thisColor);
                    }
                }

            }
            else if (Math.Sin(angle) > 0 && Math.Cos(angle) < 0)
            {
                // Second case, sin positive and cos negative: the same walk toward the right wall,
                // whose horizontal distance from x = 245 is 235 minus half a bubble and offsetDis.
                for (int i = 0; i < (235 - bubbleWidth / 2 - offsetDis) / (bubbleWidth * Math.Abs(Math.Cos(angle))); i++)
                {
                    if(i > 2)
                    {
                        Vector2 thisPos = new Vector2(245f, 670f) + new Vector2(bubbleWidth * (i + 1) * (float)Math.Abs(Math.Cos(angle)), -bubbleWidth * (i + 1) * (float)Math.Sin(angle));

                        if (thisPos.Y <= 75)
                        {
                            break;
                        }

                        foreach (EndBubbleSprite sprite in this.lineCheckList)
                        {
                            if (Vector2.Distance(new Vector2(0, this.BubbleLayer.Position.Y) + sprite.Position, thisPos) <= Radius * 2 + offsetLine)
                            {
                                this.endAddFlow = true;
                                break;
                            }
                        }

                        if (this.endAddFlow)
                        {
                            break;
                        }
                        if (thisPos.X > 480 - bubbleWidth / 2 - offsetDis)
                        {
                            // tan(angle) is negative here, so adding the scaled run moves the wall
                            // point up from y = 670.
                            ele.AddNode(new Vector2(480 - bubbleWidth / 2 - offsetDis, 670f + (235 - bubbleWidth / 2 - offsetDis) * (float)Math.Tan(angle)), 0, 0);
                            break;
                        }
                        ele.AddNode(thisPos, 0, 0);
                        ele.SetColor(thisColor);
                    }
                }
                //第二区间
                if (ele.ElectricNodes.Count > 0)
                {
                    // From the right-wall point, the second section mirrors back toward the left.
                    Vector2 secondPos = ele.ElectricNodes[ele.ElectricNodes.Count - 1].Position;
                    for (int i = 0; i < (480 - bubbleWidth - offset * 2f) / (bubbleWidth * Math.Abs(Math.Cos(angle))); i++)
                    {
                        Vector2 thisPos = secondPos + new Vector2(-bubbleWidth * (i + 1) * (float)Math.Abs(Math.Cos(angle)), -bubbleWidth * (i + 1) * (float)Math.Sin(angle));

                        if (thisPos.Y <= 75)
                        {
                            break;
                        }
                        foreach (EndBubbleSprite sprite in this.lineCheckList)
                        {
                            if (Vector2.Distance(new Vector2(0, this.BubbleLayer.Position.Y) + sprite.Position, thisPos) <= Radius * 2 + offsetLine)
                            {
                                this.endAddFlow = true;
                                break;
                            }
                        }

                        if (this.endAddFlow)
                        {
                            break;
                        }
                        ele.AddNode(thisPos, 0, 0);
                        ele.SetColor(thisColor);
                    }
                }

            }
            else
            {
                // All other angles (sin not positive, or cos zero) fall into this loop, bounded by
                // 670 / 30, about 22 steps, with the same skip of the first three steps.
                for (int i = 0; i < 670f / bubbleWidth; i++)
                {
                    if(i > 2)
                    {
                        Vector2 thisPos = new Vector2(245f, 670f) + new Vector2(0, -bubbleWidth);

                        if (thisPos.Y <= 75)
                        {
                            break;
                        }

                        foreach (EndBubbleSprite sprite in this.lineCheckList)
                        {
                            if (Vector2.Distance(new Vector2(0, this.BubbleLayer.Position.Y) + sprite.Position, thisPos) <= Radius * 2 + offset)
                            {
                                this.endAddFlow = true;
                                break;
                            }
                        }

                        if (this.endAddFlow)
                        {
                            break;
                        }
                        ele.AddNode(thisPos, 0, 0);
                        ele.SetColor(thisColor);
                    }
                }

            }

            // Marks the line as built once its nodes are in place.
            this.startEffectLineOfSight = true;
        }

        /// <summary>
        /// Swaps background sets in two phases across calls once getScorePass reaches 50000. With
        /// changeTexture false, it fades all three layers toward 0.5 and, on the call that reaches
        /// 0.5, advances indexBackground and loads the new set. With changeTexture true, it fades
        /// the layers back to 1, then resets getScorePass to 0 and preloads background_Down with
        /// the set after the current one. The fade-out takes about 50 calls and the fade-in about
        /// 100.
        /// </summary>
        private void ChangeBackground()
        {
            if (getScorePass >= 50000)
            {
                if (!this.changeTexture)
                {
                    if (VisibleBack(true))
                    {
                        // The assignment keeps the middle operand's old value, so each change
                        // advances by one (0 to 1, ... 4 to 5); once the compare sees 5 the value
                        // wraps to 0.
                        indexBackground = indexBackground++ < 5 ? indexBackground++ : 0;
                        this.changeTexture = true;
                        ChangeTexture(indexBackground);
                    }
                }
                else
                {
                    if (VisibleBack(false))
                    {
                        getScorePass = 0;
                        // The next index wraps to 0 at 5, so index 3 gives 4 and index 4 or 5
                        // gives 0. ChangeDownTexture maps that index through the same table as
                        // ChangeTexture.
                        background_Down.Image = ChangeDownTexture(indexBackground + 1 >= 5 ? 0 : indexBackground + 1);
                        this.changeTexture = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a background index to a texture label and loads only the first layer
        /// (bg_{label}_1). Indices 1 to 4 have their own labels, and any other value, including 0
        /// and 5, uses the default label. The table has to match ChangeTexture's, or
        /// background_Down will not show the same set as the next swap.
        /// </summary>
        private Texture2D ChangeDownTexture(int IndexBackground)
        {
            string texture = string.Empty;
            switch (IndexBackground)
            {
                case 1:
                    texture = "1";
                    break;
                case 2:
                    texture = "4";
                    break;
                case 3:
                    texture = "3";
                    break;
                case 4:
                    texture = "2";
                    break;
                default:
                    texture = "5";
                    break;
            }
            return contentManager.Load<Texture2D>(string.Format(@"Textures\Background\bg_{0}_1", texture));
        }

        /// <summary>
        /// Loads layers _1, _2 and _3 of the set for IndexBackground into background, backgroundUp
        /// and maskBg, using the same index-to-label table as ChangeDownTexture.
        /// </summary>
        private void ChangeTexture(int IndexBackground)
        {
            string texture = string.Empty;
            switch (IndexBackground)
            {
                case 1:
                    texture = "1";
                    break;
                case 2:
                    texture = "4";
                    break;
                case 3:
                    texture = "3";
                    break;
                case 4:
                    texture = "2";
                    break;
                default:
                    texture = "5";
                    break;
            }
            background.Image = contentManager.Load<Texture2D>(string.Format(@"Textures\Background\bg_{0}_1", texture));
            backgroundUp.Image = contentManager.Load<Texture2D>(string.Format(@"Textures\Background\bg_{0}_2", texture));
            maskBg.Image = contentManager.Load<Texture2D>(string.Format(@"Textures\Background\bg_{0}_3", texture));
        }

        /// <summary>
        /// Runs one fade step for the three background layers, with background's opacity as the
        /// value the other two copy. With unvisible true it lowers opacity by 0.01 toward a floor
        /// of 0.5; otherwise it raises it by 0.005 toward 1. It returns true only on the call that
        /// clamps to the target, so callers treat true as the end of the phase; from 1.0, the
        /// fade-out returns true on the 50th call.
        /// </summary>
        private bool VisibleBack(bool unvisible)
        {
            if (unvisible)
            {
                // The check looks one step ahead, so the opacity is clamped to exactly 0.5 instead
                // of dipping below it.
                if (background.Opacity - 0.01f <= 0.5f)
                {
                    background.Opacity = 0.5f;
                    backgroundUp.Opacity = background.Opacity;
                    maskBg.Opacity = background.Opacity;
                    return true;
                }
                background.Opacity -= 0.01f;
                backgroundUp.Opacity = background.Opacity;
                maskBg.Opacity = background.Opacity;
                return false;
            }
            else
            {
                if (background.Opacity + 0.005f >= 1)
                {
                    background.Opacity = 1f;
                    backgroundUp.Opacity = background.Opacity;
                    maskBg.Opacity = background.Opacity;
                    return true;
                }
                background.Opacity += 0.005f;
                backgroundUp.Opacity = background.Opacity;
                maskBg.Opacity = background.Opacity;
                return false;
            }
        }
        /// <summary>
        /// Builds the starting endless grid. It allocates the rows, picks bubbleTypeCount colors,
        /// fills EndLessMaxRow - 10 staggered rows from random rolls, and repairs the bubbles
        /// reported by CheckFallBobble until that list is empty. It then replaces wood that no
        /// longer passes CheckWoodHand, positions each sprite and adds it to BubbleLayer. The first
        /// grid index is the row and the second the column; for listed bubbles, the code reads
        /// newGridX as the row and gridY as the column.
        /// </summary>
        private void HandEndlessBubble()
        {
            //刷新最大行数 
            int MaxRow = StateManager.Shared.Get<int>("EndLessMaxRow");
            // Each row gets a fresh array, so any sprites held in those rows before are dropped
            // from the grid.
            for (int i = 0; i < MaxRow; i++)
            {
                this.ExsitBubble[i] = new EndBubbleSprite[GRID_X_SIZE];
            }

            //处理气泡类型
            Random ran = RandomManager.Current;
            int countTime = 0;
            int bubbleTypeCount = StateManager.Shared.Get<int>("BubbleTypeColor");
            int EndLessMaxRow = StateManager.Shared.Get<int>("EndLessMaxRow");
            int ProbabilitySameBubble = StateManager.Shared.Get<int>("ProbabilitySameBubble");
            int ProbabilityNoBubble = StateManager.Shared.Get<int>("ProbabilityNoBubble");
            int OneLineHandWood = StateManager.Shared.Get<int>("OneLineHandWoodMaxNum");
            int OneLineEleBubble = StateManager.Shared.Get<int>("ProbabilityElePro");
            int bubblePro = StateManager.Shared.Get<int>("ProbabilityBubblePro");
            int coin = StateManager.Shared.Get<int>("ProbabilityAirPro");
            int PowerOn = StateManager.Shared.Get<int>("ProbabilityCoinPro");
            int addBubblePro = StateManager.Shared.Get<int>("ProbabilityHandWood");
            // allKind is filled with the nine colored kinds. Each draw below removes the drawn
            // entry from allKind before the next draw, so the draws are without replacement.
            allKind.Add(BubbleKind.Dark);
            allKind.Add(BubbleKind.Orange);
            allKind.Add(BubbleKind.Blue);
            allKind.Add(BubbleKind.Red);
            allKind.Add(BubbleKind.LightBlue);
            allKind.Add(BubbleKind.LightRed);
            allKind.Add(BubbleKind.Purple);
            allKind.Add(BubbleKind.Yellow);
            allKind.Add(BubbleKind.Green);

            //随机选择气泡数量
            while (countTime < bubbleTypeCount)
            {
                BubbleKind kind = this.allKind[ran.Next(allKind.Count - 1)];
                chooseKind.Add(kind);
                this.allKind.Remove(kind);
                countTime++;
            }

            //开始游戏生成气泡
            noHandTime = 0;
            // Rows alternate between full and short: even rows hold GRID_X_SIZE cells and odd rows
            // one fewer, matching the 21-pixel shift of odd rows when the sprites are placed.
            for (int i = 0; i < EndLessMaxRow - 10; i++)
            {
                int maxCount = 0;
                if (i % 2 == 0)
                {
                    maxCount = GRID_X_SIZE;
                }
                else
                {
                    maxCount = GRID_X_SIZE - 1;
                }
                for (int j = 0; j < maxCount; j++)
                {
                    // First roll: a value below ProbabilityNoBubble (a percentage) leaves the cell
                    // empty and counts it in noHandTime.
                    int randomValueSameBubble = ran.Next(100);
                    bool createBubble = true;
                    if (randomValueSameBubble < ProbabilityNoBubble)
                    {
                        createBubble = false;
                        noHandTime++;
                    }

                    if (createBubble)
                    {
                        // Second roll, from 0 to 99: 0 to 89 (90%) gives a colored bubble, 90 an
                        // electric one, 91 wood, 92 to 96 (5%) Air, and 97 to 99 (3%) Money, since
                        // Next(100) never returns 100.
                        int randomValue = ran.Next(100);
                        //气泡生成
                        if (randomValue >= 0 && randomValue < 90)
                        {
                            // lastBubbleKind carries a color into the next cell. When it is set,
                            // the cell copies it and the carry is cleared, and the roll below
                            // decides whether this cell's color carries on. With
                            // ProbabilitySameBubble at 40, a Red cell followed by a roll of 25
                            // keeps Red, so the next colored cell is Red too. Any non-colored or
                            // empty cell clears the carry, and it is not reset between rows.
                            if (lastBubbleKind != BubbleKind.Null && lastBubbleKind != BubbleKind.ElectricEffect
                                && lastBubbleKind != BubbleKind.Bomb && lastBubbleKind != BubbleKind.Money
                                && lastBubbleKind != BubbleKind.Wood)
                            {
                                this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, lastBubbleKind, i, j);
                                int last = ran.Next(100);
                                lastBubbleKind = BubbleKind.Null;
                            }
                            else
                            {
                                this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, chooseKind[ran.Next(0, chooseKind.Count)], i, j);
                                lastBubbleKind = this.ExsitBubble[i][j].kind;
                            }
                            // A roll below ProbabilitySameBubble sets the carry to this cell's
                            // kind (it is already set when the color was freshly chosen); any
                            // other roll clears it.
                            int AddRandomBubble = ran.Next(100);
                            if (AddRandomBubble < ProbabilitySameBubble)
                            {
                                if (lastBubbleKind == BubbleKind.Null)
                                {
                                    lastBubbleKind = this.ExsitBubble[i][j].kind;
                                }
                            }
                            else
                            {
                                lastBubbleKind = BubbleKind.Null;
                            }
                        }
                        //电力生成
                        else if (randomValue >= 90 && randomValue < 91)
                        {
                            this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.ElectricEffect, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                        //木板生成
                        else if (randomValue >= 91 && randomValue < 92)
                        {
                            // Wood is placed only where CheckWoodHand allows it; otherwise the
                            // cell falls back to a random chosen color.
                            if (CheckWoodHand(i, j))
                                this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Wood, i, j);
                            else
                                this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, chooseKind[ran.Next(0, chooseKind.Count)], i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                        //打气筒生成
                        else if (randomValue >= 92 && randomValue < 97)
                        {
                            this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Air, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                        //金币生成
                        else if (randomValue >= 97 && randomValue <= 100)
                        {
                            this.ExsitBubble[i][j] = new EndBubbleSprite(contentManager, BubbleKind.Money, i, j);
                            lastBubbleKind = BubbleKind.Null;
                        }
                    }
                    else
                    {
                        lastBubbleKind = BubbleKind.Null;
                    }
                }
            }

            // Repair loop: it runs until CheckFallBobble returns an empty list. For each listed
            // bubble below row 0, it checks the cells above it: same column and one left for even
            // rows, same column and one right for odd rows. If one of them holds a bubble whose
            // position is not in the list, hasSet is raised and the list is recomputed.
            List<EndBubbleSprite> thisFallList = this.CheckFallBobble();
            bool hasSet = false;
            while (thisFallList.Count != 0)
            {
                for (int i = 0; i < thisFallList.Count; i++)
                {
                    if (thisFallList[i].newGridX >= 1)
                    {
                        if (thisFallList[i].newGridX % 2 == 0)
                        {
                            if ((ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY] != null && this.CheckInFallList(ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY], thisFallList))
                            || (thisFallList[i].gridY >= 1 && ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY - 1] != null && this.CheckInFallList(ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY - 1], thisFallList)))
                            {
                                hasSet = true;
                                break;
                            }
                        }
                        else
                        {
                            if ((ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY] != null && this.CheckInFallList(ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY], thisFallList))
                            || (thisFallList[i].gridY < GRID_X_SIZE - 1 && ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY + 1] != null && this.CheckInFallList(ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY + 1], thisFallList)))
                            {
                                hasSet = true;
                                break;
                            }
                        }
                    }
                }
                if (hasSet)
                {
                    thisFallList = this.CheckFallBobble();
                }
                else
                {
                    // Otherwise each listed bubble below row 0 is linked upward. In column 9 the
                    // bubble is deleted; elsewhere, a copy of its kind is placed in the cell
                    // directly above if that cell is empty. The list is then recomputed.
                    for (int i = 0; i < thisFallList.Count; i++)
                    {
                        if (thisFallList[i].newGridX >= 1)
                        {
                            if (thisFallList[i].gridY == 9)
                            {
                                ExsitBubble[thisFallList[i].newGridX][thisFallList[i].gridY] = null;
                            }
                            else
                            {
                                if (ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY] == null)
                                {
                                    ExsitBubble[thisFallList[i].newGridX - 1][thisFallList[i].gridY] = new EndBubbleSprite(contentManager, thisFallList[i].kind, thisFallList[i].gridX - 1, thisFallList[i].gridY);
                                }
                            }
                        }
                    }
                    thisFallList = this.CheckFallBobble();
                }
            }

            // Wood is checked again after the repairs, since added or removed bubbles can change
            // whether CheckWoodHand still holds; wood that fails becomes a random chosen color.
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null && ExsitBubble[i][j].kind == BubbleKind.Wood)
                    {
                        if (!CheckWoodHand(i, j))
                            ExsitBubble[i][j] = new EndBubbleSprite(contentManager, chooseKind[ran.Next(0, chooseKind.Count)], i, j);
                    }
                }
            }

            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                for (int j = 0; j < GRID_X_SIZE; j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        // Even rows start at x = 45 and odd rows at x = 66, both stepping 44 +
                        // offset per column, with rows 38 pixels apart. With offset 0, row 1
                        // column 2 lands at (66 + 88, 38) = (154, 38).
                        ExsitBubble[i][j].Position = i % 2 == 0 ? (new Vector2(45 + j * (44 + offset), i * 38)) : new Vector2(66 + j * (44 + offset), i * 38);
                        this.BubbleLayer.AddChild(ExsitBubble[i][j]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when a list entry has the same row (newGridX) and column (gridY) as
        /// bubble, and true otherwise, including for an empty list. It compares grid coordinates,
        /// not references, so a different sprite at a listed position counts as listed.
        /// </summary>
        private bool CheckInFallList(EndBubbleSprite bubble, List<EndBubbleSprite> FallList)
        {
            for(int i = 0;i < FallList.Count ; i++)
            {
                if(FallList[i].newGridX == bubble.newGridX && FallList[i].gridY == bubble.gridY)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
