using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Bubble;

namespace Bubble
{
	// Provides a center for the various methods used to create XnaPrimitives.
	// Any additional methods to create specific primitives can be added here.
	public class PrimitiveUtil
	{
		/// <summary>
		/// Primitive type used to draw a line given a set of Vertices
		/// </summary>
		/// <param name="gd">GraphicsDevice reference to be used to draw the data</param>
		/// <param name="nodes">List of nodes used to define the shape of the line</param>
		/// <param name="color">Color of the data</param>
		public static VertexPositionColor[] DrawLine(GraphicsDevice gd, List<ElectricNode> nodes, int segments, Color color)
		{
			// Enusre that the default graphics items are properly initialized
			EnsureInitialization(gd);

			// Each segment between two nodes gets exactly segments vertices, so 4 nodes with 8
			// segments give 24 vertices. With fewer than two nodes count is zero or negative and
			// the allocation or draw fails.
			int count = (nodes.Count - 1) * segments;

			// Allocating VertexPositionColor array
			VertexPositionColor[] List = new VertexPositionColor[count];
			
			for (int i = 0; i < nodes.Count - 1; i++)
			{

				float t = 0.0f;
				// t runs 0, 1/segments, ... up to (segments-1)/segments, so the last node itself
				// is never emitted; each span stops one step short of its end.
				for (int j = 0; j < segments; j++)
				{
					float x = nodes[i + 1].Position.X * t + nodes[i].Position.X * (1 - t);
					float y = nodes[i + 1].Position.Y * t + nodes[i].Position.Y * (1 - t);

					List[i * segments + j] = new VertexPositionColor();
					List[i * segments + j].Position = new Vector3(x, y, 0.0f);
					List[i * segments + j].Color = color;
					t += 1.0f / segments;
				}
			}
			
			// A LineStrip of count vertices holds count - 1 lines, so this draws every emitted
			// vertex.
			gd.DrawUserPrimitives(PrimitiveType.LineStrip, List, 0, count - 1);

			return List;
		}
		
		/// <summary>
		/// Needs at least three nodes, because nodes[2] is read before the loop.
		/// </summary>
		public static VertexPositionColor[] DrawBezierCurve(GraphicsDevice gd, List<ElectricNode> nodes, int segments, Color color)
		{
			// Enusre that the default graphics items are properly initialized
			EnsureInitialization(gd);

			Vector2 control = nodes[2].Position;
			Vector2 end = nodes[1].Position;
			Vector2 start = nodes[0].Position;

			int count = (nodes.Count - 1) * segments;

			// Allocating VertexPositionColor array
			VertexPositionColor[] List = new VertexPositionColor[count];

			for (int i = 0; i < nodes.Count - 1; i++)
			{

				// The control point is two nodes ahead, clamped to the last node for the final
				// spans.
				int next = i + 2 >= nodes.Count ? nodes.Count - 1 : i + 2;

				control = nodes[next].Position;
				end = nodes[i + 1].Position;
				start = nodes[i].Position;

				float t = 0.0f;
				for (int j = 0; j < segments; j++)
				{
					// Quadratic Bezier weights (1-t)^2, 2(1-t)t and t^2, with the neighbour node
					// as the middle point and the node two ahead as the far point.
					float x = (float)Math.Pow(1 - t, 2) * start.X + 2.0f * (1 - t) * t * end.X + t * t * control.X;
					float y = (float)Math.Pow(1 - t, 2) * start.Y + 2.0f * (1 - t) * t * end.Y + t * t * control.Y;

					List[i * segments + j] = new VertexPositionColor();
					List[i * segments + j].Position = new Vector3(x, y, 0.0f);
					List[i * segments + j].Color = color;
					// t only reaches about 0.5, so each span covers the first half of its curve,
					// ending near the next node.
					t += 0.5f / segments;
				}
			}

			gd.DrawUserPrimitives(PrimitiveType.LineStrip, List, 0, count - 1);

			return List;
		}

		public static VertexPositionColor[] DrawCatmullRomCurve(GraphicsDevice gd, List<ElectricNode> nodes, int segments, Color color)
		{
			// Enusre that the default graphics items are properly initialized
			EnsureInitialization(gd);

			Vector2 start = nodes[0].Position;
			Vector2 control1 = nodes[0].Position;
			Vector2 control2 = nodes[0].Position;
			Vector2 end = nodes[0].Position;

			int count = (nodes.Count - 1) * segments;

			// Allocating VertexPositionColor array
			VertexPositionColor[] List = new VertexPositionColor[count];
			// i starts at 2 and runs to nodes.Count, giving nodes.Count - 1 spans; (i - 2) keeps
			// the write index inside the count-sized array.
			for (int i = 2; i < nodes.Count + 1; i++)
			{
				// Past the end the index clamps to the last node, so the final span repeats it as
				// its far point.
				int j = i >= nodes.Count ? nodes.Count - 1 : i;
				start = nodes[j].Position;

				if (i >= 1)
				{
					j = (i - 1) >= nodes.Count ? nodes.Count - 1 : (i - 1);
					end = nodes[j].Position;
				}

				if (i >= 2)
				{
					j = (i - 2) >= nodes.Count ? nodes.Count - 1 : (i - 2);
					control2 = nodes[j].Position;
				}

				if (i >= 3)
				{
					j = (i - 3) >= nodes.Count ? nodes.Count - 1 : (i - 3);
					// Until i reaches 3, control1 stays at nodes[0], so the first span uses node 0
					// as its own outer neighbour.
					control1 = nodes[j].Position;
				}

				float t = 0.0f;
				Vector2 v;
				for (j = 0; j < segments; j++)
				{
					// The arguments are passed in the order control1, control2, end, start, so the
					// drawn span runs from control2 to end.
					v = Vector2.CatmullRom(control1, control2, end, start, t);

					List[(i - 2) * segments + j] = new VertexPositionColor();
					List[(i - 2) * segments + j].Position = new Vector3(v.X, v.Y, 0.0f);
					List[(i - 2) * segments + j].Color = color;
					t += 1.0f / segments;
				}
			}

			gd.DrawUserPrimitives(PrimitiveType.LineStrip, List, 0, count - 1);

			return List;
		}
		
		private static BasicEffect basicEffect;

		/// <summary>
		/// Ensures the default graphics objecst are properly initialized
		/// </summary>
		/// <param name="gd">GraphicsDevice refernce</param>
		private static void EnsureInitialization(GraphicsDevice gd)
		{
			// One effect is kept per graphics device, with an orthographic projection that maps
			// pixel coordinates to the viewport, with y growing downward.
			if (basicEffect == null || basicEffect.IsDisposed || basicEffect.GraphicsDevice != gd)
			{
				if (basicEffect != null)
					basicEffect.Dispose();
				basicEffect = new BasicEffect(gd);
			}
			BasicEffect be = basicEffect;

			be.Projection = Microsoft.Xna.Framework.Matrix.CreateOrthographicOffCenter(
				   0, gd.Viewport.Width, gd.Viewport.Height, 0, 0, 1);
			// The pass has to be applied before DrawUserPrimitives so the projection is in effect.
			be.CurrentTechnique.Passes[0].Apply();
		}
	}
}
