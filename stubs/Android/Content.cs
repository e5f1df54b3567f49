// Stand-in for Android's android.content API (Xamarin.Android: Android.Content): only the members the game calls.
// The desktop host has no other apps, so StartActivity records what it was asked to open.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context
    {
        public const string TelephonyService = "phone";

        /// <summary>Every intent handed to StartActivity, oldest first.</summary>
        public List<Intent> StartedActivities { get; } = new List<Intent>();

        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public virtual string PackageName => PackageManager.OwnPackageName;

        public virtual object GetSystemService(string name)
        {
            return name == TelephonyService ? new Android.Telephony.TelephonyManager() : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            StartedActivities.Add(intent);
            Console.WriteLine("StartActivity: " + intent);
        }
    }

    public enum IntentUriType { None = 0 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        public string Action { get; }
        public string Data { get; private set; }
        public string Type { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }

        /// <summary>A plain URI becomes a view intent on that URI, as Android parses it.</summary>
        public static Intent ParseUri(string uri, IntentUriType flags)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            return new Intent(ActionView) { Data = uri };
        }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { Extras[name] = value; return this; }

        public override string ToString() => Action + (Data != null ? " " + Data : "") + (Type != null ? " type=" + Type : "");
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>Answers for this one app; the list of installed apps can be filled by the host or a test.</summary>
    public class PackageManager
    {
        public string OwnPackageName { get; set; } = "com.example.bubble";
        public string OwnVersionName { get; set; } = "1.0.0.0";
        public List<PackageInfo> InstalledPackages { get; } = new List<PackageInfo>();

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != OwnPackageName) throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = OwnVersionName };
        }

        public IList<PackageInfo> GetInstalledPackages(int flags)
        {
            var all = new List<PackageInfo> { GetPackageInfo(OwnPackageName, flags) };
            all.AddRange(InstalledPackages);
            return all;
        }
    }
}
