/*
 * Declares the state of one level-play game screen: a jagged array of bubble sprites, drawing
 * layers, sprites, labels, effects, scratch lists of bubbles, and many flags, counters and timers.
 * It also has a constructor that fixes portrait orientation and a screen name. Most reference
 * fields start null and most flags start false. The fields given initializers start with fresh,
 * empty lists, arrays of null or false slots, or the specific true and numeric values shown. In C#
 * those initializers run before the base constructor is called, so every field already holds its
 * starting value when the constructor body runs.
 */
using System.Collections.Generic;
using MelraRel.Android.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Bubble.Sprites; 
using MelraRel.Android.GameFramework.XNA.Graphics;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.Sprite;
using BubbleData;
using MelraRel.Android.GameFramework.XNA;
using Microsoft.Xna.Framework.Content;
using Bubble.Effects;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Bubble.Class;
using Microsoft.Xna.Framework.Audio;
using Newtonsoft.Json;

namespace Bubble.Screens
{
    public partial class LevelGameScreen : GameScreenObj
    {
        #region 常量及变量定义

        #region 泡泡矩阵大小
        /// <summary>
        /// Public constants are copied into the compiled code of any caller that uses them, so
        /// callers in other assemblies keep the old values until rebuilt if these change.
        /// </summary>
        public const int GRID_X_SIZE = 10;
        public const int GRID_Y_SIZE = 30; 
        #endregion

        /*
         * 游戏中所有泡泡存储的位置
         * 
         */
        private BubbleSprite[][] ExsitBubble;

        #region 声明图层
        /// <summary>
        /// The layers are only declared and start null, so each must be assigned before anything
        /// draws to it or adds to it.
        /// </summary>
        private Layer BubbleLayer;
        private Layer BackgroundLayer;
        private Layer MessageLayer;
        private Layer BatteryLayer;
        private Layer ButtonLayer;
        private Layer MaskLayer;
        private Layer TipsLayer;
        private Layer StudyLayer;
        #endregion

        #region XNA环境参数

        /*
         * Content Manager
         */
        private ContentManager contentManager = null;

        /// <summary>
        /// The SpriteBatch
        /// </summary>
        private AESpriteBatch spriteBatch = null;
        /// <summary>
        /// The <see cref="GraphicsDevice" />
        /// </summary>
        private GraphicsDevice gd = null;
        #endregion

        /*
         * 即将发射的泡泡的方向
         */
        public double angle;

        /*
         * 泡泡关卡数据
         */
        private LevelList levelList;

        /*
         * 将要发射的泡泡的颜色
         */
        private BubbleKind currentKind;

        /*
         * 第二个泡泡的颜色
         */
        private BubbleKind nextKind;

        #region 声明精灵
        /// <summary>
        /// These sprites are declared without initializers and remain null until assigned.
        /// </summary>
        private BatterySprite batterSprite;
        private RoundySprite roundySprite;
        private UserSprite shootSprite;
        private UserSprite bombo_Sprite;
        private HandSprite handSprite;
        private Label[] linelabel;
        #endregion

        /*
         * 标签及按钮
         */
        private Label batter_1, batter_2;
        private ChangeSprite changeBubbleLabel_1;
        private ChangeSprite changeBubbleLabel_2;
        private Button PauseButton;
        private Label ScoreLabel;
        private Label LevelLabel;
        /// <summary>
        /// Creating the array gives two slots that each hold null; the effect objects themselves
        /// must be created separately before use.
        /// </summary>
        ElectricEffect[] electric = new ElectricEffect[2];
        /// <summary>
        /// Each screen instance gets its own empty texture lists, so loading textures into one
        /// screen does not affect another.
        /// </summary>
        List<Texture2D> textureEle = new List<Texture2D>();
        List<Texture2D> textureLine = new List<Texture2D>();
        private ElectricEffect lineEle;

        #region 背景精灵
        /// <summary>
        /// Both backgrounds start null.
        /// </summary>
        private Background background;
        private Background backgroundUp;
        #endregion

