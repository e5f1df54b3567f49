/*
 * Holds the game's English text as read-only properties returning fixed literals, under mostly the
 * same names as the Chinese set. The names do not line up one to one. Purchase success has a
 * fourth piece, BuySuccess_4, and the aim-line tip is split into Tips_Line1 and Tips_Line2 where
 * the Chinese set has a single Tips_Line.
 */
namespace AndroidBubble.Bubble
{
	/// <summary>
	/// English strings of the game's dialogs, tips and tutorial (Resource.Resource_en_US).
	/// </summary>
	public class English
	{
		public string Button_BuyMore => "Buy More";
		public string BuySuccess_1 => "Purchase Successful";
		public string BuySuccess_2 => "You got";
		public string BuySuccess_3 => "coins.";
		public string BuySuccess_4 => "OK";
		public string Failure_Get_Catalogue => "Could not load the store";
		public string PaymentAdviseContent => "In-app purchases are not supported on this device.";
		public string PaymentAdviseTitle => "Purchases Unavailable";
		public string TipsCongratulations1 => "Congratulations!";
		public string TipsCongratulations2 => "A new scene is unlocked!";
		/// <summary>
		/// Every tutorial pair fills both lines here, including pair 1, whose Down line is empty in
		/// the Chinese set.
		/// </summary>
		public string TipsHelpUp_1 => "Drag to aim,";
		public string TipsHelpDown_1 => "release to shoot the bubble.";
		public string TipsHelpUp_2 => "Match 3 or more bubbles";
		public string TipsHelpDown_2 => "of one colour to pop them.";
		public string TipsHelpUp_3 => "Tap the bubble down here";
		public string TipsHelpDown_3 => "to swap it with the next one.";
		public string TipsHelpUp_4 => "Coin bubbles";
		public string TipsHelpDown_4 => "give you coins when they pop.";
		public string TipsHelpUp_5 => "Wood never pops:";
		public string TipsHelpDown_5 => "free it to make it fall.";
		public string TipsHelpUp_6 => "Clear every bubble";
		public string TipsHelpDown_6 => "to pass the level.";
		public string Tips_AddEnergy => "Refill energy for";
		public string Tips_Baida => "Wildcard: matches any colour";
		public string Tips_ChoosePro => "Choose your boosts";
		public string Tips_Coin => "Coins";
		public string Tips_Energy => "Energy";
		public string Tips_HaveEnergy => "Energy now:";
		public string Tips_Line1 => "Aim line: shows the path";
		public string Tips_Line2 => "your bubble will take.";
		public string Tips_MoreCoin => "Need More Coins";
		public string Tips_MoreCoins => "more coins.";
		public string Tips_Need => "You need";
		public string Tips_NextEnergy => "+1 in";
		public string Tips_NotEnough => "You do not have enough coins.";
		public string Tips_SelectScene => "Choose a scene to play";
		public string Tips_Store => "Store";
		public string Tips_Zhadan => "Bomb: blasts the bubbles around it";
		/// <summary>
		/// The unlock pieces read in English order, star route first and coin price last, so
		/// UnlockTips_3 and UnlockTips_4 hold different parts of the message than the Chinese keys
		/// with the same numbers.
		/// </summary>
		public string UnlockTips_1 => "Get 120 stars";
		public string UnlockTips_2 => "to unlock it,";
		public string UnlockTips_3 => "or unlock it now for";
		public string UnlockTips_4 => "coins.";
	}
}
