/*
 * Advances one frame of a bubble-shooter level. While enabled, it ticks short-lived effects, then
 * branches on "GameState" in StateManager.Shared. Start waits for the help screen. Playing fills
 * the score bar, slides BubbleLayer down, keeps the loaded and preview bubbles usable, and
 * resolves a fired checkBubble against the ExsitBubble grid by queuing bubbles in RemoveList and
 * FallList. GameOver drains FallList before navigating, and WillOver opens a tips popup once.
 * Afterward the score, high-score and money labels ease toward their targets, tutorial sprites
 * animate, and board values are copied into the game's bubbleVar. One shot spans many frames,
 * carried by fields such as fire, setAngle and CheckList.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using Bubble.Class;
using Bubble.Effects;
using Bubble.Sprites;

namespace Bubble.Screens
{
    public partial class LevelGameScreen : GameScreenObj
    {
        /// <summary>
        /// Update this screen
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last cycle</param>
        /// <param name="totalTime">Total time</param>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Everything below is skipped while the screen is disabled, as it is after the
            // WillOver branch pops up its tips screen. Only base.Update at the end still runs
            // then.
            if (Enabled)
            {
                // A deactivation flag in variableBank is consumed here. It is cleared before the
                // pause handler runs, so the pause opens on one frame only, just as if the pause
                // button had been released.
                if ((Context as BubbleGame).variableBank.hasDeactivated)
                {
                    (Context as BubbleGame).variableBank.hasDeactivated = false;
                    PauseButton_Released(this, TouchEventArgs.Empty);
                }
                // The bomb branches below start this explosion sprite at frame (0,0). Once its
                // animation reaches frame (2,2) it is hidden and disabled here, which ends the
                // explosion.
                if (bombo_Sprite.Visible && bombo_Sprite.CurrentFrame == new Point(2, 2))
                {
                    bombo_Sprite.Visible = false;
                    bombo_Sprite.Enabled = false;
                }

                // electricEffectStart is raised by the electric-bubble hit further down. It lasts
                // about one second of accumulated frame time.
                if (electricEffectStart)
                {
                    // TimeSpan.Milliseconds is the millisecond component (0 to 999), scaled here
                    // to seconds. A 16 ms frame adds 0.016, so roughly 63 such frames reach the
                    // one-second limit.
                    eleEffectLastTime += elapsedTime.Milliseconds * .001f;
                    if (eleEffectLastTime >= 1)
                    {
                        // At one second every lightning flow is cleared and the timer and flag are
                        // reset. The update loop below still runs once on this frame, against the
                        // emptied flows.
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
                // lineEle carries the aiming-line lightning. It is updated only while
                // startEffectLineOfSight holds, and the level-win sequence clears both its flows
                // and this flag.
                if (startEffectLineOfSight)
                {
                    lineEle.Update(elapsedTime, totalTime);
                }
                // The "+N" coin label fades by 0.02 opacity and rises 0.8 pixels per frame.
                // Starting from full opacity, it disappears after about 50 frames.
                if (coinAddLabel.Visible)
                {
                    if (coinAddLabel.Opacity - .02 <= 0)
                    {
                        coinAddLabel.Visible = false;
                    }
                    else
                    {
                        coinAddLabel.Opacity -= .02f;
                        coinAddLabel.Position = new Vector2(coinAddLabel.Position.X, coinAddLabel.Position.Y - .8f);
                    }
                }
                // coinSprite is a fixed array of slots that the money-bubble hit fills. A slot is
                // freed here once its coin reports IsDie, so the money hit can reuse it.
                for (int i = 0; i < coinSprite.Length; i++)
                {
                    if (coinSprite[i] != null)
                    {
                        if (coinSprite[i].IsDie)
                        {
                            // counti counts the occupied slots, including the dying coin, so with
                            // three coins in flight the first to finish shows "+3". While the
                            // label is still fading, later coins neither restart it nor change its
                            // text.
                            int counti = 0;
                            foreach (CoinSprite cs in coinSprite)
                                if (cs != null)
                                    counti++;
                            if (!coinAddLabel.Visible)
                            {
                                coinAddLabel.Text = "+" + (counti).ToString();
                                coinAddLabel.Visible = true;
                                coinAddLabel.Opacity = 1f;
                                coinAddLabel.Position = moneyLabel.Position+new Vector2(30, -10);
                            }
                            // Each finished coin adds exactly one to the shared GetMoney value,
                            // which the money label further down reads. The coin is then detached
                            // from MaskLayer and its slot nulled.
                            StateManager.Shared.Set<int>("GetMoney",StateManager.Shared.Get<int>("GetMoney")+1);
                            MaskLayer.RemoveChild(coinSprite[i]);
                            coinSprite[i] = null;
                        }
                    }
                }

                // The game state lives in StateManager.Shared under "GameState", so code outside
                // this switch can move it between Start, Playing, GameOver and WillOver.
                switch (StateManager.Shared.Get<GameState>("GameState"))
                {
                    case GameState.Start:
                        // Play starts only once the ShowHelpScreen flag is false. The level-begin
                        // sound plays once, because the state moves to Playing in the same step.
                        if (!StateManager.Shared.Get<bool>("ShowHelpScreen"))
                        {
                            AudioManager.Current.PlaySoundEffect("LevelBegin_Sound");
                            StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                        }

                        break;

                    case GameState.Playing:
                        // While LevelUp is false this is normal play. Once it is raised, the else
                        // branch runs the win sequence instead, and the clean-up calls at the end
                        // of this case keep running in both.
                        if (!StateManager.Shared.Get<bool>("LevelUp"))
                        {
                            // The shootSprite overlay is shown only while ShootType equals 2 and
                            // hidden for any other value. Visible is written only when it actually
                            // changes.
                            if (StateManager.Shared.Get<int>("ShootType") == 2)
                            {
                                if (!shootSprite.Visible)
                                {
                                    shootSprite.Visible = true;
                                }
                            }
                            else
                            {
                                if (shootSprite.Visible)
                                {
                                    shootSprite.Visible = false;
                                }
                            }

                            // The bar is piecewise so that the star checkpoints land on fixed
                            // positions. A score ratio of 0.25 gives 0.25*4/3 = 1/3, a ratio of
                            // 0.625 gives 0.625*16/15 = 2/3, and the full score gives 1. Between
                            // checkpoints the bar follows the ratio times its segment factor. At
                            // or above totalBubbleScore it is pinned to 1.
                            if (StateManager.Shared.Get<int>("Score") <= totalBubbleScore / 4f)
                            {
                                bar.Proportion = (StateManager.Shared.Get<int>("Score") / totalBubbleScore) * 4f / 3f;
                            }
                            else if (StateManager.Shared.Get<int>("Score") <= (totalBubbleScore * 5f / 8f))
                            {
                                bar.Proportion = (StateManager.Shared.Get<int>("Score") / totalBubbleScore) * 16f / 15f;
                            }
                            else if (StateManager.Shared.Get<int>("Score") < totalBubbleScore)
                            {
                                bar.Proportion = StateManager.Shared.Get<int>("Score") / totalBubbleScore;
                            }
                            else
                            {
                                bar.Proportion = 1f;
                            }
                            // Each star fires its particle burst once, guarded by starEffect. The
                            // else-if chain allows at most one new star per frame, so a jump
                            // straight to the full score awards the three stars over three
                            // consecutive frames.
                            if (StateManager.Shared.Get<int>("Score") >= totalBubbleScore / 4f && !starEffect[0])
                            {
                                starEffect[0] = true;
                                // The three bursts stack upward 42 pixels apart at x 4: the first
                                // star sits at y 61+126-42 = 145, the second at 103 and the third
                                // at 61. starTimeParticle holds only the most recent burst.
                                starTimeParticle = new FeverTimeParticle(new Vector2(4f, 61f + 42 * 3 - 42), 20, texturelist, 1f);
                            }
                            else if (StateManager.Shared.Get<int>("Score") >= (totalBubbleScore * 5f / 8f) && !starEffect[1])
                            {
                                starEffect[1] = true;
                                starTimeParticle = new FeverTimeParticle(new Vector2(4f, 61f + 42), 20, texturelist, 1f);
                            }
                            else if (bar.Proportion == 1f && !starEffect[2])
                            {
                                starEffect[2] = true;
                                starTimeParticle = new FeverTimeParticle(new Vector2(4f, 61f), 20, texturelist, 1f);
                            }
                            // usingLifePro is handled in a single frame. Line growth and the shot
                            // counter are reset, and lastStartPositionY is set 120 pixels above
                            // the current layer, which is the target the usingProtoSave lift below
                            // moves toward.
                            if (usingLifePro)
                            {
                                usingLifePro = false;
                                startLineEffect = false;
                                useBubble = 0;
                                lastStartPositionY = BubbleLayer.Position.Y-120;
                            }
                            // While usingProtoSave holds, the layer rises 2 pixels per frame until
                            // it is within 2 pixels of lastStartPositionY. It then snaps exactly
                            // onto the target and clears both save flags. From Y 300 to a target
                            // of 180 this takes about 60 frames.
                            if (usingProtoSave)
                            {
                                float nowPos = BubbleLayer.Position.Y;

                                if ((nowPos - 2) > lastStartPositionY)
                                {
                                    BubbleLayer.Position -= new Vector2(0, 2);
                                }
                                else
                                {
                                    BubbleLayer.Position = new Vector2(0, lastStartPositionY);
                                    (Context as BubbleGame).variableBank.usingSaveMe = false;
                                    usingProtoSave = false;
                                }
                            }
                            // Score popups hide themselves when they finish. Invisible ones are
                            // detached from TipsLayer and their slots nulled so the array can be
                            // refilled.
                            for (int i = 0; i < scoreSprite.Length; i++)
                            {
                                if (scoreSprite[i] != null)
                                {
                                    if (!scoreSprite[i].Visible)
                                    {
                                        TipsLayer.RemoveChild(scoreSprite[i]);
                                        scoreSprite[i] = null;
                                    }
                                }
                            }
                            // Automatic descent is suspended while the board is being set down,
                            // lifted by a save, or pushed by moveDown. This keeps these movements
                            // from driving BubbleLayer on the same frame.
                            if (!setBubbleDown && !usingProtoSave && !moveDown)
                            {
                                // After eight or more shots, and unless CheckBubbleBreath reports
                                // true, the board is scheduled to creep 40 pixels down. The shot
                                // counter restarts, and startPosY and the target position both
                                // grow by 40. The startLineEffect guard stops a second creep from
                                // stacking on one already in progress.
                                if (useBubble >= 8 && !CheckBubbleBreath() && !startLineEffect)
                                {
                                    useBubble = 0;
                                    startLineEffect = true;
                                    startPosY += 40;
                                    lastStartPositionY = BubbleLayer.Position.Y+40;
                                }
                                // The creep moves only 0.1 pixel per frame, so a 40-pixel step
                                // takes about 400 frames. The final frame snaps to the exact
                                // target, removing any accumulated float drift.
                                if (startLineEffect)
                                {
                                    float bubbleY = BubbleLayer.Position.Y;
                                    if (bubbleY + .1f < lastStartPositionY)
                                    {
                                        BubbleLayer.Position += new Vector2(0, 0.1f);
                                    }
                                    else
                                    {
                                        startLineEffect = false;
                                        bubbleY = lastStartPositionY;
                                        BubbleLayer.Position = new Vector2(0, lastStartPositionY);
                                    }
                                }
                            }
                            // moveDown pushes the board 2 pixels per frame to nowPositionY + 120,
                            // then snaps there. It also resets the shot counter and the line
                            // creep, counts the push in moveDownTime, and zeroes nowPositionY. A
                            // later push therefore measures from 0 unless nowPositionY is set
                            // again first.
                            if (moveDown)
                            {
                                if (BubbleLayer.Position.Y + 2 < nowPositionY +120)
                                {
                                    BubbleLayer.Position = new Vector2(0, BubbleLayer.Position.Y + 2);
                                }
                                else
                                {
                                    moveDown = false;
                                    useBubble = 0;
                                    startLineEffect = false;
                                    moveDownTime++;
                                    BubbleLayer.Position = new Vector2(0, nowPositionY + 120);
                                    nowPositionY = 0;
                                }
                            }

                            //sprite next
                            if (playerSprite == null && nextSprite == null)
                            {
                                // No loaded or preview bubble exists, as at the start of play. The
                                // loaded bubble is created from currentKind with grid arguments
                                // -1,-1 (this screen uses -2,-2 for the preview). It is aimed at
                                // the current angle, and the launcher sprite is matched to its
                                // kind.
                                playerSprite = new BubbleSprite(contentManager, currentKind, -1, -1);
                                playerSprite.MoveAngle = angle;
                                MaskLayer.AddChild(playerSprite);
                                ChangeBatterSprite(currentKind);
                            }
                            else if (playerSprite == null && nextSprite != null)
                            {
                                // The loaded bubble has just been fired (the fire block nulls
                                // playerSprite) while a preview remains. Unless ReadyLevelUp
                                // reports true, the launcher is flagged to fire and the preview is
                                // checked against the board.
                                if (!ReadyLevelUp())
                                {
                                    batterSprite.fire = true;
                                    // The preview is kept if it is Special or Bomb, or if its kind
                                    // is still on the board. It is also kept if the only normal
                                    // kind left is Special, or if no normal kinds remain and
                                    // CountBoard_Bubbles starts with Money or Air. Those cases
                                    // take the AddBubbleEffect path; otherwise the preview is
                                    // discarded and repicked.
                                    if (nextSprite.kind == BubbleKind.Special ||
                                        nextSprite.kind == BubbleKind.Bomb ||
                                        CountBoardBubbles().Contains(nextSprite.kind) ||
                                        ((CountBoardBubbles().Count == 1 && CountBoardBubbles()[0] == BubbleKind.Special) ||
                                        (CountBoardBubbles().Count == 0 && CountBoard_Bubbles().Count != 0 && (CountBoard_Bubbles()[0] == BubbleKind.Money || CountBoard_Bubbles()[0] == BubbleKind.Air))))
                                    {
                                        if (roundySprite.nowStyle != RoundySprite.roundyStyle.Normal||roundySprite.nowStyle!=RoundySprite.roundyStyle.Dangious)
                                        {
                                            AddBubbleEffect();
                                        }
                                    }
                                    else
                                    {
                                        // The replacement preview comes from GetBubbleKind. When
                                        // that returns BubbleKind.Null, the old preview is removed
                                        // from MaskLayer and no new one is added.
                                        nextKind = GetBubbleKind();
                                        MaskLayer.RemoveChild(nextSprite);
                                        if (nextKind != BubbleKind.Null)
                                        {
                                            nextSprite = new BubbleSprite(contentManager, nextKind, -2, -2);
                                            nextSprite.ZIndex = 7;
                                            MaskLayer.AddChild(nextSprite);
                                        }
                                    }
                                }
                            }
                            else if (!ReadyLevelUp())
                            {
                                // Both bubbles exist. If the board no longer holds the loaded
                                // bubble's kind (Special and Bomb are exempt), it is swapped for a
                                // fresh pick so the player does not hold a colour absent from the
                                // board. The launcher is recoloured, and so is the aiming line
                                // when it is enabled.
                                if (!CountBoardBubbles().Contains(playerSprite.kind) &&
                                    playerSprite.kind != BubbleKind.Special &&
                                    playerSprite.kind != BubbleKind.Bomb)
                                {
                                    MaskLayer.RemoveChild(playerSprite);
                                    playerSprite = new BubbleSprite(contentManager, GetBubbleKind(), -1, -1);
                                    playerSprite.ZIndex = 7;
                                    MaskLayer.AddChild(playerSprite);
                                    ChangeBatterSprite(playerSprite.kind);
                                    if (drawLineOfSight)
                                    {
                                        SetLineOfSight(GetCurrentKindColor(playerSprite));
                                    }
                                }
                                // The preview gets the same check and swap. There is no launcher
                                // or aiming-line update, since the preview is not loaded yet.
                                if (!CountBoardBubbles().Contains(nextSprite.kind) &&
                                    nextSprite.kind != BubbleKind.Special &&
                                    nextSprite.kind != BubbleKind.Bomb)
                                {
                                    MaskLayer.RemoveChild(nextSprite);
                                    nextSprite = new BubbleSprite(contentManager, GetBubbleKind(), -2, -2);
                                    nextSprite.ZIndex = 7;
                                    MaskLayer.AddChild(nextSprite);
                                }
                            }
                            // currentKind is copied from nextKind on every Playing frame. A
                            // missing preview is recreated whenever GetBubbleKind has a kind to
                            // give, and GetBubbleKind is called again for the kind actually used.
                            currentKind = nextKind;
                            if (GetBubbleKind() != BubbleKind.Null && nextSprite == null)
                            {
                                nextKind = GetBubbleKind();
                                nextSprite = new BubbleSprite(contentManager, nextKind, -2, -2);
                                nextSprite.ZIndex = 7;
                                MaskLayer.AddChild(nextSprite);
                            }

                            //fire
                            if (fire)
                            {
                                // On the first frame of a shot, the loaded bubble is replaced by
                                // checkBubble, a moving copy of its kind that carries the aim
                                // angle. Nulling playerSprite is what sends later frames through
                                // the preview branch above. setAngle stops this setup from
                                // repeating while the shot flies.
                                if (!setAngle)
                                {
                                    if (checkBubble != null)
                                    {
                                        MaskLayer.RemoveChild(checkBubble);
                                    }

                                    checkBubble = new BubbleSprite(contentManager, playerSprite.kind, -1, -1);
                                    checkBubble.ChangeState(BubbleState.Move);
                                    MaskLayer.AddChild(checkBubble);

                                    MaskLayer.RemoveChild(playerSprite);
                                    playerSprite = null;
                                    checkBubble.MoveAngle = angle;
                                    setAngle = true;
                                }

                                // CheckShootBubble runs on every in-flight frame, before the
                                // arrival tests below read checkBubble's Position.
                                CheckShootBubble();

                                // Reaching the top of BubbleLayer attaches the shot to the first
                                // row. addFirstRow is set for AddLeaveBubble and cleared right
                                // after it. The branch then splits on the shot's own kind:
                                // Special, Bomb or a normal colour.
                                if (checkBubble.Position.Y <= BubbleLayer.Position.Y)
                                {
                                    addFirstRow = true;
                                    if (checkBubble.kind == BubbleKind.Special)
                                    {
                                        // A Special shot at the top is attached, then matched
                                        // against its neighbours. The shot state is reset first,
                                        // and sameKindNeighbors starts empty so the checks below
                                        // collect only from this landing.
                                        AddLeaveBubble();

                                        MaskLayer.RemoveChild(checkBubble);
                                        fire = false;
                                        setAngle = false;
                                        addFirstRow = false;
                                        checkBubble = null;
                                        sameKindNeighbors = new List<BubbleSprite>();
                                        if (newBubble != null)
                                        {
                                            // list collects the distinct kinds around newBubble,
                                            // list2 holds every neighbour's kind, and array counts
                                            // each distinct kind. With neighbours Red, Red, Blue,
                                            // list is {Red, Blue} and array is {2, 1}.
                                            List<BubbleKind> list = new List<BubbleKind>();
                                            List<BubbleKind> list2 = new List<BubbleKind>();

                                            foreach (BubbleSprite bubbleSprite in GetNeighbors(newBubble.gridX, newBubble.gridY))
                                            {
                                                list2.Add(bubbleSprite.kind);
                                                if (!list.Contains(bubbleSprite.kind))
                                                {
                                                    list.Add(bubbleSprite.kind);
                                                }
                                            }

                                            int[] array = new int[list.Count];
                                            for (int i = 0; i < list.Count; i++)
                                            {
                                                for (int j = 0; j < list2.Count; j++)
                                                {
                                                    if (list[i] == list2[j])
                                                    {
                                                        array[i]++;
                                                    }
                                                }
                                            }
                                            // Any kind that appears at least twice among the
                                            // neighbours has all of its neighbouring bubbles
                                            // gathered. In the example above, both Red neighbours
                                            // are added.
                                            for (int k = 0; k < array.Length; k++)
                                            {
                                                if (array[k] >= 2)
                                                {
                                                    foreach (BubbleSprite bubbleSprite2 in GetNeighbors(newBubble.gridX, newBubble.gridY))
                                                    {
                                                        if (bubbleSprite2.kind == list[k])
                                                        {
                                                            sameKindNeighbors.Add(bubbleSprite2);
                                                        }
                                                    }
                                                }
                                            }
                                            // Next, the first neighbour whose own same-kind group
                                            // has more than two members contributes that whole
                                            // group, without duplicates. The loop stops after that
                                            // one group.
                                            foreach (BubbleSprite bubbleSprite3 in GetNeighbors(newBubble.gridX, newBubble.gridY))
                                            {
                                                if ((GetSameKindNeighbors(bubbleSprite3)).Count > 2)
                                                {
                                                    foreach (BubbleSprite item in GetSameKindNeighbors(bubbleSprite3))
                                                    {
                                                        if (!sameKindNeighbors.Contains(item))
                                                        {
                                                            sameKindNeighbors.Add(item);
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // Three or more gathered bubbles clear: each is flagged
                                        // for its pop effect, queued in RemoveList and emptied
                                        // from the grid. Combo counts up on a clear. A miss sets
                                        // it to -1 and hides the combo labels, so after a miss the
                                        // next clear brings it to 0, then 1, and so on.
                                        if (sameKindNeighbors.Count >= 3)
                                        {
                                            AudioManager.Current.PlaySoundEffect("BubbleDis_Sound");
                                            isCombo = true;
                                            StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                            for (int i = 0; i < sameKindNeighbors.Count; i++)
                                            {
                                                int gridX = sameKindNeighbors[i].gridX;
                                                int gridY = sameKindNeighbors[i].gridY;
                                                if (ExsitBubble[gridX][gridY] != null)
                                                {
                                                    ExsitBubble[gridX][gridY].effect = true;
                                                    RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                    ExsitBubble[gridX][gridY] = null;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound");
                                            isCombo = false;
                                            StateManager.Shared.Set<int>("Combo", -1);
                                            comboLabel.Visible = false;
                                            comboNumLabel.Visible = false;
                                            comboScoreLabel.Visible = false;
                                        }
                                        // CheckFallBobble returns a list of bubbles, or null. Each
                                        // one still on the grid is moved into FallList and its
                                        // cell emptied. totalFallCount takes the full list length,
                                        // including entries whose cells were already empty.
                                        fallKindNeighbors = CheckFallBobble();
                                        if (fallKindNeighbors != null)
                                        {
                                            for (int i = 0; i < fallKindNeighbors.Count; i++)
                                            {
                                                int gridX = fallKindNeighbors[i].gridX;
                                                int gridY = fallKindNeighbors[i].gridY;
                                                if (ExsitBubble[gridX][gridY] != null)
                                                {
                                                    FallList.Add(ExsitBubble[gridX][gridY]);
                                                    ExsitBubble[gridX][gridY] = null;
                                                }
                                            }

                                            totalFallCount = fallKindNeighbors.Count;
                                        }
                                        // The breath list is reset before BrethEffects(6, 0.05f)
                                        // runs. nextKind is repicked because the kinds on the
                                        // board may have just changed.
                                        breathBubbleList.Clear();
                                        BrethEffects(6, 0.05f);
                                        nextKind = GetBubbleKind();
                                    }
                                    else if (checkBubble.kind == BubbleKind.Bomb)
                                    {
                                        // A Bomb shot at the top is attached via AddLeaveBubble.
                                        // The explosion sprite starts at frame (0,0) at the shot's
                                        // position, which is read before checkBubble is nulled at
                                        // the end of this branch. RemoveNearBombBubble collects
                                        // the bubbles around newBubble.
                                        AddLeaveBubble();
                                        MaskLayer.RemoveChild(checkBubble);
                                        CheckList.Clear();
                                        fire = false;
                                        setAngle = false;
                                        addFirstRow = false;
                                        bombo_Sprite.Visible = true;
                                        bombo_Sprite.Enabled = true;
                                        bombo_Sprite.CurrentFrame = new Point(0, 0);
                                        bombo_Sprite.Position = checkBubble.Position;
                                        nearBombNeighbors.Clear();
                                        nearBombNeighbors = RemoveNearBombBubble(newBubble);
                                        AudioManager.Current.PlaySoundEffect("Bombo_Sound");
                                        // Null entries are pruned first. The i-- re-examines the
                                        // index the next element has shifted into, so consecutive
                                        // nulls are all removed. Combo rises only when more than
                                        // one bubble remains, and this branch does not reset it to
                                        // -1.
                                        if (nearBombNeighbors.Count > 0)
                                        {
                                            for (int i = 0; i < nearBombNeighbors.Count; i++)
                                            {
                                                if (nearBombNeighbors[i] == null)
                                                {
                                                    nearBombNeighbors.Remove(nearBombNeighbors[i]);
                                                    i--;
                                                }
                                            }
                                            if (nearBombNeighbors.Count > 1)
                                            {
                                                isCombo = true;
                                                StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                            }
                                            // Each remaining neighbour is flagged, queued in
                                            // RemoveList and emptied from the grid. The grid cell
                                            // is dereferenced directly here, so each entry must
                                            // still occupy its cell.
                                            for (int i = 0; i < nearBombNeighbors.Count; i++)
                                            {
                                                if (nearBombNeighbors[i] != null)
                                                {
                                                    int gridX = nearBombNeighbors[i].gridX;
                                                    int gridY = nearBombNeighbors[i].gridY;
                                                    ExsitBubble[gridX][gridY].effect = true;
                                                    RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                    ExsitBubble[gridX][gridY] = null;
                                                }
                                            }
                                        }

                                        // This fall pass also skips null entries in the returned
                                        // list before queuing the rest in FallList.
                                        fallKindNeighbors = CheckFallBobble();
                                        if (fallKindNeighbors != null)
                                        {
                                            for (int i = 0; i < fallKindNeighbors.Count; i++)
                                            {
                                                if (fallKindNeighbors[i] != null)
                                                {
                                                    int gridX = fallKindNeighbors[i].gridX;
                                                    int gridY = fallKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        FallList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }

                                            }

                                            totalFallCount = fallKindNeighbors.Count;
                                        }
                                        nextKind = GetBubbleKind();
                                        checkBubble = null;
                                    }
                                    else
                                    {
                                        // A normal colour at the top is attached, and its
                                        // same-kind group around newBubble decides clear or miss,
                                        // as in the Special branch. When GetSameKindNeighbors
                                        // returns null, the fall pass, nextKind repick and breath
                                        // effect are all skipped for this shot.
                                        MaskLayer.RemoveChild(checkBubble);
                                        AddLeaveBubble();
                                        fire = false;
                                        setAngle = false;
                                        addFirstRow = false;
                                        sameKindNeighbors = GetSameKindNeighbors(newBubble);
                                        checkBubble = null;
                                        if (sameKindNeighbors != null)
                                        {
                                            if (sameKindNeighbors.Count >= 3)
                                            {
                                                AudioManager.Current.PlaySoundEffect("BubbleDis_Sound");
                                                isCombo = true;
                                                StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                                for (int i = 0; i < sameKindNeighbors.Count; i++)
                                                {
                                                    int gridX = sameKindNeighbors[i].gridX;
                                                    int gridY = sameKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        ExsitBubble[gridX][gridY].effect = true;
                                                        RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound");
                                                isCombo = false;
                                                StateManager.Shared.Set<int>("Combo", -1);
                                                comboLabel.Visible = false;
                                                comboNumLabel.Visible = false;
                                                comboScoreLabel.Visible = false;
                                            }
                                            fallKindNeighbors = CheckFallBobble();
                                            if (fallKindNeighbors != null)
                                            {
                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    int gridX = fallKindNeighbors[i].gridX;
                                                    int gridY = fallKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        FallList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }

                                                totalFallCount = fallKindNeighbors.Count;
                                            }
                                            nextKind = GetBubbleKind();
                                            breathBubbleList.Clear();
                                            BrethEffects(6, 0.05f);
                                        }
                                    }
                                }
                                else
                                {
                                    // Below the top, the shot is still in flight. CheckList is
                                    // filled once per shot with every occupied cell, scanning the
                                    // first index from 29 down to 0. Each branch that ends the
                                    // shot clears it, so the next shot rebuilds it from the
                                    // current board.
                                    if (CheckList.Count == 0)
                                    {
                                        for (int i = 29; i >= 0; i--)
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
                                    // On a hit, the branches below read collisionBubbleSprite as
                                    // the struck bubble. The struck kind is tested first
                                    // (Electric, then Money), then the shot's Bomb kind, then Air.
                                    // A bomb striking a coin or electric bubble therefore takes
                                    // the coin or electric path.
                                    if (CheckSpriteCollision(checkBubble, CheckList))
                                    {
                                        if (collisionBubbleSprite.kind == BubbleKind.ElectricEffect)
                                        {
                                            // An ElectricEffect hit consumes the shot without
                                            // attaching it. It plays the sound and draws one
                                            // lightning flow per electric entry, each lasting 0.2
                                            // seconds.
                                            MaskLayer.RemoveChild(checkBubble);
                                            CheckList.Clear();
                                            fire = false;
                                            checkBubble = null;
                                            AudioManager.Current.PlaySoundEffect("Ele_Sound");
                                            for (int i = 0; i < electric.Length; i++)
                                            {
                                                ElectricFlow flow = electric[i].AddFlow(TimeSpan.FromSeconds(0.2));
                                                // Flow i starts at x 10, 20 pixels lower than the
                                                // previous flow, around the struck bubble's height.
                                                // It gets 12 nodes 48 pixels apart, spanning x 10 to
                                                // 538.
                                                Vector2 source = new Vector2(10, collisionBubbleSprite.Position.Y - 10 + 20 * i);

                                                int ccount = 12;
                                                for (int j = 0; j < ccount; j++)
                                                {
                                                    // dis forms an arch over the 12 nodes with its
                                                    // centre at 5.5. Node 0 gets (5.5-5.5)*10 = 0, node
                                                    // 3 gets (5.5-2.5)*10 = 30, nodes 5 and 6 peak at
                                                    // 50, and node 11 returns to 0.
                                                    float dis = ((ccount - 1f) / 2f - Math.Abs(j - (ccount - 1f) / 2f)) * 10;
                                                    flow.AddNode(source, dis, 1);
                                                    source.X += 48f;
                                                    source.Y += 0;
                                                }
                                            }
                                            // The cleared line is every cell sharing the struck
                                            // bubble's first grid index, the electric bubble
                                            // included, with r running up to GRID_X_SIZE. Each
                                            // occupied cell is flagged, queued in RemoveList and
                                            // emptied. This hit does not change the combo count.
                                            int ecolumn = collisionBubbleSprite.gridX;
                                            for (int r = 0; r < GRID_X_SIZE; r++)
                                            {
                                                if (ExsitBubble[ecolumn][r] != null)
                                                {
                                                    ExsitBubble[ecolumn][r].effect = true;
                                                    RemoveList.Add(ExsitBubble[ecolumn][r]);
                                                    ExsitBubble[ecolumn][r] = null;
                                                }
                                            }

                                            fallKindNeighbors = CheckFallBobble();
                                            if (fallKindNeighbors != null)
                                            {
                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    int gridX = fallKindNeighbors[i].gridX;
                                                    int gridY = fallKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        FallList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }

                                                totalFallCount = fallKindNeighbors.Count;
                                            }
                                            // Raising the flag starts the one-second timer at the
                                            // top of Update, which updates and then clears these
                                            // flows.
                                            electricEffectStart = true;

                                        }
                                        else if (collisionBubbleSprite.kind == BubbleKind.Money)
                                        {
                                            
                                            // A Money hit collects the coin and lets the shot keep
                                            // flying. fire stays true, and CheckList is cleared so
                                            // the next frame rebuilds it without the coin.
                                            AudioManager.Current.PlaySoundEffect("GetMoney_Sound");
                                            getCoin++;
                                            // The coin goes into the first free slot and flies
                                            // from the bubble to 40 pixels below it. BubbleLayer's
                                            // Y is added because bubble positions are
                                            // layer-relative while coins live in MaskLayer. When
                                            // every slot is busy, no coin sprite appears, though
                                            // getCoin still counts the hit.
                                            for (int i = 0; i < coinSprite.Length; i++)
                                            {
                                                if (coinSprite[i] == null)
                                                {
                                                    coinSprite[i] = new CoinSprite(collisionBubbleSprite.Position + new Vector2(0, BubbleLayer.Position.Y), collisionBubbleSprite.Position + new Vector2(0, 40) + new Vector2(0, BubbleLayer.Position.Y), contentManager.Load<Texture2D>("Textures\\PlayScreen\\Score\\goldcoin"));
                                                    coinSprite[i].MoveSpeed1 = 4f;
                                                    coinSprite[i].MoveSpeed = 3f;
                                                    MaskLayer.AddChild(coinSprite[i]);
                                                    break;
                                                }
                                            }
                                            // The coin bubble is removed from BubbleLayer and from
                                            // the grid directly, without going through RemoveList
                                            // or FallList.
                                            ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY].effect = true;
                                            BubbleLayer.RemoveChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY]);
                                            ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY] = null;
                                            CheckList.Clear();
                                            collisionBubbleSprite = null;

                                            hitCoinBubble = true;
                                            // Returning here ends Update for this frame. The label
                                            // easing, the bubbleVar copy and base.Update wait
                                            // until the next frame.
                                            return;
                                        }
                                        else if (checkBubble.kind == BubbleKind.Bomb)
                                        {
                                            // A Bomb shot striking a bubble explodes at the shot's
                                            // position, which is read before checkBubble is
                                            // nulled. RemoveNearBombBubble works from the struck
                                            // bubble. Here Combo rises whenever any neighbour is
                                            // returned, counted before nulls are pruned.
                                            MaskLayer.RemoveChild(checkBubble);
                                            CheckList.Clear();
                                            bombo_Sprite.Visible = true;
                                            bombo_Sprite.Enabled = true;
                                            bombo_Sprite.CurrentFrame = new Point(0, 0);
                                            bombo_Sprite.Position = checkBubble.Position;
                                            fire = false;
                                            checkBubble = null;
                                            nearBombNeighbors.Clear();
                                            nearBombNeighbors = RemoveNearBombBubble(collisionBubbleSprite);
                                            AudioManager.Current.PlaySoundEffect("Bombo_Sound");
                                            if (nearBombNeighbors.Count > 0)
                                            {
                                                isCombo = true;
                                                StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                                for (int i = 0; i < nearBombNeighbors.Count; i++)
                                                {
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
                                                        int gridX = nearBombNeighbors[i].gridX;
                                                        int gridY = nearBombNeighbors[i].gridY;
                                                        ExsitBubble[gridX][gridY].effect = true;
                                                        RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }
                                            }

                                            fallKindNeighbors = CheckFallBobble();
                                            if (fallKindNeighbors != null)
                                            {
                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    if (fallKindNeighbors[i] != null)
                                                    {
                                                        int gridX = fallKindNeighbors[i].gridX;
                                                        int gridY = fallKindNeighbors[i].gridY;
                                                        if (ExsitBubble[gridX][gridY] != null)
                                                        {
                                                            FallList.Add(ExsitBubble[gridX][gridY]);
                                                            ExsitBubble[gridX][gridY] = null;
                                                        }
                                                    }

                                                }
                                                totalFallCount = fallKindNeighbors.Count;
                                            }
                                            nextKind = GetBubbleKind();
                                        }
                                        else if (collisionBubbleSprite.kind == BubbleKind.Air)
                                        {
                                            // An Air hit pops the struck bubble and, like the
                                            // coin, returns at once. The shot keeps flying, with
                                            // CheckList rebuilt on the next frame.
                                            ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY].effect = true;
                                            BubbleLayer.RemoveChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY]);
                                            ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY] = null;
                                            CheckList.Clear();
                                            collisionBubbleSprite = null;
                                            return;
                                        }
                                        else if (checkBubble.kind == BubbleKind.Special && collisionBubbleSprite.kind != BubbleKind.Air ||
                                            collisionBubbleSprite.kind == BubbleKind.Special)
                                        {
                                            // Entered when the shot is Special or the struck
                                            // bubble is Special; && binds before || in the test.
                                            // Correctionbits turns the shot and struck positions
                                            // into the value AddNewBubble uses to place the shot.
                                            // Placement is skipped while addFirstRow is set.
                                            MaskLayer.RemoveChild(checkBubble);
                                            CheckList.Clear();


                                            int newBubbleGridYNum = Correctionbits(checkBubble.Position, collisionBubbleSprite.Position);
                                            if (!addFirstRow)
                                            {
                                                AddNewBubble(newBubbleGridYNum);
                                            
                                            }
                                            if (drawLineOfSight)
                                            {
                                                SetLineOfSight(GetCurrentKindColor(playerSprite));
                                            }
                                            fire = false;
                                            checkBubble = null;
                                            sameKindNeighbors = new List<BubbleSprite>();
                                            if (newBubble != null)
                                            {
                                                // Each neighbour of the placed bubble is tried in
                                                // order, and the first one yielding a group of more
                                                // than two ends the search. A Special neighbour
                                                // stands in for newBubble's kind when newBubble is a
                                                // colour.
                                                foreach (BubbleSprite bubbleSprite in GetNeighbors(newBubble.gridX, newBubble.gridY))
                                                {
                                                    if (bubbleSprite.kind == BubbleKind.Special)
                                                    {
                                                        if (newBubble.kind != BubbleKind.Special)
                                                        {
                                                            if ((GetSameKindNeighbors(bubbleSprite, newBubble.kind)).Count > 2)
                                                            {
                                                                foreach (BubbleSprite item in GetSameKindNeighbors(bubbleSprite, newBubble.kind))
                                                                {
                                                                    if (!sameKindNeighbors.Contains(item))
                                                                    {
                                                                        sameKindNeighbors.Add(item);
                                                                    }
                                                                }
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // When both are Special, a kind is borrowed from the
                                                            // Special neighbour's first non-Special neighbour.
                                                            // It is overridden by newBubble's first non-Special
                                                            // neighbour when newBubble has more than one
                                                            // neighbour. If neither exists, kind stays
                                                            // BubbleKind.Null for the group query.
                                                            BubbleKind kind = BubbleKind.Null;
                                                            foreach (BubbleSprite bubbleSprite2 in GetNeighbors(bubbleSprite.gridX, bubbleSprite.gridY))
                                                            {
                                                                if (bubbleSprite2.kind != BubbleKind.Special)
                                                                {
                                                                    kind = bubbleSprite2.kind;
                                                                    break;
                                                                }
                                                            }
                                                            if (GetNeighbors(newBubble.gridX, newBubble.gridY).Count > 1)
                                                            {
                                                                foreach (BubbleSprite bubbleSprite2 in GetNeighbors(newBubble.gridX, newBubble.gridY))
                                                                {
                                                                    if (bubbleSprite2.kind != BubbleKind.Special)
                                                                    {
                                                                        kind = bubbleSprite2.kind;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if ((GetSameKindNeighbors(bubbleSprite, kind)).Count > 2)
                                                            {
                                                                foreach (BubbleSprite item in GetSameKindNeighbors(bubbleSprite, kind))
                                                                {
                                                                    if (!sameKindNeighbors.Contains(item))
                                                                    {
                                                                        sameKindNeighbors.Add(item);
                                                                    }
                                                                }
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if ((GetSameKindNeighbors(bubbleSprite)).Count > 2)
                                                    {
                                                        foreach (BubbleSprite item in GetSameKindNeighbors(bubbleSprite))
                                                        {
                                                            if (!sameKindNeighbors.Contains(item))
                                                            {
                                                                sameKindNeighbors.Add(item);
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                            // Clearing, combo counting and the miss reset work as
                                            // in the top-row branches. The same fall pass and
                                            // breath effect follow.
                                            if (sameKindNeighbors.Count >= 3)
                                            {
                                                AudioManager.Current.PlaySoundEffect("BubbleDis_Sound");
                                                isCombo = true;
                                                StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                                for (int i = 0; i < sameKindNeighbors.Count; i++)
                                                {
                                                    int gridX = sameKindNeighbors[i].gridX;
                                                    int gridY = sameKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        ExsitBubble[gridX][gridY].effect = true;
                                                        RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound");
                                                isCombo = false;
                                                StateManager.Shared.Set<int>("Combo", -1);
                                                comboLabel.Visible = false;
                                                comboNumLabel.Visible = false;
                                                comboScoreLabel.Visible = false;
                                            }
                                            fallKindNeighbors = CheckFallBobble();
                                            if (fallKindNeighbors != null)
                                            {
                                                for (int i = 0; i < fallKindNeighbors.Count; i++)
                                                {
                                                    int gridX = fallKindNeighbors[i].gridX;
                                                    int gridY = fallKindNeighbors[i].gridY;
                                                    if (ExsitBubble[gridX][gridY] != null)
                                                    {
                                                        FallList.Add(ExsitBubble[gridX][gridY]);
                                                        ExsitBubble[gridX][gridY] = null;
                                                    }
                                                }

                                                totalFallCount = fallKindNeighbors.Count;
                                            }
                                            nextKind = GetBubbleKind();
                                            breathBubbleList.Clear();
                                            BrethEffects(6, 0.05f);
                                        }
                                        else
                                        {
                                            // A normal colour strikes a normal bubble. The shot is
                                            // placed next to it, unless addFirstRow is set, and
                                            // its same-kind group decides clear or miss.
                                            // sameKindNeighbors is reassigned only when newBubble
                                            // exists.
                                            MaskLayer.RemoveChild(checkBubble);
                                            CheckList.Clear();
                                            int newBubbleGridYNum = Correctionbits(checkBubble.Position, collisionBubbleSprite.Position);
                                            if (!addFirstRow)
                                            {
                                                AddNewBubble(newBubbleGridYNum);
                                            }
                                            if (drawLineOfSight)
                                            {
                                                SetLineOfSight(GetCurrentKindColor(playerSprite));
                                            }
                                            fire = false;
                                            checkBubble = null;
                                            if (newBubble != null)
                                            {
                                                sameKindNeighbors = GetSameKindNeighbors(newBubble);
                                            }
                                            if (sameKindNeighbors != null)
                                            {
                                                if (sameKindNeighbors.Count >= 3)
                                                {
                                                    AudioManager.Current.PlaySoundEffect("BubbleDis_Sound");
                                                    isCombo = true;
                                                    StateManager.Shared.Set<int>("Combo", StateManager.Shared.Get<int>("Combo") + 1);
                                                    for (int i = 0; i < sameKindNeighbors.Count; i++)
                                                    {
                                                        int gridX = sameKindNeighbors[i].gridX;
                                                        int gridY = sameKindNeighbors[i].gridY;
                                                        if (ExsitBubble[gridX][gridY] != null)
                                                        {
                                                            ExsitBubble[gridX][gridY].effect = true;
                                                            RemoveList.Add(ExsitBubble[gridX][gridY]);
                                                            ExsitBubble[gridX][gridY] = null;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    AudioManager.Current.PlaySoundEffect("BubbleNoDis_Sound");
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
                                                        int gridX = fallKindNeighbors[i].gridX;
                                                        int gridY = fallKindNeighbors[i].gridY;
                                                        if (ExsitBubble[gridX][gridY] != null)
                                                        {
                                                            FallList.Add(ExsitBubble[gridX][gridY]);
                                                            ExsitBubble[gridX][gridY] = null;
                                                        }
                                                    }

                                                    totalFallCount = fallKindNeighbors.Count;
                                                }
                                                nextKind = GetBubbleKind();
                                                breathBubbleList.Clear();
                                                BrethEffects(6, 0.05f);
                                            }

                                        }
                                        // Shot state is reset for every hit branch that reaches
                                        // this point. The Money and Air hits returned earlier and
                                        // keep the shot in flight.
                                        setAngle = false;
                                        addFirstRow = false;
                                    }
                                }
                            }
                            else if (ReadyLevelUp())
                            {
                                // With no shot in flight and ReadyLevelUp true, both LevelComplete
                                // and LevelUp are raised. The next frame enters the win sequence
                                // instead of normal play.
                                StateManager.Shared.Set<bool>("LevelComplete", true);
                                StateManager.Shared.Set<bool>("LevelUp", true);
                            }
                        }
                        else
                        {
                            // The first frame of the win sequence switches the mascot to Happy,
                            // removes the preview bubble and hides the tutorial hand. The Happy
                            // check stops these steps from repeating.
                            if (roundySprite.nowStyle != RoundySprite.roundyStyle.Happy)
                            {
                                endCheckGameOver = true;
                                AudioManager.Current.PlaySoundEffect("LevelUp_Sound");
                                MaskLayer.RemoveChild(nextSprite);
                                roundySprite.ChangeStyle(RoundySprite.roundyStyle.Happy);
                                handSprite.Visible = false;


                            }
                            // The win particle system is created once, at (240, 665), from the
                            // game's third bullet-effect entry and imgList.
                            if (winPs == null)
                            {
                                AudioManager.Current.PlaySoundEffect("LevelComplete_Sound");
                                winPs = new WinParticleSystem(contentManager, 1, (Context as BubbleGame).el.BulletEffectList[2],imgList);
                                winPs.AddParticles(new Vector2(240, 665));
                            }
                            // Once TurnToGameOver is raised, this waits just over 0.3 seconds of
                            // accumulated frame time. It then records the level's stars, marks the
                            // win, stops the aiming-line lightning and switches to GameOver.
                            if (StateManager.Shared.Get<bool>("TurnToGameOver"))
                            {
                                delayLevelUpTime += elapsedTime.Milliseconds * .001f;
                                if (delayLevelUpTime > 0.3f)
                                {
                                    StateManager.Shared.Set<bool>("TurnToGameOver", false);
                                    SetLevelStarNum(true);
                                    win = true;
                                    startEffectLineOfSight = false;
                                    lineEle.ClearFlows();
                                    StateManager.Shared.Set<GameState>("GameState", GameState.GameOver);
                                }
                            }
                        }
                        // These calls run on every Playing frame, in normal play and during the
                        // win sequence alike, after any shot has been resolved.
                        RemoveDisBubble(elapsedTime);
                        CheckGameOver();
                        CheckComboScoreLabel(elapsedTime);
                        PlayLineEffect();
                        break;

                    case GameState.GameOver:
                        // On the first GameOver frame, every remaining bubble is queued in
                        // FallList. Unlike the fall passes above, the grid cells are left filled.
                        // Navigation to GameOverScreen waits until FallList is empty after
                        // RemoveFallBubble, and it passes whether the level was won.
                        if (setGameOverEffect)
                        {
                            setGameOverEffect = false;
                            for (int i = 0; i < GRID_Y_SIZE; i++)
                            {
                                for (int j = 0; j < GRID_X_SIZE; j++)
                                {
                                    if (ExsitBubble[i][j] != null)
                                    {
                                        FallList.Add(ExsitBubble[i][j]);
                                    }
                                }
                            }
                        }
                        RemoveFallBubble(elapsedTime);
                        if (FallList.Count == 0)
                        {
                            if (win)
                            {
                                Navigate(new GameOverScreen(true, 1));
                            }
                            else
                            {
                                Navigate(new GameOverScreen(false, 1));
                            }
                        }
                        break;

                    case GameState.WillOver:
                        // WillOver pops up the tips screen with tipsIndex -4 and this screen as
                        // LastScreen. popupSaveTip makes it a one-time popup. Disabling this
                        // screen halts everything in this method except base.Update until the
                        // screen is re-enabled.
                        if (!(Context as BubbleGame).variableBank.popupSaveTip)
                        {
                            (Context as BubbleGame).variableBank.popupSaveTip = true;
                            Enabled = false;
                            Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -4), new NavigationParameter("LastScreen", this));
                        }
                        break;
                }
                // lastScore, the score label's target, is re-read only while the label is caught
                // up. When the label text differs, easing starts and the target stays frozen until
                // the label reaches it; a newer score is picked up after that.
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
                    // The label text is parsed every frame, so it must always hold an integer.
                    // Each step closes a fifth of the gap by integer division, with a minimum step
                    // of 1. From 0 toward 100 the label reads 20, 36, 48, 58, 66, and so on,
                    // finishing with single steps once the gap is under 5.
                    int oriScore = Convert.ToInt32(yourScoreLabel.Text);
                    if (oriScore < lastScore)
                    {
                        if ((lastScore - oriScore) / 5f < 1)
                        {
                            oriScore += 1;
                        }
                        else
                        {
                            oriScore += (lastScore - oriScore) / 5;
                        }
                        yourScoreLabel.Text = oriScore.ToString();
                        // The origin is recentred because the text width changes with the number
                        // of digits.
                        yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height / 2);
                    }
                    else if (oriScore > lastScore)
                    {
                        // Downward easing mirrors the rise: a gap under 5 steps by one, and a
                        // larger gap by a fifth of itself.
                        if ((oriScore - lastScore) / 5f < 1 && (oriScore - lastScore) / 5f != 0)
                        {
                            oriScore -= 1;
                        }
                        else
                        {
                            oriScore -= (oriScore - lastScore) / 5;
                        }
                        yourScoreLabel.Text = oriScore.ToString();
                        yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height / 2);
                    }
                    if (oriScore == lastScore)
                    {
                        lastUpdate = true;
                    }
                }
                // The high-score label only climbs toward lastScore, by the same fifth-of-the-gap
                // rule. Its origin is the bottom centre rather than the centre.
                int oriHighScore = Convert.ToInt32(highScoreLabel.Text);
                if (oriHighScore < lastScore)
                {
                    if ((lastScore - oriHighScore) / 5f < 1)
                    {
                        oriHighScore += 1;
                    }
                    else
                    {
                        oriHighScore += (lastScore - oriHighScore) / 5;
                    }
                    highScoreLabel.Text = oriHighScore.ToString();
                    highScoreLabel.Origin = new Vector2(highScoreLabel.Width / 2, highScoreLabel.Height);
                }
                // The money label eases up toward the shared GetMoney total by the same rule.
                int oriMoney = Convert.ToInt32(moneyLabel.Text);
                if (oriMoney < StateManager.Shared.Get<int>("GetMoney"))
                {
                    if ((StateManager.Shared.Get<int>("GetMoney") - oriMoney) / 5f < 1)
                    {
                        oriMoney += 1;
                    }
                    else
                    {
                        oriMoney += (StateManager.Shared.Get<int>("GetMoney") - oriMoney) / 5;
                    }
                    moneyLabel.Text = oriMoney.ToString();
                    moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);
                }

                if (starTimeParticle != null)
                {
                    starTimeParticle.Update(elapsedTime);
                }
                
                if (winPs != null)
                {
                    winPs.Update(elapsedTime,totalTime);
                }
                // The money text is then set straight from GetMoney and recentred.
                if (moneyLabel != null)
                {
                    moneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
                    moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);
                }
                // CircleLable pulses: its scale grows 0.01 per frame from 0.6 to 1 while its
                // opacity drops 0.0025. Each 40-frame cycle ends near 0.9 opacity before both
                // reset to 0.6 and 1. This runs whether or not the circle is visible.
                if (CircleLable != null)
                {
                    if (CircleLable.Scale < 1)
                    {
                        CircleLable.Scale += 0.01f;
                        if (CircleLable.Opacity - .0025f < 0)
                        {
                            CircleLable.Opacity = 0f;
                        }
                        else
                        {
                            CircleLable.Opacity -= .0025f;
                        }
                    }
                    else
                    {
                        CircleLable.Scale = .6f;
                        CircleLable.Opacity = 1f;
                    }
                }
                // The tutorial hand waits one second of accumulated time, then moves 2.8 pixels
                // left and 4.4 down per frame until it passes x 92. The next frame snaps it to
                // (92, 657). From x 94, for example, it moves once to 91.2 and is then snapped.
                if (playRoationHand)
                {
                    handDelayTime += elapsedTime.Milliseconds * .001f;
                    if (HandLable != null&&handDelayTime>=1)
                    {
                        if (HandLable.Position.X > 92f)
                        {
                            HandLable.Position -= new Vector2(2.8f, -4.4f);
                        }
                        else
                        {
                            HandLable.Position = new Vector2(92f, 657f);
                        }
                        // The exact-92 test holds only after the snap. At rest the circle is shown
                        // once, offset from the hand by its half size at 0.6 scale minus (15, 20).
                        // This inner block pulses it again, so the pulse advances twice per frame
                        // while the hand rests.
                        if (HandLable.Position.X == 92f)
                        {
                            if (!CircleLable.Visible)
                            {
                                CircleLable.Visible = true;
                                CircleLable.Position=new Vector2(92f, 657f)+new Vector2(CircleLable.Width/2*.6f-15, CircleLable.Height/2*.6f-20);
                            }
                        if (CircleLable != null)
                        {
                            if (CircleLable.Scale < 1)
                            {
                                CircleLable.Scale += 0.01f;
                                if (CircleLable.Opacity - .0025f < 0)
                                {
                                    CircleLable.Opacity = 0f;
                                }
                                else
                                {
                                    CircleLable.Opacity -= .0025f;
                                }
                            }
                            else
                            {
                                CircleLable.Scale = .6f;
                                CircleLable.Opacity = 1f;
                            }
                        }
                           
                        }
                    }
                }
                else if(!showStudyLayer)
                {
                    displayStudyLayer+=elapsedTime.Milliseconds*.001f;
                    if (displayStudyLayer > 3 && StudyLayer.Visible)
                    {
                        StudyLayer.Visible = false;
                    }
                }
                (Context as BubbleGame).bubbleVar.bubbleLayerPos = BubbleLayer.Position;
                (Context as BubbleGame).bubbleVar.bomboCount = bobmoNum;
                (Context as BubbleGame).bubbleVar.baidaCount = baidaNum;
                (Context as BubbleGame).bubbleVar.lineOfSight = drawLineOfSight;
                (Context as BubbleGame).bubbleVar.useSaveMeTime = (Context as BubbleGame).variableBank.useSaveTime;
               // Runs after this frame's board position, bomb and baida counts, aiming-line flag
               // and save-me count have been copied into the game's shared bubbleVar.
               GetExsitBubbleSprite();
            }
            // base.Update runs whether or not the screen is enabled; only the Money and Air early
            // returns skip it.
            base.Update(elapsedTime,totalTime);

        }
    }
}
