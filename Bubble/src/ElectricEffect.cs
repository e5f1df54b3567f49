using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace Bubble
{
    /// <summary>
    /// A set of flows (bolts or guide lines) drawn as a curve through their nodes (EffectType,
    /// through PrimitiveUtil) with point textures along it. Density is the number of points on
    /// each flow; 0 puts one point on every node.
    /// </summary>
    public class ElectricEffect
    {
        private const int Segments = 8;
        private GraphicsDevice gd;
        private AESpriteBatch spriteBatch;
        private List<Texture2D> textures;
        private List<ElectricFlow> flows = new List<ElectricFlow>();

        public int Density;
        public ElectricEffectType EffectType = ElectricEffectType.Line;

        public ElectricEffect(GraphicsDevice gd, AESpriteBatch spriteBatch, List<Texture2D> textures)
        {
            this.gd = gd;
            this.spriteBatch = spriteBatch;
            this.textures = textures;
        }

        /// <summary>
        /// Adds an empty flow whose nodes take a new random offset every changeTime.
        /// </summary>
        public ElectricFlow AddFlow(TimeSpan changeTime)
        {
            ElectricFlow flow = new ElectricFlow(changeTime);
            flows.Add(flow);
            return flow;
        }

        public void ClearFlows()
        {
            flows.Clear();
        }

        public void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            foreach (ElectricFlow flow in flows)
                flow.Update(elapsedTime);
        }

        public void Draw(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            foreach (ElectricFlow flow in flows)
            {
                List<ElectricNode> nodes = flow.ElectricNodes;
                if (nodes.Count < 2) continue;
                switch (EffectType)
                {
                    case ElectricEffectType.Line: PrimitiveUtil.DrawLine(gd, nodes, Segments, flow.Color); break;
                    case ElectricEffectType.Bezier: if (nodes.Count > 2) PrimitiveUtil.DrawBezierCurve(gd, nodes, Segments, flow.Color); break;
                    case ElectricEffectType.CatmullRom: PrimitiveUtil.DrawCatmullRomCurve(gd, nodes, Segments, flow.Color); break;
                }
            }
            if (textures.Count == 0) return;
            spriteBatch.Begin();
            foreach (ElectricFlow flow in flows)
            {
                List<ElectricNode> nodes = flow.ElectricNodes;
                if (nodes.Count == 0) continue;
                if (Density <= 0)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        Vector2 dir = i + 1 < nodes.Count ? nodes[i + 1].Position - nodes[i].Position : (i > 0 ? nodes[i].Position - nodes[i - 1].Position : Vector2.UnitX);
                        DrawPoint(textures[i % textures.Count], nodes[i].Position, dir, flow.Color);
                    }
                    continue;
                }
                // Points are spread evenly by length along the polyline, each with a random texture.
                float length = 0;
                for (int i = 1; i < nodes.Count; i++) length += Vector2.Distance(nodes[i - 1].Position, nodes[i].Position);
                int node = 1;
                float passed = 0;
                for (int k = 0; k < Density; k++)
                {
                    float at = Density == 1 ? 0 : length * k / (Density - 1);
                    while (node < nodes.Count - 1 && passed + Vector2.Distance(nodes[node - 1].Position, nodes[node].Position) < at)
                    {
                        passed += Vector2.Distance(nodes[node - 1].Position, nodes[node].Position);
                        node++;
                    }
                    Vector2 a = nodes[Math.Min(node - 1, nodes.Count - 1)].Position;
                    Vector2 b = nodes[Math.Min(node, nodes.Count - 1)].Position;
                    float span = Vector2.Distance(a, b);
                    Vector2 p = span > 0 ? Vector2.Lerp(a, b, MathHelper.Clamp((at - passed) / span, 0, 1)) : a;
                    DrawPoint(textures[RandomManager.Current.Next(textures.Count)], p, b - a, flow.Color);
                }
            }
            spriteBatch.End();
        }

        private void DrawPoint(Texture2D texture, Vector2 position, Vector2 direction, Color color)
        {
            float rotation = direction == Vector2.Zero ? 0 : (float)Math.Atan2(direction.Y, direction.X);
            spriteBatch.Draw(texture, position, null, color, rotation, new Vector2(texture.Width / 2, texture.Height / 2), 1f, SpriteEffects.None, 0);
        }
    }

    /// <summary>
    /// One bolt or guide line: its nodes in order, and the colour it is drawn in.
    /// </summary>
    public class ElectricFlow
    {
        private TimeSpan changeTime;
        private TimeSpan sinceChange;

        public List<ElectricNode> ElectricNodes { get; private set; }
        public Color Color { get; private set; }

        public ElectricFlow(TimeSpan changeTime)
        {
            this.changeTime = changeTime;
            sinceChange = changeTime;
            ElectricNodes = new List<ElectricNode>();
            Color = Color.White;
        }

        /// <summary>
        /// Adds a node at position. It wanders up to range pixels across the flow and moves the
        /// fraction speed of the way to its new offset each frame (0 keeps it still).
        /// </summary>
        public void AddNode(Vector2 position, float range, float speed)
        {
            ElectricNodes.Add(new ElectricNode(position, range, speed));
        }

        public void SetColor(Color color)
        {
            Color = color;
        }

        public void Update(TimeSpan elapsedTime)
        {
            sinceChange += elapsedTime;
            if (sinceChange >= changeTime)
            {
                sinceChange = TimeSpan.Zero;
                NewOffsets();
            }
            foreach (ElectricNode node in ElectricNodes)
                node.Position = Vector2.Lerp(node.Position, node.Origin + node.Target, MathHelper.Clamp(node.Speed, 0, 1));
        }

        private void NewOffsets()
        {
            for (int i = 0; i < ElectricNodes.Count; i++)
            {
                ElectricNode node = ElectricNodes[i];
                Vector2 along = ElectricNodes[Math.Min(i + 1, ElectricNodes.Count - 1)].Origin - ElectricNodes[Math.Max(i - 1, 0)].Origin;
                Vector2 across = along == Vector2.Zero ? Vector2.UnitY : Vector2.Normalize(new Vector2(-along.Y, along.X));
                node.Target = across * node.Range * (float)(RandomManager.Current.NextDouble() * 2 - 1);
            }
        }
    }

    /// <summary>
    /// A point of a flow: where it was placed (Origin) and where it is drawn now (Position).
    /// </summary>
    public class ElectricNode
    {
        public Vector2 Origin;
        public Vector2 Position;
        public Vector2 Target;
        public float Range;
        public float Speed;

        public ElectricNode(Vector2 position, float range, float speed)
        {
            Origin = position;
            Position = position;
            Range = range;
            Speed = speed;
        }
    }
}
