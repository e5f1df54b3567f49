/*
 * Holds a player's id, social and in-game names and avatars, title, property amount, ready and
 * away flags, and counts of games played and won.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public class Player
	{
		public int Id { get; set; }
		public string AEUserId { get; set; }
		public string SocialDisplayName { get; set; }
		public string SocialAvatar { get; set; }
		public string GameDisplayName { get; set; }
		public string GameAvatar { get; set; }
		public string GameTitle { get; set; }
		public long Property { get; set; }
		public bool IsReady { get; set; }
		public bool IsAway { get; set; }
		public int GamesPlayed { get; set; }
		public int GamesWon { get; set; }
	}
}
