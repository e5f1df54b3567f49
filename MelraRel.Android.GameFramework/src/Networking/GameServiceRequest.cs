using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;

namespace MelraRel.Android.GameFramework.Networking
{
    /// <summary>
    /// Sends form parameters over HTTP (POST, or GET in the query string) off the game thread; the
    /// reply text goes to task.Response, any failure (non-success status included) to task.Error,
    /// and the task is handed to the callback on a thread-pool thread.
    /// </summary>
    public static class GameServiceRequest
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly ConcurrentQueue<Action> handBacks = new ConcurrentQueue<Action>();

        /// <summary>
        /// When set, a "time" parameter (Unix milliseconds) is added to each request.
        /// </summary>
        public static bool IsNeedAddTime { get; set; } = true;

        public static void Send(Task task, Uri uri, HttpParam[] args, Action<Task> callback)
        {
            Send(task, uri, "POST", args, callback);
        }

        public static void Send(Task task, Uri uri, string httpMethod, HttpParam[] args, Action<Task> callback)
        {
            List<KeyValuePair<string, string>> form = args.Select(p => new KeyValuePair<string, string>(p.Name, p.Value)).ToList();
            if (IsNeedAddTime)
            {
                form.Add(new KeyValuePair<string, string>("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()));
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                try
                {
                    HttpResponseMessage response;
                    using (FormUrlEncodedContent content = new FormUrlEncodedContent(form))
                    {
                        if ("GET".Equals(httpMethod, StringComparison.OrdinalIgnoreCase))
                        {
                            response = await client.GetAsync(new UriBuilder(uri) { Query = await content.ReadAsStringAsync() }.Uri);
                        }
                        else
                        {
                            response = await client.PostAsync(uri, content);
                        }
                    }
                    using (response)
                    {
                        task.Response = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    task.Error = ex;
                }
                task.ElapsedTime = watch.Elapsed;
                callback(task);
            });
        }

        /// <summary>
        /// Hands the action to the game thread: the game loop runs it at its next update.
        /// </summary>
        public static void HandBack(Action action)
        {
            handBacks.Enqueue(action);
        }

        /// <summary>
        /// Runs the actions handed back so far; called by the game loop once per update.
        /// </summary>
        public static void RunHandBacks()
        {
            Action action;
            while (handBacks.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
