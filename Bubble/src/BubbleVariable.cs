/*
 * Snapshot of a game in progress, stored by BubbleGame under the "BubbleVariable" state key on
 * deactivation. It holds board bubbles as separate kind, X and Y lists, plus the layer position
 * and counters.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Bubble
{
    public class BubbleVariable
    {
        public List<BubbleKind> bubbleBankKind { get; set; }
        public List<int> bubbleBankX { get; set; }
        public List<int> bubbleBankY { get; set; }
        public Vector2 bubbleLayerPos { get; set; }
        public float useSaveMeTime { get; set; }
        public float bomboCount { get; set; }
        public float baidaCount { get; set; }
        public bool lineOfSight { get; set; }

        /// <summary>
        /// The lists start empty, so a new instance never has null lists.
        /// </summary>
        public BubbleVariable()
        {
            bubbleBankKind = new List<BubbleKind>();
            bubbleBankX = new List<int>();
            bubbleBankY = new List<int>();
        }
    }
}
