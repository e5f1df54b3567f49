/*
 * Moves a point along a polyline of waypoints, interpolating linearly along one segment at a time
 * with a progress value t from 0 to 1. Run is called once per frame and advances t by elapsed
 * seconds times that segment's speed. It pauses about half a second at each inner waypoint before
 * starting the next segment, and stops at the last waypoint with IsComplete set.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bubble.Class
{
    public class LineMove : Bubble.Class.MoveObj, IDisposable
    {
        private MoveReslut mr = new MoveReslut();

        public List<Vector2> Vector2s = new List<Vector2>();
        public List<float> Speeds = new List<float>();

        public bool IsStatic { get; set; }
        public bool IsComplete { get; set; }
        
        private int step = 0;

        public float Speed { get; set; }
        public float t { get; set; }
        public SpriteEffects Effects { get; set; }

        /// <summary>
        /// At least two waypoints are needed, since Run reads Vector2s[step + 1]. Each waypoint
        /// gets a default speed of 0.1, so a segment takes ten seconds.
        /// </summary>
        public LineMove(params Vector2[] vector2s)
        {
            foreach (Vector2 v in vector2s)
            {
                Vector2s.Add(v);
            }
            for (int i = 0; i < vector2s.Length; i++)
            {
                Speeds.Add(0.1f);
            }
        }

        /// <summary>
        /// Overwrites speeds from index 0 onward; passing more values than there are waypoints
        /// makes the list indexer throw.
        /// </summary>
        public void SetSpeed(params float[] fl)
        {
            for (int i = 0; i < fl.Length; i++)
            {
                Speeds[i] = fl[i];
            }
        }
        public MoveReslut Run(TimeSpan elapsedTime)
        {
            // While static or complete, the previous MoveReslut is returned unchanged, so a
            // finished move keeps reporting its end point.
            if (IsStatic || IsComplete)
            {
            }
            else
            {

                t += (float)(elapsedTime.TotalSeconds * Speeds[step]);
                mr = new MoveReslut();

                if (t > 1)
                {

                    if (step >= Vector2s.Count - 2)
                    {
                        IsComplete = true;
                        t = 1;
                        changeStepTime = 0;
                    }
                    else
                    {
                        // t is reset to 1 on each frame of the hold, so it passes 1 again on the
                        // next call and the hold keeps counting until 0.5 seconds have gathered.
                        changeStepTime += (float)elapsedTime.TotalSeconds;
                        if (changeStepTime > 0.5f)
                        {
                            t = 0;
                            changeStepTime = 0;
                            step++;
                            isStep2 = true;
                        }
                        else
                        {
                            t = 1;
                            hasHeldAtEnd = true;
                        }
                    }
                }
                mr.Position = AgoB(Vector2s[step], Vector2s[step + 1], t);
            }
            return mr;
        }
        public bool isStep2;
        public bool hasHeldAtEnd;
        private float changeStepTime = 0;
        /// <summary>
        /// Linear interpolation: a = (0,0), b = (100,50) and prop 0.25 give (25,12.5).
        /// </summary>
        public static Vector2 AgoB(Vector2 a, Vector2 b, float prop)
        {
            return a * (1 - prop) + prop * b;
        }

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion
    }
}
