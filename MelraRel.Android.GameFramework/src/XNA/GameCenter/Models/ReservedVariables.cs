/*
 * Short string keys used to name login, player and room fields. Keys are unique only within their
 * own group. "n", "d" and "t" each appear in more than one group, so the group a key belongs to
 * must be known from context.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public class ReservedVariables
	{
		public ReservedVariables ()
		{
		}

		//login process
		public const string LOGIN_DEVICE_ID			=		"d";
		public const string LOGIN_TYPE				=		"t";

		//player info fields
		public const string PLAYER_AEUSER_ID		=		"u";
		public const string PLAYER_SOCIAL_DISPLAY_NAME=		"n";
		public const string PLAYER_SOCIAL_AVATAR		=		"i";
		/// <summary>
		/// Game-side player keys start with an underscore, which keeps them apart from the
		/// one-letter social keys.
		/// </summary>
		public const string PLAYER_GAME_DISPLAY_NAME = "_gd";
		public const string PLAYER_GAME_AVATAR 		=		"_ga";
		public const string PLAYER_GAME_TITLE 		=		"_gt";
		public const string PLAYER_PROPERTY		 	=		"cp";

		//room variables
		public const string LEVEL_NAME				=		"n";
		public const string LEVEL_DISPLAY_NAME		=		"d";
		public const string LEVEL_IS_FREE			=		"f";
		public const string LEVEL_LOW_BOUNDS		=		"l";
		public const string LEVEL_HIGH_BOUNDS		=		"h";
		public const string LEVEL_BET				=		"b";
		public const string LEVEL_TAX				=		"t";
		/// <summary>
		/// The GAME_ keys repeat the letters of the matching LEVEL_ keys, so both sets read the
		/// same field names.
		/// </summary>
		public const string GAME_LOW_BOUNDS		=		"l";
		public const string GAME_HIGH_BOUNDS		=		"h";
		public const string GAME_BET				=		"b";
		public const string GAME_TAX				=		"t";

	}
}
