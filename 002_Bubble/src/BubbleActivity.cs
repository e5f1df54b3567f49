using Android.App;
using Android.OS;
using Microsoft.Xna.Framework;

namespace Bubble
{
    /// <summary>
    /// The app's launcher activity: it hosts BubbleGame (Game.Activity), marks pauses for it,
    /// and keeps the cover shown over the game while the app is in the background.
    /// </summary>
    public class BubbleActivity : Activity
    {
        public bool isPaused;
        public bool isInAppHandling;
        public bool inAppsSupported;
        public bool isIsAdShowd;

        /// <summary>
        /// Whether the cover is over the game (showBg) or taken away (hideBg).
        /// </summary>
        public bool IsCoverShown { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            CreateGame().Run();
        }

        /// <summary>
        /// Makes this activity the game's host and creates the game, not yet running.
        /// </summary>
        public BubbleGame CreateGame()
        {
            Game.Activity = this;
            return new BubbleGame();
        }

        protected override void OnPause()
        {
            base.OnPause();
            isPaused = true;
        }

        public void showBg()
        {
            IsCoverShown = true;
        }

        public void hideBg()
        {
            IsCoverShown = false;
        }

        /// <summary>
        /// Starts the purchase of the product; reached only when inAppsSupported (store issue).
        /// </summary>
        public void buyItem(string productId)
        {
        }

        /// <summary>
        /// Asks the ad network to load an interstitial; the ad stand-in has none to load.
        /// </summary>
        public static void createInterstitialAd()
        {
        }
    }
}
