/*
 * Holds the state of an endless-mode game screen derived from GameScreenObj: eight drawing layers,
 * the backgrounds, sprites and labels, a jagged grid of bubble sprites, working lists of bubbles,
 * and many flags, timers and counters. The constructor only fixes the screen to portrait
 * orientation. Every other field holds its initializer, or its type default (null, false or zero),
 * until something assigns it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Bubble.Class;
using Bubble.Sprites;
using BubbleData;


namespace Bubble.Screens
{
    public partial class EndlessGameScreen : GameScreenObj
    {

        //---------------------------		圖層

        Layer FirstBackLayer;

        /// <summary>
        /// 泡泡圖層
        /// </summary>
        Layer BubbleLayer;

        /// <summary>
        /// 背景圖層
        /// </summary>
        Layer BackgroundLayer;

        /// <summary>
        /// 訊息圖層
        /// </summary>
        Layer MessageLayer;

        /// <summary>
        /// 洞的圖層
        /// </summary>
        Layer BatteryLayer;

        /// <summary>
        /// 按鈕
        /// </summary>
        Layer ButtonLayer;

        /// <summary>
        /// 遮罩
        /// </summary>
        Layer MaskLayer;

        /// <summary>
        /// 提示
        /// </summary>
        Layer TipsLayer;

        /// <summary>
        /// Public and unbounded, so code outside the class can read and overwrite it; it starts at
        /// 0.
        /// </summary>
        public double angle;
        BubbleData.LevelList levelList;

        BubbleKind currentKind;
        BubbleKind nextKind;

        ContentManager contentManager;

        Label GameOverLabel;
        GraphicsDevice gd;
        AESpriteBatch spriteBatch;

        /// <summary>
        /// Both grid sizes are public and not readonly, so any holder of the screen can change
        /// them; they start at 10 and 30.
        /// </summary>
        public int GRID_X_SIZE = 10;
        public int GRID_Y_SIZE = 30;

        /// <summary>
        /// 下壓的速度值
        /// </summary>
        float downSpeed = 0.06f;

        /// <summary>
        /// Created along with the screen, so this list is never null, though it starts empty.
        /// </summary>
        List<EndBubbleSprite> nearBombNeighbors = new List<EndBubbleSprite>();

        /// <summary>
        /// firstSet and lastUpdate start true, unlike most of the flags below, which default to
        /// false.
        /// </summary>
        bool firstSet = true;

        bool lastUpdate = true;

        GetScore getscore = new GetScore();

        #region -------   實例化精靈 ------

        BatterySprite batterSprite;

        RoundySprite roundySprite;

        HandSprite handSprite;

        Label[] linelabel;

        Label batter_1, batter_2;

        Button PauseButton;

        Label ScoreLabel;

        /// <summary>
        /// The array has exactly one slot, so index 0 is the only valid index, and that element
        /// stays null until a sprite is stored in it.
        /// </summary>
        ElectricEffect[] electric = new ElectricEffect[1];

        ElectricEffect lineEle;

        Label comboLabel;

        Label yourScoreLabel, highScoreLabel;
        Label moneyLabel;

        ScoreSprite[] scoreSprite;

        MelraRel.Android.GameFramework.Sprite.UserSprite shootSprite;

        ChangeSprite changeBubbleLabel_1;

        ChangeSprite changeBubbleLabel_2;

        Label ReadyGo;

        Label coinAddLabel;

        /// <summary>
        /// These two are the only labels built with the screen; every other Label field stays null
        /// until assigned.
        /// </summary>
        Label comboScoreLabel = new Label();
        Label comboNumLabel = new Label();

        int bobmoNum;
        int baidaNum;
        #endregion

        /// <summary>
        /// Starts true, unlike the bool fields around it that take the default false.
        /// </summary>
        private bool setGameOverEffect = true;

        BubbleSprite bomboSprite;

        BubbleSprite baidaSprite;

        Label BomboNumLabel;

        Label BaidaNumLabel;

        #region --------  實例化主角  ------



        MelraRel.Android.GameFramework.Sprite.UserSprite bombo_Sprite;

        #endregion



        #region -------- 實例化背景 ----------

        Background background;
        Background backgroundUp;
        Background maskBg;
        Background background_Down;

        #endregion

        #region ------ 實例化產生泡泡 ------------

        BubbleSprite playerSprite;

        BubbleSprite nextSprite;

        List<EndBubbleSprite> sameKindNeighbors;

        List<EndBubbleSprite> fallKindNeighbors;

        /// <summary>
        /// Jagged array with no initializer: the outer array and each row stay null until
        /// allocated, so every row needs its own allocation before use.
        /// </summary>
        EndBubbleSprite[][] ExsitBubble;

        EndBubbleSprite newBubble;

        #endregion

        /// <summary>
        /// 球的半徑
        /// </summary>
        private float Radius = 20;

        bool setAngle = false;

        bool moveDownCheck = true;

        bool addFirstRow;
        /// <summary>
        /// Starts at 10, while offset further down defaults to 0.
        /// </summary>
        float offsetDis = 10;

        /// <summary>
        /// Starts at BubbleKind.Null, as lastBubbleKind does below, rather than at any particular
        /// colour.
        /// </summary>
        BubbleKind randomKind = BubbleKind.Null;

        List<Texture2D> textureEle = new List<Texture2D>();

        List<Texture2D> textureLine = new List<Texture2D>();

        bool electricEffectStart;

        float eleEffectLastTime = 0;

        /// <summary>
        /// Ten slots, all null at construction; indexes run from 0 to 9.
        /// </summary>
        CoinSprite[] coinSprite = new CoinSprite[10];





        BubbleKind lastBubbleKind = BubbleKind.Null;

        bool fire = false;

        bool drawLineOfSight = false;

        bool startEffectLineOfSight = false;

        bool isCombo;

        int lastCombNum = 0;

        int lastStartPositionY;

        float comboShowTime;

        bool resetDownDistance = false;

        float nowHeight;


        #region 	---------- 呼吸效果宣告   ----------------

        List<EndBubbleSprite> breathBubbleList = new List<EndBubbleSprite>();

        /// <summary>
        /// All three breathing flags start true, so they begin in the state their names describe.
        /// </summary>
        bool addScale = true;

        bool addScaleEffect = true;

        bool reduseOp = true;

        #endregion

        BubbleSprite checkBubble;

        int lastScore;

        bool hitCoinBubble = false;

        float delayAddTime = 0;

        int shootNum = 0;

        BubbleKind middeBubble;

        List<EndBubbleSprite> CheckList = new List<EndBubbleSprite>();

        List<EndBubbleSprite> RemoveList = new List<EndBubbleSprite>();

        List<EndBubbleSprite> FallList = new List<EndBubbleSprite>();

        float set_t = 0;

        float set_fall_t = 0;

        bool getRemoveScore;

        bool getFallScore;

        List<EndBubbleSprite> lineCheckList = new List<EndBubbleSprite>();

        int totalFallCount;

        float offset;

        private List<BubbleKind> allKind = new List<BubbleKind>();

        private List<BubbleKind> chooseKind = new List<BubbleKind>();

        /// <summary>
        /// The explicit null gives the same value the field would have without an initializer.
        /// </summary>
        EndBubbleSprite collisionBubbleSprite = null;

        bool hasCheckThirdPos = false;

        bool beDangrous = false;

        bool endThisCheck = false;

        bool playLineEffect = false;

        bool moveDown = false;

        float nowPositionY;  //上壓之時間記錄

        List<EndBubbleSprite> addBubbleSprite = new List<EndBubbleSprite>();

        bool checkAllIn = false;
        #region -------	連線之特效------------
        bool hasPlayedEffect = false;
        bool playAddEffect = false;

        bool addBubble = false;
        #endregion
        bool hasPlayOnce = false;

        float stayTime;

        float comboPosY;

        bool endAddFlow = false;

        float getScorePass = 0;

        bool changeTexture = false;

        int indexBackground = 0;

        int noHandTime;

        bool restCheck;
        int pushTime;

        /// <summary>
        /// handRow starts at 10, while moreHandRow and rowMarkIndex start at zero.
        /// </summary>
        int handRow = 10;

        int moreHandRow;

        int rowMarkIndex;

        public EndlessGameScreen()
        {
            // Set in the constructor, so portrait orientation is in place before anything else
            // uses the screen.
            Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
        }

    }
}
