using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Bubble
{
    /// <summary>
    /// Game-wide tuning. Screen positions here are in the 480x800 space given by BackWidth and
    /// BackHeight.
    /// </summary>
    class Config
    {

        #region 公司统一参数
        public readonly int[] levelRemoveBubble = new int[] {  };

        /// <summary>
        /// Uint为Version。
        /// int为Version对应代码注解。
        /// Version对应代码注解。。
        /// 1.0.0.0 起始
        /// 1.0.0.1 获取设备ID对话框的重大
        /// </summary>
        public static readonly KeyValuePair<string, int> Version = new KeyValuePair<string, int>("1.0.0.1", 1);

        #endregion

        /// <summary>
        /// 泡泡掉落时间
        /// </summary>
        public const int bubbleFallTime = 400;

        /// <summary>
        /// 泡泡掉落高度
        /// </summary>
        public const int bubbleFallHeight = 10;

        public const int BubbleType = 5;

        #region  泡泡概率

        public const int SameBubblePro = 40;
        public const int NoHandPro = 35;

        /// <summary>
        /// These five weights sum to 100 (90+1+1+5+3). Raising one without lowering another changes
        /// that total.
        /// </summary>
        public const int BubblePro = 90;
        public const int ElePro = 1;
        public const int WoodPro = 1;
        public const int AirPro = 5;
        public const int CoinPro = 3;
        #endregion

        /// <summary>
        /// 难度上升概率%
        /// </summary>
        public const int UpDifficult = 20;
        /// <summary>
        /// 后面场景奖励增加
        /// </summary>
        public const float DownSpeed = 0.06f;

        /// <summary>
        /// Three entries that sum to 80. Code reading it by index expects this length.
        /// </summary>
        public static int[] proTakePrice = new int[] { 40, 30, 10 };
        #region AE增加

        public const float ChangeNeedScore = 50000.0f;
		
        public static bool needChinese = false;

        public static string isChinese;

        #endregion

#region 广告参数管理
		
        /// <summary>
        /// 应用ID
        /// </summary>
        public const string APPLICATION_ID = "YOUR_APPLICATION_ID";

        /// <summary>
        /// 广告单元ID
        /// </summary>
        public const string AD_UNIT_ID = "YOUR_AD_UNIT_IDS";

        /// <summary>
        /// 广告宽度
        /// </summary>
        public const int AD_WIDTH = 480;

        /// <summary>
        /// 广告高度
        /// </summary>
        public const int AD_HEIGHT = 80;

        /// <summary>
        /// Tapjoy App ID
        /// </summary>
        public const string TapJoyAppID = "YOUR_TAPJOY_APP_ID";

        /// <summary>
        /// Tapjoy Secret Key
        /// </summary>
        public const string TapJoySecretKey = "YOUR_TAPJOY_SECRET_KEY";
        /// <summary>
        /// how many launches happen before the application shows the rate screen
        /// </summary>
        public const int SHOWRATESCREENAFTERLAUNCHCOUNT = 5;  // how many time have to launch game
#endregion

        /// <summary>
        /// Five names. Anything that picks a scene by position depends on this order.
        /// </summary>
        public static string[] SenceName = new string[]{"Farm","Island", "YanShi", "Sea", "Forest" };
               
        /// <summary>
        /// 后台宽度
        /// </summary>
        public const int BackWidth = 480;
        /// <summary>
        /// 后台高度
        /// </summary>
        public const int BackHeight = 800;
        /// <summary>
        /// 是否需要微广告
        /// </summary>
        public const bool IsShowMicroAd = true;

        /// <summary>
        /// This is in the same 480x800 coordinates as ShootBubble_X and ShootBubble_Y.
        /// </summary>
        public static Vector2 CoinPosition = new Vector2(184, 24);

        /// <summary>
        /// 泡泡射出位置
        /// </summary>
        public const float ShootBubble_X = 245;
        /// <summary>
        /// 泡泡射出位置
        /// </summary>
        public const float ShootBubble_Y = 670;

        /// <summary>
        /// 关卡数
        /// </summary>
        public const int MaxLevel = 80;

        /// <summary>
        /// 解锁关卡所需要的星星树
        /// </summary>
        public const int UnlockStarNum = 120;

        public const int appId = 103;


        #region 马甲包

        public const string DEFAULT_RECOMMAND = ("market://details?id=com.example.games.coinmania");
        public const string MARKET_IDENTIFIER = "com.example.bubble";
        #endregion

        /// <summary>
        /// 奖励总时间23.30--0.30
        /// </summary>
        public const float BonusHourSpace = 0.5f;

        public const int reduseScore = 100;


    }
}
