/*
 * Portrait screen where the user picks social platforms, edits a description and posts the image
 * and text to each picked platform in turn through GameService. Tapping a platform button asks the
 * service for authorization and, on an "ok" state, adds it to list, which is saved as SharedList.
 * Share validates the description, queues the picked platforms in button order and sends the first
 * one. Each SocialShare callback records a success or error and sets canshare, so Update sends the
 * next until the queue is empty. OnDeactivated saves the queue and results, which SetSecordInfo
 * reads back and reports in an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using System.ComponentModel;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Globalization;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA;
using Android.App;
using Android.Content;

namespace MelraRel.Android.GameFramework.XNA.UI
{
    public class PublicShareScreen : GameScreen
    {
        private const string dataString = "PublicShareScreenData";
        private StateManager stateManager;
        /// <summary>
        /// Created on first use; OnDeactivated later writes the background through the field
        /// directly, which is non-null there because the property was read just before.
        /// </summary>
        private StateManager StateManager
        {
            get
            {
                if (stateManager == null)
                {
                    stateManager = new StateManager(dataString);
                }
                return stateManager;
            }
        }

        /// <summary>
        /// Platforms the user has picked and had authorized, in the order they were picked; saved
        /// as SharedList and restored in LoadContent.
        /// </summary>
        private List<string> list = new List<string>();
        /// <summary>
        /// Platforms still waiting to be posted; share(bool) takes them from the front.
        /// </summary>
        private List<string> willsharelist = new List<string>();
        /// <summary>
        /// Maps a platform key to its error text for the current share run; a later error for the
        /// same key replaces the earlier one.
        /// </summary>
        private Dictionary<string, string> errorList = new Dictionary<string, string>();
        private List<string> successList = new List<string>();

        private const string defaultAeurl = " From AE Mobile ";
        private const string chinaAeUrl = " 来自 AE Mobile ";

        private const string sina = "sina";
        private const string facebook = "facebook";
        private const string tencent = "tencent";
        private const string renren = "renren";
        private const string twitter = "twitter";

        /// <summary>
        /// Button and posting order per culture: chinaList for zh-CN, defalutList otherwise. renren
        /// is in neither, so it gets no button, though getMessage can still name it.
        /// </summary>
        private string[] chinaList = new string[] { sina, tencent, facebook, twitter };
        private string[] defalutList = new string[] { facebook, twitter, sina, tencent };

        private string aeurl = defaultAeurl;
        private string success = "Shared Successfully!";
        private string noSocial = "Please select one platform at least.";
        private string stringnullerror = "Description cannot be empty.";
        private string messageLength = string.Format("Description length can not exceed {0}.", MaxWord);

        private Texture2D ShareTexture;
        private string ShareMessage;
        private string gameUrl;
        private string CurrentCulture;
        private bool aeAdVisible;
        private EmbeddedContentManager embeddedContent;

        public PublicShareScreen()
            : base()
        {
            this.Orientation = DisplayOrientation.Portrait;
        }

        private MelraRel.Android.GameFramework.UI.Layer uiLayer;
        private MelraRel.Android.GameFramework.UI.Layer loadingLayer;
        private MelraRel.Android.GameFramework.UI.Layer messageLayer;
        /// <summary>
        /// Set when the back key cancels a run in progress, so Update stops sending the queued
        /// posts; the Share button clears it again.
        /// </summary>
        private bool cancelshare;
        /// <summary>
        /// Raised by each SocialShare callback and consumed by share(bool), so Update sends at most
        /// one further post per callback.
        /// </summary>
        private bool canshare;
        private List<string> currentList;

        /// <summary>
        /// Character limit for the description; btn_share_Released checks the same number, and the
        /// InputLabel cuts its display text to it plus "...".
        /// </summary>
        private const int MaxWord = 115;

        /// <summary>
        /// SetInfo or SetSecordInfo must run before LoadContent, which calls CurrentCulture.Equals
        /// and would throw on a null culture.
        /// </summary>
        public void SetInfo(Texture2D shareTexture, string shareMessage, string currentCulture, string gameUrl)
        {
            this.ShareTexture = shareTexture;
            this.ShareMessage = shareMessage;
            this.CurrentCulture = currentCulture;
            this.gameUrl = gameUrl;
        }
        /// <summary>
        /// Besides storing the share data, restores the queue and results that OnDeactivated saved
        /// and reports them once. Each success gives a line like "Facebook Shared Successfully!",
        /// each error gives its platform name and stored text, and each platform still queued gives
        /// "No result!" (or its Chinese text for zh-CN). All three collections are then emptied.
        /// </summary>
        public void SetSecordInfo(Texture2D shareTexture, string shareMessage, string currentCulture, string gameUrl)
        {
            this.ShareTexture = shareTexture;
            this.ShareMessage = shareMessage;
            this.CurrentCulture = currentCulture;
            this.gameUrl = gameUrl;
            string noShareObject = "No result!";
            switch (currentCulture)
            {
                case "zh-CN":
                    noShareObject = "无返回结果！";
                    break;
            }
            // A null from Get is taken to mean nothing was saved, so each collection falls back to
            // an empty one.
            willsharelist = this.StateManager.Get<List<string>>("willsharelist");
            if (willsharelist == null)
            {
                willsharelist = new List<string>();
            }
            errorList = this.StateManager.Get<Dictionary<string, string>>("errorList");
            if (errorList == null)
            {
                errorList = new Dictionary<string, string>();
            }
            successList = this.StateManager.Get<List<string>>("successList");
            if (successList == null)
            {
                successList = new List<string>();
            }
            string message = "";
            foreach (string res in successList)
            {
                message += getMessage(res) + " " + success + "\n";
            }
            foreach (string key in errorList.Keys)
            {
                message += getMessage(key) + " " + errorList[key] + "\n";
            }
            foreach (string key in willsharelist)
            {
                message += getMessage(key) + " " + noShareObject + "\n";
            }
            // An empty message means nothing was saved, so no alert is shown.
            if (!string.IsNullOrEmpty(message))
            {
                var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                builder.SetTitle("Alert");
                builder.SetMessage(message);
                builder.SetPositiveButton("OK", OkClicked);
                builder.Show();
            }
            willsharelist = new List<string>();
            successList = new List<string>();
            errorList = new Dictionary<string, string>();
        }

        private void OkClicked(object sender, DialogClickEventArgs e)
        { }
        protected override void LoadContent()
        {
            BackKeyPressed += PublicShareScreen_BackKeyPressed;
            var aegame = Context as AEGame;
            Viewport viewport = aegame.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, aegame.GraphicsDevice.Viewport.Height);

            // Content is loaded with the en-US culture whatever CurrentCulture is.
            embeddedContent = new EmbeddedContentManager(aegame, new CultureInfo("en-US"));
            list = this.StateManager.Get<List<string>>("SharedList");
            if (list == null)
            {
                list = new List<string>();
            }
            SpriteFont sharetitlefont = embeddedContent.Load<SpriteFont>("ShareTitleFont");
            SpriteFont sharefont = embeddedContent.Load<SpriteFont>("ShareCommonChineseBlackFont18");
            // Characters missing from the font are drawn and measured as '*' instead of making
            // SpriteFont throw, which matters for user-typed text.
            sharefont.DefaultCharacter = '*';
            string titleText = "SHARE";
            string shareText = "Share";
            string sharingText = "Sharing...";
            currentList = defalutList.ToList();
            // Ordinal string comparison, so only the exact "zh-CN" switches the texts, the
            // platform order and the length message to Chinese.
            if (CurrentCulture.Equals("zh-CN"))
            {
                GameService.SetChineseMode();
                titleText = "分享";
                shareText = "分享";
                success = "分享成功！";
                noSocial = "请至少选择一个分享平台。";
                stringnullerror = "描述文字不能为空!";
                currentList = chinaList.ToList();
                sharingText = "正在分享...";
                aeurl = chinaAeUrl;
                messageLength = string.Format("图片描述长度不能超过{0}。", MaxWord);
            }
            uiLayer = new MelraRel.Android.GameFramework.UI.Layer();
            this.AddLayer(uiLayer);

            loadingLayer = new MelraRel.Android.GameFramework.UI.Layer();
            loadingLayer.Visible = false;
            loadingLayer.VisibleChanged += loadingLayer_VisibleChanged;
            this.AddChild(loadingLayer);

            messageLayer = new MelraRel.Android.GameFramework.UI.Layer() { Visible = false };
            this.AddLayer(messageLayer);

            loadingLayer.AddChild(new Background() { Color = Color.Black * 0.8f, Width = (int)viewportSize.X, Height = (int)viewportSize.Y });
            loadingLayer.AddChild(new LoadSprite() { Position = viewportSize * 0.5f, Texture = embeddedContent.LoadTexture2D("icon_loading_pro", true) });

            // Centred for its 1.5 scale: x is half the viewport width minus 1.5 times half the
            // measured width. For a 100-pixel text on a 480-pixel screen that is 240 − 75 = 165.
            messageLayer.AddChild(new Label() { Font = sharefont, Text = sharingText, Position = new Vector2(viewportSize.X / 2 - (int)sharefont.MeasureString(sharingText).X * 0.5f * 1.5f, viewportSize.Y * 0.6f), Color = Color.White, Scale = 1.5f });

            // Fixed 480 by 800 layout: a grey page, a white area below y 102, and a 100-pixel blue
            // header with the title.
            uiLayer.AddChild(new Background()
            {
                Position = new Vector2(0, 0),
                Color = new Color(203, 203, 203),
                Width = 480,
                Height = 800
            });
            uiLayer.AddChild(new Background()
            {
                Position = new Vector2(0, 0 + 102),
                Color = Color.White,
                Width = 480,
                Height = 800
            });
            uiLayer.AddChild(new Background()
            {
                Color = new Color(27, 100, 167),
                Width = 480,
                Height = 100
            });
            uiLayer.AddChild(new Label()
            {
                Position = new Vector2(5, 20),
                Text = titleText,
                Font = sharetitlefont,
                Color = Color.White
            });
            Button btn = new Button();
            btn.Background = embeddedContent.LoadTexture2D("share_btn_back", true);
            btn.BackgroundOn = embeddedContent.LoadTexture2D("share_btn_back_on", true);
            btn.Released += btn_Back_Released;
            btn.Position = new Vector2(17, 616);
            uiLayer.AddChild(btn);

            StringButton sharebtn = new StringButton();
            sharebtn.SetInfo(embeddedContent.LoadTexture2D("share_btn_share", true), embeddedContent.LoadTexture2D("share_btn_share_on", true), sharetitlefont, shareText, Color.White);
            sharebtn.StringScale = 0.8f;
            sharebtn.Released += btn_share_Released;
            sharebtn.Position = new Vector2(248, 616);
            sharebtn.Offset = new Vector2(30, 0);
            uiLayer.AddChild(sharebtn);
            int offset = 0;

            foreach (var key in currentList)
            {
                MyButton mybtn = new MyButton(embeddedContent.LoadTexture2D(string.Format("share_btn_{0}", key), true), embeddedContent.LoadTexture2D(string.Format("share_btn_{0}_on", key), true));
                mybtn.Name = key;
                mybtn.Released += button_Released;
                // Three-column grid with 170 pixels between columns and 120 between rows, starting
                // at (26, 349); the fourth platform, offset 3, lands at column 0 of row 1, (26,
                // 469).
                mybtn.Position = new Vector2(26 + 170 * (offset % 3), 349 + 120 * (offset / 3));
                uiLayer.AddChild(mybtn);
                offset++;
                // Restores each button's on state from the saved selection.
                if (list.Contains(key))
                {
                    mybtn.State = true;
                }
                else
                {
                    mybtn.State = false;
                }
            }
            InputLabel labelpic = new InputLabel(getString);
            // OffsetText is set before setInfo because setInfo already wraps the initial text
            // using it. StringMaxWidth is set afterwards, so the initial text is wrapped but not
            // cut until the first keyboard edit.
            labelpic.OffsetText = new Vector2(10, 10);
            labelpic.setInfo(embeddedContent.LoadTexture2D("share_chat_box", true), sharefont, AlignmentType.TopLeft, ShareMessage);
            labelpic.StringColor = Color.Black;
            labelpic.Position = new Vector2(23, 124);
            labelpic.StringMaxWidth = MaxWord;
            uiLayer.AddChild(labelpic);

            base.LoadContent();
        }

        /// <summary>
        /// While a share run shows its message layer, back cancels the run and calls
        /// GameService.UserCancel. While only the loading layer shows, as during an authorization
        /// check, it hides that layer and cancels. Otherwise it leaves the screen.
        /// </summary>
        private void PublicShareScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            if (messageLayer.Visible)
            {
                cancelshare = true;
                messageLayer.Visible = false;
                loadingLayer.Visible = false;
                GameService.UserCancel();
                return;
            }
            else if (loadingLayer.Visible)
            {
                loadingLayer.Visible = false;
                GameService.UserCancel();
                return;
            }
            ExitScreen();
        }

        /// <summary>
        /// Keeps the platform, Share and back buttons from reacting while an authorization check or
        /// a post is pending.
        /// </summary>
        void loadingLayer_VisibleChanged(object sender, EventArgs e)
        {
            uiLayer.Enabled = !loadingLayer.Visible;
        }


        private void getString(string currentString)
        {
            ShareMessage = currentString;
        }

        void button_Released(object sender, TouchEventArgs e)
        {
            change(sender as MyButton);
        }

        void btn_share_Released(object sender, TouchEventArgs e)
        {
            // Rejects an empty or whitespace-only description, then one over 115 characters, each
            // with an alert and without starting a run.
            if ( string.IsNullOrWhiteSpace(ShareMessage))
            {
                var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                builder.SetTitle("Alert");
                builder.SetMessage(stringnullerror);
                builder.SetPositiveButton("OK", OkClicked);
                builder.Show();
                return;
            }
            if (ShareMessage.Length > 115)
            {
                var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                builder.SetTitle("Alert");
                builder.SetMessage(messageLength);
                builder.SetPositiveButton("OK", OkClicked);
                builder.Show();
                return;
            }

            // Keeps only picked platforms that have a button, in button order: picked [twitter,
            // facebook] with order [facebook, twitter, sina, tencent] queues facebook, then
            // twitter.
            willsharelist = list.ToList();
            List<string> namelist = currentList.ToList();
            foreach (string temp in currentList)
            {
                if (!willsharelist.Contains(temp))
                    namelist.Remove(temp);
            }
            willsharelist = namelist;
            errorList = new Dictionary<string, string>();
            successList = new List<string>();
            // Sends the first post directly; with nothing picked the queue is empty, and
            // share(true) shows the noSocial alert instead.
            share(true);

            // Cleared after the first send so Update goes on with the rest of the queue even after
            // an earlier cancel.
            cancelshare = false;
        }

        void btn_Back_Released(object sender, TouchEventArgs e)
        {
            ExitScreen();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Drives the queue: each completed post sets canshare, and the next frame sends the
            // following one through share(false).
            if (!cancelshare)
            {
                if (canshare)
                {
                    share(false);
                }
            }
            base.Update(elapsedTime, totalTime);
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // Saves the selection, the pending queue, the run results and the image so
            // SetSecordInfo can report an interrupted run.
            this.StateManager.Set<List<string>>("SharedList", list);
            this.StateManager.Set<List<string>>("willsharelist", willsharelist);
            this.StateManager.Set<Dictionary<string, string>>("errorList", errorList);
            this.StateManager.Set<List<string>>("successList", successList);
            stateManager.Set<Texture2D>("background", ShareTexture);
            this.StateManager.Save();
            base.OnDeactivated(sender, e);
        }
        public override void UnloadContent()
        {
            // The run state is saved by OnDeactivated, not here.
            this.StateManager.Set<List<string>>("SharedList", list);
            this.StateManager.Save();
            embeddedContent.UnLoad();
            base.UnloadContent();
        }

        /// <summary>
        /// Display name for a platform key, localized for sina, tencent and renren under zh-CN; an
        /// unknown key gives an empty string.
        /// </summary>
        private string getMessage(string type)
        {
            bool chinesestring = "zh-CN".Equals(CurrentCulture);
            switch (type)
            {
                case sina:
                    if (chinesestring)
                        return "新浪";
                    else
                        return "Sina";
                case facebook:
                    return "Facebook";
                case twitter:
                    return "Twitter";
                case tencent:
                    if (chinesestring)
                        return "腾讯";
                    else
                        return "Tencent";
                case renren:
                    if (chinesestring)
                        return "人人";
                    else
                        return "Renren";
            }
            return "";
        }
        private void change(MyButton btn)
        {
            // The button is switched off first and comes on only when the service answers "ok"
            // without an error; any other state leaves it off without an alert.
            btn.State = false;

            var name = btn.Name;
            // Tapping a picked platform just unpicks it, without asking the service.
            if (list.Contains(name))
            {
                list.Remove(name);
                btn.State = false;
                return;
            }
            loadingLayer.Visible = true;
            // The answer comes later, on the game thread, so the alert is shown from the callback.
            GameService.CheckSocialAuthorize(name, (GameServiceResult result) =>
            {
                string errorMessage = "";
                if (result.Error != null)
                {
                    errorMessage = result.Error.Message;
                }
                else if ("ok".Equals(result.State))
                {
                    btn.State = true;
                    list.Add(name);
                }
                loadingLayer.Visible = false;
                if (errorMessage != "")
                {
                    var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);

                    builder.SetTitle("Alert");
                    builder.SetMessage(getMessage(name) + " " + errorMessage);
                    builder.SetPositiveButton("OK", OkClicked);
                    builder.Show();
                }
            });
        }

        /// <summary>
        /// With a queued platform, posts the front one, drops it from the queue and shows the
        /// overlays; the callback then lets Update call this again with false. An empty queue with
        /// true means nothing was picked. With false, an empty queue ends the run: the screen exits
        /// when no post failed, or else an alert lists the successes and errors, and then the
        /// overlays are hidden.
        /// </summary>
        private void share(bool bl)
        {
            canshare = false;
            if (willsharelist.Count > 0)
            {
                share(willsharelist[0]);
                willsharelist.RemoveAt(0);
                loadingLayer.Visible = true;
                messageLayer.Visible = true;
            }
            else
            {
                if (bl)
                {
                    var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                    builder.SetTitle("Alert");
                    builder.SetMessage(noSocial);
                    builder.SetPositiveButton("OK", OkClicked);
                    builder.Show();
                    return;
                }
                else
                {
                    // With no errors the screen exits without a summary, even after successes.
                    if (errorList.Count == 0)
                    {
                        ExitScreen();
                    }
                    else
                    {
                        string message = "";
                        foreach (string res in successList)
                        {
                            message += getMessage(res) + " " + success + "\n";
                        }
                        foreach (string key in errorList.Keys)
                        {
                            message += errorList[key] + "\n";
                        }
                        var builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                        builder.SetTitle("Alert");
                        builder.SetMessage(message);
                        builder.SetPositiveButton("OK", OkClicked);
                        builder.Show();
                    }
                }
                loadingLayer.Visible = false;
                messageLayer.Visible = false;
            }

        }
        /// <summary>
        /// Posts the description and image to one platform. The callback stores an error under the
        /// platform key, replacing an earlier one instead of calling Dictionary.Add with a
        /// duplicate key, or records a success once. In every case it raises canshare so Update
        /// moves on.
        /// </summary>
        private void share(string type)
        {
            GameService.SocialShare(type, ShareMessage, ShareTexture,
               (GameServiceResult result) =>
               {
                   if (result.Error != null)
                   {
                       var message = getMessage(type) + " " + result.Error.Message;
                       if (errorList.ContainsKey(type))
                       {
                           errorList[type] = message;
                       }
                       else
                       {
                           errorList.Add(type, message);
                       }
                   }
                   else
                   {
                       if (!successList.Contains(type))
                       {
                           successList.Add(type);
                       }
                   }
                   canshare = true;
               });

        }
    }
}
