using System.Linq;
using Android.App;
using Android.OS;
using com.android.vending.billing;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Ad.Helpers;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;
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
        public bool isIsAdShowd;

        /// <summary>
        /// The billing service as bound through its interface (billing v1 request and reply Bundles).
        /// </summary>
        IMarketBillingService billingService = new MarketBillingServiceProxy();

        /// <summary>
        /// Asked of the billing service: CHECK_BILLING_SUPPORTED answered RESULT_OK.
        /// </summary>
        public bool inAppsSupported
        {
            get { return billingService.SendBillingRequest(BillingRequest("CHECK_BILLING_SUPPORTED")).GetInt("RESPONSE_CODE") == 0; }
        }

        static Bundle BillingRequest(string type)
        {
            Bundle request = new Bundle();
            request.PutString("BILLING_REQUEST", type);
            return request;
        }

        /// <summary>
        /// Whether the cover is over the game (showBg) or taken away (hideBg).
        /// </summary>
        public bool IsCoverShown { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var game = CreateGame();
            SetContentView(game);
            game.Run();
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
        /// Asks the billing service to buy the product. When it is answered paid (RESULT_OK), the
        /// product's goods are taken from the catalogue and handed to the game as a PurchasedProperty.
        /// </summary>
        public void buyItem(string productId)
        {
            Bundle request = BillingRequest("REQUEST_PURCHASE");
            request.PutString("ITEM_ID", productId);
            if (billingService.SendBillingRequest(request).GetInt("RESPONSE_CODE") != 0)
                return;
            GameService.GetItems(103, "en-US", result =>
            {
                Item item = (result.State as Item[])?.FirstOrDefault(i => i.Description == productId);
                if (item != null)
                    AEGame.Instance.OnPropertyUsed(new PurchasedProperty { Name = item.Name, Des = item.Description, Image = item.Image, GoodsList = item.GoodsList });
            });
        }

        /// <summary>
        /// Asks the ad network to load an interstitial; the ad stand-in has none to load.
        /// </summary>
        public static void createInterstitialAd()
        {
            AdmobHelper.loadIsAd();
        }
    }
}
