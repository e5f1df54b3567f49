/*
 * Describes a level by its bounds, bet, tax, free flag and user count, all plain unchecked
 * properties.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public class Level
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public bool IsFree { get; set; }
		public long LowBounds { get; set; }
		public long HighBounds { get; set; }
		public long Bet { get; set; }
		public long Tax { get; set; }
		public int UserCount { get; set; }
	}
}
