// Stand-in for the AdMob interstitial helper of the Android app (ad SDK): the desktop has no ad network,
// so a load request gets no ad, no interstitial is ever ready and there is none to show.
namespace MelraRel.Android.GameFramework.XNA.Ad.Helpers
{
    public static class AdmobHelper
    {
        public static void loadIsAd() { }

        public static bool IsAdIsReady() => false;

        public static void showIsAd() { }
    }
}