        private BarSprite bar;
        private ScoreSprite[] scoreSprite;
        /// <summary>
        /// The array has three slots that start null; only the array itself exists after
        /// construction.
        /// </summary>
        private Label[] starLabel = new Label[3];

        #region 分数显示标签
        private Label yourScoreLabel;
        private Label highScoreLabel;
        private Label moneyLabel;
        private Label comboLabel;
        private string backgroundName;

        private Label starBack;
        private Label starFont;
        /// <summary>
        /// The array has ten slots and starts with every entry null, so each coin sprite must be
        /// created before it is used.
        /// </summary>
        private CoinSprite[] coinSprite = new CoinSprite[10];
        private FeverTimeParticle starTimeParticle; 
        #endregion

        #region 道具显示标签

        /// <summary>
        /// Unlike the texture lists above, this list is not initialized and stays null until
        /// assigned.
        /// </summary>
        private List<Texture2D> texturelist;

        private Label BomboNumLabel;
        private Label BaidaNumLabel;
        private Label coinAddLabel;
        private int bobmoNum;
        private int baidaNum;
        private BubbleSprite bomboSprite;
        private BubbleSprite baidaSprite;
        #endregion

        #region 其他效果粒子
        private WinParticleSystem winPs;
        private List<Texture2D> imgList; 
        #endregion

        #region 游戏引导标签
        private Label tipsLabel_1;
        private Label tipsLabel_2;
        private Label tipsTexture;
        private Label CircleLable;
        private Label HandLable;
        private bool playRoationHand;
        private bool ShowTwice; 
        #endregion

        #region 当前泡泡及即将发射的泡泡的精灵对象
        /// <summary>
        /// The current and next bubble sprites both start null.
        /// </summary>
        private BubbleSprite playerSprite;
        private BubbleSprite nextSprite; 
        #endregion


        /// <summary>
        /// This neighbor list starts empty. The two lists declared after it have no initializer and
        /// remain null until assigned.
        /// </summary>
        private List<BubbleSprite> nearBombNeighbors = new List<BubbleSprite>();
        private List<BubbleSprite> sameKindNeighbors;
        private List<BubbleSprite> fallKindNeighbors;

        /// <summary>
        /// The new bubble.
        /// </summary>
        private BubbleSprite newBubble;

        /*
         * 调整大小
         */
        private bool setAngle = false;

        /// <summary>
        /// This flag starts true, while the other boolean fields without initializers start false.
        /// </summary>
        private bool addScaleEffect = true;

        /*
         * 载入下一行泡泡
         */
        private bool addFirstRow;



        /*
         * 电效果控制
         */
        private bool electricEffectStart;
        private float eleEffectLastTime;

        /*
         * 开火
         */
        private bool fire;

        /*
         * 当前球与墙的碰撞检测
         */
        private float useBubble;
        private bool startLineEffect;
        private bool startEffectLineOfSight;
        private bool setBubbleDown;
        private bool drawLineOfSight = false;


        /*
         * 游戏胜利判断
         */
        private bool win;
        /// <summary>
        /// Starts true.
        /// </summary>
        private bool setGameOverEffect = true;

        /*
         * 冒烟时间
         */
        private float delayLevelUpTime;

        /*
         * 上次最顶层泡泡位置
         */
        private float lastStartPositionY;

        /// <summary>
        /// The check neighbors.
        /// </summary>
        private List<BubbleSprite> CheckList = new List<BubbleSprite>();

        /// <summary>
        /// The remove neighbors.
        /// </summary>
        private List<BubbleSprite> RemoveList = new List<BubbleSprite>();

        /// <summary>
        /// The fall neighbors.
        /// </summary>
        private List<BubbleSprite> FallList = new List<BubbleSprite>();

        /*
         * 计分
         */
        private GetScore getscore = new GetScore();

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool lastUpdate = true;
        private BubbleSprite checkBubble;

        /// <summary>
        /// The combination label.
        /// </summary>
        private Label comboScoreLabel = new Label();
        /// <summary>
        /// Each combo label is created with the instance rather than left null, so it exists before
        /// any other setup step runs.
        /// </summary>
        private Label comboNumLabel = new Label();


