/*
 * Checks internet access by downloading a small probe text and comparing it with an expected
 * value. NetworkStatusAsync either answers from the last result or creates an instance that holds
 * the callback and runs one probe. The result and its time are kept in static fields shared by all
 * instances.
 */
using System;
using System.Net;

namespace MelraRel.Android.GameFramework.XNA.Networking
{
    public class AENetworkTesting
    {
        private Action<AENetworkStatus> callback;
        private AENetworkTesting(Action<AENetworkStatus> callback)
        {
            this.callback = callback;
        }

        private static long lastCheckTime = 0;
        private static AENetworkStatus lastNetworkStatus;

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Any error or any other body counts as not available; both outcomes refresh the
            // cached time.
            if (e.Error == null && e.Result == "Microsoft NCSI")
            {
                lastCheckTime = DateTime.Now.Ticks;
                lastNetworkStatus = AENetworkStatus.Available;
                if (callback != null)
                    callback(AENetworkStatus.Available);
            }
            else
            {
                lastCheckTime = DateTime.Now.Ticks;
                lastNetworkStatus = AENetworkStatus.NotAvailable;
                if (callback != null)
                    callback(AENetworkStatus.NotAvailable);
            }
        }

        private void Start()
        {
            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            // Only the base address goes through GameServerUrl.Get; the file name is appended
            // afterwards.
            webClient.DownloadStringAsync(new Uri(GameServerUrl.Get("http://www.msftncsi.com/") + "ncsi.txt"));
        }

        /// <summary>
        /// A probe finished less than a minute ago answers at once from its cached result;
        /// otherwise a new probe runs and the callback comes when it completes.
        /// </summary>
        public static void NetworkStatusAsync(Action<AENetworkStatus> callback)
        {
            // A value of zero means no probe has finished yet.
            if (lastCheckTime != 0 && DateTime.Now.Ticks - lastCheckTime < TimeSpan.TicksPerMinute)
                callback(lastNetworkStatus);
            else
                new AENetworkTesting(callback).Start();
        }
    }
}
