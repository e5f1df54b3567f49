// Stand-in for Google Play's in-app billing service (com.android.vending's MarketBillingService, billing v1), which
// the activity binds through IMarketBillingService. Billing is supported; a purchase is answered unpaid (the player
// did not pay) unless a test has set PaidAnswers.
using Android.OS;

namespace Stubs.Billing
{
    public static class MarketBillingService
    {
        public const int RESULT_OK = 0;
        public const int RESULT_USER_CANCELED = 1;

        /// <summary>Test switch: this many of the next purchase requests are answered paid.</summary>
        public static int PaidAnswers { get; set; }

        /// <summary>BILLING_REQUEST names the request (CHECK_BILLING_SUPPORTED, REQUEST_PURCHASE with ITEM_ID);
        /// the reply carries RESPONSE_CODE.</summary>
        public static Bundle SendBillingRequest(Bundle request)
        {
            int code = RESULT_OK;
            if (request.GetString("BILLING_REQUEST") == "REQUEST_PURCHASE")
            {
                code = PaidAnswers > 0 ? RESULT_OK : RESULT_USER_CANCELED;
                if (PaidAnswers > 0)
                    PaidAnswers--;
            }
            Bundle reply = new Bundle();
            reply.PutInt("RESPONSE_CODE", code);
            return reply;
        }
    }
}
