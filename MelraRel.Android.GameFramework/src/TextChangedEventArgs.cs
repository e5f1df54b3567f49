/*
 * Event data holding a text value from before and after a change; both values can be set after
 * construction.
 */
namespace MelraRel.Android.GameFramework
{
	using System;
	
	public class TextChangedEventArgs : System.EventArgs
	{
		public string OriginalText
		{
			get;
			set;
		}
		
		public string CurrentText
		{
			get;
			set;
		}

		public TextChangedEventArgs(string originalText, string currentText)
		{
			OriginalText = originalText;
			CurrentText = currentText;
		}
	}
}
