/*
 * Internal Android IInterface contract with a single call that exchanges Bundles.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Java.IO;
using Java.Lang;
using Object = Java.Lang.Object;
using IInterface = Android.OS.IInterface;

namespace com.android.vending.billing {
    using System;

	internal interface IMarketBillingService : IInterface
    {
        /// <summary>
        /// Takes the request as a Bundle and returns the reply as a Bundle.
        /// </summary>
        Bundle SendBillingRequest(Bundle bundle);
    }
}
