/*
 * Runs a touch-driven leaderboard screen with four tabbed lists: local records read from
 * Leaderboard.Current, plus 24-hour, weekly and all-time online lists fetched ten rows at a time.
 * LoadContent loads textures and fonts, builds every label, button and layer, requests the
 * player's online rank for each game mode, and opens the tab held in highScoreListType. Button
 * handlers switch the tab, the game mode or the avatar, and the fetch callbacks merge new rows and
 * build row controls only for them. On every frame, Update shows only the active list layer and
 * scrolls and clamps it using drag input gathered in HandleInput. It also animates the mode
 * drop-down and the loading spinner, and rewrites the player's own score and rank text for the
 * active online tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.Input;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.AEHighScore;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Input.Touch;
using System.Globalization;

namespace MelraRel.Android.GameFramework.XNA.UI
{
    #region HighScoreRankList

    /// <summary>
    /// Each of the four list types keeps three pieces of state in step: its data (user_localRecords
    /// or a UserRecords), a list of row Background controls, and a Layer holding every control of
    /// those rows. Code that builds, clears or scrolls a list touches all three together, and row
    /// counts taken from the Background lists drive scrolling limits.
    /// </summary>
    public class HighScoreScreen : GameScreen
    {
        #region 排行榜常量定义

        /// <summary>
        /// Page size for online fetches: each request asks for ranks Count+1 through Count+10 of
        /// the rows already held, so with 20 rows cached the next request covers ranks 21 to 30.
        /// </summary>
        private const int OnceLoadRecordCount = 10;

        /// <summary>
        /// 头像数量
        /// </summary>
        private const int avatarPicTotalCount = 10;

        #endregion

        #region 一个游戏排行榜界面的背景

        /// <summary>
        /// 背景
        /// </summary>
        /// <remarks>
        /// 最底层
        /// </remarks>
        private Layer backLayer = new Layer() { ZIndex = 1 };

        /// <summary>
        /// When set, the local tab button navigates to this screen instead of showing local
        /// records; when null, the local list is shown in place.
        /// </summary>
        public GameScreen LocalBackScreen { get; set; }

        #endregion


        #region 一个游戏排行榜界面上的内容

        /// <summary>
        /// 内容层
        /// </summary>
        /// <remarks>
        /// 显示 本地记录or历史记录...
        /// </remarks>
        private Layer localRecordsLayer = new Layer() { ZIndex = 2 };

        /// <summary>
        /// 内容层
        /// </summary>
        /// <remarks>
        /// 显示 本地记录or历史记录...
        /// </remarks>
        private Layer _24hRecordsLayer = new Layer() { ZIndex = 3 };

        /// <summary>
        /// 内容层
        /// </summary>
        /// <remarks>
        /// 显示 本地记录or历史记录...
        /// </remarks>
        private Layer weeklyRecordsLayer = new Layer() { ZIndex = 4 };

        /// <summary>
        /// 内容层
        /// </summary>
        /// <remarks>
        /// 显示 本地记录or历史记录...
        /// </remarks>
        private Layer historyRecordsLayer = new Layer() { ZIndex = 5 };

        /// <summary>
        /// 游戏模式层
        /// </summary>
        /// <remarks>
        /// 显示当前程序所支持的所有游戏模式
        /// </remarks>
        private Layer modeLayer = new Layer() { ZIndex = 6 };

        /// <summary>
        /// 推荐层
        /// </summary>
        /// <remarks>
        /// 显示游戏推荐信息
        /// </remarks>
        private Layer recommendLayer = new Layer() { ZIndex = 7 };

        /// <summary>
        /// 内容层
        /// </summary>
        private Layer contentLayer = new Layer() { ZIndex = 8 };

        /// <summary>
        /// 头像选择层
        /// </summary>
        /// <remarks>
        /// 显示选择头像界面
        /// </remarks>
        private Layer avatarChooseLayer = new Layer() { ZIndex = 10 };

        #endregion

        #region 一个游戏排行榜界面上的背景资源

        /// <summary>
        /// 游戏排行榜界面背景资源
        /// </summary>
        Texture2D back;

        /// <summary>
        /// 头像资源集合
        /// </summary>
        List<Texture2D> avatarPics = new List<Texture2D>();

        /// <summary>
        /// 顶部栏资源
        /// </summary>
        Texture2D toptitle;
        /// <summary>
        /// Initial background of avatarBtn; RefreshAvatar replaces it with the chosen entry of
        /// avatarPics once the player confirms a new avatar.
        /// </summary>
        Texture2D avatar;
        /// <summary>
        /// Shown in the header by UpdateCurrentUserInfo when the saved icon number is larger than
        /// the number of loaded avatar pictures.
        /// </summary>
        Texture2D avatarDefault;
        Texture2D bg1;
        Texture2D bg2;
        Texture2D close;
        Texture2D home;
        Texture2D mode;
        /// <summary>
        /// Icons placed to the left of the player's rank line and score line in the header.
        /// </summary>
        Texture2D rank_icon;
        Texture2D score_icon;
        Texture2D menu;
        /// <summary>
        /// The active tab button uses menuOn; ChangeFocusScoreType resets all four tabs to menu
        /// before marking one with this texture.
        /// </summary>
        Texture2D menuOn;
        /// <summary>
        /// Badges for ranks 1, 2 and 3; any other rank is drawn as text in rankNoFont instead.
        /// </summary>
        Texture2D no1;
        Texture2D no2;
        Texture2D no3;
        /// <summary>
        /// Spinner texture; ShowLoading rotates it around its centre every frame while
        /// isShowLoading is true.
        /// </summary>
        Texture2D loading;
        /// <summary>
        /// Panel drawn behind the avatar grid; its size decides where the grid and the OK and
        /// Cancel buttons are centred.
        /// </summary>
        Texture2D avatarPopBack;

        SpriteFont titleFont;
        SpriteFont recommendTitleFont;
        SpriteFont titleContentFont;
        SpriteFont titleScoreFont;
        SpriteFont rankNoFont;
        /// <summary>
        /// Nicknames come from other players, so this font gets a replacement character in
        /// LoadContent for glyphs it lacks.
        /// </summary>
        SpriteFont listNameFont;
        SpriteFont listScoreFont;
        SpriteFont listScoreDanweiFont;
        #endregion

        #region 一个游戏排行榜界面上的本地化资源

        /// <summary>
        /// 内嵌资源管理器
        /// </summary>
        EmbeddedContentManager embeddedContent;

        #endregion

        #region 一个游戏排行榜界面上的可视State

        /// <summary>
        /// Stays at its default until the first vertical drag or touch move, so UpdateListPosition
        /// neither scrolls nor clamps any list before then.
        /// </summary>
        HighScoreScreenArea currentArea;

        #endregion

        #region 一个游戏排行榜界面上的控件

        Texture2D avatarPicdefault;

        /// <summary>
        /// 背景标签
        /// </summary>
        Label backLabel;
        Label toptitleLabel;
        Label titleLabel;

        /// <summary>
        /// 用户自己头像按钮
        /// </summary>
        Button avatarBtn;
        /// <summary>
        /// Large avatar in the header, shrunk to at most 90 px wide; UpdateCurrentUserInfo sets its
        /// picture from the saved user info.
        /// </summary>
        Label avatarLabel;
        /// <summary>
        /// 第二名得分提示标签
        /// </summary>
        Label scoreIconLabel;

        /// <summary>
        /// 第二名得分提示信息标签--
        /// </summary>
        Label scoreContent1Label;
        /// <summary>
        /// 第二名得分提示信息标签--数值
        /// </summary>
        Label scoreContent2Label;
        /// <summary>
        /// 第二名得分提示信息标签--结尾
        /// </summary>
        Label scoreContent3Label;

        /// <summary>
        /// 第三名名次提示标签
        /// </summary>
        Label rankIconLabel;

        /// <summary>
        /// 第三名名次提示信息标签--
        /// </summary>
        Label rankContent1Label;
        /// <summary>
        /// 第三名名次提示信息标签--数值
        /// </summary>
        Label rankContent2Label;
        /// <summary>
        /// 第三名名次提示信息标签--中
        /// </summary>
        Label rankContent3Label;
        /// <summary>
        /// 第三名名次提示信息标签--排名
        /// </summary>
        Label rankContent4Label;
        /// <summary>
        /// 第三名名次提示信息标签--结尾
        /// </summary>
        Label rankContent5Label;

        /// <summary>
        /// 返回按钮
        /// </summary>
        Button homeBtn;

        /// <summary>
        /// 模式按钮
        /// </summary>
        Button modeBtn;

        /// <summary>
        /// 本地记录按钮
        /// </summary>
        Button localBtn;

        /// <summary>
        /// 24h内记录按钮
        /// </summary>
        Button _24hBtn;

        /// <summary>
        /// 本周记录按钮
        /// </summary>
        Button weekBtn;

        /// <summary>
        /// 历史记录按钮
        /// </summary>
        Button historyBtn;

        /// <summary>
        /// 关闭按钮
        /// </summary>
        Button closeBtn;

        /// <summary>
        /// 清除记录按钮
        /// </summary>
        Button clearBtn;

        /// <summary>
        /// 提交记录按钮
        /// </summary>
        Button submitBtn;

        /// <summary>
        /// 游戏模式按钮集合
        /// </summary>
        List<Button> modeButtons = new List<Button>();

        /// <summary>
        /// 本地记录标识
        /// </summary>
        List<Background> localRecordsLabel = new List<Background>();

        /// <summary>
        /// 24h记录标识
        /// </summary>
        List<Background> _24hRecordsLabel = new List<Background>();

        /// <summary>
        /// 本周记录标识
        /// </summary>
        List<Background> weeklyRecordsLabel = new List<Background>();

        /// <summary>
        /// 历史记录标识
        /// </summary>
        List<Background> historyRecordsLabel = new List<Background>();

        /// <summary>
        /// Top-left of the white list area and of the first row; each later row sits listHight
        /// further down.
        /// </summary>
        Vector2 listTopLeftPos = new Vector2(0, 167);

        /// <summary>
        /// 本地排行榜记录
        /// </summary>
        List<GameData> user_localRecords = new List<GameData>();

        /// <summary>
        /// Toggled by modeBtn; Update slides the mode buttons open or closed a little each frame
        /// according to this flag.
        /// </summary>
        private bool isShowModeList;

        /// <summary>
        /// Chooses whose local list, online pages and online rank are shown; starts as the game's
        /// current mode and changes through the mode buttons.
        /// </summary>
        private GameMode currentMode;

        /// <summary>
        /// Public so a caller can choose the opening tab before LoadContent, which passes it to
        /// ChangeFocusScoreType; the tab handlers also read it every frame.
        /// </summary>
        public HighScoreListType highScoreListType;

        /// <summary>
        /// Row colours alternate by index: rows 0, 2, 4 use evenColor and rows 1, 3, 5 use
        /// oddColor.
        /// </summary>
        Color oddColor = Color.White;
        Color evenColor = new Color(239, 239, 239);
        Color modeBackColor = new Color(139, 203, 38);
        Color usernameColor = new Color(102, 102, 102);
        Color userScoreColor = new Color(119, 194, 0);

        #endregion

        #region 一个游戏排行榜界面上的布局变量定义

        /// <summary>
        /// Height of the visible list area; with 70 px rows, 9 rows (630 px) fit without scrolling
        /// while 10 rows (700 px) exceed it and can be dragged.
        /// </summary>
        float listAreaheight = 633;
        int listWidth = 480;
        int listHight = 70;

        /// <summary>
        /// Horizontal offsets within a row: rank centre at 45 px, avatar centre at 110 px, name
        /// starting at 152 px, and score ending 35 px before the right edge.
        /// </summary>
        int rankingLabelToLeft = 45;
        int avatarPicToLeft = 110;
        int nicknameToLeft = 152;
        int scoreToRight = 35;

        public Vector2 GameStretchRatio = new Vector2(1f, 1f);
        #endregion

        #region 一个游戏排行榜界面上的头像选择

        /// <summary>
        /// Set by UpdateListPosition to the active list's layer just before scrolling it.
        /// </summary>
        Layer currentLayer;

        /// <summary>
        /// 当前选择头像
        /// </summary>
        /// <remarks>
        /// 存储在配置文件里的信息
        /// </remarks>
        string currentChooseAvatar;

        /// <summary>
        /// 头像选择受顶部距离
        /// </summary>
        float avatarToTop = 50;
        /// <summary>
        /// 头像选择分割距离
        /// </summary>
        float avatarMargin = 30;
        /// <summary>
        /// 头像选择居中-列
        /// </summary>
        int avatarRowCount = 4;


        /// <summary>
        /// One button per avatar picture, in picture order; UpdateAvatarListState enlarges the one
        /// matching currentChooseAvatar.
        /// </summary>
        List<Button> avatarBtns = new List<Button>();
        Label avatarBackLabel;
        Button avatarChooseOk;
        Button avatarChooseCancel;

        #endregion

        #region 游戏加载提示标签

        /// <summary>
        /// 加载提示标签
        /// </summary>
        Label loadingLabel;
        /// <summary>
        /// 显示提示
        /// </summary>
        bool isShowLoading;

        #endregion

        #region 一个游戏排行榜界面的文本信息

        private System.Globalization.CultureInfo currentUICulture;

        /// <summary>
        /// Falls back to the thread's current UI culture when none has been assigned; LoadContent
        /// reads it once, so a different culture must be set before content loads.
        /// </summary>
        public System.Globalization.CultureInfo CurrentUICulture
        {
            get
            {
                if (currentUICulture == null)
                {
                    return System.Globalization.CultureInfo.CurrentUICulture;
                }
                else
                {
                    return currentUICulture;
                }
            }
            set { currentUICulture = value; }
        }

        /// <summary>
        /// This class reads this field but never assigns it; the mode, clear, submit and mode-list
        /// buttons take their font from it when LoadContent runs.
        /// </summary>
        public SpriteFont HSModeFont;

        #endregion

        /// <summary>
        /// 文本颜色
        /// </summary>
        Color messageColor = new Color(102, 102, 102);

        #region 一个游戏排行榜界面上的切换提示事件

        /// <summary>
        /// Raised after the screen has shown its spinner, re-requested ranks and emptied its online
        /// caches; the screen itself is passed as sender.
        /// </summary>
        public EventHandler<TouchEventArgs> SubmitBtn_Released;

        /// <summary>
        /// Raised after the local records for the current mode are cleared and their rows removed;
        /// clearBtn is passed as sender.
        /// </summary>
        public EventHandler<TouchEventArgs> ClearBtn_Released;

        #endregion

        /// <summary>
        /// Scope to mode name to rank. GetCurrentUserRank rebuilds it with a null placeholder for
        /// every mode, the GetMyScore callbacks fill the entries as they arrive, and Update reads
        /// the entry for currentMode on every frame.
        /// </summary>
        Dictionary<OlineHighScoreScoreTimeScope, Dictionary<string, UserRank>> userRanks = new Dictionary<OlineHighScoreScoreTimeScope, Dictionary<string, UserRank>>();

        /// <summary>
        /// 在线排行榜--24h记录
        /// </summary>
        UserRecords user_24hRecords;

        /// <summary>
        /// 在线排行榜--本周记录
        /// </summary>
        UserRecords user_weeklyhRecords;

        /// <summary>
        /// 在线排行榜--历史记录
        /// </summary>
        UserRecords user_historyRecords;

        /// <summary>
        /// 是否加载24h在线记录
        /// </summary>
        bool isLoad24hRecord;

        /// <summary>
        /// 是否加载周记录数据
        /// </summary>
        bool isLoadWeeklyRecord;

        /// <summary>
        /// 是否加载历史记录数据
        /// </summary>
        bool isLoadHistoryRecord;

        /// <summary>
        /// Set by submit so the next tab change refetches even when rows are cached;
        /// ChangeFocusScoreType clears it after one pass.
        /// </summary>
        private bool isNeedRefreshHighScoreRank;

        #region 一个游戏排行榜界面上的滑动组件定义

        /// <summary>
        /// Pixels added to the active layer's Y each frame; set from drag input and eased back
        /// toward zero in UpdateListPosition.
        /// </summary>
        float scoreListRollSpeed;
        Vector2 lastMousePoint, currentMousePoint;
        /// <summary>
        /// Set once a drag is detected and cleared when the touch is released or a gesture ends.
        /// </summary>
        bool isLockBtnPressEvent;
        bool isHasGesture;

        #endregion

        #region 一个排行榜界面的构造函数
        /// <summary>
        /// Detaches the Released handler that LoadContent attached, so loading the screen again
        /// does not subscribe it twice.
        /// </summary>
        public override void UnloadContent()
        {
            Released -= HighScoreScreen_Released;
            base.UnloadContent();
        }

        public HighScoreScreen()
        {

        }

        /// <summary>
        /// 加载一个排行榜界面上的所有内容。
        /// </summary>
        protected override void LoadContent()
        {
            // Only zh-CN gets its own EmbeddedContentManager built for that culture; other
            // cultures share the game's manager. This manager is used only for GetString, while
            // textures and fonts below always come from the game's EmbeddedContent.
            string currentUICultureName = this.CurrentUICulture.Name;
            switch (currentUICultureName)
            {
                case "zh-CN":
                    embeddedContent = new EmbeddedContentManager((Context as AEGame), CurrentUICulture);
                    break;
                default:
                    embeddedContent = (Context as AEGame).EmbeddedContent;
                    break;
            }
            // The starting mode is the game's current one; later mode changes stay local to this
            // screen.
            currentMode = (Context as AEGame).CurrentGameMode;
            // Ends gesture tracking when a touch lifts anywhere on the screen.
            Released += HighScoreScreen_Released;
            // Hook some button events.
            BackKeyPressed += (s, e) =>
            {
                // Leaving with the back key writes the chosen avatar number into the locally saved
                // user info, even if it was never confirmed with OK.
                var la = Leaderboard.Current;
                var ui = la.GetUserInfo();
                ui.icon = currentChooseAvatar;
                la.SaveLocalUserInfo(ui);
            };

            // 将所有子层添加到排行榜界面类上
            AddLayer(backLayer);
            // All nine layers are attached here; the avatar picker starts hidden and is shown only
            // by avatarBtn.
            AddLayer(contentLayer);
            AddLayer(localRecordsLayer);
            AddLayer(_24hRecordsLayer);
            AddLayer(weeklyRecordsLayer);
            AddLayer(historyRecordsLayer);
            AddLayer(modeLayer);
            AddLayer(avatarChooseLayer);
            AddLayer(recommendLayer);
            avatarChooseLayer.Visible = false;

            // Created before any fetch because the load methods and tab switching read rows.Count
            // to pick the next page range.
            user_24hRecords = new UserRecords();
            user_weeklyhRecords = new UserRecords();
            user_historyRecords = new UserRecords();

            #region 加载排行榜界面的背景资源
            // 排行榜背景图片
            back = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_bg_main");

            //头像
            avatarDefault = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_avatarBtn_default");
            avatar = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_avatarBtn1");
            bg1 = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_bg1");
            bg2 = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_bg2");
            close = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_btn_close");
            home = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_btn_home");
            mode = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_btn_mode");
            rank_icon = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_ico_rank");
            score_icon = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_ico_score");
            menu = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_menu");
            menuOn = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_menu_on");
            no1 = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_no1");
            no2 = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_no2");
            no3 = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_no3");
            toptitle = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_top");
            loading = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_loading");
            avatarPopBack = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_bg_avatar_pop");

            // 头像图片
            for (int i = 0; i < avatarPicTotalCount; i++)
            {
                // Texture names run hs_avatar1 to hs_avatar10, so list index i holds avatar number
                // i+1; every lookup by avatar number subtracts one.
                avatarPics.Add((Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_avatar" + (i + 1)));
            }
            avatarPicdefault = (Context as AEGame).EmbeddedContent.Load<Texture2D>("hs_avatarDefault");

            #endregion

            #region 加载排行榜界面的字体资源
            titleFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_titleFont");
            recommendTitleFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("HS_RecommendTitleFont");
            titleContentFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_titleContentFont");
            titleScoreFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_titleScoreFont");
            rankNoFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_rankNoFont");
            listNameFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_listNameFont");
            // An XNA SpriteFont with no DefaultCharacter throws on characters it lacks; with '*'
            // set, unsupported letters in nicknames are drawn and measured as '*'.
            listNameFont.DefaultCharacter = '*';
            listScoreFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_listScoreFont");
            listScoreDanweiFont = (Context as AEGame).EmbeddedContent.Load<SpriteFont>("hs_listScoreDanweiFont");
            #endregion

            #region 初始化背景界面上的内容背景层
            // Full-screen dimming layer: black at 70% alpha, sized to the preferred back buffer.
            Label lb = new Label();
            lb.ParentMatrixDisabled = true;
            lb.Background = new Color(0, 0, 0, 0.7f).ToTexture2D((Context as AEGame).GraphicsDevice, (Context as AEGame).Graphics.PreferredBackBufferWidth, (Context as AEGame).Graphics.PreferredBackBufferHeight);
            backLayer.AddChild(lb);
            #endregion

            // 初始化背景层上的内容
            Vector2 toGap = new Vector2(-187, -32);
            backLabel = new Label();
            // White panel exactly the size of the list area, placed at listTopLeftPos, behind the
            // alternating rows.
            backLabel.Background = Color.White.ToTexture2D((Context as AEGame).GraphicsDevice, listWidth, (int)listAreaheight);
            backLabel.Position = listTopLeftPos;
            backLayer.AddChild(backLabel);


            toptitleLabel = new Label();
            toptitleLabel.Background = toptitle;
            toptitleLabel.Position = Vector2.Zero;
            contentLayer.AddChild(toptitleLabel);

            titleLabel = new Label();
            titleLabel.Font = titleFont;
            titleLabel.Color = Color.White;
            titleLabel.Text = embeddedContent.GetString("HS_titleLabel");
            // Origin at the text's centre makes Position the text centre: x = 480 / 2 + 18 = 258,
            // y = 40.
            titleLabel.Origin = new Vector2(titleLabel.Font.MeasureString(titleLabel.Text).X / 2, titleLabel.Font.MeasureString(titleLabel.Text).Y / 2);
            titleLabel.Position = new Vector2(listWidth / 2 + 18, 40);
            contentLayer.AddChild(titleLabel);

            avatarLabel = new Label();
            avatarLabel.Background = avatarPics[0];
            // A centred origin lets the scale shrink the avatar around its middle; a 120 px wide
            // picture gets scale 90 / 120 = 0.75.
            avatarLabel.Origin = new Vector2(avatarLabel.Background.Width / 2f, avatarLabel.Background.Height / 2f);
            if (avatarLabel.Background.Width > 90)
            {
                avatarLabel.Scale = 90f / avatarLabel.Background.Width;
            }
            // Adding the origin puts the unscaled picture's top-left corner at (25, 23).
            avatarLabel.Position = new Vector2(25, 23) + avatarLabel.Origin;
            contentLayer.AddChild(avatarLabel);

            scoreIconLabel = new Label();
            scoreIconLabel.Background = score_icon;
            scoreIconLabel.Position = new Vector2(112, 56);
            contentLayer.AddChild(scoreIconLabel);

            scoreContent1Label = new Label();
            scoreContent1Label.Font = titleContentFont;
            scoreContent1Label.Text = embeddedContent.GetString("HS_scoreContent1Label");
            scoreContent1Label.Color = Color.White;
            scoreContent1Label.Alignment = AlignmentType.Center;
            // The text starts 10 px right of the score icon and 3 px above it.
            scoreContent1Label.Position = new Vector2(scoreIconLabel.Position.X + scoreIconLabel.Background.Width + 10, scoreIconLabel.Position.Y - 3);
            contentLayer.AddChild(scoreContent1Label);

            scoreContent2Label = new Label();
            scoreContent2Label.Font = titleScoreFont;
            scoreContent2Label.Color = new Color(168, 255, 0);
            scoreContent2Label.Alignment = AlignmentType.Center;
            // Text and position are set later by ProductUserRankUi, chained after
            // scoreContent1Label's measured width.
            contentLayer.AddChild(scoreContent2Label);

            scoreContent3Label = new Label();
            scoreContent3Label.Font = titleContentFont;
            scoreContent3Label.Color = Color.White;
            scoreContent3Label.Alignment = AlignmentType.Center;

            rankIconLabel = new Label();
            rankIconLabel.Background = rank_icon;
            // The rank line sits 34 px below the score line.
            rankIconLabel.Position = new Vector2(112, 56 + 34);
            contentLayer.AddChild(rankIconLabel);

            rankContent1Label = new Label();
            rankContent1Label.Font = titleContentFont;
            rankContent1Label.Color = Color.White;
            rankContent1Label.Alignment = AlignmentType.Center;
            rankContent1Label.Text = embeddedContent.GetString("HS_rankContent1Label");
            rankContent1Label.Position = new Vector2(rankIconLabel.Position.X + rankIconLabel.Background.Width + 10, rankIconLabel.Position.Y - 3);
            contentLayer.AddChild(rankContent1Label);


            // Labels 2 to 5 form one sentence whose pieces ProductUserRankUi places one after
            // another from measured text widths.
            rankContent2Label = new Label();
            rankContent2Label.Font = titleScoreFont;
            rankContent2Label.Color = new Color(246, 255, 0);
            rankContent2Label.Alignment = AlignmentType.Center;
            contentLayer.AddChild(rankContent2Label);


            rankContent3Label = new Label();
            rankContent3Label.Font = titleContentFont;
            rankContent3Label.Color = Color.White;
            rankContent3Label.Alignment = AlignmentType.Center;
            contentLayer.AddChild(rankContent3Label);

            rankContent4Label = new Label();
            rankContent4Label.Font = titleScoreFont;
            rankContent4Label.Color = new Color(246, 255, 0);
            rankContent4Label.Alignment = AlignmentType.Center;
            contentLayer.AddChild(rankContent4Label);

            rankContent5Label = new Label();
            rankContent5Label.Font = titleContentFont;
            rankContent5Label.Color = Color.White;
            rankContent5Label.Alignment = AlignmentType.Center;

            #region 初始化背景层上的关闭按钮
            // Opens the avatar picker; the picture shown on it is changed by RefreshAvatar.
            avatarBtn = new Button();
            avatarBtn.Background = avatar;
            avatarBtn.Position = new Vector2(14, 12);
            avatarBtn.Released += new EventHandler<TouchEventArgs>(avatarBtn_Released);
            contentLayer.AddChild(avatarBtn);

            homeBtn = new Button();
            homeBtn.Background = home;
            homeBtn.Origin = new Vector2(homeBtn.Background.Width / 2f, homeBtn.Background.Height / 2f);
            // With a centred origin the button's top-left lands at (950 - 200 - 187, 36 - 32) =
            // (563, 4).
            homeBtn.Position = new Vector2(950 - 200, 36) + homeBtn.Origin + toGap;
            // Pressed enlarges the button to 1.2 and Released restores it and leaves the screen.
            homeBtn.Pressed += new EventHandler<TouchEventArgs>(homeBtn_Pressed);
            homeBtn.Released += new EventHandler<TouchEventArgs>(homeBtn_Released);
            contentLayer.AddChild(homeBtn);
            #endregion

            #region 初始化背景层上的菜单按钮
            // The four tabs sit side by side starting at (146, 129), each one menu.Width to the
            // right of the previous.
            localBtn = new Button();
            localBtn.Background = menu;
            localBtn.Position = new Vector2(146, 129);
            localBtn.Released += new EventHandler<TouchEventArgs>(localBtn_Released);
            localBtn.Font = titleContentFont;
            localBtn.Alignment = AlignmentType.Center;
            localBtn.Text = embeddedContent.GetString("HS_localBtn");
            localBtn.Color = Color.White;
            contentLayer.AddChild(localBtn);

            _24hBtn = new Button();
            _24hBtn.Background = menu;
            _24hBtn.Position = localBtn.Position + new Vector2(menu.Width, 0);
            _24hBtn.Released += new EventHandler<TouchEventArgs>(_24hBtn_Released);
            _24hBtn.Font = titleContentFont;
            _24hBtn.Alignment = AlignmentType.Center;
            _24hBtn.Text = embeddedContent.GetString("HS__24hBtn");
            _24hBtn.Color = Color.White;
            contentLayer.AddChild(_24hBtn);

            weekBtn = new Button();
            weekBtn.Background = menu;
            weekBtn.Position = localBtn.Position + new Vector2(menu.Width * 2, 0);
            weekBtn.Released += new EventHandler<TouchEventArgs>(weekBtn_Released);
            weekBtn.Font = titleContentFont;
            weekBtn.Alignment = AlignmentType.Center;
            weekBtn.Text = embeddedContent.GetString("HS_weekBtn");
            weekBtn.Color = Color.White;
            contentLayer.AddChild(weekBtn);

            historyBtn = new Button();
            historyBtn.Background = menu;
            historyBtn.Position = localBtn.Position + new Vector2(menu.Width * 3, 0);
            historyBtn.Released += new EventHandler<TouchEventArgs>(historyBtn_Released);
            historyBtn.Font = titleContentFont;
            historyBtn.Alignment = AlignmentType.Center;
            historyBtn.Text = embeddedContent.GetString("HS_historyBtn");
            historyBtn.Color = Color.White;
            contentLayer.AddChild(historyBtn);
            #endregion

            #region 初始化游戏模式按钮
            // Shows the current mode's name; releasing it toggles the drop-down of mode buttons
            // below it.
            modeBtn = new Button();
            modeBtn.Background = mode;
            modeBtn.Position = new Vector2(0, 118);
            modeBtn.Released += new EventHandler<TouchEventArgs>(modeBtn_Released);
            modeBtn.Font = HSModeFont;
            modeBtn.Alignment = AlignmentType.Center;
            modeBtn.PaddingLeft = 20;
            modeBtn.Color = Color.White;
            modeBtn.Text = currentMode.DisplayName;
            contentLayer.AddChild(modeBtn);

            // Both labels read CLEAR whatever the culture. Each button uses flat colour textures
            // of 100 x 30 for its normal and pressed looks.
            clearBtn = new Button()
            {
                Background = new Color(122, 122, 122, 255).ToTexture2D((Context as AEGame).GraphicsDevice, 100, 30),
                BackgroundOn = new Color(170, 170, 170, 255).ToTexture2D((Context as AEGame).GraphicsDevice, 100, 30),
                Color = Color.White,
                Position = new Vector2(252, 662),
                Font = HSModeFont,
                Text = CurrentUICulture.Name.Contains("zh-CN") ? "CLEAR" : "CLEAR"
            };
            clearBtn.Released += clearBtn_Released;
            contentLayer.AddChild(clearBtn);

            submitBtn = new Button()
            {
                Background = new Color(105, 195, 0, 255).ToTexture2D((Context as AEGame).GraphicsDevice, 100, 30),
                BackgroundOn = new Color(125, 232, 0, 255).ToTexture2D((Context as AEGame).GraphicsDevice, 100, 30),
                Color = Color.White,
                Position = new Vector2(85, 662),
                Font = HSModeFont,
                Text = CurrentUICulture.Name.Contains("zh-CN") ? "SUBMIT" : "SUBMIT"
            };
            submitBtn.Released += submitBtn_Released;
            contentLayer.AddChild(submitBtn);

            // Submit and Clear are shown only when the current mode already has local records.
            RefreshSubmitAndClearButtonState((Leaderboard.Current.GetList(currentMode).Count > 0));

            // Centred origin so the rotation in ShowLoading spins the spinner in place.
            loadingLabel = new Label();
            loadingLabel.Background = loading;
            loadingLabel.Visible = false;
            loadingLabel.Origin = new Vector2(loadingLabel.Background.Width / 2f, loadingLabel.Background.Height / 2f);
            contentLayer.AddChild(loadingLabel);

            // Builds one button per game mode, named BtnMode_ plus its index, which
            // button_Released parses back. All start at modeBtn's position and are slid down by
            // ShowModeList.
            foreach (GameMode item in (Context as AEGame).GameModes.Take((Context as AEGame).GameModes.Count()))
            {
                Button btn = new Button();
                // Each mode button is 15 px narrower than modeBtn and as tall, so they stack in
                // steps of modeBtn's height.
                Texture2D modeBackTexture = modeBackColor.ToTexture2D((Context as AEGame).GraphicsDevice, modeBtn.Background.Width - 15, modeBtn.Background.Height);
                btn.Background = modeBackTexture;
                btn.Position = modeBtn.Position;
                btn.Released += button_Released;
                btn.Name = "BtnMode_" + (Context as AEGame).GameModes.IndexOf(item);
                btn.Font = HSModeFont;
                btn.Text = item.DisplayName;
                btn.Alignment = AlignmentType.Center;
                btn.Color = Color.White;
                modeLayer.AddChild(btn);
                modeButtons.Add(btn);
            }
            #endregion
            #region 初始化头像显示
            avatarBackLabel = new Label();
            avatarBackLabel.Background = avatarPopBack;
            // Centres the avatar panel horizontally with its top 120 px down.
            avatarBackLabel.Position = new Vector2((Width - avatarBackLabel.Width) / 2, 120);
            avatarChooseLayer.AddChild(avatarBackLabel);

            // Centres a row of four avatars with 30 px gaps inside the panel: left = panelX +
            // (panelWidth - 4 * w - 3 * 30) / 2. With a 400 px panel and 60 px avatars that is
            // panelX + 35. The first picture's width is used for every avatar.
            float LeftOfAvatar = avatarBackLabel.Position.X + (avatarBackLabel.Background.Width - avatarRowCount * avatarPics[0].Width - (avatarRowCount - 1) * avatarMargin) / 2;
            float TopOfAvatar = avatarBackLabel.Position.Y + avatarToTop;

            for (int i = 0; i < avatarPicTotalCount; i++)
            {
                Button avatarButton = new Button();
                avatarButton.Background = avatarPics[i];
                // Named Avatar plus the avatar number; Substring(6) strips the six-letter prefix
                // to recover the number.
                avatarButton.Name = "Avatar" + (i + 1);
                avatarButton.Origin = new Vector2(avatarButton.Background.Width / 2f, avatarButton.Background.Height / 2f);
                // Avatar i goes to column i % 4 and row i / 4, with centred origins; i = 5 lands
                // in column 1, row 1, and ten avatars fill rows of 4, 4 and 2.
                avatarButton.Position = new Vector2(LeftOfAvatar + avatarButton.Background.Width / 2f + ((i % avatarRowCount) * (avatarMargin + avatarButton.Background.Width)),
                    TopOfAvatar + avatarButton.Background.Height / 2f + ((i / avatarRowCount) * (avatarMargin + avatarButton.Background.Height)));

                avatarButton.Released += new EventHandler<TouchEventArgs>(avaBtn_Released);
                avatarChooseLayer.AddChild(avatarButton);
                avatarBtns.Add(avatarButton);
            }


            avatarChooseCancel = new Button();
            avatarChooseCancel.Background = new Microsoft.Xna.Framework.Color(105, 195, 0).ToTexture2D((Context as AEGame).GraphicsDevice, 157, 57);
            avatarChooseCancel.Origin = new Vector2(avatarChooseCancel.Background.Width / 2f, avatarChooseCancel.Background.Height / 2f);
            // Cancel's centre lies 118.5 px left of the screen middle and OK's 118.5 px right, so
            // the two 157 px buttons are 237 px apart centre to centre with an 80 px gap; both
            // tops are at y = 511.
            avatarChooseCancel.Position = new Vector2((Width - avatarChooseCancel.Background.Width - 80) / 2, 511 + avatarChooseCancel.Background.Height / 2f);
            avatarChooseCancel.Font = titleContentFont;
            avatarChooseCancel.Text = embeddedContent.GetString("HS_avatarChooseCancel");
            avatarChooseCancel.Color = Color.White;
            avatarChooseCancel.Alignment = AlignmentType.Center;
            // Pressed enlarges to 1.2 and Released restores the scale, as on the other picker
            // buttons.
            avatarChooseCancel.Pressed += new EventHandler<TouchEventArgs>(avatarChooseCancel_Pressed);
            avatarChooseCancel.Released += new EventHandler<TouchEventArgs>(avatarChooseCancel_Released);
            avatarChooseLayer.AddChild(avatarChooseCancel);

            avatarChooseOk = new Button();
            avatarChooseOk.Background = new Color(105, 195, 0).ToTexture2D((Context as AEGame).GraphicsDevice, 157, 57);
            avatarChooseOk.Origin = new Vector2(avatarChooseOk.Background.Width / 2f, avatarChooseOk.Background.Height / 2f);
            avatarChooseOk.Position = new Vector2((Width + avatarChooseOk.Background.Width + 80) / 2, 511 + avatarChooseOk.Background.Height / 2f);
            avatarChooseOk.Font = titleContentFont;
            avatarChooseOk.Text = embeddedContent.GetString("HS_avatarChooseOk");
            avatarChooseOk.Color = Color.White;
            avatarChooseOk.Alignment = AlignmentType.Center;
            avatarChooseOk.Pressed += new EventHandler<TouchEventArgs>(avatarChooseOk_Pressed);
            avatarChooseOk.Released += new EventHandler<TouchEventArgs>(avatarChooseOk_Released);
            avatarChooseLayer.AddChild(avatarChooseOk);

            #endregion

            #region 排行榜上的内容处理

            // Starts online rank requests for every mode before the first tab is shown; their
            // answers arrive through callbacks.
            GetCurrentUserRank();

            HighScoreUser user = Leaderboard.Current.GetUserInfo();
            // An empty saved icon falls back to avatar "1".
            currentChooseAvatar = string.IsNullOrEmpty(user.icon) ? "1" : user.icon;
            UpdateCurrentUserInfo(user);
            // Highlights and fills the opening tab; online tabs start a fetch here because their
            // row lists are still empty.
            ChangeFocusScoreType(highScoreListType);

            #endregion

            // Offsets each child of the screen by the negative of the screen's own Position.
            foreach (var item in Children)
            {
                item.Position -= Position;
            }

            // 设置界面支持的手势类型
            EnabledGestures = GestureType.VerticalDrag;

            base.LoadContent();
        }
        #endregion

        /// <summary>
        /// After a gesture, the next release on the screen clears both gesture flags.
        /// </summary>
        void HighScoreScreen_Released(object sender, TouchEventArgs e)
        {
            if (isHasGesture)
            {
                isHasGesture = false;
                isLockBtnPressEvent = false;
            }
        }

        #region 一个排行榜界面上的头像界面状态控制
        /// <summary>
        /// 头像按键弹起命令
        /// </summary>
        void avaBtn_Released(object sender, TouchEventArgs e)
        {
            // Records the tapped avatar, for example "Avatar7" gives "7"; nothing is saved until
            // OK is released.
            currentChooseAvatar = (sender as Button).Name.Substring(6);
        }
        /// <summary>
        /// Snapshot of currentChooseAvatar taken when the picker opens, so Cancel can restore it.
        /// </summary>
        string tempChooseAvatar;
        /// <summary>
        /// 取消头像选择按键弹起命令
        /// </summary>
        void avatarChooseCancel_Released(object sender, TouchEventArgs e)
        {
            // Restores the avatar chosen before the picker opened and hides the picker.
            currentChooseAvatar = tempChooseAvatar;
            avatarChooseCancel.Scale = 1f;
            avatarChooseLayer.Visible = false;

        }
        /// <summary>
        /// 取消头像选择按键按下命令
        /// </summary>
        void avatarChooseCancel_Pressed(object sender, TouchEventArgs e)
        {
            avatarChooseCancel.Scale = 1.2f;
        }

        /// <summary>
        /// Runs when the server reports the avatar update. On success it redraws the header avatar
        /// from the returned user and hides the picker; on error nothing changes.
        /// </summary>
        void avatarUpdateComplete(GameServiceResult gsr)
        {
            if (gsr.Error == null)
            {
                try
                {
                    UpdateCurrentUserInfo((HighScoreUser)gsr.State);
                }
                catch (Exception)
                {
                    throw;
                }
                avatarChooseLayer.Visible = false;
            }

        }

        #endregion

        #region 一个排行榜界面上的菜单触发状态控制

        /// <summary>
        /// Submit and Clear are always shown and enabled together, or hidden and disabled together.
        /// </summary>
        private void RefreshSubmitAndClearButtonState(bool isVisible)
        {
            if (isVisible)
            {
                submitBtn.Visible = true;
                submitBtn.Enabled = true;

                clearBtn.Visible = true;
                clearBtn.Enabled = true;
            }
            else
            {
                submitBtn.Visible = false;
                submitBtn.Enabled = false;

                clearBtn.Visible = false;
                clearBtn.Enabled = false;
            }
        }

        /// <summary>
        /// 头像选择确认按键按放开触发事件
        /// </summary>
        private void avatarChooseOk_Released(object sender, TouchEventArgs e)
        {
            // Sends the chosen avatar to the leaderboard service and updates the on-screen avatars
            // at once, without waiting for avatarUpdateComplete.
            avatarChooseOk.Scale = 1f;
            Leaderboard.Current.UserInforUpdate(currentChooseAvatar, avatarUpdateComplete);
            RefreshAvatar();
            avatarChooseLayer.Visible = false;
        }

        private void RefreshAvatar()
        {
            // Avatar number n maps to avatarPics[n - 1]. The loop starts at child 2 and steps by 5
            // because each local row adds five controls in the order background, rank, avatar,
            // name, score, so children 2, 7, 12 and so on are the avatars. Any other control added
            // to localRecordsLayer would shift this pattern.
            avatarBtn.Background = avatarPics[Convert.ToInt32(currentChooseAvatar) - 1];
            for (int i = 2; i < localRecordsLayer.Children.Length; i += 5)
            {
                (localRecordsLayer.Children[i] as Label).Background = avatarPics[Convert.ToInt32(currentChooseAvatar) - 1];
            }
        }

        /// <summary>
        /// 头像选择确认按键按下触发事件
        /// </summary>
        private void avatarChooseOk_Pressed(object sender, TouchEventArgs e)
        {
            avatarChooseOk.Scale = 1.2f;
        }

        /// <summary>
        /// 本地排行榜按钮弹起
        /// </summary>
        void localBtn_Released(object sender, TouchEventArgs e)
        {
            // With a back screen set, the local tab only navigates away and leaves the current tab
            // untouched.
            if (LocalBackScreen != null)
            {
                Navigate(LocalBackScreen);
                return;
            }
            highScoreListType = HighScoreListType.Local;
            ChangeFocusScoreType(highScoreListType);
            // Submit and Clear reappear only when the current mode has local records.
            RefreshSubmitAndClearButtonState((Leaderboard.Current.GetList(currentMode).Count > 0));
        }

        /// <summary>
        ///24h排行榜按钮弹起
        /// </summary>
        void _24hBtn_Released(object sender, TouchEventArgs e)
        {
            // Online tabs never show Submit or Clear.
            highScoreListType = HighScoreListType._24h;
            ChangeFocusScoreType(highScoreListType);
            RefreshSubmitAndClearButtonState(false);
        }

        /// <summary>
        ///周排行榜按钮弹起
        /// </summary>
        void weekBtn_Released(object sender, TouchEventArgs e)
        {
            highScoreListType = HighScoreListType.Weekly;
            ChangeFocusScoreType(highScoreListType);
            RefreshSubmitAndClearButtonState(false);
        }

        /// <summary>
        ///历史排行榜按钮弹起
        /// </summary>
        void historyBtn_Released(object sender, TouchEventArgs e)
        {
            highScoreListType = HighScoreListType.History;
            ChangeFocusScoreType(highScoreListType);
            RefreshSubmitAndClearButtonState(false);
        }

        /// <summary>
        /// 模式选择按钮弹起
        /// </summary>
        void modeBtn_Released(object sender, TouchEventArgs e)
        {
            // The mode buttons animate toward the new state over the next frames in Update.
            isShowModeList = !isShowModeList;
        }

        /// <summary>
        /// 返回按钮按下
        /// </summary>
        void homeBtn_Pressed(object sender, TouchEventArgs e)
        {
            homeBtn.Scale = 1.2f;
        }

        /// <summary>
        /// 返回按钮弹起
        /// </summary>
        void homeBtn_Released(object sender, TouchEventArgs e)
        {
            homeBtn.Scale = 1f;
            // Restores the scale before leaving so the button is normal size if the screen is
            // shown again.
            ExitScreen();
        }

        /// <summary>
        /// 头像选择按钮弹起
        /// </summary>
        void avatarBtn_Released(object sender, TouchEventArgs e)
        {
            avatarChooseLayer.Visible = true;
            tempChooseAvatar = currentChooseAvatar;
        }

        /// <summary>
        /// 游戏模式按钮弹起
        /// </summary>
        void button_Released(object sender, TouchEventArgs e)
        {
            // Parses the index from the name, for example "BtnMode_2".Substring(8) gives "2". When
            // the mode differs by ModeName, all four lists drop their layers, row controls and
            // data so the reopened tab rebuilds or refetches; picking the same mode keeps every
            // cache.
            GameMode tempMode = (Context as AEGame).GameModes[Convert.ToInt32((sender as Button).Name.Substring(8))];
            if (tempMode.ModeName != currentMode.ModeName)
            {
                localRecordsLayer.Clear();
                _24hRecordsLayer.Clear();
                weeklyRecordsLayer.Clear();
                historyRecordsLayer.Clear();

                localRecordsLabel.Clear();
                _24hRecordsLabel.Clear();
                weeklyRecordsLabel.Clear();
                historyRecordsLabel.Clear();


                user_localRecords.Clear();
                user_24hRecords.rows.Clear();
                user_weeklyhRecords.rows.Clear();
                user_historyRecords.rows.Clear();

            }
            // Assigned even when the name matches, so the button's mode object becomes current.
            currentMode = tempMode;
            // Reopens the current tab for the new mode; online tabs fetch from rank 1 because
            // their rows were just emptied.
            ChangeFocusScoreType(highScoreListType);
            isShowModeList = false;
            modeBtn.Text = currentMode.DisplayName;
        }

        /// <summary>
        /// 清空本地记录按键弹起
        /// </summary>
        void clearBtn_Released(object sender, TouchEventArgs e)
        {
            // Deletes the stored local records for the current mode and removes their rows, so
            // ProductLocalRecordsUI rebuilds from scratch next time.
            Leaderboard.Current.Clear(currentMode);
            localRecordsLabel.Clear();
            localRecordsLayer.Clear();
            RefreshSubmitAndClearButtonState(false);

            if (ClearBtn_Released != null)
            {
                ClearBtn_Released(clearBtn, e);
            }
        }

        /// <summary>
        /// 提交记录按键弹起
        /// </summary>
        void submitBtn_Released(object sender, TouchEventArgs e)
        {
            // Shows the spinner, re-requests the player's ranks, and empties every online cache so
            // the next fetch starts again at rank 1. The method sends nothing itself; subscribers
            // to SubmitBtn_Released are called after the caches are emptied.
            isShowLoading = true;
            GetCurrentUserRank();

            isNeedRefreshHighScoreRank = true;
            _24hRecordsLayer.Clear();
            weeklyRecordsLayer.Clear();
            historyRecordsLayer.Clear();

            _24hRecordsLabel.Clear();
            weeklyRecordsLabel.Clear();
            historyRecordsLabel.Clear();

            user_24hRecords.rows.Clear();
            user_weeklyhRecords.rows.Clear();
            user_historyRecords.rows.Clear();

            if (SubmitBtn_Released != null)
            {
                SubmitBtn_Released(this, e);
            }
        }

        /// <summary>
        /// Switches to the 24-hour tab as if its button had been released, passing null event args;
        /// since submit emptied the caches, this fetches ranks 1 to 10.
        /// </summary>
        public void SubmitScoreSccess()
        {
            _24hBtn_Released(this, null);
        }

        /// <summary>
        /// 切换排行榜分数类型
        /// </summary>
        /// <param name="type"></param>
        private void ChangeFocusScoreType(HighScoreListType type)
        {
            // Every tab is reset to menu before the chosen one gets menuOn, so exactly one tab is
            // highlighted. Local records load synchronously and hide the own-rank block; an online
            // tab fetches only when its cache is empty or a refresh is pending. Any exception is
            // caught and ignored, and the refresh flag is cleared only when no exception occurs.
            localBtn.Background = menu;
            _24hBtn.Background = menu;
            weekBtn.Background = menu;
            historyBtn.Background = menu;
            try
            {
                if (type == HighScoreListType.Local)
                {
                    localBtn.Background = menuOn;
                    LoadLocalRecords();
                    ShowOrHideOwnScoreRank(false);
                }
                else if (type == HighScoreListType._24h)
                {
                    _24hBtn.Background = menuOn;
                    if (this.user_24hRecords.rows.Count == 0 || isNeedRefreshHighScoreRank)
                    {
                        Load24hRecords();
                    }
                }
                else if (type == HighScoreListType.Weekly)
                {
                    weekBtn.Background = menuOn;
                    if (this.user_weeklyhRecords.rows.Count == 0 || isNeedRefreshHighScoreRank)
                    {
                        LoadWeeklyRecords();
                    }
                }
                else if (type == HighScoreListType.History)
                {
                    historyBtn.Background = menuOn;
                    if (this.user_historyRecords.rows.Count == 0 || isNeedRefreshHighScoreRank)
                    {
                        LoadHistoryRecords();
                    }
                }
                isNeedRefreshHighScoreRank = false;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 加在本地排行榜数据
        /// </summary>
        private void LoadLocalRecords()
        {
            // Replaces the local data with the leaderboard's list for the current mode.
            // ProductLocalRecordsUI builds rows only when none exist yet, so callers clear
            // localRecordsLayer and localRecordsLabel to get a rebuild.
            user_localRecords = Leaderboard.Current.GetList(currentMode);
            ProductRecordsUI(HighScoreListType.Local);
            isShowLoading = false;
        }

        /// <summary>
        /// 加载24h排行榜数据
        /// </summary>
        private void Load24hRecords()
        {
            // Runs on a thread-pool task. Setting isLoad24hRecord first stops
            // IfNeedLoadNext10Record from issuing a second request while this one is in flight.
            // The range follows the rows already held: with 0 rows it asks for 1 to 10, with 10
            // rows for 11 to 20.
            Task.Run(() =>
            {
                // 开始加载时先把加载标识设为true
                isLoad24hRecord = true;
                isShowLoading = true;
                Leaderboard.Current.Get24h_Score(currentMode.ModeName, user_24hRecords.rows.Count + 1, user_24hRecords.rows.Count + OnceLoadRecordCount, Load24hRecordsComplete);
            });

        }

        /// <summary>
        /// 加载24hours排行榜记录完成
        /// </summary>
        /// <param name="gsr"></param>
        private void Load24hRecordsComplete(GameServiceResult gsr)
        {
            // On success the spinner is hidden. A page with rows is merged, and its new rows are
            // built, before the in-flight flag is cleared. An empty page leaves the flag set, so
            // scrolling to the bottom requests no further pages. On error only the flag is
            // cleared, so the next scroll to the bottom retries the same range.
            if (gsr.Error == null)
            {
                // 停止加载标记
                isShowLoading = false;

                UserRecords temp = gsr.State as UserRecords;
                if (temp.rows.Count > 0)
                {
                    foreach (var rec in temp.rows)
                    {
                        // Skips any row whose userid is already cached, so overlapping pages do
                        // not add the same player twice.
                        if (user_24hRecords.rows.All(r => r.userid != rec.userid))
                        {
                            user_24hRecords.rows.Add(rec);
                        }
                    }
                    // Builds controls only for rows beyond those already on screen, so earlier
                    // pages keep their controls.
                    ProductRecordsUI(HighScoreListType._24h);
                    isLoad24hRecord = false;
                }
            }
            else
            {
                // 如果加载出错则重置24h加载标识
                isLoad24hRecord = false;
            }
        }

        /// <summary>
        /// 加载周排行榜数据
        /// </summary>
        private void LoadWeeklyRecords()
        {
            // Same paging as Load24hRecords, using the weekly cache and its own in-flight flag.
            Task.Run(() =>
            {
                // 开始加载时先把加载标识设为true
                isLoadWeeklyRecord = true;
                isShowLoading = true;
                Leaderboard.Current.GetWeekly_Score(currentMode.ModeName, user_weeklyhRecords.rows.Count + 1, user_weeklyhRecords.rows.Count + OnceLoadRecordCount, LoadWeeklyRecordsComplete);
            });

        }

        /// <summary>
        /// 加载周排行榜记录完成
        /// </summary>
        /// <param name="gsr"></param>
        private void LoadWeeklyRecordsComplete(GameServiceResult gsr)
        {
            // Same merge and flag rules as Load24hRecordsComplete, applied to the weekly cache.
            if (gsr.Error == null)
            {
                // 停止加载标记
                isShowLoading = false;
                UserRecords temp = gsr.State as UserRecords;
                if (temp.rows.Count > 0)
                {
                    foreach (var rec in temp.rows)
                    {
                        // Rows are matched by userid, so a player already in the weekly cache is
                        // not added again.
                        if (user_weeklyhRecords.rows.All(r => r.userid != rec.userid))
                        {
                            user_weeklyhRecords.rows.Add(rec);
                        }
                    }
                    ProductRecordsUI(HighScoreListType.Weekly);
                    isLoadWeeklyRecord = false;
                }
            }
            else
            {
                // 如果加载出错则重置周加载标识
                isLoadWeeklyRecord = false;
            }
        }

        /// <summary>
        /// 加载历史排行榜数据
        /// </summary>
        private void LoadHistoryRecords()
        {
            // Same paging as Load24hRecords, using the all-time cache and its own in-flight flag.
            Task.Run(() =>
            {
                // 开始加载时先把加载标识设为true
                isLoadHistoryRecord = true;
                isShowLoading = true;
                Leaderboard.Current.GetAll_Score(currentMode.ModeName, user_historyRecords.rows.Count + 1, user_historyRecords.rows.Count + OnceLoadRecordCount, LoadHistoryRecordsComplete);
            });

        }

        /// <summary>
        /// 加载历史排行榜记录完成
        /// </summary>
        /// <param name="gsr"></param>
        private void LoadHistoryRecordsComplete(GameServiceResult gsr)
        {
            // Same merge and flag rules as Load24hRecordsComplete, applied to the all-time cache.
            if (gsr.Error == null)
            {
                // 停止加载标记
                isShowLoading = false;
                UserRecords temp = gsr.State as UserRecords;
                if (temp.rows.Count > 0)
                {
                    foreach (var rec in temp.rows)
                    {
                        // Rows are matched by userid, so a player already in the all-time cache is
                        // not added again.
                        if (user_historyRecords.rows.All(r => r.userid != rec.userid))
                        {
                            user_historyRecords.rows.Add(rec);
                        }
                    }
                    ProductRecordsUI(HighScoreListType.History);
                    isLoadHistoryRecord = false;
                }
            }
            else
            {
                // 如果加载出错则重置历史加载标识
                isLoadHistoryRecord = false;
            }
        }
        /// <summary>
        /// 得到当前用户排名
        /// </summary>
        private void GetCurrentUserRank()
        {
            // Recreates all three scopes with a null entry for every mode name, then sends three
            // GetMyScore requests per mode; two modes mean six requests. Until a callback fills an
            // entry it stays null, and ProductUserRankUi hides the own-rank block.
            this.userRanks.Clear();

            // Update checks for these scope keys with ContainsKey before reading the rank of
            // currentMode.
            userRanks.Add(OlineHighScoreScoreTimeScope.Day, new Dictionary<string, UserRank>());
            userRanks.Add(OlineHighScoreScoreTimeScope.Week, new Dictionary<string, UserRank>());
            userRanks.Add(OlineHighScoreScoreTimeScope.All, new Dictionary<string, UserRank>());

            // 当前游戏如果有多种模式，则获取所有游戏模式该用户的分数
            foreach (var gMode in (Context as AEGame).GameModes)
            {
                userRanks[OlineHighScoreScoreTimeScope.Day].Add(gMode.ModeName, null);
                userRanks[OlineHighScoreScoreTimeScope.Week].Add(gMode.ModeName, null);
                userRanks[OlineHighScoreScoreTimeScope.All].Add(gMode.ModeName, null);

                Leaderboard.Current.GetMyScore(gMode.ModeName, OlineHighScoreScoreTimeScope.Day, GetCurrentUserRankOfDayComplete);
                Leaderboard.Current.GetMyScore(gMode.ModeName, OlineHighScoreScoreTimeScope.Week, GetCurrentUserRankOfWeekComplete);
                Leaderboard.Current.GetMyScore(gMode.ModeName, OlineHighScoreScoreTimeScope.All, GetCurrentUserRankOfAllComplete);
            }
        }

        private void GetCurrentUserRankOfDayComplete(GameServiceResult gsr)
        {
            if (gsr.Error == null)
            {
                UserRank userRank = gsr.State as UserRank;
                // Stores the rank under the mode name in the result, overwriting that mode's null
                // placeholder; failed requests leave the placeholder.
                userRanks[OlineHighScoreScoreTimeScope.Day][userRank.modeName] = userRank;
            }
        }

        private void GetCurrentUserRankOfWeekComplete(GameServiceResult gsr)
        {
            if (gsr.Error == null)
            {
                UserRank userRank = gsr.State as UserRank;
                // Same as the daily callback, for the weekly scope.
                userRanks[OlineHighScoreScoreTimeScope.Week][userRank.modeName] = userRank;
            }
        }

        private void GetCurrentUserRankOfAllComplete(GameServiceResult gsr)
        {
            if (gsr.Error == null)
            {
                UserRank userRank = gsr.State as UserRank;
                // Same as the daily callback, for the all-time scope.
                userRanks[OlineHighScoreScoreTimeScope.All][userRank.modeName] = userRank;
            }
        }

        /// <summary>
        /// Called every frame from Update for the active online tab. The block appears only when
        /// the rank carries a non-empty score string. The second number is how many rows are loaded
        /// so far, and the position is one plus the index of the first loaded row with an equal
        /// score string: a match at index 3 shows "4". Each piece is placed from the previous
        /// piece's measured width plus a 5 or 10 px gap.
        /// </summary>
        private void ProductUserRankUi(UserRank userRank, UserRecords userRecords)
        {
            if (userRank != null && userRank.number != null && !string.IsNullOrEmpty(userRank.number.score))
            {
                ShowOrHideOwnScoreRank(true);

                scoreContent2Label.Text = userRank.number.score;
                // The larger score font is raised 5 px and the following text lowered by 5 px
                // again, so the pieces share a baseline.
                scoreContent2Label.Position = scoreContent1Label.Position + new Vector2(scoreContent1Label.Font.MeasureString(scoreContent1Label.Text).X + 5, -5);
                scoreContent3Label.Text = embeddedContent.GetString("HS_scoreContent3Label");
                scoreContent3Label.Position = scoreContent2Label.Position + new Vector2(scoreContent2Label.Font.MeasureString(scoreContent2Label.Text).X + 5, 5);

                rankContent2Label.Text = userRecords.rows.Count.ToString();
                // Rank numbers use a larger font, raised 8 px relative to the surrounding text.
                rankContent2Label.Position = rankContent1Label.Position + new Vector2(rankContent1Label.Font.MeasureString(rankContent1Label.Text).X + 5, -8);
                rankContent3Label.Text = embeddedContent.GetString("HS_rankContent3Label");
                rankContent3Label.Position = new Vector2(rankContent2Label.Position.X + rankContent2Label.Font.MeasureString(rankContent2Label.Text).X + 10, rankContent1Label.Position.Y);
                rankContent4Label.Text = (userRecords.rows.IndexOf(userRecords.rows.Where(u => u.score == userRank.number.score).FirstOrDefault()) + 1).ToString();
                rankContent4Label.Position = rankContent3Label.Position + new Vector2(rankContent3Label.Font.MeasureString(rankContent3Label.Text).X + 5, -8);
                rankContent5Label.Text = embeddedContent.GetString("HS_rankContent5Label");
                rankContent5Label.Position = rankContent4Label.Position + new Vector2(rankContent4Label.Font.MeasureString(rankContent4Label.Text).X + 5, 5);
            }
            else
            {
                ShowOrHideOwnScoreRank(false);
            }
        }

        /// <summary>
        /// 产生各种记录的界面
        /// </summary>
        /// <param name="type"></param>
        private void ProductRecordsUI(HighScoreListType type)
        {
            // Sends each list type to its own row builder; unknown types build nothing.
            switch (type)
            {
                case HighScoreListType._24h:
                    Product24hRecordsUI();
                    break;
                case HighScoreListType.Weekly:
                    ProductWeeklyRecordsUI();
                    break;
                case HighScoreListType.History:
                    ProductHistoryhRecordsUI();
                    break;
                case HighScoreListType.Local:
                    ProductLocalRecordsUI();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any existing row sends the first pass into the else branch, which returns, so the local
        /// list is built only while localRecordsLabel is empty; the online builders append instead.
        /// </summary>
        private void ProductLocalRecordsUI()
        {
            for (int i = 0; i < user_localRecords.Count; i++)
            {
                if (i >= localRecordsLabel.Count)
                {
                    // Each row sits listHight below the previous row: the first at (0, 167), then
                    // (0, 237), (0, 307).
                    Background record = new Background { Color = (i % 2 == 0) ? evenColor : oddColor, Width = listWidth, Height = listHight, Position = localRecordsLabel.Count > 0 ? localRecordsLabel.Last().Position + new Vector2(0, listHight) : listTopLeftPos };
                    localRecordsLayer.AddChild(record);
                    localRecordsLabel.Add(record);

                    Label rankingLabel = new Label();
                    rankingLabel.Font = rankNoFont;
                    rankingLabel.Color = new Color(213, 213, 213);
                    rankingLabel.Alignment = AlignmentType.Center;
                    // Local records carry their own Rank, which picks a badge for 1 to 3 or text
                    // for any other value.
                    switch (user_localRecords[i].Rank)
                    {
                        case 1:
                            rankingLabel.Background = no1;
                            break;
                        case 2:
                            rankingLabel.Background = no2;
                            break;
                        case 3:
                            rankingLabel.Background = no3;
                            break;
                        default:
                            rankingLabel.Text = user_localRecords[i].Rank.ToString();
                            break;
                    }
                    if (rankingLabel.Background != null)
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Background.Width / 2f, rankingLabel.Background.Height / 2f);
                    }
                    else
                    {
                        // The text origin is 8 px smaller than half the text height, so rank
                        // numbers sit 8 px lower than centred.
                        rankingLabel.Origin = new Vector2(rankingLabel.Font.MeasureString(rankingLabel.Text).X / 2, rankingLabel.Font.MeasureString(rankingLabel.Text).Y / 2 - 8);
                    }
                    // The rank is centred 45 px from the row's left edge, halfway down the row.
                    rankingLabel.Position = record.Position + new Vector2(rankingLabelToLeft, record.Height / 2);
                    localRecordsLayer.AddChild(rankingLabel);

                    Label headPicLabel = new Label();
                    // Every local row shows the currently chosen avatar; RefreshAvatar swaps them
                    // all when the choice changes.
                    headPicLabel.Background = avatarPics[Convert.ToInt32(currentChooseAvatar) - 1];
                    headPicLabel.Origin = new Vector2(headPicLabel.Background.Width / 2f, headPicLabel.Background.Height / 2f);
                    // Avatars wider than 50 px are shrunk to 50; an 80 px picture gets scale
                    // 0.625.
                    if (headPicLabel.Background.Width > 50)
                    {
                        headPicLabel.Scale = 50f / headPicLabel.Background.Width;
                    }
                    headPicLabel.Position = record.Position + new Vector2(avatarPicToLeft, record.Height / 2);
                    localRecordsLayer.AddChild(headPicLabel);

                    Label usernameLabel = new Label();
                    usernameLabel.Font = listNameFont;
                    usernameLabel.Color = usernameColor;
                    usernameLabel.Text = user_localRecords[i].Nickname;
                    usernameLabel.Alignment = AlignmentType.Center;
                    usernameLabel.Origin = new Vector2(usernameLabel.Font.MeasureString(usernameLabel.Text).X / 2, usernameLabel.Font.MeasureString(usernameLabel.Text).Y / 2);
                    // Adding half the text width to 152 puts the name's left edge, not its centre,
                    // at nicknameToLeft.
                    usernameLabel.Position = record.Position + new Vector2(nicknameToLeft + usernameLabel.Origin.X, record.Height / 2);
                    localRecordsLayer.AddChild(usernameLabel);

                    Label scoreLabel = new Label();
                    scoreLabel.Font = listScoreFont;
                    scoreLabel.Color = userScoreColor;
                    // The score is cast to int, dropping any fraction: 123.9 shows as "123".
                    scoreLabel.Text = ((int)user_localRecords[i].Score).ToString();
                    scoreLabel.Origin = new Vector2(scoreLabel.Font.MeasureString(scoreLabel.Text).X / 2, scoreLabel.Font.MeasureString(scoreLabel.Text).Y / 2);
                    // Subtracting half the text width puts the score's right edge at 480 - 35 =
                    // 445 px.
                    scoreLabel.Position = record.Position + new Vector2(record.Width - scoreToRight - scoreLabel.Origin.X, record.Height / 2);
                    localRecordsLayer.AddChild(scoreLabel);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds controls only for rows at indices the label list has not reached, so each merged
        /// page appends just its new rows below the existing ones.
        /// </summary>
        private void Product24hRecordsUI()
        {
            for (int i = 0; i < user_24hRecords.rows.Count; i++)
            {
                if (i >= _24hRecordsLabel.Count)
                {
                    Background record = new Background { Color = (i % 2 == 0) ? evenColor : oddColor, Width = listWidth, Height = listHight, Position = _24hRecordsLabel.Count > 0 ? _24hRecordsLabel.Last().Position + new Vector2(0, listHight) : listTopLeftPos };
                    _24hRecordsLayer.AddChild(record);
                    _24hRecordsLabel.Add(record);

                    Label rankingLabel = new Label();
                    rankingLabel.Font = rankNoFont;
                    rankingLabel.Color = new Color(213, 213, 213);
                    rankingLabel.Alignment = AlignmentType.Center;
                    // seq is the rank from the server; 1 to 3 get badges and other values are
                    // drawn as text.
                    switch (user_24hRecords.rows[i].seq)
                    {
                        case 1:
                            rankingLabel.Background = no1;
                            break;
                        case 2:
                            rankingLabel.Background = no2;
                            break;
                        case 3:
                            rankingLabel.Background = no3;
                            break;
                        default:
                            rankingLabel.Text = user_24hRecords.rows[i].seq.ToString();
                            break;
                    }
                    if (rankingLabel.Background != null)
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Background.Width / 2f, rankingLabel.Background.Height / 2f);
                    }
                    else
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Font.MeasureString(rankingLabel.Text).X / 2, rankingLabel.Font.MeasureString(rankingLabel.Text).Y / 2 - 8);
                    }
                    rankingLabel.Position = record.Position + new Vector2(rankingLabelToLeft, record.Height / 2);
                    _24hRecordsLayer.AddChild(rankingLabel);

                    Label headPicLabel = new Label();
                    // Empty icons and numbers above the picture count fall back to the first
                    // avatar; otherwise avatar n uses avatarPics[n - 1], so "4" picks index 3.
                    if (string.IsNullOrEmpty(user_24hRecords.rows[i].icon))
                    {
                        headPicLabel.Background = avatarPics[0];
                    }
                    else
                    {
                        int icon = Convert.ToInt32(user_24hRecords.rows[i].icon);
                        if (icon > avatarPics.Count)
                        {
                            headPicLabel.Background = avatarPics[0];
                        }
                        else
                        {
                            headPicLabel.Background = avatarPics[icon - 1];
                        }
                    }
                    headPicLabel.Origin = new Vector2(headPicLabel.Background.Width / 2f, headPicLabel.Background.Height / 2f);
                    if (headPicLabel.Background.Width > 50)
                    {
                        headPicLabel.Scale = 50f / headPicLabel.Background.Width;
                    }
                    headPicLabel.Position = record.Position + new Vector2(avatarPicToLeft, record.Height / 2);
                    _24hRecordsLayer.AddChild(headPicLabel);

                    Label usernameLabel = new Label();
                    usernameLabel.Font = listNameFont;
                    usernameLabel.Color = usernameColor;
                    usernameLabel.Text = user_24hRecords.rows[i].user_display_name;
                    usernameLabel.Alignment = AlignmentType.Center;
                    usernameLabel.Origin = new Vector2(usernameLabel.Font.MeasureString(usernameLabel.Text).X / 2, usernameLabel.Font.MeasureString(usernameLabel.Text).Y / 2);
                    usernameLabel.Position = record.Position + new Vector2(nicknameToLeft + usernameLabel.Origin.X, record.Height / 2);
                    _24hRecordsLayer.AddChild(usernameLabel);

                    Label scoreLabel = new Label();
                    scoreLabel.Font = listScoreFont;
                    scoreLabel.Color = userScoreColor;
                    // The server's score string is shown as received, without formatting.
                    scoreLabel.Text = user_24hRecords.rows[i].score;
                    scoreLabel.Origin = new Vector2(scoreLabel.Font.MeasureString(scoreLabel.Text).X / 2, scoreLabel.Font.MeasureString(scoreLabel.Text).Y / 2);
                    scoreLabel.Position = record.Position + new Vector2(record.Width - scoreToRight - scoreLabel.Origin.X, record.Height / 2);
                    _24hRecordsLayer.AddChild(scoreLabel);
                }
            }
        }


        /// <summary>
        /// Same layout and append rule as Product24hRecordsUI, applied to the weekly data, row list
        /// and layer.
        /// </summary>
        private void ProductWeeklyRecordsUI()
        {
            for (int i = 0; i < user_weeklyhRecords.rows.Count; i++)
            {
                if (i >= weeklyRecordsLabel.Count)
                {
                    Background record = new Background { Color = (i % 2 == 0) ? evenColor : oddColor, Width = listWidth, Height = listHight, Position = weeklyRecordsLabel.Count > 0 ? weeklyRecordsLabel.Last().Position + new Vector2(0, listHight) : listTopLeftPos };
                    weeklyRecordsLayer.AddChild(record);
                    weeklyRecordsLabel.Add(record);

                    Label rankingLabel = new Label();
                    rankingLabel.Font = rankNoFont;
                    rankingLabel.Color = new Color(213, 213, 213);
                    rankingLabel.Alignment = AlignmentType.Center;
                    // Server rank: badges for 1 to 3, text otherwise.
                    switch (user_weeklyhRecords.rows[i].seq)
                    {
                        case 1:
                            rankingLabel.Background = no1;
                            break;
                        case 2:
                            rankingLabel.Background = no2;
                            break;
                        case 3:
                            rankingLabel.Background = no3;
                            break;
                        default:
                            rankingLabel.Text = user_weeklyhRecords.rows[i].seq.ToString();
                            break;
                    }
                    if (rankingLabel.Background != null)
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Background.Width / 2f, rankingLabel.Background.Height / 2f);
                    }
                    else
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Font.MeasureString(rankingLabel.Text).X / 2, rankingLabel.Font.MeasureString(rankingLabel.Text).Y / 2 - 8);
                    }
                    rankingLabel.Position = record.Position + new Vector2(rankingLabelToLeft, record.Height / 2);
                    weeklyRecordsLayer.AddChild(rankingLabel);

                    Label headPicLabel = new Label();
                    // Same avatar fallback as the 24-hour list: empty or out-of-range icons use
                    // the first avatar.
                    if (string.IsNullOrEmpty(user_weeklyhRecords.rows[i].icon))
                    {
                        headPicLabel.Background = avatarPics[0];
                    }
                    else
                    {
                        int icon = Convert.ToInt32(user_weeklyhRecords.rows[i].icon);
                        if (icon > avatarPics.Count)
                        {
                            headPicLabel.Background = avatarPics[0];
                        }
                        else
                        {
                            headPicLabel.Background = avatarPics[icon - 1];
                        }
                    }
                    headPicLabel.Origin = new Vector2(headPicLabel.Background.Width / 2f, headPicLabel.Background.Height / 2f);
                    if (headPicLabel.Background.Width > 50)
                    {
                        headPicLabel.Scale = 50f / headPicLabel.Background.Width;
                    }
                    headPicLabel.Position = record.Position + new Vector2(avatarPicToLeft, record.Height / 2);
                    weeklyRecordsLayer.AddChild(headPicLabel);

                    Label usernameLabel = new Label();
                    usernameLabel.Font = listNameFont;
                    usernameLabel.Color = usernameColor;
                    usernameLabel.Text = user_weeklyhRecords.rows[i].user_display_name;
                    usernameLabel.Alignment = AlignmentType.Center;
                    usernameLabel.Origin = new Vector2(usernameLabel.Font.MeasureString(usernameLabel.Text).X / 2, usernameLabel.Font.MeasureString(usernameLabel.Text).Y / 2);
                    usernameLabel.Position = record.Position + new Vector2(nicknameToLeft + usernameLabel.Origin.X, record.Height / 2);
                    weeklyRecordsLayer.AddChild(usernameLabel);

                    Label scoreLabel = new Label();
                    scoreLabel.Font = listScoreFont;
                    scoreLabel.Color = userScoreColor;
                    scoreLabel.Text = user_weeklyhRecords.rows[i].score;
                    scoreLabel.Origin = new Vector2(scoreLabel.Font.MeasureString(scoreLabel.Text).X / 2, scoreLabel.Font.MeasureString(scoreLabel.Text).Y / 2);
                    scoreLabel.Position = record.Position + new Vector2(record.Width - scoreToRight - scoreLabel.Origin.X, record.Height / 2);
                    weeklyRecordsLayer.AddChild(scoreLabel);
                }
            }
        }

        /// <summary>
        /// Same layout and append rule as Product24hRecordsUI, applied to the all-time data, row
        /// list and layer.
        /// </summary>
        private void ProductHistoryhRecordsUI()
        {
            for (int i = 0; i < user_historyRecords.rows.Count; i++)
            {
                if (i >= historyRecordsLabel.Count)
                {
                    Background record = new Background { Color = (i % 2 == 0) ? evenColor : oddColor, Width = listWidth, Height = listHight, Position = historyRecordsLabel.Count > 0 ? historyRecordsLabel.Last().Position + new Vector2(0, listHight) : listTopLeftPos };
                    historyRecordsLayer.AddChild(record);
                    historyRecordsLabel.Add(record);

                    Label rankingLabel = new Label();
                    rankingLabel.Font = rankNoFont;
                    rankingLabel.Alignment = AlignmentType.Center;
                    rankingLabel.Color = new Color(213, 213, 213);
                    // Server rank: badges for 1 to 3, text otherwise.
                    switch (user_historyRecords.rows[i].seq)
                    {
                        case 1:
                            rankingLabel.Background = no1;
                            break;
                        case 2:
                            rankingLabel.Background = no2;
                            break;
                        case 3:
                            rankingLabel.Background = no3;
                            break;
                        default:
                            rankingLabel.Text = user_historyRecords.rows[i].seq.ToString();
                            break;
                    }
                    if (rankingLabel.Background != null)
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Background.Width / 2f, rankingLabel.Background.Height / 2f);
                    }
                    else
                    {
                        rankingLabel.Origin = new Vector2(rankingLabel.Font.MeasureString(rankingLabel.Text).X / 2, rankingLabel.Font.MeasureString(rankingLabel.Text).Y / 2 - 8);
                    }
                    rankingLabel.Position = record.Position + new Vector2(rankingLabelToLeft, record.Height / 2);
                    historyRecordsLayer.AddChild(rankingLabel);
                    Label headPicLabel = new Label();
                    // Same avatar fallback as the 24-hour list: empty or out-of-range icons use
                    // the first avatar.
                    if (string.IsNullOrEmpty(user_historyRecords.rows[i].icon))
                    {
                        headPicLabel.Background = avatarPics[0];
                    }
                    else
                    {
                        int icon = Convert.ToInt32(user_historyRecords.rows[i].icon);
                        if (icon > avatarPics.Count)
                        {
                            headPicLabel.Background = avatarPics[0];
                        }
                        else
                        {
                            headPicLabel.Background = avatarPics[icon - 1];
                        }
                    }
                    headPicLabel.Origin = new Vector2(headPicLabel.Background.Width / 2f, headPicLabel.Background.Height / 2f);
                    if (headPicLabel.Background.Width > 50)
                    {
                        headPicLabel.Scale = 50f / headPicLabel.Background.Width;
                    }
                    headPicLabel.Position = record.Position + new Vector2(avatarPicToLeft, record.Height / 2);
                    historyRecordsLayer.AddChild(headPicLabel);

                    Label usernameLabel = new Label();
                    usernameLabel.Font = listNameFont;
                    usernameLabel.Color = usernameColor;
                    usernameLabel.Text = user_historyRecords.rows[i].user_display_name;
                    usernameLabel.Alignment = AlignmentType.Center;
                    usernameLabel.Origin = new Vector2(usernameLabel.Font.MeasureString(usernameLabel.Text).X / 2, usernameLabel.Font.MeasureString(usernameLabel.Text).Y / 2);
                    usernameLabel.Position = record.Position + new Vector2(nicknameToLeft + usernameLabel.Origin.X, record.Height / 2);
                    historyRecordsLayer.AddChild(usernameLabel);

                    Label scoreLabel = new Label();
                    scoreLabel.Font = listScoreFont;
                    scoreLabel.Color = userScoreColor;
                    scoreLabel.Text = user_historyRecords.rows[i].score;
                    scoreLabel.Origin = new Vector2(scoreLabel.Font.MeasureString(scoreLabel.Text).X / 2, scoreLabel.Font.MeasureString(scoreLabel.Text).Y / 2);
                    scoreLabel.Position = record.Position + new Vector2(record.Width - scoreToRight - scoreLabel.Origin.X, record.Height / 2);
                    historyRecordsLayer.AddChild(scoreLabel);
                }
            }
        }
        #endregion

        #region 一个排行榜界面上的更新状态操作
        /// <summary>
        ///更新排行榜榜单可视状态
        /// </summary>
        private void UpdateListVisbleState()
        {
            // Runs every frame: hides all four list layers, then shows only the one matching
            // highScoreListType.
            localRecordsLayer.Visible = false;
            _24hRecordsLayer.Visible = false;
            weeklyRecordsLayer.Visible = false;
            historyRecordsLayer.Visible = false;
            switch (highScoreListType)
            {
                case HighScoreListType.Local:
                    localRecordsLayer.Visible = true;
                    break;
                case HighScoreListType._24h:
                    _24hRecordsLayer.Visible = true;
                    break;
                case HighScoreListType.Weekly:
                    weeklyRecordsLayer.Visible = true;
                    break;
                case HighScoreListType.History:
                    historyRecordsLayer.Visible = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 更新排行榜榜单位置
        /// </summary>
        private void UpdateListPosition()
        {
            // Scrolling starts only after the first drag. Content height is row count times 70,
            // and the layer's Y offset runs from 0 (top) down to 633 minus that height (bottom).
            if (currentArea == HighScoreScreenArea.HighScoreArea)
            {
                float recheadlth = 0;

                switch (highScoreListType)
                {
                    case HighScoreListType.Local:
                        currentLayer = localRecordsLayer;
                        recheadlth = localRecordsLabel.Count * listHight;
                        break;
                    case HighScoreListType._24h:
                        currentLayer = _24hRecordsLayer;
                        recheadlth = _24hRecordsLabel.Count * listHight;
                        break;
                    case HighScoreListType.Weekly:
                        currentLayer = weeklyRecordsLayer;
                        recheadlth = weeklyRecordsLabel.Count * listHight;
                        break;
                    case HighScoreListType.History:
                        currentLayer = historyRecordsLayer;
                        recheadlth = historyRecordsLabel.Count * listHight;
                        break;
                    default:
                        break;
                }

                // The drag speed moves the layer first; the clamping below then pulls it back
                // softly.
                currentLayer.Position += new Vector2(0, scoreListRollSpeed);

                // A list no taller than the area always eases back to offset 0. SmoothStep with
                // 0.35 moves about 28% of the remaining distance per frame.
                if (recheadlth <= listAreaheight)
                {
                    // 限制排行榜滚动到最底端
                    currentLayer.Position = new Vector2(currentLayer.Position.X, MathHelper.SmoothStep(currentLayer.Position.Y, 0, 0.35f));
                }
                else
                {
                    // A positive offset means the list was dragged below its start, so it eases
                    // back up to 0.
                    if (currentLayer.Position.Y >= 0)
                    {
                        // 限制排行榜滚动到最顶端
                        currentLayer.Position = new Vector2(currentLayer.Position.X, MathHelper.SmoothStep(currentLayer.Position.Y, 0, 0.35f));
                    }
                    else
                    {
                        // 限制排行榜滚动到最底端
                        if (currentLayer.Position.Y < listAreaheight - recheadlth)
                        {
                            // With 15 rows the content is 1050 px and the lowest offset is 633 -
                            // 1050 = -417. An offset of -450 eases toward -417, and reaching past
                            // the bottom also asks for the next page.
                            currentLayer.Position = new Vector2(currentLayer.Position.X, MathHelper.SmoothStep(currentLayer.Position.Y, listAreaheight - recheadlth, 0.35f));
                            // 如果接近底端则再加载下10条
                            IfNeedLoadNext10Record();
                        }
                    }
                }

            }

            // Runs every frame, even before the first drag, easing the speed about 22% toward zero
            // so a flick coasts to a stop.
            scoreListRollSpeed = MathHelper.SmoothStep(scoreListRollSpeed, 0, 0.3f);
        }

        /// <summary>
        /// Spins the spinner 0.3 rad per frame, centred in the list area at (240, 483.5).
        /// </summary>
        private void ShowLoading()
        {
            loadingLabel.Rotation += 0.3f;
            loadingLabel.Visible = true;
            loadingLabel.Position = listTopLeftPos + new Vector2(listWidth / 2, listAreaheight / 2);
        }

        private void HideLoading()
        {
            loadingLabel.Visible = false;
        }

        /// <summary>
        /// 显示或隐藏自己的记录
        /// </summary>
        /// <param name="show"></param>
        private void ShowOrHideOwnScoreRank(bool show)
        {
            // Toggles the two icons and their sentence labels together, so the block is either
            // fully shown or fully hidden.
            if (show)
            {
                scoreIconLabel.Visible = true;
                scoreContent1Label.Visible = true;
                scoreContent2Label.Visible = true;

                rankIconLabel.Visible = true;
                rankContent1Label.Visible = true;
                rankContent2Label.Visible = true;
                rankContent3Label.Visible = true;
                rankContent4Label.Visible = true;
            }
            else
            {
                scoreIconLabel.Visible = false;
                scoreContent1Label.Visible = false;
                scoreContent2Label.Visible = false;

                rankIconLabel.Visible = false;
                rankContent1Label.Visible = false;
                rankContent2Label.Visible = false;
                rankContent3Label.Visible = false;
                rankContent4Label.Visible = false;
            }
        }

        /// <summary>
        /// 如果需要再加载排行榜数据
        /// </summary>
        private void IfNeedLoadNext10Record()
        {
            // Only online tabs page. A request is skipped while its type's flag is set, which
            // covers both an in-flight request and a list that ended with an empty page.
            switch (highScoreListType)
            {
                case HighScoreListType._24h:
                    if (!isLoad24hRecord)
                    {
                        Load24hRecords();
                    }
                    break;
                case HighScoreListType.Weekly:
                    if (!isLoadWeeklyRecord)
                    {
                        LoadWeeklyRecords();
                    }
                    break;
                case HighScoreListType.History:
                    if (!isLoadHistoryRecord)
                    {
                        LoadHistoryRecords();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 显示游戏模式选择列表
        /// </summary>
        private void ShowModeList()
        {
            // Mode button i eases toward modeBtn.Y plus (i + 1) times modeBtn's height; with y =
            // 118 and a 50 px tall texture, buttons settle at 168, 218, 268.
            for (int i = 0; i < modeButtons.Count; i++)
            {
                modeButtons[i].Position = new Vector2(modeButtons[i].Position.X, MathHelper.SmoothStep(modeButtons[i].Position.Y, modeBtn.Position.Y + (i + 1) * modeBtn.Background.Height, 0.3f));
            }
        }

        /// <summary>
        ///隐藏游戏模式选择列表
        /// </summary>
        private void HideModeList()
        {
            // Eases every mode button back to modeBtn's Y, stacking them under the mode button
            // again.
            for (int i = 0; i < modeButtons.Count; i++)
            {
                modeButtons[i].Position = new Vector2(modeButtons[i].Position.X, MathHelper.SmoothStep(modeButtons[i].Position.Y, modeBtn.Position.Y, 0.3f));
            }
        }

        /// <summary>
        /// 更新选择头像可视状态
        /// </summary>
        private void UpdateAvatarListState()
        {
            // Compares each button's number suffix with the chosen avatar as strings, enlarging
            // the match to 1.2 and resetting the others to 1.
            foreach (var avatarBtn in avatarBtns)
            {
                if (avatarBtn.Name.Substring(6) == currentChooseAvatar)
                {
                    avatarBtn.Scale = 1.2f;
                }
                else
                {
                    avatarBtn.Scale = 1f;
                }
            }
        }

        /// <summary>
        /// An empty or non-numeric icon falls back to avatar 1, and a number above the picture
        /// count shows avatarDefault. The 90 px width cap is applied only when the new picture is
        /// wider than 90 px.
        /// </summary>
        private void UpdateCurrentUserInfo(HighScoreUser ui)
        {
            int id;
            try
            {
                id = Convert.ToInt32(string.IsNullOrEmpty(ui.icon) ? "1" : ui.icon);
            }
            catch
            {
                id = 1;
            }
            if (id > avatarPics.Count)
            {
                avatarLabel.Background = avatarDefault;
            }
            else
            {
                avatarLabel.Background = avatarPics[id - 1];
            }
            if (avatarLabel.Background.Width > 90)
            {
                avatarLabel.Scale = 90f / avatarLabel.Background.Width;
            }
        }
        #endregion
        /// <summary>
        /// Only the first gesture of a frame is read. A vertical drag sets the scroll speed to its
        /// Y delta, but the touch loop below runs afterwards, so a move in the same frame
        /// overwrites it with the difference between the last two touch samples.
        /// </summary>
        public override bool HandleInput(InputState input)
        {
            if (input.Gestures.Count > 0)
            {
                isHasGesture = true;
                GestureSample gs = input.Gestures[0];

                switch (gs.GestureType)
                {
                    case GestureType.VerticalDrag:
                        currentArea = HighScoreScreenArea.HighScoreArea;
                        isLockBtnPressEvent = true;
                        scoreListRollSpeed = 1f * input.Gestures[0].Delta.Y;
                        break;
                }
            }

            foreach (var item in input.TouchState)
            {
                switch (item.State)
                {
                    case TouchLocationState.Pressed:
                        // A new touch starts with both samples at the press point, so its first
                        // move measures from there.
                        lastMousePoint = currentMousePoint = item.Position;
                        break;
                    case TouchLocationState.Moved:
                        lastMousePoint = currentMousePoint;
                        currentMousePoint = item.Position;

                        // 如果按键按下以后开始上下移动则认为是滑动事件
                        scoreListRollSpeed = (currentMousePoint.Y - lastMousePoint.Y) / 1;

                        currentArea = HighScoreScreenArea.HighScoreArea;
                        // Moves of more than 5 px between consecutive samples count as a drag.
                        if (Vector2.Distance(currentMousePoint, lastMousePoint) > 5)
                        {
                            isLockBtnPressEvent = true;
                        }
                        break;
                    case TouchLocationState.Released:
                        // Samples are zeroed on release, so the next touch cannot produce a jump
                        // from an old position.
                        lastMousePoint = currentMousePoint = Vector2.Zero;
                        isLockBtnPressEvent = false;
                        break;
                    case TouchLocationState.Invalid:
                        break;
                    default:
                        break;
                }
            }

            // Drag handling runs before the base class dispatches input to the controls.
            return base.HandleInput(input);
        }

        /// <summary>
        /// Per-frame order: choose the visible list, scroll and clamp it, animate the mode list and
        /// spinner, rewrite the own-rank block from the rank of the scope matching the tab, then
        /// update avatar highlights before the base update.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // 更新界面元素上的可视状态
            UpdateListVisbleState();
            UpdateListPosition();
            if (isShowModeList) { ShowModeList(); } else { HideModeList(); }
            if (isShowLoading) { ShowLoading(); } else { HideLoading(); }
            switch (highScoreListType)
            {
                case HighScoreListType._24h:
                    // Keys exist for every mode, because GetCurrentUserRank adds a placeholder for
                    // each mode name before any request returns.
                    if (userRanks.ContainsKey(OlineHighScoreScoreTimeScope.Day))
                        ProductUserRankUi(userRanks[OlineHighScoreScoreTimeScope.Day][currentMode.ModeName], user_24hRecords);
                    break;
                case HighScoreListType.Weekly:
                    if (userRanks.ContainsKey(OlineHighScoreScoreTimeScope.Week))
                        ProductUserRankUi(userRanks[OlineHighScoreScoreTimeScope.Week][currentMode.ModeName], user_weeklyhRecords);
                    break;
                case HighScoreListType.History:
                    if (userRanks.ContainsKey(OlineHighScoreScoreTimeScope.All))
                        ProductUserRankUi(userRanks[OlineHighScoreScoreTimeScope.All][currentMode.ModeName], user_historyRecords);
                    break;
                default:
                    break;
            }
            UpdateAvatarListState();
            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// Adds nothing to the base drawing; the layers and their children are drawn by the base
        /// class.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
    }

    #endregion
}
