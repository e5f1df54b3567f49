// Stand-in for Android's android.os and android.telephony APIs (Xamarin.Android): device facts of this machine,
// Bundle as a key/value map, and IInterface as the base of binder interfaces.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public static class Build
    {
        public static string Model => "Desktop";
        public static string Manufacturer => Environment.OSVersion.Platform.ToString();

        public static class VERSION
        {
            public static string Release => Environment.OSVersion.Version.ToString();
            public static string Sdk => "10";
        }
    }

    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
    }

    public interface IInterface { }
}

namespace Android.Telephony
{
    public class TelephonyManager
    {
        /// <summary>A stable id of this machine (Android gives the IMEI).</summary>
        public string DeviceId => Environment.MachineName;
    }
}