        /// <summary>
        /// Starts as an empty list for each instance.
        /// </summary>
        private List<BubbleSprite> neighbors = new List<BubbleSprite>();

        /// <summary>
        /// Starts true, so its first check sees the initial state.
        /// </summary>
        private bool firstSet = true;

        /// <summary>
        /// Radius and offsetDis both start at 20 and startPosY at 78; these are per-instance
        /// starting values, not constants, so code may change them later.
        /// </summary>
        private float Radius = 20f;
        private float offsetDis = 20f;
        /// <summary>
        /// Starts true.
        /// </summary>
        private bool moveDownCheck = true;
        private float startPosY = 78f;
        /// <summary>
        /// Starts as BubbleKind.Null rather than the enum's default member, so no bubble kind is
        /// held at first.
        /// </summary>
        private BubbleKind toHandKind = BubbleKind.Null;
        private bool hitCoinBubble = false;
        /// <summary>
        /// Both lists start empty for each instance.
        /// </summary>
        private List<BubbleSprite> breathBubbleList = new List<BubbleSprite>();
        private List<BubbleSprite> lineCheckList = new List<BubbleSprite>();

        /// <summary>
        /// Explicitly false, which matches the default for bool.
        /// </summary>
        private bool usingProtoSave = false;

        private int getCoin;

        private float nowPositionY;
        private bool moveDown;
        private float moveDownTime;

        /// <summary>
        /// The middle bubble.
        /// </summary>
        private BubbleKind middeBubble;

        /// <summary>
        /// Three flags that all start false.
        /// </summary>
        private bool[] starEffect = new bool[3];

        /// <summary>
        /// The has played effect.
        /// </summary>
        private bool hasPlayedEffect;

        /// <summary>
        /// The play add effect.
        /// </summary>
        private bool playAddEffect;

        private bool addBubble;

        private float totalBubbleScore;
        /// <summary>
        /// Another three-flag array that starts all false.
        /// </summary>
        private bool[] addOrReduse = new bool[3];
        private bool hasPlayOnce;
        private int unAddNum;
        private bool endAddFlow;
        /// <summary>
        /// Starts true, unlike the neighboring flags, which default to false.
        /// </summary>
        private bool reduseOp = true;

        /// <summary>
        /// The show study layer.
        /// </summary>
        private bool showStudyLayer;

        private int lastScore;

        private float handDelayTime;
        /// <summary>
        /// Starts null until level data is assigned.
        /// </summary>
        private LevelData levelData;

        private float set_t;
        private float set_fall_t;

        private bool getRemoveScore;
        private bool getFallScore;
        private bool isCombo;
        private int lastCombNum;
        private int totalFallCount;
        private float displayStudyLayer;
        private bool playSound;




        /// <summary>
        /// 判斷是否連續碰撞結束
        /// </summary>
        private bool endThisCheck;

        /// <summary>
        /// 泡泡新建之后找临近的泡泡个数
        /// </summary>
        private int thisRowIndex;

        /// <summary>
        /// Defaults to false; the two floats after it default to 0.
        /// </summary>
        private bool endCheckGameOver;
        private float comboPosY;
        private float offset;
        //添加一個碰撞時檢查用的值
        private BubbleSprite collisionBubbleSprite;
        //每個泡泡檢查一圈只做一次區分開來
        private bool hasCheckThirdPos = false;
        //檢查泡泡是否接近危險線
        private bool beDangrous;

        /// <summary>
        /// The play line effect.
        /// </summary>
        private bool playLineEffect;

        /// <summary>
        /// Defaults to false, like the other flags declared without an initializer.
        /// </summary>
        private bool usingLifePro;



        /// <summary>
        /// Initializes a new instance of the <see cref="LevelGameScreen"/> class.
        /// </summary>
        public LevelGameScreen()
            : base()
        {
            // The base constructor has already run, so these assignments set the orientation and
            // screen name over whatever the base constructor left there.
            this.Orientation = DisplayOrientation.Portrait;
            this.Name = "LevelGameScreen";
        }
        #endregion
    }
}
