/*
 * An empty class with only a parameterless constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework.XNA.Graphics.Graphic2D
{
    public class Shape
	{
		public Shape ()
		{
		}
	}
}
