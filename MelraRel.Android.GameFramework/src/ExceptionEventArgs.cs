/*
 * Wraps an exception as event data for exception event handlers.
 */
using System;

namespace MelraRel.Android.GameFramework
{

	public class ExceptionEventArgs : EventArgs
	{
		public Exception Error { get; set; }

		public ExceptionEventArgs(Exception e)
		{
			Error = e;
		}
	}
}
