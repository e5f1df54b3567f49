using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.Networking;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;
using Newtonsoft.Json;

namespace MelraRel.Android.GameFramework.XNA
{
    /// <summary>
    /// Client of the maker's game service (item catalogue, social sign-in and share). Every call
    /// goes through GameServiceRequest; callbacks run on the game thread (HandBack). The base address is
    /// GAME_SERVER_URL when set (see GameServerUrl), otherwise the placeholder for the mode.
    /// </summary>
    public static class GameService
    {
        private const string ProductUri = "https://gameservice.example/";
        private const string TestUri = "https://test.gameservice.example/";

        private static int gameId;
        private static int appId;
        private static bool testMode;
        private static string culture = "en-US";

        /// <summary>
        /// Ids of the tasks still awaited; UserCancel empties it, so their replies are dropped.
        /// </summary>
        private static readonly HashSet<string> pending = new HashSet<string>();

        public static void Initialize(int gameId, int appId, bool testMode)
        {
            GameService.gameId = gameId;
            GameService.appId = appId;
            GameService.testMode = testMode;
        }

        /// <summary>
        /// Later social calls ask the service for Chinese (zh-CN) replies.
        /// </summary>
        public static void SetChineseMode()
        {
            culture = "zh-CN";
        }

        /// <summary>
        /// Drops the replies of every call still in flight; their callbacks are not invoked.
        /// </summary>
        public static void UserCancel()
        {
            lock (pending)
            {
                pending.Clear();
            }
        }

        /// <summary>
        /// State is the catalogue as Item[].
        /// </summary>
        public static void GetItems(int gameId, string culture, Action<GameServiceResult> completed)
        {
            Send("service/items", completed, reply => JsonConvert.DeserializeObject<Item[]>(reply),
                new HttpParam("gameId", gameId.ToString()), new HttpParam("culture", culture));
        }

        /// <summary>
        /// State is "ok" when the platform is authorised.
        /// </summary>
        public static void CheckSocialAuthorize(string platform, Action<GameServiceResult> completed)
        {
            Send("service/social/authorize", completed, ParseSocial, SocialParams(platform));
        }

        /// <summary>
        /// Shares the message with the image (sent as base64 PNG) on the platform.
        /// </summary>
        public static void SocialShare(string platform, string message, Texture2D image, Action<GameServiceResult> completed)
        {
            string png;
            using (MemoryStream stream = new MemoryStream())
            {
                image.SaveAsPng(stream, image.Width, image.Height);
                png = Convert.ToBase64String(stream.ToArray());
            }
            Send("service/social/share", completed, ParseSocial,
                SocialParams(platform).Concat(new[] { new HttpParam("message", message), new HttpParam("image", png) }).ToArray());
        }

        private static HttpParam[] SocialParams(string platform)
        {
            return new HttpParam[] {
                new HttpParam("platform", platform),
                new HttpParam("gameId", gameId.ToString()),
                new HttpParam("appId", appId.ToString()),
                new HttpParam("culture", culture)
            };
        }

        /// <summary>
        /// A social reply carries its error in error_code/error_msg or errcode/msg, else the result.
        /// </summary>
        private static object ParseSocial(string reply)
        {
            ResponseForSocial response = JsonConvert.DeserializeObject<ResponseForSocial>(reply);
            if (!string.IsNullOrEmpty(response.error_code) || !string.IsNullOrEmpty(response.errcode))
            {
                throw new Exception(response.error_msg ?? response.msg);
            }
            return response.result;
        }

        private static void Send(string path, Action<GameServiceResult> completed, Func<string, object> parse, params HttpParam[] args)
        {
            Task task = new Task { ElapsedTime = TimeSpan.Zero, Completed = completed };
            lock (pending)
            {
                pending.Add(task.Id);
            }
            GameServiceRequest.IsNeedAddTime = true;
            GameServiceRequest.Send(task, new Uri(GameServerUrl.Get(testMode ? TestUri : ProductUri) + path), args, t =>
            {
                lock (pending)
                {
                    if (!pending.Remove(t.Id))
                    {
                        return;
                    }
                }
                GameServiceResult result;
                try
                {
                    result = t.Error != null ? new GameServiceResult { Error = t.Error } : new GameServiceResult { State = parse(t.Response) };
                }
                catch (Exception ex)
                {
                    result = new GameServiceResult { Error = ex };
                }
                if (t.Completed != null)
                {
                    GameServiceRequest.HandBack(() => t.Completed.Invoke(result));
                }
            });
        }
    }
}
