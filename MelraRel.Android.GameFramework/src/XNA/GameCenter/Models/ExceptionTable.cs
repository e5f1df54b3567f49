/*
 * Maps numeric error codes to English message templates whose {0}, {1} and {2} slots take
 * operation names, reasons, property values, bounds or level names.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public static class ExceptionTable
	{
		/// <summary>
		/// Codes have gaps, for example 20004 to 20006, and the Dictionary indexer throws
		/// KeyNotFoundException for any code without an entry.
		/// </summary>
		public static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
		{
			{ 20000, "{0} failed: {1}" },
			{ 20001, "{0} timed out." },
			{ 20002, "The connection to the GameCenter server was lost." },
			{ 20003, "The GameCenter configuration could not be loaded." },
			{ 20007, "A game cannot be created without a level." },
			{ 20008, "A game cannot be quick joined without a level." },
			{ 20009, "Property {0} is below the lower bound {1} of level {2}." },
			{ 20010, "Property {0} is above the upper bound {1} of level {2}." },
			{ 20011, "{0} needs a joined game." },
			{ 20100, "Not logged in to the GameCenter: {0} was not done." },
		};
	}
}
