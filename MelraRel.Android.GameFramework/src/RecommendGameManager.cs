/*
 * Chooses which other game to promote, loads its two images and tells listeners when a
 * recommendation is ready. A single instance lives in Current and is created by Initialize.
 * NextRecommend first parses the app list cached by the state manager and starts an asynchronous
 * download of a fresh list. It then filters out installed packages, picks an app by weight, and
 * loads its icon and wide image from bundled title content, then from the state manager, or else
 * downloads them. Download completions run on Task.Run threads, store the data, and may promote
 * the chosen app and raise Refreshed themselves. File names found absent from the bundled content
 * are remembered and saved, so later calls skip those lookups.
 */
using Android.Content;
using Android.Content.PM;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using MelraRel.Android.GameFramework.XNA.Graphics;
using System.IO;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// The constructor is private and is called only from Initialize, which stores the instance it
    /// builds in Current.
    /// </summary>
    public sealed class RecommendGameManager
    {
        #region Constants

        private const string TEST_URL = "http://203.0.113.10:9090/recommendGame.do";
        private const string PRODUCTION_URL = "http://www.gamestudio.example/recommend/more_android.json";

        /// <summary>
        /// Name handed to the StateManager; the cached list JSON, the downloaded images and the
        /// missing-file list are all kept through it.
        /// </summary>
        private const string RECOMMEND_DIRECTORY = "__AERecommend";
        /// <summary>
        /// Folder inside the bundled title content where shipped images are looked up by file name,
        /// before any stored or downloaded copy.
        /// </summary>
        private const string RECOMMEND_INSTALLED_DIRECTORY = "Recommend";

        /// <summary>
        /// State key holding the raw JSON of the last successful remote list, which
        /// FetchRecommendListFromLocal reads back on a later run.
        /// </summary>
        private const string LIST_KEY = "List";

        /// <summary>
        /// State key for the bundled file names that threw FileNotFoundException, so
        /// TitleContainer.OpenStream is not tried for them again.
        /// </summary>
        private const string FILE_NOT_FOUND_LIST = "FileNotFound";

        #endregion

        #region Member Properties

        private StateManager stateManager;
        private List<string> fileNotFound;

        /// <summary>
        /// Used by both weighted draws in NextRecommend; it is static, so every instance draws from
        /// one sequence.
        /// </summary>
        private static Random rand = new Random();

        private GraphicsDevice graphicsDevice;
        private string appId;
        private bool testMode;

        /// <summary>
        /// Static, so it outlives the instance; OnDeactivated clears it, which makes the next
        /// Initialize build a fresh instance and reload the stored state.
        /// </summary>
        private static bool initialised = false;
        #endregion

        #region Static Properties

        public static RecommendGameManager Current
        {
            get;
            internal set;
        }
        #endregion

        #region Public Properties
        public string[] RecommendTypes
        {
            get;
            set;
        }

        /// <summary>
        /// The app whose two textures are both loaded and that was last announced through
        /// Refreshed; it is set by NextRecommend or by the image download handler.
        /// </summary>
        public RecommendApp Recommend
        {
            get;
            internal set;
        }

        internal string Url
        {
            get
            {
                // GAME_SERVER_URL, when set, replaces the scheme, host and port of the chosen URL.
                Uri uri = new Uri(testMode ? TEST_URL : PRODUCTION_URL);
                // The authority part ends without a slash, so one slash is added and the path's
                // leading slash is trimmed; a path such as /recommend/x.json is joined as
                // recommend/x.json.
                return GameServerUrl.Get(uri.GetLeftPart(UriPartial.Authority) + "/") + uri.AbsolutePath.TrimStart('/');
            }
        }
        #endregion

        #region Events
        public delegate void RefreshHandle(RecommendApp recommend);

        /// <summary>
        /// Raised from Task.Run threads as well as from ParseAppList, so handlers may run off the
        /// game thread; it carries download, parse and handler exceptions.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> Failed;
        /// <summary>
        /// Raised when a recommendation has both textures; NextRecommend assigns Recommend only
        /// when a handler is attached.
        /// </summary>
        public event RefreshHandle Refreshed;

        #endregion

        /// <summary>
        /// Reads the saved missing-file list; the store gives null when nothing was saved yet,
        /// hence the empty-list fallback.
        /// </summary>
        RecommendGameManager(GraphicsDevice device, int appId, bool testMode)
        {
            stateManager = new StateManager(RECOMMEND_DIRECTORY);

            graphicsDevice = device;
            this.appId = appId.ToString();
            this.testMode = testMode;

            fileNotFound = stateManager.Get<List<string>>(FILE_NOT_FOUND_LIST);
            
            if (fileNotFound == null)
            {
                fileNotFound = new List<string>();
            }
        }
        #region Recommend List

        /// <summary>
        /// Last parsed list, replaced on each successful parse and shared by NextRecommend and
        /// GetRecommendList, which may see the local copy before the remote one arrives.
        /// </summary>
        RecommendAppCollection apps;
        /// <summary>
        /// Set once a remote list has been stored and parsed; after that no further download is
        /// started and late results are not parsed for this instance.
        /// </summary>
        private bool recommendListFetchedFromRemote = false;
        /// <summary>
        /// Ensures the local parse happens at most once per instance.
        /// </summary>
        private bool recommendListFetchedFromLocal = false;
        /// <summary>
        /// True while a list download is in flight, so repeated calls start no second download; it
        /// is cleared by the completion handler and by OnDeactivated.
        /// </summary>
        private bool recommendListFetchingFromRemote = false;


        /// <summary>
        /// Starts the download and returns at once; the list reaches callers only after
        /// webClient_DownloadStringCompleted parses it on a worker thread.
        /// </summary>
        private void FetchRecommendListFromRemote()
        {
            if (!recommendListFetchingFromRemote)
            {
                recommendListFetchingFromRemote = true;
                Uri uri = new Uri(Url);
                var client = new WebClient();
                client.DownloadStringCompleted += webClient_DownloadStringCompleted;
                client.DownloadStringAsync(uri);
            }
        }

        private void FetchRecommendListFromLocal()
        {
            if (!recommendListFetchedFromLocal)
            {
                recommendListFetchedFromLocal = true;
                // A null or empty stored value leaves apps as it was, because ParseAppList returns
                // early.
                ParseAppList(stateManager.Get<string>(LIST_KEY));
            }
        }

        #endregion

        /// <summary>
        /// Only the first call, or the first after OnDeactivated, constructs an instance. Later
        /// calls overwrite the device, id, types and mode on the existing instance and keep its
        /// parsed list and flags. A changed testMode therefore fetches nothing new if a remote list
        /// was already taken.
        /// </summary>
        public static void Initialize(GraphicsDevice device,int appId, string[] recommendTypes, bool testMode)
        {
            if (!initialised)
            {
                Current = new RecommendGameManager(device, appId, testMode);
                Current.RecommendTypes = recommendTypes;
                initialised = true;
            }
            else
            {
                Current.graphicsDevice = device;
                Current.appId = appId.ToString();
                Current.RecommendTypes = recommendTypes;
                Current.testMode = testMode;
            }
        }
        #region Events

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            Task.Run(() =>
                {
                    try
                    {
                        // Cleared first so that, even after an error, the next NextRecommend or
                        // GetRecommendList call can start another download.
                        recommendListFetchingFromRemote = false;

                        if (e.Error == null)
                        {
                            if (!recommendListFetchedFromRemote)
                            {
                                // The raw text is stored and saved before parsing, so a later run
                                // can parse it locally even if parsing here fails; the parse then
                                // reads the same value back from the store.
                                stateManager.Set(LIST_KEY, e.Result);
                                stateManager.Save();

                                recommendListFetchedFromRemote = true;

                                ParseAppList(stateManager.Get<string>(LIST_KEY));
                            }
                        }
                        else if (Failed != null)
                        {
                            Failed(this, new ExceptionEventArgs(e.Error));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Failed != null)
                        {
                            Failed(this, new ExceptionEventArgs(ex));
                        }
                    }
                });
        }
        
        /// <summary>
        /// Deserializes the list into apps, copies each entry's Id into AppId, then drops repeated
        /// ids. Walking from the end lets RemoveAt shift only entries already visited, and it keeps
        /// the last occurrence. For ids [a, b, a], a is kept at 2 and b at 1, then the a at 0 is
        /// removed, leaving [b, a]. Any exception goes to Failed instead of the caller.
        /// </summary>
        private void ParseAppList(string listData)
        {
			if (string.IsNullOrEmpty(listData))
				return;
			
            try
            {
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(listData)))
                {
                    DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(RecommendAppCollection));
                    apps = dataContractJsonSerializer.ReadObject(stream) as RecommendAppCollection;

                    List<string> idList = new List<string>();

                    for (int i = apps.RecommendApps.Count - 1; i >= 0; i--)
                    {
                        apps.RecommendApps[i].AppId = apps.RecommendApps[i].Id;

                        if (!idList.Contains(apps.RecommendApps[i].AppId))
                        {
                            idList.Add(apps.RecommendApps[i].AppId);
                        }
                        else
                        {
                            apps.RecommendApps.RemoveAt(i);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Failed != null)
                {
                    Failed(this, new ExceptionEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// Relative or malformed URLs are skipped silently, leaving the texture unset. The user
        /// state is "kind,appId" and travels to client_OpenReadCompleted, which splits it on the
        /// comma.
        /// </summary>
        private void DownloadImage(string url, string type)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                Uri uri = new Uri(url, UriKind.Absolute);
                WebClient client = new WebClient();
                client.OpenReadCompleted += client_OpenReadCompleted;
                client.OpenReadAsync(uri, type);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It keeps the image only when its app id still matches
        /// recommendList[currentRecommendIndex], so results for an earlier pick are dropped. The
        /// data is written to the store under the URL's file name, saved, and read back before
        /// decoding, so the next NextRecommend finds it there without downloading.
        /// </summary>
        private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Task.Run(() =>
                {
                    try
                    {
                        if (e.Error == null)
                        {
                            Stream stream = e.Result;
                            string[] info = e.UserState.ToString().Split(new char[] { ',' });

                            Texture2D texture = null;
                            // info[0] is the image kind and info[1] the app id, both as given in
                            // DownloadImage.
                            if (info[1] == recommendList[currentRecommendIndex].AppId)
                            {
                                switch (info[0])
                                {
                                    case "icon":
                                        
                                        stateManager.Set<System.IO.Stream>(IconPath(recommendList[currentRecommendIndex]), stream);
                                        stateManager.Save();

                                        stream = stateManager.Get<System.IO.Stream>(IconPath(recommendList[currentRecommendIndex]));

                                        // Without a device the texture stays null, so the app is
                                        // not promoted below.
                                        if (graphicsDevice != null)
                                        {
                                            texture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                        }

                                        recommendList[currentRecommendIndex].IconTexture = texture;
                                        break;

                                    case "icon346x200":
                                        
                                        stateManager.Set<System.IO.Stream>(Icon346x200Path(recommendList[currentRecommendIndex]), stream);
                                        stateManager.Save();

                                        stream = stateManager.Get<System.IO.Stream>(Icon346x200Path(recommendList[currentRecommendIndex]));

                                        if (graphicsDevice != null)
                                        {
                                            texture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                        }

                                        recommendList[currentRecommendIndex].Icon346x200Texture = texture;
                                        break;
                                }

                                // Whichever of the two downloads finishes second promotes the app;
                                // the first one only sets its own texture.
                                if (recommendList[currentRecommendIndex].IconTexture != null && recommendList[currentRecommendIndex].Icon346x200Texture != null)
                                {
                                    // The replaced recommendation loses its textures unless it is
                                    // the same app.
                                    if (Recommend != null && Recommend.AppId != recommendList[currentRecommendIndex].AppId)
                                    {
                                        Recommend.IconTexture = null;
                                        Recommend.Icon346x200Texture = null;
                                    }

                                    Recommend = recommendList[currentRecommendIndex];

                                    // Marks the app as having its images locally, so the cached
                                    // fallback in NextRecommend can choose it later.
                                    Recommend.Cached = true;

                                    if (Refreshed != null)
                                    {
                                        Refreshed(Recommend);
                                    }
                                }
                            }
                        }
                        else if (Failed != null)
                        {
                            Failed(this, new ExceptionEventArgs(e.Error));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Failed != null)
                        {
                            Failed(this, new ExceptionEventArgs(ex));
                        }
                    }
                });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Picks the next app to show. The local list is parsed synchronously and the remote one is
        /// only requested, so the remote list affects later calls. Uninstalled apps are sorted by
        /// weight, one is drawn, and its images are loaded from bundled content, the store or the
        /// network. If that pick is not ready, an already cached app is drawn instead, and
        /// Refreshed fires only when both textures are loaded. Exceptions inside are swallowed, and
        /// the missing-file list is saved at the end if it grew.
        /// </summary>
        public void NextRecommend()
        {
            // Reset so that a pick from an earlier call never carries into this one.
            nextRecommend = null;

            bool storageModified = false;

            if (!recommendListFetchedFromLocal)
            {
                FetchRecommendListFromLocal();
            }

            if (!recommendListFetchedFromRemote)
            {
                FetchRecommendListFromRemote();
            }

            try
            {
                if (apps != null && apps.RecommendApps != null && apps.RecommendApps.Count > 0)
                {
                    List<RecommendApp> filterList = new List<RecommendApp>();

                    PackageManager pm = Microsoft.Xna.Framework.Game.Activity.PackageManager;
                    // This local shadows the apps field; the loop below reads the field through
                    // this.apps.
                    var apps = pm.GetInstalledPackages(0);

                    foreach (RecommendApp app in this.apps.RecommendApps)
                    {
                        bool okToConsider = true;

                        foreach (var app2 in apps)
                        {
                            // An app is excluded when an installed package name equals its Id.
                            if (app2.PackageName.Equals(app.Id))
                            {
                                okToConsider = false;
                                break;
                            }
                        }

                        if (okToConsider)
                        {
                            // Textures are cleared on every candidate, so the loads below run
                            // again for whichever one is picked.
                            app.IconTexture = null;
                            app.Icon346x200Texture = null;
                            filterList.Add(app);
                        }
                    }

                    // Descending weight puts all zero-weight apps at the end, which lets both
                    // weighted loops stop at the first zero.
                    recommendList = filterList.OrderByDescending(p => p.Weight).ToArray();

                    currentRecommendIndex = -1;


                    {
                        int i = 0;
                        // Draws 0 to 99 and walks the cumulative weights. With weights [50, 30,
                        // 0], seed 65 passes 50, hits 80 and picks index 1. Seed 90 reaches 80,
                        // meets the zero and breaks, so the fallback below picks uniformly from
                        // the whole list.
                        int seed = rand.Next(100);
                        int weightTotal = 0;
                        for (; i < recommendList.Length; i++)
                        {
                            if (recommendList[i].Weight == 0)
                            {
                                break;
                            }
                            weightTotal += recommendList[i].Weight;
                            if (seed < weightTotal)
                            {
                                currentRecommendIndex = i;
                                break;
                            }
                        }
                        // Also reached when every weight is zero. With an empty filtered list,
                        // rand.Next(0) returns 0 and the indexing below throws into the outer
                        // catch, which leaves Recommend unchanged.
                        if (currentRecommendIndex == -1)
                        {
                            currentRecommendIndex = rand.Next(recommendList.Length);
                        }
                    }

                    {
                        // Assumed cached until one of its images has to be downloaded below.
                        recommendList[currentRecommendIndex].Cached = true;

                        {
                            System.IO.Stream stream = null;

                            if (recommendList[currentRecommendIndex].IconTexture == null)
                            {
                                string filename2 = IconPath(recommendList[currentRecommendIndex]);
                                // Lookup order is bundled content, then the store, then a
                                // download; names already known to be missing skip the first step.
                                if (!fileNotFound.Contains(filename2))
                                {
                                    try
                                    {
                                        stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(RECOMMEND_INSTALLED_DIRECTORY, filename2));
                                    }
                                    catch (FileNotFoundException)
                                    {
                                        // Remembered and saved at the end, so this name is not
                                        // looked up in the bundled content again.
                                        fileNotFound.Add(filename2);
                                        storageModified = true;
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (stream == null)
                                {
                                    // The store holds images that client_OpenReadCompleted saved
                                    // from earlier downloads.
                                    stream = stateManager.Get<System.IO.Stream>(filename2);
                                }

                                if (stream != null)
                                {
                                    recommendList[currentRecommendIndex].IconTexture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                }
                                else
                                {
                                    // Marks the pick as not ready and starts a download; once both
                                    // images have arrived, the handler promotes the app and raises
                                    // Refreshed.
                                    recommendList[currentRecommendIndex].Cached = false;
                                    DownloadImage(recommendList[currentRecommendIndex].IconUrl, "icon," + recommendList[currentRecommendIndex].AppId);
                                }
                            }

                            // Cleared so the icon's stream is not taken for the wide image.
                            stream = null;

                            if (recommendList[currentRecommendIndex].Icon346x200Texture == null)
                            {
                                string filename2 = Icon346x200Path(recommendList[currentRecommendIndex]);
                                if (!fileNotFound.Contains(filename2))
                                {
                                    try
                                    {
                                        stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(RECOMMEND_INSTALLED_DIRECTORY, filename2));
                                    }
                                    catch (FileNotFoundException)
                                    {
                                        fileNotFound.Add(filename2);
                                        storageModified = true;
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (stream == null)
                                {
                                    stream = stateManager.Get<System.IO.Stream>(filename2);
                                }

                                if (stream != null)
                                {
                                    recommendList[currentRecommendIndex].Icon346x200Texture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                }
                                else
                                {
                                    recommendList[currentRecommendIndex].Cached = false;
                                    DownloadImage(recommendList[currentRecommendIndex].Icon346x200Url, "icon346x200," + recommendList[currentRecommendIndex].AppId);
                                }
                            }

                            {
                                {
                                    {
                                        // A fully loaded pick is shown now.
                                        if (recommendList[currentRecommendIndex].Cached)
                                        {
                                            nextRecommend = recommendList[currentRecommendIndex];
                                        }
                                        else
                                        {
                                            // Falls back to apps that had their images locally at
                                            // some point, in the same weight order; the downloads
                                            // started above keep running and may replace this
                                            // choice when they finish.
                                            var cachedList = recommendList.Where(p => p.Cached).ToArray();
                                            if (cachedList.Length > 0)
                                            {
                                                int i = 0;

                                                // Same cumulative draw as above, over the cached
                                                // subset only.
                                                int seed = rand.Next(100);
                                                int weightTotal = 0;
                                                for (; i < cachedList.Length; i++)
                                                {
                                                    if (cachedList[i].Weight == 0)
                                                    {
                                                        break;
                                                    }
                                                    weightTotal += cachedList[i].Weight;
                                                    if (seed < weightTotal)
                                                    {
                                                        nextRecommend = cachedList[i];
                                                        break;
                                                    }
                                                }
                                                if (nextRecommend == null)
                                                {
                                                    // i is where the loop stopped: at the first zero
                                                    // weight, or at Length after exhausting the list.
                                                    // Clamped, it makes the draw come from the
                                                    // zero-weight tail, or from the last entry alone.
                                                    // Weights [40, 0, 0] with seed 70 stop at i = 1 and
                                                    // draw index 1 or 2. Weights [40, 30] with seed 90
                                                    // end at i = 2, which clamps to 1, so index 1 is
                                                    // taken.
                                                    i = Math.Min(i, cachedList.Length - 1);
                                                    i = Math.Max(i, 0);
                                                    nextRecommend = cachedList[rand.Next(i, cachedList.Length)];
                                                }

                                                // The fallback app's images are only reloaded from
                                                // bundled content or the store and never downloaded,
                                                // so if either image is missing, no event fires on
                                                // this call.
                                                stream = null;
                                                if (nextRecommend.IconTexture == null)
                                                {
                                                    string filename2 = IconPath(nextRecommend);
                                                    if (!fileNotFound.Contains(filename2))
                                                    {
                                                        try
                                                        {
                                                            stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(RECOMMEND_INSTALLED_DIRECTORY, filename2));
                                                        }
                                                        catch (FileNotFoundException)
                                                        {
                                                            fileNotFound.Add(filename2);
                                                            storageModified = true;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }

                                                    if (stream == null)
                                                    {
                                                        stream = stateManager.Get<System.IO.Stream>(filename2);
                                                    }

                                                    if (stream != null)
                                                    {
                                                        nextRecommend.IconTexture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                                    }
                                                }

                                                stream = null;
                                                if (nextRecommend.Icon346x200Texture == null)
                                                {
                                                    string filename2 = Icon346x200Path(nextRecommend);
                                                    if (!fileNotFound.Contains(filename2))
                                                    {
                                                        try
                                                        {
                                                            stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(RECOMMEND_INSTALLED_DIRECTORY, filename2));
                                                        }
                                                        catch (FileNotFoundException)
                                                        {
                                                            fileNotFound.Add(filename2);
                                                            storageModified = true;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }

                                                    if (stream == null)
                                                    {
                                                        stream = stateManager.Get<System.IO.Stream>(filename2);
                                                    }

                                                    if (stream != null)
                                                    {
                                                        nextRecommend.Icon346x200Texture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                                                    }
                                                }
                                            }
                                        }

                                        // Without a listener nothing is announced, and Recommend
                                        // stays unchanged.
                                        if (nextRecommend != null && nextRecommend.IconTexture != null && nextRecommend.Icon346x200Texture != null && Refreshed != null)
                                        {
                                            // Textures of the outgoing app are dropped, except
                                            // when the same app is picked again.
                                            if (Recommend != null && Recommend.AppId != nextRecommend.AppId)
                                            {
                                                Recommend.IconTexture = null;
                                                Recommend.Icon346x200Texture = null;
                                            }

                                            Recommend = nextRecommend;
                                            Refreshed(Recommend);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Saved once per call rather than once per missing file.
            if (storageModified)
            {
                stateManager.Set<List<string>>(FILE_NOT_FOUND_LIST, fileNotFound);
                stateManager.Save();
            }
        }

        RecommendApp nextRecommend;

        /// <summary>
        /// Filtered, weight-sorted candidates from the latest NextRecommend; the download handler
        /// indexes into it with currentRecommendIndex.
        /// </summary>
        RecommendApp[] recommendList;
        internal static bool navigating;


        /// <summary>
        /// Position of the latest pick in recommendList; a finished download must carry this app's
        /// id to be used.
        /// </summary>
        int currentRecommendIndex;

        /// <summary>
        /// Clears the in-flight flag so that a download cut off by deactivation does not block a
        /// new one. It also clears initialised, so the next Initialize replaces Current with a new
        /// instance.
        /// </summary>
        public void OnDeactivated()
        {   
            recommendListFetchingFromRemote = false;
            navigating = false;
            initialised = false;
        }

        /// <summary>
        /// Returns every parsed app, installed or not, after trying to load each one's wide image.
        /// The result is the live apps.RecommendApps list, or null before any list has been parsed.
        /// The remote list requested here only shows up on a later call.
        /// </summary>
        public List<RecommendApp> GetRecommendList()
        {
            bool storageModified = false;

            if (!recommendListFetchedFromLocal)
            {
                FetchRecommendListFromLocal();
            }

            if (!recommendListFetchedFromRemote)
            {
                FetchRecommendListFromRemote();
            }

            try
            {
                if (apps != null && apps.RecommendApps != null && apps.RecommendApps.Count > 0)
                {
                    for (int i = 0; i < apps.RecommendApps.Count; i++)
                    {
                        Stream stream = null;

                        if (apps.RecommendApps[i].Icon346x200Texture == null)
                        {
                            // Here the bundled file name is the app's Name rather than the URL
                            // file name that NextRecommend uses, and the store is not tried before
                            // downloading.
                            string filename2 = apps.RecommendApps[i].Name;
                            if (!fileNotFound.Contains(filename2))
                            {
                                try
                                {
                                    stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(RECOMMEND_INSTALLED_DIRECTORY, filename2));
                                }
                                catch (FileNotFoundException)
                                {
                                    fileNotFound.Add(filename2);
                                    storageModified = true;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            if (stream != null)
                            {
                                apps.RecommendApps[i].Icon346x200Texture = GraphicUtility.LoadTextureStream(graphicsDevice, stream);
                            }
                            else
                            {
                                DownloadImage(apps.RecommendApps[i].Icon346x200Url, "icon346x200," + apps.RecommendApps[i].Id);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            if (storageModified)
            {
                stateManager.Set<List<string>>(FILE_NOT_FOUND_LIST, fileNotFound);
                stateManager.Save();
            }

            return apps != null ? apps.RecommendApps : null;
        }

        #endregion

        #region Helper Method

        /// <summary>
        /// Takes the file name part of the URL, which serves as both the bundled-content file name
        /// and the store key; a URL ending in /img/abc.png gives abc.png.
        /// </summary>
        private string IconPath(RecommendApp recommend)
        {
            return Path.GetFileName(recommend.IconUrl);
        }

        private string Icon346x200Path(RecommendApp recommend)
        {
            return Path.GetFileName(recommend.Icon346x200Url);
        }
        #endregion
    }
}
