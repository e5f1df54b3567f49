/*
 * Holds one game's name, bounds, bet, tax, state and owner as plain settable properties with no
 * checks.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public class Game
	{
		public string Name { get; set; }
		public long LowBounds { get; set; }
		public long HighBounds { get; set; }
		public long Bet { get; set; }
		public long Tax { get; set; }
		public GameState State { get; set; }
		public Player Owner { get; set; }
	}
}
