/*
 * Holds the game's Chinese text as read-only properties, each returning a fixed literal. Tutorial
 * text comes in Up and Down pairs numbered 1 to 6. The unlock, purchase and energy messages are
 * cut into pieces that read in order, with room for a count between some of them, as UnlockTips_2
 * followed by a coin amount and then UnlockTips_3.
 */
namespace AndroidBubble.Bubble
{
	/// <summary>
	/// Chinese strings of the game's dialogs, tips and tutorial (Resource.Resource_zh_CN).
	/// </summary>
	public class Chinese
	{
		public string Button_BuyMore => "购买";
		/// <summary>
		/// The purchase message has three pieces here, the third being the button text; the English
		/// set has four, so BuySuccess_4 exists only in English.
		/// </summary>
		public string BuySuccess_1 => "购买成功";
		public string BuySuccess_2 => "您获得了";
		public string BuySuccess_3 => "确定";
		public string Failure_Get_Catalogue => "无法加载商店";
		public string PaymentAdviseContent => "此设备不支持应用内购买。";
		public string PaymentAdviseTitle => "无法购买";
		public string TipsCongratulations1 => "恭喜你！";
		public string TipsCongratulations2 => "新场景已解锁！";
		public string TipsHelpUp_1 => "拖动瞄准，松手发射泡泡";
		// Level 1 shows a single line in Chinese; this line is never placed.
		public string TipsHelpDown_1 => "";
		public string TipsHelpUp_2 => "三个或更多同色泡泡";
		public string TipsHelpDown_2 => "连在一起就会消除";
		public string TipsHelpUp_3 => "点击这里的泡泡";
		public string TipsHelpDown_3 => "可以和下一个泡泡交换";
		public string TipsHelpUp_4 => "金币泡泡";
		public string TipsHelpDown_4 => "消除后可以获得金币";
		public string TipsHelpUp_5 => "木头泡泡不能消除";
		public string TipsHelpDown_5 => "让它脱离上方就会掉落";
		public string TipsHelpUp_6 => "消除全部泡泡";
		public string TipsHelpDown_6 => "即可过关";
		public string Tips_AddEnergy => "补满体力需要";
		public string Tips_Baida => "百搭：可以匹配任何颜色";
		public string Tips_ChoosePro => "请选择道具";
		public string Tips_Coin => "金币";
		public string Tips_Energy => "体力";
		public string Tips_HaveEnergy => "当前体力：";
		public string Tips_Line => "瞄准线：显示泡泡的飞行路线";
		public string Tips_MoreCoin => "金币不足";
		public string Tips_MoreCoins => "金币";
		public string Tips_Need => "还需要";
		public string Tips_NextEnergy => "后恢复1点体力";
		public string Tips_NotEnough => "您的金币不够。";
		public string Tips_SelectScene => "请选择场景";
		public string Tips_Store => "商店";
		public string Tips_Zhadan => "炸弹：炸掉周围的泡泡";
		/// <summary>
		/// The unlock pieces follow Chinese word order, so a key number holds a different part of
		/// the message than in English: here UnlockTips_3 is the coin word and UnlockTips_4 the
		/// 120-star route.
		/// </summary>
		public string UnlockTips_1 => "该场景尚未解锁";
		public string UnlockTips_2 => "立即解锁需要";
		public string UnlockTips_3 => "金币";
		public string UnlockTips_4 => "或在上一场景获得120颗星";
	}
}
