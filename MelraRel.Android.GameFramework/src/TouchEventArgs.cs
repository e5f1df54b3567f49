/*
 * Event data for a touch at a position, which handlers can cancel through the inherited Cancel
 * flag.
 */
namespace MelraRel.Android.GameFramework
{
	using System.ComponentModel;
	using System.Diagnostics;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input.Touch;

	using MelraRel.Android.GameFramework.UI;

	[DebuggerDisplay("Position={Position}")]
	public class TouchEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Returns a new instance at the origin on every call, so a handler can change it without
		/// affecting others.
		/// </summary>
		public static TouchEventArgs Empty 
		{ 
			get
			{
				return new TouchEventArgs(Vector2.Zero);
			} 	
		}

		public Vector2 Position { get; set; }

		public TouchEventArgs(Vector2 position)
		{
			Position = position;
		}
	}
}
