using Android.OS;

namespace com.android.vending.billing {

	/// <summary>
	/// The bound billing service as the activity sees it: like Android's binder proxy, it hands each
	/// request Bundle to the billing service and returns its reply.
	/// </summary>
	internal class MarketBillingServiceProxy : IMarketBillingService
    {
        public Bundle SendBillingRequest(Bundle bundle)
        {
            return Stubs.Billing.MarketBillingService.SendBillingRequest(bundle);
        }
    }
}
