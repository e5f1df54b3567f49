/*
 * Drives the level screen's per-frame visual effects: it swaps in the next bubble once its linking
 * effect ends, builds the aiming guide, pulses a line label and grows then fades a label.
 * AddBubbleEffect is meant to be called repeatedly. Its first call of a cycle raises addBubble,
 * playAddEffect and hasPlayOnce, changes the roundy and hand styles and starts nextSprite's
 * effect. The call that sees the effect finished replaces nextSprite with a new playerSprite in
 * MaskLayer, recolours batterSprite, clears all cycle flags and nextSprite, and, when
 * drawLineOfSight is set, rebuilds the guide through SetLineOfSight. UnloadContent releases this
 * screen's content manager.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;

using Bubble.Sprites;
using Android.Content.PM;
using Newtonsoft.Json;

namespace Bubble.Screens
{    
    /// <summary>
    /// Screen designed for Level based game play, uses a menu for pasuing, show win or loss, and quit game
    /// </summary>
    public partial class LevelGameScreen : GameScreenObj
    {
        #region Methods

        /// <summary>
        /// Starts the add bubble effect
        /// </summary>
        private void AddBubbleEffect()
        {
            // These flags are raised only here and lowered together further down once the effect
            // completes, so they mark that a swap cycle is in progress.
            if (!addBubble)
            {                
                addBubble = true;                
            }

            if (!playAddEffect)
            {
                playAddEffect = true;                
            }

            if (!hasPlayOnce)
            {   
                // hasPlayOnce keeps the style change and effect start to the first call of a
                // cycle. Any style other than Dangious, Normal or Serious is reset to Normal on
                // both sprites, Dangious is raised to Serious, and Normal and Serious are left as
                // they are; the two != tests in the second condition always hold once its == test
                // does.
                hasPlayOnce = true;

                //Change the roudy state
                //如果roundy状态还是容易状态                 
                if (roundySprite.nowStyle != RoundySprite.roundyStyle.Dangious &&
                    roundySprite.nowStyle != RoundySprite.roundyStyle.Normal &&
                    roundySprite.nowStyle != RoundySprite.roundyStyle.Serious)
                {
                    //变为平常状态
                    handSprite.ChangeStyle(RoundySprite.roundyStyle.Normal);
                    roundySprite.ChangeStyle(RoundySprite.roundyStyle.Normal);
                }
                else if (roundySprite.nowStyle == RoundySprite.roundyStyle.Dangious &&
                    roundySprite.nowStyle != RoundySprite.roundyStyle.Normal &&
                    roundySprite.nowStyle != RoundySprite.roundyStyle.Serious)
                {
                    handSprite.ChangeStyle(RoundySprite.roundyStyle.Serious);
                    roundySprite.ChangeStyle(RoundySprite.roundyStyle.Serious);
                }

                // The linking effect starts only when nextSprite has not already finished one and
                // is not already in the Effect state. hasPlayedEffect stops ChangeState(Effect)
                // from being issued twice in one cycle.
                if (!nextSprite.effectPlayOver && nextSprite.state != BubbleState.Effect)
                {
                    //告知roundy将要播放动画
                    handSprite.ChangePlayEffect();
                    roundySprite.ChangePlayEffect();

                    if (!hasPlayedEffect)
                    {
                        hasPlayedEffect = true;

                        //泡泡进行连接效果
                        nextSprite.ChangeState(BubbleState.Effect);
                    }
                }                
            }

            // This block also runs on the call that started the cycle, so if nextSprite is already
            // finished or in state None, the swap completes in that same call.
            if (playAddEffect)
            {
                //当泡泡消除动画结束时
                if (nextSprite.effectPlayOver || nextSprite.state == BubbleState.None)
                {
                    // The replacement bubble has the same kind as nextSprite and is created with
                    // -1, -1 as they stand. It takes the current angle as its MoveAngle.
                    playerSprite = new BubbleSprite(contentManager, nextSprite.kind, -1, -1);
                    MaskLayer.RemoveChild(nextSprite);
                    addFirstRow = false;
                    playerSprite.MoveAngle = angle;
                    MaskLayer.AddChild(playerSprite);

                    // Clearing every cycle flag lets the next call to AddBubbleEffect begin a
                    // fresh cycle, including the style change and effect start.
                    hasPlayedEffect = false;
                    playAddEffect = false;
                    addBubble = false;
                    hasPlayOnce = false;
                    hasCheckThirdPos = false;

                    //改变battery的颜色
                    //因为播放动画还没有重新进行颜色初始化
                    batterSprite.fire = false;
                    // Each kind maps to a fixed RGB colour for batterSprite. Special shares
                    // Purple's value (178, 23, 232), and Dark and any kind without a case get
                    // white.
                    switch (nextSprite.kind)
                    {
                        //浅蓝色
                        case BubbleKind.LightBlue:
                            batterSprite.ChangeColor(new Color(0, 227, 227));                    
                            break;
                        //蓝色
                        case BubbleKind.Blue:
                            batterSprite.ChangeColor(new Color(0, 172, 255));                    
                            break;
                        //红色
                        case BubbleKind.Red:
                            batterSprite.ChangeColor(new Color(213, 0, 0));                    
                            break;
                        //桃红
                        case BubbleKind.LightRed:
                            batterSprite.ChangeColor(new Color(237, 8, 219));
                            break;
                        //橙色
                        case BubbleKind.Orange:
                            batterSprite.ChangeColor(new Color(226, 160, 0));                    
                            break;
                        //紫色
                        case BubbleKind.Purple:
                            batterSprite.ChangeColor(new Color(178, 23, 232));                    
                            break;
                        //黄色
                        case BubbleKind.Yellow:
                            batterSprite.ChangeColor(new Color(246, 232, 0));
                            break;
                        //绿色
                        case BubbleKind.Green:
                            batterSprite.ChangeColor(new Color(7, 207, 1));
                            break;
                        //暗白色
                        case BubbleKind.Dark:
                            batterSprite.ChangeColor(Color.White);
                            break;
                        //特殊色        
                        case BubbleKind.Special:
                            batterSprite.ChangeColor(new Color(178, 23, 232));
                            break;
                        //炸弹
                        case BubbleKind.Bomb:
                            batterSprite.ChangeColor(Color.Black);
                            break;
                        default:
                            batterSprite.ChangeColor(Color.White);
                            break;
                    }

                    // nextSprite is cleared only after its kind has been read for the colour
                    // switch, so the order of these steps matters; any later reader of nextSprite
                    // sees null until it is set again.
                    nextSprite = null;

                    if (drawLineOfSight)
                    {
                        // The guide takes its colour from the new playerSprite, not from the
                        // bubble that was just removed.
                        SetLineOfSight(GetCurrentKindColor(playerSprite));
                    }
                }
            }
        }        

        /// <summary>
        /// Sets the line of sight
        /// </summary>
        private void SetLineOfSight(Color thisColor)
        {
            // Old nodes and the obstacle list are discarded, so each call builds the guide from
            // scratch against the current grid.
            lineEle.ClearFlows();

            lineCheckList.Clear();

            // One flow holds the whole path, both the straight segment and the segment after the
            // side-wall bounce.
            ElectricFlow flow = lineEle.AddFlow(TimeSpan.FromSeconds(0.2f));

            //无路下路添加下一行待查球
            for (int i = 29; i >= 0; i--)
            {
                // Rows 29 down to 0 and 10 columns of ExsitBubble are scanned, and every non-null
                // cell becomes an obstacle that can end the guide.
                for (int j = 0; j < 10; j++)
                {
                    if (ExsitBubble[i][j] != null)
                    {
                        lineCheckList.Add(ExsitBubble[i][j]);
                    }
                }
            }
            
            //格子大小
            int GridSize = GRID_Y_SIZE;
            // vertical (GRID_X_SIZE) is added to twice the bubble radius as the clearance margin
            // in the obstacle tests of the angled branches.
            int vertical = GRID_X_SIZE;
            // endAddFlow becomes true when a step comes within that margin of a bubble. Because it
            // is not reset between segments, a hit in the first segment also makes the second
            // segment's loop break before adding any node.
            endAddFlow = false;

            //顶部路线规划
            if (Math.Sin(angle) > 0 && Math.Cos(angle) > 0)
            {
                // With a positive sine and cosine, each step moves left and up from (245, 670),
                // and 245 is the distance from that origin to x = 0. Factor2 is the number of
                // steps needed to reach the left wall. For example, with GridSize 40, offsetDis 0
                // and angle 60°, it is (245 − 20) / (40 × 0.5) = 11.25, so i runs from 0 to 11,
                // and steps i ≤ 2 are skipped so the guide starts four grid steps from the origin.
                float factor2 = (245f - GridSize / 2 - offsetDis) / (float)(GridSize * Math.Cos(angle));
                //根据当前角度 标记中间转弯路径                
                for (int i = 0; i < factor2; i++)
                {
                    //直角三角形中x轴距离
                    if (i > 2)
                    {
                        Vector2 tempPoint = new Vector2(245f, 670f) - new Vector2((float)(GridSize * (i + 1) * Math.Cos(angle)), (float)(GridSize * (i + 1) * Math.Sin(angle)));
                        //过滤掉不过格子走的线
                        if (tempPoint.Y <= BubbleLayer.Position.Y)
                        {
                            break;
                        }

                        foreach (BubbleSprite sprite in lineCheckList)
                        {
                            if (Vector2.Distance(sprite.Position + new Vector2(0f, BubbleLayer.Position.Y), tempPoint) <= Radius * 2 + vertical)
                            {
                                endAddFlow = true;
                                break;
                            }
                        }

                        if (endAddFlow)
                        {
                            break;
                        }

                        // When a step passes the left wall at x = GridSize/2 + offsetDis, a node
                        // is placed where the line meets that wall: the horizontal run (245 −
                        // wall) times tan(angle) gives the rise above y = 670. This node becomes
                        // the bounce point, and the first segment ends there.
                        if (tempPoint.X < GridSize / 2 + offsetDis)
                        {
                            flow.AddNode(new Vector2(GridSize / 2 + offsetDis, 670f - (245 - GridSize / 2 - offsetDis) * (float)Math.Tan(angle)), 0f, 0f);
                            break;
                        }

                        flow.AddNode(tempPoint, 0f, 0f);
                        flow.SetColor(thisColor);
                    }
                }

                //转弯以后路线规划
                if (flow.ElectricNodes.Count > 0)
                {


                    // The second segment continues from the last node added, which is the wall
                    // point only when the first loop ended at the wall.
                    Vector2 temp = flow.ElectricNodes[flow.ElectricNodes.Count - 1].Position;

                    // Factor is the number of steps needed to cross the play width of 480 minus
                    // one grid and twice offset at the same horizontal speed.
                    double factor = (float)(480 - GridSize - this.offset * 2) / (float)(GridSize * Math.Cos(angle));
                    for (int i = 0; i < factor; i++)
                    {
                        //的到实际转弯后点的坐标
                        Vector2 tempPoint = temp - new Vector2(-(float)(GridSize * (i + 1) * Math.Cos(angle)), (float)(GridSize * (i + 1) * Math.Sin(angle)));
                        if (tempPoint.Y <= BubbleLayer.Position.Y)
                        {
                            break;
                        }

                        foreach (BubbleSprite sprite in lineCheckList)
                        {
                            if (Vector2.Distance(sprite.Position + new Vector2(0f, BubbleLayer.Position.Y), tempPoint) <= Radius * 2 + vertical)
                            {
                                endAddFlow = true;
                                break;
                            }
                        }

                        if (endAddFlow)
                        {
                            break;
                        }

                        flow.AddNode(tempPoint, 0f, 0f);
                        flow.SetColor(thisColor);
                    }
                }

            }// 右向，上向
            else if (Math.Sin(angle) > 0 && Math.Cos(angle) < 0)
            {
                //根据当前角度 标记中间转弯路径
                double factor2 = (235 - GridSize / 2 - offsetDis) / (float)(GridSize * Math.Abs(Math.Cos(angle)));
                // With a negative cosine, the steps move right and up. 235 is the distance from x
                // = 245 to the 480 edge, so this mirrors the left-wall case.
                for (int i = 0; i < factor2; i++)
                {
                    //直角三角形中x轴距离
                    if (i > 2)
                    {
                        Vector2 tempPoint = new Vector2(245f, 670f) + new Vector2((float)(GridSize * (i + 1) * Math.Abs(Math.Cos(angle))), (float)-(GridSize * (i + 1) * Math.Sin(angle)));
                        //过滤掉不过格子走的线
                        if (tempPoint.Y <= BubbleLayer.Position.Y)
                        {
                            break;
                        }

                        foreach (BubbleSprite sprite in lineCheckList)
                        {

                            if (Vector2.Distance(sprite.Position + new Vector2(0f, BubbleLayer.Position.Y), tempPoint) <= Radius * 2 + vertical)
                            {
                                endAddFlow = true;
                                break;
                            }
                        }

                        if (endAddFlow)
                        {
                            break;
                        }

                        if (tempPoint.X > 480 - GridSize / 2 - offsetDis)
                        {
                            // Tan(angle) is negative here because the cosine is negative, so
                            // adding it puts the wall point above y = 670, at the height where the
                            // line reaches the right wall.
                            flow.AddNode(new Vector2(480 - GridSize / 2 - offsetDis, 670f + (235 - GridSize / 2 - offsetDis) * (float)Math.Tan(angle)), 0f, 0f);
                            break;
                        }

                        flow.AddNode(tempPoint, 0f, 0f);
                        flow.SetColor(thisColor);
                    }
                }

                //转弯路线后路线规划
                if (flow.ElectricNodes.Count > 0)
                {

                    Vector2 temp = flow.ElectricNodes[flow.ElectricNodes.Count - 1].Position;

                    double factor = (float)(480 - GridSize - this.offset * 2) / (float)(GridSize * Math.Abs(Math.Cos(angle)));
                    for (int i = 0; i < factor; i++)
                    {
                        // After the right-wall bounce, x decreases while y keeps decreasing, so
                        // the path heads left and up.
                        Vector2 tempPoint = temp + new Vector2(-(float)(GridSize * (i + 1) * Math.Abs(Math.Cos(angle))), (float)-(GridSize * (i + 1) * Math.Sin(angle)));
                        if (tempPoint.Y <= BubbleLayer.Position.Y)
                        {
                            break;
                        }

                        foreach (BubbleSprite sprite in lineCheckList)
                        {
                            if (Vector2.Distance(sprite.Position + new Vector2(0f, BubbleLayer.Position.Y), tempPoint) <= Radius * 2 + vertical)
                            {
                                endAddFlow = true;
                                break;
                            }
                        }

                        if (endAddFlow)
                        {
                            break;
                        }

                        flow.AddNode(tempPoint, 0f, 0f);
                        flow.SetColor(thisColor);
                    }
                }
                
            }// 垂直向上
            else
            {
                
                // This branch is taken when sin(angle) ≤ 0 or cos(angle) is exactly zero. Its loop
                // bound is the screen height of 670 divided into grid steps.
                for (int i = 0; i < 670f / GridSize; i++)
                {
                    if (i > 2)
                    {
                        Vector2 tempPoint = new Vector2(245f, 670f) + new Vector2(0f, (float)-GridSize);
                        if (tempPoint.Y <= BubbleLayer.Position.Y)
                        {
                            break;
                        }

                        foreach (BubbleSprite sprite in lineCheckList)
                        {
                            // The clearance here is Radius*2 + offset, not the GRID_X_SIZE margin
                            // that the angled branches use.
                            if (Vector2.Distance(sprite.Position + new Vector2(0f, BubbleLayer.Position.Y), tempPoint) <= Radius * 2 + this.offset)
                            {
                                endAddFlow = true;
                                break;
                            }
                        }

                        if (endAddFlow)
                        {
                            break;
                        }

                        flow.AddNode(tempPoint, 0f, 0f);
                        flow.SetColor(thisColor);
                    }
                }                
            }
            // Set even when no node was added, for example when the first step is already blocked.
            startEffectLineOfSight = true;
        }

        /// <summary>
        /// Only the roundy sprite is switched to Cry here; handSprite keeps its current style.
        /// </summary>
        private void MakeRoundyCry()
        {            
            roundySprite.ChangeStyle(RoundySprite.roundyStyle.Cry);
        }

        /// <summary>
        /// Called each frame, it pulses linelabel[1] between opacity 0 and 1 in steps of 0.03 while
        /// playLineEffect is set. reduseOp is the direction, with true meaning fading out. From 1
        /// it takes about 34 calls to reach 1 − 34 × 0.03 = −0.02, which is clamped to 0 and
        /// reverses the direction.
        /// </summary>
        private void PlayLineEffect()
        {            
            if (playLineEffect)
            {
                // The first call after the pulse starts shows the label at full opacity and begins
                // by fading it.
                if (!linelabel[1].Visible)
                {
                    reduseOp = true;
                    linelabel[1].Visible = true;
                    linelabel[1].Opacity = 1f;
                }

                if (linelabel[1].Visible)
                {

                    if (linelabel[1].Opacity <= 1f && reduseOp)
                    {
                        linelabel[1].Opacity -= 0.03f;
                    }

                    if (linelabel[1].Opacity >= 0f && !reduseOp)
                    {
                        linelabel[1].Opacity += 0.03f;
                    }

                    // These clamps undo the overshoot of the 0.03 step and flip the direction,
                    // keeping opacity within 0 to 1.
                    if (linelabel[1].Opacity <= 0f && reduseOp)
                    {
                        linelabel[1].Opacity = 0f;
                        reduseOp = false;
                    }

                    if (linelabel[1].Opacity >= 1f && !reduseOp)
                    {
                        linelabel[1].Opacity = 1f;
                        reduseOp = true;
                    }
                }
            }
            else
            {                
                // Resetting to full opacity here makes the next pulse start from 1.
                linelabel[1].Visible = false;
                linelabel[1].Opacity = 1f;
            }
        }

        /// <summary>
        /// Called each frame for a visible label, it grows Scale by 0.02 per call until it reaches
        /// 1, then holds Scale at 1 and lowers Opacity by 0.05 per call until it is hidden. For
        /// example, a label starting at scale 0.5 and opacity 1 grows for about 25 calls and fades
        /// for about 20 more. Nothing here restores Scale or Opacity, so the caller must reset them
        /// before showing the label again.
        /// </summary>
        private void PlayGoodJobEffect(Label label)
        {
            if (label.Visible)
            {                
                if (label.Scale >= 1f)
                {
                    label.Scale = 1f;

                    if (label.Opacity > 0f)
                    {
                        label.Opacity -= 0.05f;
                    }
                    else
                    {
                        // Opacity can overshoot below zero after the last 0.05 step, so it is
                        // clamped to 0 before the label is hidden.
                        label.Opacity = 0f;
                        label.Visible = false;
                    }
                }
                else
                {
                    label.Scale += 0.02f;
                }
            }
        }

        /// <summary>
        /// UnLoad your graphics content.
        /// </summary>
        public override void UnloadContent()
        {   
            // Unloading the screen's own contentManager releases every asset loaded through it
            // before the base screen's unload runs.
            contentManager.Unload();
            base.UnloadContent();
        }
        #endregion

    }
}
