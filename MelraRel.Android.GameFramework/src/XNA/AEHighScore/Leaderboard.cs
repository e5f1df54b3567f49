/*
 * Keeps a capped, per-mode score history on the device and talks to an online leaderboard server
 * over HTTP. The local half (Save, Update, Clear and the getters built on GetList) reads and
 * writes lists of GameData in one StateManager, keyed by mode name, and GetList re-sorts and
 * re-numbers ranks on every read. The online half is static: each call builds query parameters,
 * registers a Task in the shared taskQueue and sends it. When the reply arrives, the call removes
 * the task, parses the reply on a thread-pool thread and reports through the caller's callback,
 * either as State or as Error. The singleton Current keeps the logged-in HighScoreUser in a second
 * StateManager, and its instance wrappers read that user's id for the static calls. isTestModel
 * picks test or product addresses each time a request is built.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.Networking;
using Newtonsoft.Json;

using MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard;

namespace MelraRel.Android.GameFramework.XNA.AEHighScore
{
    /// <summary>
    /// 排行榜类
    /// </summary>
    public sealed class Leaderboard
    {
     
        #region 字段
        //------测试服地址------------
        /// <summary>
        /// 总测试服 
        /// </summary>
        private static string MainTestUri => GameServerUrl.Get("http://203.0.113.10:9090/");
        //------验服地址------------
        /// <summary>
        /// 总验证服 
        /// </summary>
        private static string MainProductUri => GameServerUrl.Get("https://leaderboard.example/");
        
        //------测试服地址------------
        /// <summary>
        /// 高分榜主服务器测试 
        /// </summary>
        private static string HighScoreMainTestUri => MainTestUri+"LeaderBoard/";
        //------验服地址------------
        /// <summary>
        /// 高分榜主服务器 
        /// </summary>
        private static string HighScoreMainProductUri => MainProductUri+"LeaderBoard/";
        //------测试服地址------------
        /// <summary>
        /// 服务器测试 
        /// </summary>
        private static string SocialTestUri => MainTestUri+"Social/";
        //------验服地址------------
        /// <summary>
        /// 社交服务器 
        /// </summary>
        private static string SocialProductUri => MainProductUri+"Social/";
        //------测试服地址------------
        /// <summary>
        /// 用户登录测试 
        /// </summary>
        private static string UserLoginTestUri => MainTestUri+"Social/userLogin";
        //------验服地址------------
        /// <summary>
        /// 用户登录 
        /// </summary>
        private static string UserLoginProductUri => MainProductUri+"Social/userLogin";
        //------测试服地址------------
        /// <summary>
        /// 用户信息修改测试
        /// </summary>
        private static string UserInfoUpdateTestUri => MainTestUri+"Social/userInfo";
        //------验服地址------------
        /// <summary>
        /// 用户信息修改
        /// </summary>
        private static string UserInfoUpdateProductUri => MainProductUri+"Social/userInfo";
        //------地址------------
        /// <summary>
        /// 获取用户位置
        /// </summary>
        private static string UserLocationGetUri => GameServerUrl.Get("http://location.example/") + "whatismyip";
        //------测试服地址------------
        /// <summary>
        /// 用户汇报分数测试
        /// </summary>
        private static string UserSubmitScoreTestUri => HighScoreMainTestUri+"score_save";
        //------验服地址------------
        /// <summary>
        /// 用户汇报分数
        /// </summary>
        private static string UserSubmitScoreProductUri => HighScoreMainProductUri+"score_save";
        //------测试服地址------------
        /// <summary>
        /// 用户24小时成绩获取测试
        /// </summary>
        private static string UserDayScoreGetTestUri => HighScoreMainTestUri+"highscore_day";
        //------验服地址------------
        /// <summary>
        /// 用户24小时成绩获取
        /// </summary>
        private static string UserDayScoreGetProductUri => HighScoreMainProductUri+"highscore_day";
        //------测试服地址------------
        /// <summary>
        /// 用户周最高成绩获取测试
        /// </summary>
        private static string UserWeeklyScoreGetTestUri => HighScoreMainTestUri+"highscore_week";
        //------验服地址------------
        /// <summary>
        /// 用户周最高成绩获取
        /// </summary>
        private static string UserWeeklyScoreGetProductUri => HighScoreMainProductUri+"highscore_week";
        //------测试服地址------------
        /// <summary>
        /// 用户全期最高成绩获取测试
        /// </summary>
        private static string UserAllScoreGetTestUri => HighScoreMainTestUri+"highscore_all";
        //------验服地址------------
        /// <summary>
        /// 用户全期最高成绩获取
        /// </summary>
        private static string UserAllScoreGetProductUri => HighScoreMainProductUri+"highscore_all";
        //------测试服地址------------
        /// <summary>
        /// 取得全体用户近24小时成绩所排位置测试   仅验证OK
        /// </summary>
        private static string UserMy24HourScoreRankingGetTestUri => HighScoreMainTestUri+"myscore_day";
        //------验服地址------------
        /// <summary>
        /// 取得全体用户近24小时成绩所排位置
        /// </summary>
        private static string UserMy24HourScoreRankingGetProductUri => HighScoreMainProductUri+"myscore_day";
        //------测试服地址------------
        /// <summary>
        /// 获取全体用户历史成绩所排位置测试
        /// </summary>
        private static string UserMyAllScoreRankingGetTestUri => HighScoreMainTestUri+"myscore_all";
        //------验服地址------------
        /// <summary>
        /// 获取全体用户历史成绩所排位置
        /// </summary>
        private static string UserMyAllScoreRankingGetProductUri => HighScoreMainProductUri+"myscore_all";
        //------测试服地址------------
        /// <summary>
        /// 查询指定用户的最新一天成绩排名(名次)测试
        /// </summary>
        private static string UserMyScoreRankingOfDayGetTestUri => HighScoreMainTestUri+"myscore_myday";
        //------验服地址------------
        /// <summary>
        /// 查询指定用户的最新一天成绩排名(名次)
        /// </summary>
        private static string UserMyScoreRankingOfDayGetProductUri => HighScoreMainProductUri+"myscore_myday";
        //------测试服地址------------
        /// <summary>
        /// 查询指定用户的最新一周成绩排名(名次)测试
        /// </summary>
        private static string UserMyScoreRankingOfWeekGetTestUri => HighScoreMainTestUri+"myscore_myweek";
        //------验服地址------------
        /// <summary>
        /// 查询指定用户的最新一周成绩排名(名次)
        /// </summary>
        private static string UserMyScoreRankingOfWeekGetProductUri => HighScoreMainProductUri+"myscore_myweek";
        //------测试服地址------------
        /// <summary>
        /// 查询指定用户的全部成绩排名(名次)测试
        /// </summary>
        private static string UserMyScoreRankingOfAllGetTestUri => HighScoreMainTestUri+"myscore_myall";
        //------验服地址------------
        /// <summary>
        /// 查询指定用户的全部成绩排名(名次)
        /// </summary>
        private static string UserMyScoreRankingOfAllGetProductUri => HighScoreMainProductUri+"myscore_myall";

        #region 错误code
        /// <summary>
        /// Each online operation has its own code, but it is attached only when the server's reply
        /// carries ERROR or when something inside the response handler throws. Transport failures
        /// already set in t.Error reach the callback unchanged, without any of these codes.
        /// </summary>
        private const int ErrorCode_LoginError = 13001;
        private const int ErrorCode_UserInfoUpdateError = 13002;
        private const int ErrorCode_UserLocationGetError = 13003;
        private const int ErrorCode_UserSubmitScoreError = 13004;
        private const int ErrorCode_UserDayScoreGetError = 13005;
        /// <summary>
        /// The all-time range fetch keeps this code even though the weekly fetch, added to the same
        /// family, was given a later number.
        /// </summary>
        private const int ErrorCode_UserAllScoreGetError = 13006;
        private const int ErrorCode_UserMy24HourScoreRankingGetError = 13007;
        private const int ErrorCode_UserMyAllScoreRankingGetError = 13008;
        /// <summary>
        /// The weekly range fetch uses this code, out of numeric order with the list around it, so
        /// match on the value rather than on position.
        /// </summary>
        private const int ErrorCode_UserWeeklyScoreGetError = 13009;
        private const int ErrorCode_UserScoreRankOfDayGetError = 13010;
        private const int ErrorCode_UserScoreRankOfWeekGetError = 13011;
        private const int ErrorCode_UserScoreRankOfAllGetError = 13012;
        #endregion

        /// <summary>
        /// Folder for the local history store. The online user lives in a separate store named
        /// HIGHSCORE, so ClearAll wipes local history without touching the saved account.
        /// </summary>
        private const string LEADERBOARD_DIRECTORY = "__AELeaderBoard";
        /// <summary>
        /// Prefix for the per-mode nickname key. Every key is built as prefix, underscore,
        /// ModeName, so a mode named Arcade uses LatestNickname_Arcade.
        /// </summary>
        private const string LATEST_NICKNAME_KEY = "LatestNickname";
        /// <summary>
        /// Prefix for the per-mode stored List&lt;GameData&gt;. Clear(mode) removes only this key
        /// and leaves the nickname key for the same mode in place.
        /// </summary>
        private const string HISTORY_KEY = "History";
        private const string CURRENT_KEY = "Current";
        
        /// <summary>
        /// 测试模式
        /// </summary>
        public static bool isTestModel = false;
        #endregion

        #region 任务队列
        /// <summary>
        /// 任务队列
        /// </summary>
        static Dictionary<string, Task> taskQueue = new Dictionary<string, Task>();
        /// <summary>
        /// 执行中任务
        /// </summary>
        public static GameServiceOperation[] DoingOperations
        {
            get
            {
                // Tasks are added on the caller's thread and removed on thread-pool threads, so
                // the dictionary is read under the same lock both sides take.
                lock (taskQueue)
                {
                    if (taskQueue.Count > 0)
                    {
                        // Returns a new array rather than the live collection, so the caller can
                        // enumerate it while requests finish and remove themselves. An operation
                        // appears once for each queued task of that kind.
                        return taskQueue.Values.Select(p => p.Operation).ToArray();
                    }
                    else
                    {
                        // Returns an empty array, not null, when nothing is in flight, so callers
                        // can loop without a null check.
                        return new GameServiceOperation[0];
                    }
                }
            }
        }
        #endregion

        #region Nested
        /// <summary>
        /// Holds the singleton so the private constructor runs once, the first time Current is
        /// read. The runtime's type initialization keeps that to a single instance even if several
        /// threads read Current at the same moment.
        /// </summary>
        private static class Nested
        {
            internal static readonly Leaderboard instance = new Leaderboard();
        }
        #endregion

        #region UriDefine
        /// <summary>
        /// 用户登录Uri
        /// </summary>
        internal static string UserLoginUri
        {
            // isTestModel is checked on every read, not cached, so switching it affects the next
            // request built. A request already handed to Send keeps the Uri it was given.
            get
            {
                if (isTestModel)
                {
                    return UserLoginTestUri;
                }
                else
                {
                    return UserLoginProductUri;
                }
            }
        }
        /// <summary>
        /// 用户信息更新Uri
        /// </summary>
        internal static string UserInfoUpdateUri
        {
            // Read by the widest UserInfoUpdate overload, so every shorter overload and the
            // instance update wrappers follow the same switch.
            get
            {
                if (isTestModel)
                {
                    return UserInfoUpdateTestUri;
                }
                else
                {
                    return UserInfoUpdateProductUri;
                }
            }
        }

        /// <summary>
        /// 用户汇报分数
        /// </summary>
        internal static string UserSubmitUri
        {
            // Read only by the object overload of SubmitScore, the one request that names GET
            // explicitly.
            get
            {
                if (isTestModel)
                {
                    return UserSubmitScoreTestUri;
                }
                else
                {
                    return UserSubmitScoreProductUri;
                }
            }
        }
        /// <summary>
        /// 用户24小时成绩获取
        /// </summary>
        internal static string UserDayScoreGetUri
        {
            // Read by Get24HourScore, which the instance method Get24h_Score wraps.
            get
            {
                if (isTestModel)
                {
                    return UserDayScoreGetTestUri;
                }
                else
                {
                    return UserDayScoreGetProductUri;
                }
            }
        }
        /// <summary>
        /// 用户周最高成绩获取
        /// </summary>
        internal static string UserWeeklyScoreGetUri
        {
            // Read by GetWeeklyScore, which the instance method GetWeekly_Score wraps.
            get
            {
                if (isTestModel)
                {
                    return UserWeeklyScoreGetTestUri;
                }
                else
                {
                    return UserWeeklyScoreGetProductUri;
                }
            }
        }
        /// <summary>
        /// 用户全期最高成绩获取
        /// </summary>
        internal static string UserAllScoreGetUri
        {
            // Read by the internal GetAllScore, which is reached from outside through
            // GetAll_Score.
            get
            {
                if (isTestModel)
                {
                    return UserAllScoreGetTestUri;
                }
                else
                {
                    return UserAllScoreGetProductUri;
                }
            }
        }
        /// <summary>
        /// 取得全体用户近24小时成绩所排位置
        /// </summary>
        internal static string UserMy24HourScoreRankingGetUri
        {
            // Read by GetMy24HourScoreRanking; that endpoint returns a list of positions, parsed
            // as UserRecords.
            get
            {
                if (isTestModel)
                {
                    return UserMy24HourScoreRankingGetTestUri;
                }
                else
                {
                    return UserMy24HourScoreRankingGetProductUri;
                }
            }
        }
        /// <summary>
        /// 获取全体用户历史成绩所排位置
        /// </summary>
        internal static string UserMyAllScoreRankingGetUri
        {
            // Read by GetMyAllCoreRanking, which the instance method GetMyScoreAllRanking wraps.
            get
            {
                if (isTestModel)
                {
                    return UserMyAllScoreRankingGetTestUri;
                }
                else
                {
                    return UserMyAllScoreRankingGetProductUri;
                }
            }
        }
        /// <summary>
        /// 查询指定用户的最新一天成绩排名(名次)
        /// </summary>
        internal static string UserMyScoreRankingOfDayGetUri
        {
            // Read by GetMyScoreRankOfDay, the Day branch of GetMyScore.
            get
            {
                if (isTestModel)
                {
                    return UserMyScoreRankingOfDayGetTestUri;
                }
                else
                {
                    return UserMyScoreRankingOfDayGetProductUri;
                }
            }
        }
        /// <summary>
        /// 查询指定用户的最新一周成绩排名(名次)
        /// </summary>
        internal static string UserMyScoreRankingOfWeekGetUri
        {
            // Read by GetMyScoreRankOfWeek, the Week branch of GetMyScore.
            get
            {
                if (isTestModel)
                {
                    return UserMyScoreRankingOfWeekGetTestUri;
                }
                else
                {
                    return UserMyScoreRankingOfWeekGetProductUri;
                }
            }
        }
        /// <summary>
        /// 查询指定用户的全部成绩排名(名次)
        /// </summary>
        internal static string UserMyScoreRankingOfAllGetUri
        {
            // Read by GetMyScoreRankOfAll, the All branch of GetMyScore.
            get
            {
                if (isTestModel)
                {
                    return UserMyScoreRankingOfAllGetTestUri;
                }
                else
                {
                    return UserMyScoreRankingOfAllGetProductUri;
                }
            }
        }
        #endregion
        /// <summary>
        /// HighScoreServerAppId值
        /// </summary>
        public int HighScoreAppId { get; set; }
        /// <summary>
        /// 在线排行榜是否可用
        /// </summary>
        public bool OnlineLeaderboardIsEnable { get; set; }
        /// <summary>
        /// 状态管理器
        /// </summary>
        StateManager stateManager_HS = new StateManager("HIGHSCORE");
        /// <summary>
        /// Local history goes to this store, while the online user goes to stateManager_HS.
        /// Clearing one never empties the other.
        /// </summary>
        StateManager stateManager = new StateManager(LEADERBOARD_DIRECTORY);

        /// <summary>
        /// 构造方法
        /// </summary>
        private Leaderboard()
        {
            // Reads whatever user an earlier run saved under HighScoreUser. On a first run nothing
            // is stored, and a blank HighScoreUser takes its place.
            HighScoreUser hsu = this.GetUserInfo();
            if (hsu == null)
            {
                hsu = new HighScoreUser();
            }
            // The entry is seeded here because SubmitScore, GetMyScore and the other instance
            // wrappers read .id from it directly, with no null check. Until a login or update
            // replaces it, they send the blank user's id.
            this.stateManager_HS.Set("HighScoreUser", hsu);
            this.stateManager_HS.Save();
        }

        /// <summary>
        /// 当前实例
        /// </summary>
        public static Leaderboard Current
        {
            get
            {
                // Every instance member goes through this one object, including the success path
                // of UserInfoUpdate, which writes to Leaderboard.Current. Both state managers are
                // therefore shared app-wide.
                return Nested.instance;
            }
        }

        #region 本地注释
        /// <summary>
        /// 保存游戏数据
        /// </summary>
        /// <param name="gameData">游戏数据</param>
        public void Save(GameData gameData)
        {
            // A null gameData is ignored. A GameData with a null Mode would throw while the keys
            // are built.
            if (gameData != null)
            {
                string nicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_KEY, gameData.Mode.ModeName);
                string historyKey = string.Format("{0}_{1}", HISTORY_KEY, gameData.Mode.ModeName);

                // GetList returns the history already sorted best-first for the mode's order, so
                // the last element is the worst score kept.
                List<GameData> list = this.GetList(gameData.Mode);
                // The list is capped at ten. Once it is full, a new score can only replace the
                // worst one, and a mode whose Order is neither ASC nor DESC never replaces
                // anything.
                if (list.Count >= 10)
                {
                    switch (gameData.Mode.Order)
                    {
                        // In ASC order lower is better. With kept scores 1 to 10 and a new 5, the
                        // last entry 10 is greater than 5, so 10 is removed and 5 appended. A new
                        // 10 or 11 is discarded.
                        case Order.ASC: if (list[list.Count - 1].Score > gameData.Score) { list.RemoveAt(list.Count - 1); list.Add(gameData); } break;
                        // In DESC order higher is better: with kept scores 100 down to 10, a new
                        // 50 replaces the 10. The list is stored unsorted and the next GetList
                        // re-sorts it.
                        case Order.DESC: if (list[list.Count - 1].Score < gameData.Score) { list.RemoveAt(list.Count - 1); list.Add(gameData); } break;
                    }
                }
                else
                {
                    // Below ten entries the score is always kept, whatever its value.
                    list.Add(gameData);
                }

                // The nickname is written on every call, even when the score itself was dropped by
                // the cap above.
                stateManager.Set(nicknameKey, gameData.Nickname);
                stateManager.Set(historyKey, list);

                // Save runs once, after both Set calls, so the nickname and the list are written
                // out together.
                stateManager.Save();
            }
        }

        /// <summary>
        /// 更新游戏数据
        /// </summary>
        /// <param name="gameData">游戏数据</param>
        public void Update(GameData gameData)
        {
            // Update shares Save's key scheme and null handling but never changes the list's size.
            if (gameData != null)
            {
                string nicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_KEY, gameData.Mode.ModeName);
                string historyKey = string.Format("{0}_{1}", HISTORY_KEY, gameData.Mode.ModeName);

                // GetList is reused here, so the list written back is in sorted order with freshly
                // numbered ranks, even if no entry matches.
                List<GameData> list = this.GetList(gameData.Mode);
                // Every stored entry whose Timestamp equals the given one is replaced in place. If
                // none matches, the list is saved unchanged, so Update never adds an entry.
                for (int i = 0; i < list.Count; i++)
                {
                    if (gameData.Timestamp == list[i].Timestamp)
                    {
                        list[i] = gameData;
                    }
                }

                // As in Save, the nickname is stored even when no history entry matched.
                stateManager.Set(nicknameKey, gameData.Nickname);
                stateManager.Set(historyKey, list);

                stateManager.Save();
            }
        }

        /// <summary>
        /// 获取排行榜列表
        /// </summary>
        /// <param name="mode">模式</param>
        /// <returns>排行榜列表</returns>
        public List<GameData> GetList(GameMode mode)
        {
            string historyKey = string.Format("{0}_{1}", HISTORY_KEY, mode.ModeName);

            List<GameData> list = null;
            // Get is only tried when the key exists. A missing key and a stored null both end as
            // an empty list below, so callers never receive null.
            if(stateManager.Contains(historyKey))
            {
                list = stateManager.Get<List<GameData>>(historyKey);
            }

            if (list == null)
            {
                list = new List<GameData>();
            }
            // Sorting and numbering run on every read, so neither the stored order nor the stored
            // Rank values matter.
            if (list.Count > 0)
            {
                switch (mode.Order)
                {
                    // OrderBy is a stable sort, so equal scores keep their stored order, and the
                    // one stored earlier gets the better rank.
                    case Order.ASC: list = list.OrderBy(p => p.Score).ToList(); break;
                    case Order.DESC: list = list.OrderByDescending(p => p.Score).ToList(); break;
                }
                // Rank is 1-based and written onto the GameData objects themselves. For ASC scores
                // 30, 10, 20 the result is 10, 20, 30 with ranks 1, 2, 3. Any other Order value
                // keeps the stored order but still numbers it.
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Rank = i + 1;
                }
            }
            return list;
        }

        /// <summary>
        /// 获取排行榜列表
        /// </summary>
        /// <returns>排行榜列表</returns>
        public List<GameData> GetList()
        {
            // GameMode.Default is the mode that every parameterless overload below falls back to.
            return GetList(GameMode.Default);
        }

        /// <summary>
        /// 获取最后一次玩家昵称
        /// </summary>
        /// <returns>最后一次玩家昵称</returns>
        public string GetLatestNickname(GameMode mode)
        {
            // Reads the same per-mode key that Save and Update write. Clear(mode) leaves this key
            // alone, but ClearAll removes it.
            string nicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_KEY, mode.ModeName);
            string name = stateManager.Get<string>(nicknameKey);
            return name;
        }

        /// <summary>
        /// 获取最后一次玩家昵称
        /// </summary>
        /// <returns>最后一次玩家昵称</returns>
        public string GetLatestNickname()
        {
            return GetLatestNickname(GameMode.Default);
        }

        /// <summary>
        /// 获取最后一次游戏数据
        /// </summary>
        /// <returns>游戏数据</returns>
        public GameData GetLatest(GameMode mode)
        {
            // Latest means the greatest Timestamp, not the last position in the list. A score that
            // Save dropped because of the cap is never returned here.
            var list = this.GetList(mode).OrderByDescending(p => p.Timestamp);
            // An empty history gives null rather than letting First throw.
            if (list.Count() > 0)
            {
                return list.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取最后一次游戏数据
        /// </summary>
        /// <returns></returns>
        public GameData GetLatest()
        {
            return GetLatest(GameMode.Default);
        }

        /// <summary>
        /// 获取游戏记录
        /// </summary>
        /// <param name="mode">模式</param>
        /// <returns>游戏数据</returns>
        public GameData GetHighest(GameMode mode)
        {
            System.Linq.IOrderedEnumerable<GameData> list;

            // DESC returns the highest score. Every other Order, including ASC, returns the
            // lowest, which for ASC and DESC is the same entry GetList already puts first.
            switch (mode.Order)
            {
                case Order.DESC: list = this.GetList(mode).OrderByDescending(p => p.Score); break;
                default: list = this.GetList(mode).OrderBy(p => p.Score); break;
            }

            // Returns null when the mode has no history.
            if (list.Count() > 0)
            {
                return list.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取游戏记录
        /// </summary>
        /// <returns>游戏数据</returns>
        public GameData GetHighest()
        {
            return GetHighest(GameMode.Default);
        }

        /// <summary>
        /// 清除游戏数据
        /// </summary>
        /// <param name="mode">模式</param>
        public void Clear(GameMode mode)
        {
            string historyKey = string.Format("{0}_{1}", HISTORY_KEY, mode.ModeName);

            // Only the history list is removed, so GetLatestNickname still answers for this mode
            // afterwards.
            stateManager.Remove(historyKey);

            stateManager.Save();
        }

        /// <summary>
        /// 清除游戏数据
        /// </summary>
        public void Clear()
        {
            Clear(GameMode.Default);
        }

        /// <summary>
        /// 清除所有游戏数据
        /// </summary>
        public void ClearAll()
        {
            // Wipes every mode's history and every nickname in the local store. The online user in
            // stateManager_HS is not touched.
            stateManager.Clear();
            stateManager.Save();
        }
        #endregion

        /// <summary>
        /// 格式化分数显示
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="score"></param>
        /// <returns></returns>
        public string FormatScore(GameMode mode, double score)
        {
            string scoreValue;
            // The text form follows the mode's ScoreFormat. Unknown values share the INT branch
            // through default.
            switch (mode.ScoreFormat)
            {
                case ScoreFormat.INT:
                default:
                    // The cast truncates toward zero: 12.9 shows as 12 and -12.9 as -12.
                    scoreValue = ((int)score).ToString();
                    break;
                case ScoreFormat.LONG:
                    // Like the INT branch this truncates, but it keeps values beyond the int range
                    // that the INT cast could not hold.
                    scoreValue = ((long)score).ToString();
                    break;
                case ScoreFormat.FLOAT:
                    // Narrowing to float can drop precision, so long fractions print with fewer
                    // digits than the double branch below.
                    scoreValue = ((float)score).ToString();
                    break;
                case ScoreFormat.DOUBLE:
                    // The cast leaves the value as it is, so this prints with double's default
                    // formatting.
                    scoreValue = ((double)score).ToString();
                    break;
                case ScoreFormat.TIME:
                    double _score;
                    // For ASC time modes a negative score is made positive by dropping the first
                    // character of its text, the minus sign, so -75 becomes 75. DESC and other
                    // orders keep the value as given.
                    if (mode.Order == Order.ASC)
                    {
                        _score = score < 0 ? Convert.ToDouble(score.ToString().Substring(1, score.ToString().Length - 1)) : score;
                    }
                    else
                    {
                        _score = score;
                    }
                    // Below one hour the result is minutes and seconds. 75 gives 01:15, since
                    // (int)75/60 is 1 and 75 % 60 is 15. Fractional seconds are rounded by the 00
                    // format, not cut off.
                    if (_score < 3600)
                    {
                        scoreValue = string.Format("{0:D2}:{1:00}", (int)_score / 60, _score % 60);
                    }
                    else
                    {
                        // From one hour up the result is hours, minutes and seconds. 3725 gives
                        // 01:02:05, since 3725/3600 is 1, 125/60 is 2 and 125 % 60 is 5.
                        scoreValue = string.Format("{0:D2}:{1:D2}:{2:00}", (int)_score / 3600, ((int)_score % 3600) / 60, (_score % 3600) % 60);
                    }
                    break;
            }
            return scoreValue;
        }



        #region User


        #region Login
        /// <summary>
        /// Logs in under the given type, name and app id, and hands the parsed HighScoreUser to
        /// completed without storing it. Storing is left to the Initialize callbacks that call
        /// this.
        /// </summary>
        public static void Login(UserType type, string name, int appId, Action<GameServiceResult> completed)
        {
            // The type is sent as its lower-cased enum name in t, so UserType.Guest goes out as
            // guest.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("name", name),  
                            new HttpParam("t", type.ToString().ToLower()),    
                            new HttpParam("appId", appId.ToString())
                         };
            // Task here is the framework's request record, which carries Id, Operation, Completed,
            // Error and Response. That is why the thread-pool call below spells out
            // System.Threading.Tasks in full.
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserLogin,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            // The task is registered before Send, so DoingOperations reports the login while it is
            // in flight. A task with an Id already in the dictionary overwrites that entry rather
            // than adding a second one.
            lock (taskQueue) { taskQueue[task.Id] = task; }
            // IsNeedAddTime is a static flag shared by every request on GameServiceRequest, so
            // each method sets it right before its own Send.
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserLoginUri), args, (t) =>
            {
                // Response handling moves to a thread-pool thread, so completed runs off the
                // caller's thread. Code that touches game objects from the callback has to allow
                // for that.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        // A transport failure reported by GameServiceRequest is passed on as it
                        // is, without ErrorCode_LoginError.
                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // A reply that is not valid JSON throws here and lands in the catch
                            // below. An empty reply deserializes to null and fails on the ERROR
                            // check, so it ends in the same catch.
                            HighScoreUser result = JsonConvert.DeserializeObject<HighScoreUser>(t.Response);

                            // The server reports failure inside a normal reply through ERROR.
                            // Success means ERROR is absent or null.
                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result});
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_LoginError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the handler is wrapped with the login code and its
                        // message, and the original is kept as the inner exception.
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_LoginError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion

        #region UserInfoUpdate
        /// <summary>
        /// 用户信息更新
        /// </summary>
        /// <param name="method">用户信息修改为1</param>
        /// <param name="userId">获取方式：创建的时候返回值</param>
        /// <param name="appId">获取方式：主服务器申请配置文件</param>
        /// <param name="deviceId">获取方式：MelraRel.Android.GameFramework.XNA.EnvironmentInformation.DeviceId</param>
        /// <param name="completed">执行结果回调</param>
        public static void UserInfoUpdate(int method, long userId, int appId, string deviceId, Action<GameServiceResult> completed)
        {
            // The shorter overloads fill the optional fields with empty strings, so n, i, c and a
            // are always present in the request, empty when not given.
            UserInfoUpdate(method, userId, appId, deviceId, "", "", "", "", completed);
        }

        /// <summary>
        /// 用户信息更新
        /// </summary>
        /// <param name="method">用户信息修改为1</param>
        /// <param name="userId">获取方式：创建的时候返回值</param>
        /// <param name="appId">获取方式：主服务器申请配置文件</param>
        /// <param name="deviceId">获取方式：MelraRel.Android.GameFramework.XNA.EnvironmentInformation.DeviceId</param>
        /// <param name="displayName">昵称</param>
        /// <param name="completed">执行结果回调</param>
        public static void UserInfoUpdate(int method, long userId, int appId, string deviceId, string displayName, Action<GameServiceResult> completed)
        {
            // Adds the nickname; picture, country and the a field go out empty.
            UserInfoUpdate(method, userId, appId, deviceId, displayName, "", "", "", completed);
        }

        /// <summary>
        /// 用户信息更新
        /// </summary>
        /// <param name="method">用户信息修改为1</param>
        /// <param name="userId">获取方式：创建的时候返回值</param>
        /// <param name="appId">获取方式：主服务器申请配置文件</param>
        /// <param name="deviceId">获取方式：MelraRel.Android.GameFramework.XNA.EnvironmentInformation.DeviceId</param>
        /// <param name="displayName">昵称</param>
        /// <param name="pictureNumber">图片编号</param>
        /// <param name="completed">执行结果回调</param>
        public static void UserInfoUpdate(int method, long userId, int appId, string deviceId, string displayName, string pictureNumber, Action<GameServiceResult> completed)
        {
            // Adds the picture number while country and the a field stay empty. The instance
            // method UserInforUpdate with a callback reaches this overload.
            UserInfoUpdate(method, userId, appId, deviceId, displayName, pictureNumber, "", "", completed);
        }

        /// <summary>
        /// 用户信息更新
        /// </summary>
        /// <param name="method">用户信息修改为1</param>
        /// <param name="userId">获取方式：创建的时候返回值</param>
        /// <param name="appId">获取方式：主服务器申请配置文件</param>
        /// <param name="deviceId">获取方式：MelraRel.Android.GameFramework.XNA.EnvironmentInformation.DeviceId</param>
        /// <param name="displayName">昵称</param>
        /// <param name="pictureNumber">图片编号</param>
        /// <param name="countyCode">IPアドレスから取得した国名</param>
        /// <param name="completed">执行结果回调</param>
        public static void UserInfoUpdate(int method, long userId, int appId, string deviceId, string displayName, string pictureNumber, string countyCode, Action<GameServiceResult> completed)
        {
            // Adds the country code, for example the CountryCode that GetUserLocation returns;
            // only the a field stays empty.
            UserInfoUpdate(method, userId, appId, deviceId, displayName, pictureNumber, countyCode, "", completed);
        }

        /// <summary>
        /// 用户信息更新
        /// </summary>
        /// <param name="method">用户信息修改为1
        /// （1）method = 1 上传注册信息（此时最重要的是deviceId）
        /// （2）method = 2 !!! not correct !!!上传IP信息，用于更新IP位置，此ip是在devideId为-1时记录的ip信息。
        /// method 参数缺省。</param>
        /// <param name="userId">userId = {用户Id}，如果数据库没有存储userID，那么此参数缺省。</param>
        /// <param name="appId">appId = {应用Id}，缺省</param>
        /// <param name="deviceId">deviceId = {设备Id}，必要参数。;deviceId = -1，用于Android ID未被获知或用户似乎将该ID隐藏（带有默认或恶意程序的平板电脑可能会报告 9774d56d682e549c）。</param>
        /// <param name="n">n = {用户昵称} 参数用于上传昵称信息; n = {changeNameId} 参数用于上传通过我们管理服务器修改昵称的Id</param>
        /// <param name="i">i = {图片No}  }，可选参数。</param>
        /// <param name="c">c = {国家Code}，可选参数。</param>
        /// <param name="a">a = {AE统计ID}，可选参数。</param>
        /// <param name="completed">执行结果回调</param>
        public static void UserInfoUpdate(int method, long userId, int appId, string deviceId, string n, string i, string c, string a, Action<GameServiceResult> completed)
        {
            // All eight fields are sent on every call, empty strings included, so a blank nickname
            // or picture is still present in the request.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("method", "1"),  
                            new HttpParam("userId", userId.ToString()),    
                            new HttpParam("appId", appId.ToString()),
                            new HttpParam("deviceId", deviceId),
                            new HttpParam("n", n),
                            new HttpParam("i", i),
                            new HttpParam("c", c),
                            new HttpParam("a", a)
                         };
            // Tracked as its own operation kind, so DoingOperations can tell an update apart from
            // a login running at the same time.
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserInfoUpdate,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            // Uses the same Send overload as Login, without an explicit HTTP method.
            GameServiceRequest.Send(task, new Uri(UserInfoUpdateUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // The parsed user is stored in the in-memory singleton state only when
                            // ERROR is null, and it is not saved here. It reaches disk only
                            // when a later Save on stateManager_HS runs.
                            HighScoreUser result = JsonConvert.DeserializeObject<HighScoreUser>(t.Response);

                            if (result.ERROR == null)
                            {
                                // The callback gets the same parsed object that was passed to Set,
                                // so later instance calls read the id and icon the server just
                                // returned.
                                Leaderboard.Current.stateManager_HS.Set("HighScoreUser", result);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result});
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserInfoUpdateError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures and handler exceptions carry the update code, so a caller
                        // can tell them apart from a failed login.
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserInfoUpdateError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion

        #region 获取IPアドレスから取得した国名
        /// <summary>
        /// 获取IPアドレスから取得した国名
        /// </summary>
        /// <param name="completed">执行结果回调</param>
        public static void GetUserLocation(Action<GameServiceResult> completed)
        {
            HttpParam[] args = new HttpParam[]{
                         };
            // The request goes out with an empty parameter list and is tracked like the others, so
            // it shows in DoingOperations until the reply is handled.
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserLocationGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserLocationGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            //192.168.11.41
                            //Japan
                            //JP
                            string responseContent = t.Response;
                            // The reply is read as plain text, not JSON. It is split on CR LF with
                            // blank lines dropped: the first line is the IP, the second the place
                            // name and the third the country code. A reply with fewer than three
                            // lines, including one separated by bare LF, throws
                            // IndexOutOfRangeException and is reported through the catch.
                            string[] resultStr = responseContent.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            // The full type name is written out, but it is the same UserLocation
                            // type brought in by the LeaderBoard using directive.
                            MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard.UserLocation result = new UserLocation();
                            result.Ip = resultStr[0] + "";
                            result.Address = resultStr[1] + "";
                            result.CountryCode = resultStr[2] + "";

                            // Unlike the JSON calls there is no ERROR check, so any reply with
                            // three or more lines counts as success, and lines past the third are
                            // ignored.
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { State = result });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports parse failures, such as a reply that is too short, under the
                        // location code.
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserLocationGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion
        #endregion

        #region Submit




        #region SubmitScore
        /// <summary>
        /// 用户汇报分数
        /// </summary>
        /// <param name="userId">userID</param>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="score">分数</param>
        /// <param name="type">koparam</param>
        /// <param name="completed">执行结果回调</param>
        public static void SubmitScore(long userId, string scorename, int score, OlineHighScoreScoreType type, Action<GameServiceResult> completed)
        {
            // Boxes the int and defers to the object overload, which converts it again according
            // to type. The type argument, not the C# type of score, decides how the score is
            // written.
            SubmitScore(userId, scorename, (object)score, type, completed);
        }

        /// <summary>
        /// 用户汇报分数
        /// </summary>
        /// <param name="userId">userID</param>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="score">分数</param>
        /// <param name="type">koparam</param>
        /// <param name="completed">执行结果回调</param>
        public static void SubmitScore(long userId, string scorename, float score, OlineHighScoreScoreType type, Action<GameServiceResult> completed)
        {
            // An Int type with a float score sends the rounded whole number, not the fraction.
            SubmitScore(userId, scorename, (object)score, type, completed);
        }

        /// <summary>
        /// 用户汇报分数
        /// </summary>
        /// <param name="userId">userID</param>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="score">分数</param>
        /// <param name="type">koparam</param>
        /// <param name="completed">执行结果回调</param>
        public static void SubmitScore(long userId, string scorename, object score, OlineHighScoreScoreType type, Action<GameServiceResult> completed)
        {
            // With Int the value is rounded by Convert.ToInt32, which rounds halves to even: 12.5
            // sends 12 and 13.5 sends 14. Any other type sends the float's ToString form. A
            // non-numeric object throws here, before any task is registered, so completed is never
            // called.
            object _score = type == OlineHighScoreScoreType.Int ? Convert.ToInt32(score).ToString() : Convert.ToSingle(score).ToString();



            HttpParam[] args = new HttpParam[]{
                            new HttpParam("userId", userId.ToString()),  
                            new HttpParam("scorename", scorename), 
                            new HttpParam("score", _score.ToString())
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserSubmitScore,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            // The only call in this class that names its HTTP method, sending the score as GET.
            GameServiceRequest.Send(task, new Uri(UserSubmitUri),"GET", args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // Only ERROR is read from the reply, through OlineHighScoreError, so
                            // nothing else the server returns reaches the caller.
                            OlineHighScoreError result = JsonConvert.DeserializeObject<OlineHighScoreError>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    // Success comes back with neither Error nor State set, so
                                    // callers only need to check Error.
                                    t.Completed.Invoke(new GameServiceResult { Error =null });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserSubmitScoreError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions in the handler, including a reply that is not JSON, are
                        // reported with the submit code.
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserSubmitScoreError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion


        #endregion

        #region 排行榜取得
        #region 获取24小时
        /// <summary>
        /// 用户24小时成绩获取
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="from">分數どこから</param>
        /// <param name="to">分數どこまで</param>
        /// <param name="completed">执行结果回调</param>
        public static void Get24HourScore(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // from and to are sent as given, with no local check of their order or sign.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("from", from.ToString()),
                            new HttpParam("to", to.ToString())    
                         };
            // Each range query has its own operation value, so the day, week and all-time fetches
            // show separately in DoingOperations.
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserDayScoreGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserDayScoreGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // rows starts as an empty list in UserRecords, so a reply without a
                            // rows field yields an empty list rather than null.
                            UserRecords result = JsonConvert.DeserializeObject<UserRecords>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    // The whole UserRecords goes back as State, and callers read
                                    // rows from it.
                                    t.Completed.Invoke(new GameServiceResult { State = result});
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserDayScoreGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserDayScoreGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse});
                        }
                    }
                });
            });
        }
        #endregion

        #region 获取周
        /// <summary>
        /// 用户周最高成绩
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="from">分數どこから</param>
        /// <param name="to">分數どこまで</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetWeeklyScore(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // Same parameters and reply type as the 24-hour call; only the address, operation and
            // error code differ.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("from", from.ToString()),
                            new HttpParam("to", to.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserWeeklyScoreGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserWeeklyScoreGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            UserRecords result = JsonConvert.DeserializeObject<UserRecords>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                // Server-side errors for the weekly fetch use the weekly code,
                                // which sits out of numeric order among the constants.
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserWeeklyScoreGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserWeeklyScoreGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion

        #region 获取全期
        /// <summary>
        /// 用户全期最高成绩
        /// </summary>
        /// <param name="scorename">メーのーど</param>
        /// <param name="from">分數どこから</param>
        /// <param name="to">分數どこまで</param>
        /// <param name="completed">执行结果回调</param>
        internal static void GetAllScore(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // This call is internal, unlike its siblings, so code outside the assembly reaches it
            // through the instance method GetAll_Score.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("from", from.ToString()),
                            new HttpParam("to", to.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserAllScoreGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserAllScoreGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // Parsed as UserRecords like the day and week fetches, so callers can
                            // read all three the same way.
                            UserRecords result = JsonConvert.DeserializeObject<UserRecords>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result});
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserAllScoreGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserAllScoreGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse});
                        }
                    }
                });
            });
        }
        #endregion
        #endregion

        #region 排行榜计算
        /// <summary>
        /// 取得全体用户近24小时成绩所排位置  仅验证OK
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="userId">userID</param>
        /// <param name="number">返回的位置数量</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetMy24HourScoreRanking(string scorename, long userId, int number, Action<GameServiceResult> completed)
        {
            // number sets how many positions are requested. The reply is parsed as a UserRecords
            // list like the range queries, not as a single UserRank.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("userId", userId.ToString()),
                            new HttpParam("number", number.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserMy24HourScoreRanking,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserMy24HourScoreRankingGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            // Positions come back in the same rows list as the range queries, and
                            // ERROR is checked the same way.
                            UserRecords result = JsonConvert.DeserializeObject<UserRecords>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserMy24HourScoreRankingGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserMy24HourScoreRankingGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 获取全体用户历史成绩所排位置
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="userId">userID</param>
        /// <param name="number">返回的位置数量</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetMyAllCoreRanking(string scorename, long userId, int number, Action<GameServiceResult> completed)
        {
            // Same parameters and reply type as the 24-hour position query. The instance method
            // GetMyScoreAllRanking fills in userId from the stored user.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("userId", userId.ToString()),
                            new HttpParam("number", number.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserMyAllScoreRanking,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserMyAllScoreRankingGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            UserRecords result = JsonConvert.DeserializeObject<UserRecords>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserMyAllScoreRankingGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserMyAllScoreRankingGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 查询指定用户的最新一天成绩排名(名次)
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="userid">userID</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetMyScoreRankOfDay(string scorename, long userid, Action<GameServiceResult> completed)
        {
            // Only the mode and the user are sent. The reply is a single UserRank with one RowER
            // entry, not a list.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("userId", userid.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserScoreRankOfDayGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserMyScoreRankingOfDayGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            UserRank result = JsonConvert.DeserializeObject<UserRank>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    // modeName is not part of the reply; it is copied from the
                                    // request so a caller running several rank queries can tell
                                    // the results apart. It is only set when there is a callback
                                    // to receive it.
                                    result.modeName = scorename;
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfDayGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfDayGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 查询指定用户的最新一周成绩排名(名次)
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="userid">userID</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetMyScoreRankOfWeek(string scorename, long userid, Action<GameServiceResult> completed)
        {
            // Same request shape as the day rank; only the address, operation and error code
            // differ.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("userId", userid.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserScoreRankOfWeekGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserMyScoreRankingOfWeekGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            UserRank result = JsonConvert.DeserializeObject<UserRank>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    // As with the day query, the requested mode is attached before
                                    // the result is handed on.
                                    result.modeName = scorename;
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfWeekGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfWeekGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }

        /// <summary>
        ///  查询指定用户的全部成绩排名(名次)
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="userid">userID</param>
        /// <param name="completed">执行结果回调</param>
        public static void GetMyScoreRankOfAll(string scorename, long userid, Action<GameServiceResult> completed)
        {
            // Same request shape as the day and week ranks; the reply covers the user's rank
            // across all time.
            HttpParam[] args = new HttpParam[]{
                            new HttpParam("scorename", scorename),  
                            new HttpParam("userId", userid.ToString())    
                         };
            Task task = new Task
            {
                Operation = GameServiceOperation.OlineHighScoreUserScoreRankOfAllGet,
                ElapsedTime = TimeSpan.Zero
                ,
                Completed = completed
            };
            lock (taskQueue) { taskQueue[task.Id] = task; }
            GameServiceRequest.IsNeedAddTime = false;
            GameServiceRequest.Send(task, new Uri(UserMyScoreRankingOfAllGetUri), args, (t) =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        //解析    
                        lock (taskQueue) { taskQueue.Remove(t.Id); }


                        if (t.Error != null)
                        {
                            if (t.Completed != null)
                            {
                                t.Completed.Invoke(new GameServiceResult { Error = t.Error });
                            }
                        }
                        else
                        {
                            UserRank result = JsonConvert.DeserializeObject<UserRank>(t.Response);

                            if (result.ERROR == null)
                            {
                                if (t.Completed != null)
                                {
                                    // modeName is filled in here too, so all three GetMyScore
                                    // scopes return results labelled with their mode.
                                    result.modeName = scorename;
                                    t.Completed.Invoke(new GameServiceResult { State = result });
                                }
                            }
                            else
                            {
                                GameServiceException ex = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfAllGetError, result.ERROR);
                                if (t.Completed != null)
                                {
                                    t.Completed.Invoke(new GameServiceResult { Error = ex });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GameServiceException wse = new GameServiceException(t.Operation, ErrorCode_UserScoreRankOfAllGetError, ex.Message, ex);
                        if (t.Completed != null)
                        {
                            t.Completed.Invoke(new GameServiceResult { Error = wse });
                        }
                    }
                });
            });
        }
        #endregion


        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // Online features are switched off first and only turned back on by LoginSucessed. A
            // failed login leaves them off, and this overload gives the caller no result.
            this.OnlineLeaderboardIsEnable = false;

            // Login and its request setup run on a thread-pool thread, so Initialize returns at
            // once.
            System.Threading.Tasks.Task.Run(() =>
                {
                    // Logs in as a guest named by the device id under HighScoreAppId.
                    // HighScoreAppId is read when this runs, so it should already be set.
                    Login(UserType.Guest, EnvironmentInformation.DeviceId, this.HighScoreAppId, this.LoginSucessed);
                });
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize(Action<GameServiceResult> completed)
        {
            this.OnlineLeaderboardIsEnable = false;

            System.Threading.Tasks.Task.Run(() =>
                {

                    // Same guest login as the parameterless Initialize, but the user is stored
                    // exactly as returned. Unlike LoginSucessed, a locally chosen icon is not kept
                    // when the server's icon is empty.
                    Login(UserType.Guest, EnvironmentInformation.DeviceId, this.HighScoreAppId, (c) =>
                    {
                        if (c.Error == null)
                        {
                            this.OnlineLeaderboardIsEnable = true;
                            HighScoreUser hsu = (HighScoreUser)c.State;
                            this.stateManager_HS.Set("HighScoreUser", hsu);
                            this.stateManager_HS.Save();
                            // completed only learns of success or the login error. The
                            // HighScoreUser is saved locally but not passed on.
                            if (completed != null)
                            {
                                completed(new GameServiceResult { Error = null });
                                return;
                            }
                        }
                        else
                        {
                            if (completed != null)
                            {
                                completed(new GameServiceResult { Error = c.Error });
                            }
                        }
                    });
                });
        }
        /// <summary>
        /// 分数提交
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="score">分数</param>
        /// <param name="completed">执行结果回调</param>
        public void SubmitScore(string scorename, int score,Action<GameServiceResult> completed)
        {
            // Sends under the stored user's id, which is the seeded blank user until a login or
            // update replaces it. The ternary passes completed through unchanged, null included.
            Leaderboard.SubmitScore(this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, scorename, score, OlineHighScoreScoreType.Int, completed == null ? null : completed);
        }
        /// <summary>
        /// 分数提交
        /// </summary>
        /// <param name="scorename">摸耳得名</param>
        /// <param name="score">分数</param>
        /// <param name="completed">执行结果回调</param>
        public void SubmitScore(string scorename, float score, Action<GameServiceResult> completed)
        {
            // Float variant: the score goes through the Float type and is sent in float text form,
            // without rounding.
            Leaderboard.SubmitScore(this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, scorename, score, OlineHighScoreScoreType.Float, completed == null ? null : completed);
        }
        /// <summary>
        /// 查看用户自己的排位
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="scope">分数获得时间区间</param>
        /// <param name="completed">执行结果回调</param>
        public void GetMyScore(string scorename, OlineHighScoreScoreTimeScope scope,Action<GameServiceResult> completed)
        {
            // Routes to the day, week or all-time rank query. A scope outside these three sends
            // nothing and never calls completed.
            switch (scope)
            {
                case OlineHighScoreScoreTimeScope.Day:
                    Leaderboard.GetMyScoreRankOfDay(scorename, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, completed == null ? null : completed);
                    return;
                case OlineHighScoreScoreTimeScope.Week:
                    Leaderboard.GetMyScoreRankOfWeek(scorename, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, completed == null ? null : completed);
                    return;
                case OlineHighScoreScoreTimeScope.All:
                    Leaderboard.GetMyScoreRankOfAll(scorename, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, completed == null ? null : completed);
                    return;
            }
        }
        /// <summary>
        /// 取得24小时排行榜
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="from">分数范围</param>
        /// <param name="to">分数范围</param>
        /// <param name="completed">执行结果回调</param>
        public void Get24h_Score(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // Range queries need no user id, so this wrapper only forwards its arguments.
            Leaderboard.Get24HourScore(scorename, from, to, completed == null ? null : completed);
        }

        /// <summary>
        /// 取得历史高分
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="from">分数范围</param>
        /// <param name="to">分数范围</param>
        /// <param name="completed">执行结果回调</param>
        public void GetAll_Score(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // Gives outside code access to the internal GetAllScore.
            Leaderboard.GetAllScore(scorename, from, to, completed == null ? null : completed);
        }

        /// <summary>
        /// 取得周高分
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="from">分数范围</param>
        /// <param name="to">分数范围</param>
        /// <param name="completed">执行结果回调</param>
        public void GetWeekly_Score(string scorename, int from, int to, Action<GameServiceResult> completed)
        {
            // Forwards to the static weekly fetch, with the same from and to handling.
            Leaderboard.GetWeeklyScore(scorename, from, to,completed == null ? null : completed);
        }
        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="picNo">图片序号</param>
        /// <param name="completed">执行结果回调</param>
        public void UserInforUpdate(string picNo, Action<GameServiceResult> completed)
        {
            // Keeps the stored display name and changes only the picture. On success,
            // UserInfoUpdate's handler replaces the stored user in memory with the server's reply.
            Leaderboard.UserInfoUpdate(1, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id,this.HighScoreAppId,EnvironmentInformation.DeviceId, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").displayName, picNo, completed == null ? null : completed);
        }
        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="displayName">用户名</param>
        public void UserInforUpdate(string displayName)
        {
            // Changes the name while resending the stored icon. It passes null for completed, so
            // the caller gets no result, success or error.
            Leaderboard.UserInfoUpdate(1, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, this.HighScoreAppId, EnvironmentInformation.DeviceId, displayName, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").icon,null);
        }
        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="displayName">用户名</param>
        /// <param name="completed">执行结果回调</param>
        public void UserNameUpdate(string displayName,Action<GameServiceResult> completed)
        {
            // Same request as the method above, but with a callback.
            Leaderboard.UserInfoUpdate(1, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, this.HighScoreAppId, EnvironmentInformation.DeviceId, displayName, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").icon, completed == null ? null : completed);
        }
        /// <summary>
        /// 获取全期位置排行
        /// </summary>
        /// <param name="scorename">ゲームモード</param>
        /// <param name="number">需要获得的排行数目</param>
        /// <param name="completed">执行结果回调</param>
        public void GetMyScoreAllRanking(string scorename, int number, Action<GameServiceResult> completed)
        {
            // Fills in the stored user's id and requests the given number of all-time positions.
            Leaderboard.GetMyAllCoreRanking(scorename, this.stateManager_HS.Get<HighScoreUser>("HighScoreUser").id, number,completed == null ? null : completed);
        }



        /// <summary>
        /// 获取本地保存的用户信息
        /// </summary>
        /// <returns></returns>
        public HighScoreUser GetUserInfo()
        {
            // Returns what is in the HIGHSCORE store without asking the server. Once the
            // constructor has seeded that store, this is the saved or blank user.
            HighScoreUser hsu = stateManager_HS.Get<HighScoreUser>("HighScoreUser");
            return hsu;
        }
        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="hsu"></param>
        public void SaveLocalUserInfo(HighScoreUser hsu)
        {
            // Replaces and saves the stored user, so later instance calls send this user's id and
            // icon.
            this.stateManager_HS.Set("HighScoreUser", hsu);
            this.stateManager_HS.Save();
        }

        /// <summary>
        /// 登录成功处理
        /// </summary>
        /// <param name="gsr"></param>
        private void LoginSucessed(GameServiceResult gsr)
        {
            // Only success is handled. On error OnlineLeaderboardIsEnable stays false, as
            // Initialize set it.
            if (gsr.Error == null)
            {
                this.OnlineLeaderboardIsEnable = true;
                HighScoreUser hsu = (HighScoreUser)gsr.State;
                // The stored icon is read before the new user overwrites it.
                string picno = GetUserInfo() == null ? null : GetUserInfo().icon;
                // A picture chosen locally survives a login whose reply has no icon: an empty
                // server icon with a stored icon "3" keeps "3". A non-empty server icon always
                // wins.
                if (string.IsNullOrEmpty(hsu.icon) && !string.IsNullOrEmpty(picno))
                {
                    hsu.icon = picno;
                }
                this.stateManager_HS.Set("HighScoreUser", hsu);
                this.stateManager_HS.Save();
            }
        }

     
    }
}
