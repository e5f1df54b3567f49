/*
 * Exposes static facts about the device, locale and app for the running Android game. Most device
 * values are read on first access from Android Build constants or the telephony service and then
 * cached in static fields. Country and language values are read fresh from the current culture on
 * each call. MainAssembly is resolved from the running game instance. AppNamespace scans that
 * assembly once to build a namespace list and sets the cached app version as a side effect, while
 * AppVersion queries the package manager on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Android.OS;
using Android.Telephony;

namespace MelraRel.Android.GameFramework
{
	public class EnvironmentInformation
	{

		static string deviceId;
		static string deviceName;
		static string deviceManufacturer;
		static string deviceFirmwareVersion;
		static string deviceHardwareVersion;
		static string userAgent;
		static string cellularMobileOperator;
		static string platform;
		static string osVersion;
		static string memorySize;
		static string appVersion;

		static List<string> appNamespace;
		static Assembly mainAssembly;

		#region Device Properties

		public static string DeviceId {
			get {
				// Empty counts as unset as well as null, so a device that reports an empty value
				// is queried again on each access.
				if (string.IsNullOrEmpty(deviceId)) {
					// Needs a running game activity; the system service is cast to
					// TelephonyManager.
					var telephonyManager = (TelephonyManager)Microsoft.Xna.Framework.Game.Activity.GetSystemService(global::Android.Content.Context.TelephonyService);
					deviceId = telephonyManager.DeviceId;
				}
				return deviceId;
			}
		}

		public static string DeviceName {
			get {
				if (string.IsNullOrEmpty(deviceName)) {
					deviceName = Build.Model;
				}
				return deviceName;
			}
		}

		public static string DeviceManufacturer {
			get {
				if (string.IsNullOrEmpty(deviceManufacturer)) {
					deviceManufacturer = Build.Manufacturer;
				}
				return deviceManufacturer;
			}
		}

		public static string DeviceFirmwareVersion {
			get {
				if (string.IsNullOrEmpty(deviceFirmwareVersion)) {
					deviceFirmwareVersion = Build.VERSION.Release;
				}
				return deviceFirmwareVersion;
			}
		}

		public static string DeviceHardwareVersion {
			get {
				return deviceHardwareVersion;
			}
		}

		public static string Country {
			get {
				// None of the culture-based values are cached, so they follow any change to the
				// current culture.
				return RegionInfo.CurrentRegion.EnglishName;
			}
		}

		public static string CountryCode {
			get {
				return RegionInfo.CurrentRegion.Name;
			}
		}

		public static string LocaleCode {
			get {
				return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			}
		}

		public static string Language {
			get {
				return CultureInfo.CurrentUICulture.Name;
			}
		}

		public static string UserAgent {
			get {
				return userAgent;
			}
		}

		public static string CellularMobileOperator {
			get {
				return cellularMobileOperator;
			}
		}

		public static string Platform {
			get {
				return platform;
			}
		}

		public static string OSVersion {
			get { 
				if (string.IsNullOrEmpty(osVersion)) {
					// Sdk is the API level as a string, not the release string that
					// DeviceFirmwareVersion returns.
					osVersion = Build.VERSION.Sdk;
				}
				return osVersion;
			}
		}

		public static string MemorySize {
			get { 
				return memorySize;
			}
		}

		public static string AppVersion {
			get { 
				// Ignores any cached value and overwrites the field on each call.
				global::Android.Content.PM.PackageManager manager = Microsoft.Xna.Framework.Game.Activity.PackageManager;
				global::Android.Content.PM.PackageInfo info = manager.GetPackageInfo (Microsoft.Xna.Framework.Game.Activity.PackageName, 0);
				appVersion = info.VersionName;
				return appVersion;
			}
		}

		public static string[] AppNamespace {
			get {
				// The list is built once; each later call returns a new array copied from it.
				if (appNamespace == null) {
					appNamespace = new List<string>();
					if (MainAssembly != null) {
						try {
							var items = (MainAssembly.FullName).Split(',');
							appVersion = items[1].Split('=')[1];

							// If anything in the try throws, the catch sets a default version and
							// keeps the list as far as it got.
							var types = MainAssembly.GetTypes();

							for (int i = 0; i < types.Length; i++) {
								if (!string.IsNullOrEmpty(types[i].Namespace) && !appNamespace.Contains(types[i].Namespace)) {
									appNamespace.Add(types[i].Namespace);
								}
							}
							// Shortest first, so "A" precedes "A.B"; equal lengths keep discovery
							// order because OrderBy is stable.
							appNamespace = appNamespace.OrderBy(s=>s.Length).ToList();
						}
						catch {
							appVersion = "1.0.0.0";
						}
					}
					else {
						// The empty list is still cached, so later calls will not scan even after
						// a game starts.
						appVersion = "1.0.0.0";
					}
				}
				return appNamespace.ToArray();
			}
		}

		public static Assembly MainAssembly {
			get {
				// The game's own assembly, also when a host exe or a test runner is the entry
				// assembly; null until a game exists.
				if (mainAssembly == null && AEGame.Instance != null)
					mainAssembly = AEGame.Instance.GetType().Assembly;
				return mainAssembly;
			}
		}

		#endregion

	}
}
