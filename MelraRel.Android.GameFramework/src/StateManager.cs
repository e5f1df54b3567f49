/*
 * Keeps keyed game state in memory and persists it to isolated storage, under one folder per app
 * version and one per named area, carrying entries over from older version folders. The
 * constructor builds the current folder and indexes the files already there and in older versions.
 * Set and Remove only change the in-memory dictionaries, and Save later deletes and writes files
 * according to each key's state code. Get reads a stored value on first request, first copying an
 * entry from an older version folder into the current one. Streams are stored raw; every other
 * value is serialized with DataContractSerializer, AES-encrypted and written as Base64 text.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Serialization;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using Android.OS;
using Android.App;
using Newtonsoft.Json;

namespace MelraRel.Android.GameFramework
{
	public sealed class StateManager
	{
		private const string ROOT_DIRECTORY = "__AEData";
		private const string SHARED_DIRECTORY = "__Shared";

		/// <summary>
		/// Live values by key; a key that is absent here but present in indexer is read from
		/// storage on the next Get.
		/// </summary>
		private Dictionary<string, object> cache = new Dictionary<string, object>();
		// -2:deleted, -1:delete, 0:alredy saved, -100:copy from previous version storage, 1:new
		private Dictionary<string, Int32> indexer = new Dictionary<string, Int32>();
		/// <summary>
		/// Storage path of each key, built with Path.Combine; for a -100 key it points into the
		/// older version folder until Get copies the file.
		/// </summary>
		private Dictionary<string, string> paths = new Dictionary<string, string>();

		/// <summary>
		/// Static, so every instance locks on the same object: Set, Remove and Save on any instance
		/// exclude one another.
		/// </summary>
		private static string MonitorOBJ = "AEGameStateManagerControl";

		private string secondaryDirectory;
		/// <summary>
		/// Root/version/area folder that new and copied entries are written to.
		/// </summary>
		private string currentPath;

		private string version;
		private string Version
		{
			get
			{
				if (string.IsNullOrEmpty(version))
				{
					version = GetVersionNumber();
				}
				return version;
			}
		}

		private bool previousVersioinFetched = false;
		
		private string[] previousVersion;
		/// <summary>
		/// Read once, at first use; the list is not refreshed after CheckDirectory deletes older
		/// folders, and Save copes with that by checking that each file exists.
		/// </summary>
		private string[] PreviousVersion
		{
			get
			{
				if (!previousVersioinFetched)
				{
					previousVersion = GetPreviousVersionNumber();
					previousVersioinFetched = true;
				}
				return previousVersion;
			}
		}

		private string deviceId;
		/// <summary>
		/// Its first 16 characters become the AES key and IV, so it must be at least 16 characters
		/// long.
		/// </summary>
		private string DeviceId
		{
			get
			{
				if (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(deviceId))
				{
					deviceId = "DEVICE_KEY_PLACEHOLDER_0000000000000000";
				}
				return deviceId;
			}
		}

		/// <summary>
		/// The runtime's type initialization of Nested creates the single shared instance once,
		/// rooted in the shared folder.
		/// </summary>
		private static class Nested
		{
			internal static StateManager instance = new StateManager (SHARED_DIRECTORY);
		}

		/// <summary>
		/// Each root name gives a separate folder under the current version; instances with the
		/// same root share files but keep separate in-memory dictionaries.
		/// </summary>
		public StateManager (string root)
		{
			secondaryDirectory = root;
			currentPath = Path.Combine(Path.Combine(ROOT_DIRECTORY, Version), secondaryDirectory);
			CheckDirectory();
		}

		public static StateManager Shared
		{
			get
			{
				return Nested.instance;
			}
		}

		/// <summary>
		/// Also true for removed or deleted keys (-1, -2), because their entries stay in indexer;
		/// Get returns default for those.
		/// </summary>
		public bool Contains (string key)
		{
			return indexer.ContainsKey (key);
		}

		/// <summary>
		/// Likewise includes removed and deleted keys.
		/// </summary>
		public string[] AllKeys
		{
			get
			{
				return indexer.Select(p => p.Key).ToArray();
			}
		}
		
		/// <summary>
		/// Returns default(T) for unknown or removed keys. For a -100 key, the file is first copied
		/// from the older folder to the current one and marked saved (0), so later reads and Saves
		/// use the current folder. After the first read, non-stream values come from the cache;
		/// stream types are reread on each call, giving a new MemoryStream at position 0.
		/// </summary>
		public T Get<T>(string key)
		{
			if (!indexer.ContainsKey (key) || indexer[key] == -1 || indexer[key] == -2)
			{
				return default(T);
			}
			else if (indexer[key] == -100)
			{
				try
				{
					using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
					{
						var newPath = Path.Combine(currentPath, key);
						// Stored names use backslashes, as in WriteToIsolatedStorage.
						isf.CopyFile(paths[key].Replace("/", @"\"), newPath.Replace("/", @"\"));
						indexer[key] = 0;
						paths[key] = newPath;
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			if (!cache.ContainsKey (key))
			{
				cache[key] = ReadFromIsolatedStorage<T>(key);
			}
			else if (typeof(T) == typeof(Stream) || typeof(T).BaseType == typeof(Stream))
			{
				cache[key] = ReadFromIsolatedStorage<T>(key);
			}
			return (T)cache[key];
		}

		/// <summary>
		/// Marks the key new (1) and points it at the current folder, so the next Save writes it;
		/// nothing reaches storage before then.
		/// </summary>
		public void Set<T>(string key, T value)
		{
			lock (MonitorOBJ)
			{
				if (!cache.ContainsKey (key))
				{
					cache[key] = value;
					indexer[key] = 1;
					paths [key] = Path.Combine(currentPath, key);
				}
				else
				{
					// Setting null over a null cache entry changes nothing; setting it over a
					// value stores null, for which WriteToIsolatedStorage writes no file.
					if (value == null)
					{
						if (cache[key] != null)
						{
							cache[key] = value;
							indexer[key] = 1;
							paths [key] = Path.Combine(currentPath, key);
						}
					}
					else if (!value.GetType().IsValueType && value.GetType() != typeof(string) || cache[key] != (object)value)
					{
						cache[key] = value;
						indexer[key] = 1;
						paths [key] = Path.Combine(currentPath, key);
					}
				}
			}
		}

		public void Remove(string key)
		{
			Remove(key, false);
		}

		/// <summary>
		/// With onlyCache true, only the in-memory value is dropped, so the next Get rereads it
		/// from storage; with false, the key is also marked -1 for Save to delete. A key that was
		/// never known is still added as -1.
		/// </summary>
		public void Remove(string key, bool onlyCache)
		{
			lock (MonitorOBJ)
			{
				try
				{
					cache.Remove(key);
					if (!onlyCache)
					{
						indexer[key] = -1;
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		public void Clear()
		{
			Clear(false);
		}

		/// <summary>
		/// Marks every known key -1 unless onlyCache is set; assigning to an existing key does not
		/// change Count, so the loop visits each key once.
		/// </summary>
		public void Clear(bool onlyCache)
		{
			try
			{
				cache.Clear();
				if (!onlyCache)
				{
					for (int i = 0; i < indexer.Count; i++)
					{
						indexer[indexer.ElementAt(i).Key] = -1;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		public void Save()
		{
			// Locks on a shared static string, so all instances save one at a time, and no Set or
			// Remove on another thread adds a key while the lists are read.
			Monitor.Enter(MonitorOBJ);

			try
			{
				using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
				{
					// First pass: for each -1 key, deletes its file in the current folder and in
					// every older version folder, so the next start cannot register it again as
					// -100, then marks it -2.
					var toDelete = indexer.Where(p => p.Value == -1).Select(p => p.Key).ToArray();
					foreach (var key in toDelete)
					{
						var current = Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, Version), secondaryDirectory), key).Replace("/", @"\");
						try
						{
							if (isf.FileExists(current))
							{
								isf.DeleteFile(current);
							}
							for (int i = 0; i < PreviousVersion.Length; i++)
							{
								var previous = Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory), key).Replace("/", @"\");
								if (isf.FileExists(previous))
								{
									isf.DeleteFile(previous);
								}
							}
							if (indexer[key] == -1)
							{
								indexer[key] = -2;
							}
						}
						catch (Exception ex)
						{ }
					}

					// Second pass: writes each key marked 1 and marks it 0. A failure for one key
					// is ignored and leaves it at 1, so the next Save tries it again.
					var toSave = indexer.Where(p => p.Value == 1).Select(p => p.Key).ToArray();
					foreach (var key in toSave)
					{
						try
						{
							WriteToIsolatedStorage(key, cache[key], isf);
							if (indexer[key] == 1)
							{
								indexer[key] = 0;
							}
						}
						catch (Exception ex)
						{ }
					}
				}
			}
			finally
			{
				Monitor.Exit(MonitorOBJ);
			}
		}

		private string Encrypt(string input)
		{
			// The first 16 characters of DeviceId, as UTF-8, serve as both AES key and IV (16
			// bytes, so AES-128 for ASCII characters), with AesManaged's default CBC mode and
			// PKCS7 padding.
			byte[] re_key = Encoding.UTF8.GetBytes(DeviceId.Substring(0, 16));
			using (var aesm = new AesManaged())
			{
				var encryptor = aesm.CreateEncryptor(re_key, re_key);
				byte[] byteIn = Encoding.UTF8.GetBytes(input);
				var resultValue = encryptor.TransformFinalBlock(byteIn, 0, byteIn.Length);
				return Convert.ToBase64String(resultValue);
			}
		}

		/// <summary>
		/// Reverses Encrypt with the same key and IV; a wrong key or damaged text makes
		/// TransformFinalBlock throw, which ReadFromIsolatedStorage turns into default(T).
		/// </summary>
		private string Decrypt(string input)
		{
			byte[] re_key = Encoding.UTF8.GetBytes(DeviceId.Substring(0, 16));
			using (var aesm = new AesManaged())
			{
				var encryptor = aesm.CreateDecryptor(re_key, re_key);
				byte[] byteIn = Convert.FromBase64String(input);
				var resultValue = encryptor.TransformFinalBlock(byteIn, 0, byteIn.Length);
				return Encoding.UTF8.GetString(resultValue, 0, resultValue.Length);
			}
		}

		private string GetVersionNumber()
		{
			return EnvironmentInformation.AppVersion;
		}

		/// <summary>
		/// Every folder directly under the root other than the current version counts as an older
		/// version.
		/// </summary>
		private string[] GetPreviousVersionNumber()
		{
			using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
			{
				var directories = isf.GetDirectoryNames(Path.Combine(ROOT_DIRECTORY, "*"));
				// Newest version first, by version number ("10.0" before "9.0"); a folder name that is
				// no version number comes after them, in descending string order.
				return directories.Where ((d) => d != Version).OrderByDescending ((p) => System.Version.TryParse(p, out var v) ? v : null).ThenByDescending ((p) => p).ToArray ();
			}
		}

		/// <summary>
		/// Runs from the constructor. Creates the root, version and area folders; if the area
		/// folder already existed, registers its files as saved (0). Any exception ends setup early
		/// and keeps whatever was registered up to that point.
		/// </summary>
		private void CheckDirectory()
		{
			try
			{
				using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (!isf.DirectoryExists(ROOT_DIRECTORY))
					{
						isf.CreateDirectory(ROOT_DIRECTORY);
					}
					var versionDirectory = Path.Combine(ROOT_DIRECTORY, Version);
					if (!isf.DirectoryExists(versionDirectory))
					{
						isf.CreateDirectory(versionDirectory);
					}
					if (!isf.DirectoryExists(Path.Combine(versionDirectory, secondaryDirectory)))
					{
						isf.CreateDirectory(Path.Combine(versionDirectory, secondaryDirectory));
					}
					else
					{
						var fileNames = GetFileNames(Path.Combine(Path.Combine(versionDirectory, secondaryDirectory), "*"));
						foreach (var file in fileNames)
						{
							indexer[file] = 0;
							paths [file] = Path.Combine(Path.Combine(versionDirectory, secondaryDirectory), file);
						}
					}
					// Older versions are scanned newest first, and a file name not yet known is
					// registered as -100 with the path of the newest folder that holds it.
					// currentIndex ends at the last version that added at least one key.
					var currentIndex = -1;
					if (PreviousVersion.Length > 0)
					{
						for (int i = 0; i < PreviousVersion.Length; i ++)
						{
							var updated = false;
							if (!string.IsNullOrEmpty(PreviousVersion[i]) &&
							    isf.DirectoryExists(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory)))
							{
								var fileNames = GetFileNames(Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory), "*"));
								foreach (var file in fileNames)
								{
									if (!indexer.ContainsKey(file))
									{
										indexer[file] = -100;
										paths [file] = Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory), file);
										updated = true;
									}
								}
							}
							if (updated)
							{
								currentIndex = i;
							}
						}
					}

					// Versions after that one hold only key names already registered from newer
					// folders, so their area folder is deleted, along with the version folder once
					// it has no subfolders. Example: for older versions [3.0, 2.0, 1.0] where only
					// 3.0 adds keys, currentIndex goes 0 then 1, so 2.0 and 1.0 are cleared; if
					// none add keys, all three are cleared.
					currentIndex ++;
					if (currentIndex < PreviousVersion.Length)
					{
						for (int i = currentIndex; i < PreviousVersion.Length; i ++)
						{
							if (isf.DirectoryExists(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory)))
							{
								var fileNames = GetFileNames(Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory), "*"));
								foreach (var file in fileNames)
								{
									isf.DeleteFile(Path.Combine(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory), file).Replace("/", @"\"));
								}
								isf.DeleteDirectory(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), secondaryDirectory));
							}
							if (isf.GetDirectoryNames(Path.Combine(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]), "*")).Length <= 0)
							{
								isf.DeleteDirectory(Path.Combine(ROOT_DIRECTORY, PreviousVersion[i]));
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Null values write nothing. FileMode.Create replaces any earlier file at the key's path.
		/// </summary>
		private void WriteToIsolatedStorage(string key, object value, IsolatedStorageFile isf)
		{
			if (value == null)
			{
				return;
			}
			var file = paths[key];
			file = file.Replace("/", @"\");
			var type = value.GetType();
			// Streams are rewound when seekable and stored as raw, unencrypted bytes.
			if (typeof(Stream).IsAssignableFrom(type))
			{
				using (var stream = new IsolatedStorageFileStream(file, FileMode.Create, FileAccess.Write, isf))
				{
					var inStream = value as Stream;
					using (var memStream = new System.IO.MemoryStream())
					{
						int read;
						var buffer = new byte[4096];
						if (inStream.CanSeek)
						{
							inStream.Seek(0, SeekOrigin.Begin);
						}
						while ((read = inStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							memStream.Write(buffer, 0, read);
						}

						stream.Write(memStream.ToArray(), 0, (int)memStream.Length);
					}
				}
			}
			else
			{
				// Other values are serialized as XML with their runtime type, then the text is
				// encrypted and written as Base64.
				string s;
				using (var ms = new MemoryStream())
				{
					var serializer = new DataContractSerializer(type);
					serializer.WriteObject(ms, value);
					ms.Seek(0, SeekOrigin.Begin);
					using (var sr = new StreamReader(ms))
					{
						s = sr.ReadToEnd();
					}
				}
				using (var stream = new IsolatedStorageFileStream(file, FileMode.Create, FileAccess.Write, isf))
				{
					using (var writer = new StreamWriter(stream))
					{
						writer.Write(Encrypt(s));
					}
				}
			}
		}
		
		/// <summary>
		/// Any failure, such as a missing file or failed decryption, yields default(T). When T is
		/// Stream or derives directly from it, the result is a new MemoryStream holding the whole
		/// file at position 0; other types are decrypted and then deserialized as typeof(T).
		/// </summary>
		private T ReadFromIsolatedStorage<T>(string key)
		{
			object rev = default(T);
			
			var file = paths[key];
			file = file.Replace("/", @"\");

			var type = typeof(T);
			try
			{
				using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (type == typeof(Stream) || type.BaseType == typeof(Stream))
					{
						using (var stream = new IsolatedStorageFileStream(file, FileMode.Open, FileAccess.Read, isf))
						{
							var ms = new MemoryStream();
							int read;
							var buffer = new byte[4096];
							while ((read = stream.Read(buffer, 0, buffer.Length)) != 0)
							{
								ms.Write(buffer, 0, read);
							}
							ms.Seek(0, SeekOrigin.Begin);

							rev = ms;
						}
					}
					else
					{
						string text;
						using (var stream = new IsolatedStorageFileStream(file, FileMode.Open, FileAccess.Read, isf))
						{
							using (var reader = new StreamReader(stream))
							{
								text = reader.ReadToEnd();
							}
						}
						using (var ms = new MemoryStream())
						{
							// The decrypted XML is written to a memory stream and flushed before
							// rewinding, so the serializer reads the whole text.
							using (var writer = new StreamWriter(ms))
							{
								writer.Write(Decrypt(text));
								writer.Flush();
								ms.Seek(0, SeekOrigin.Begin);

								var serializer = new DataContractSerializer(typeof(T));
								rev = (T)serializer.ReadObject(ms);
							}
						}
					}
				}
				
				return (T)rev;
			}
			catch (Exception ex)
			{
				return default(T);
			}
		}

		private string[] GetFileNames(string searchPattern)
		{
			string[] files;
			using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
			{
				files = isf.GetFileNames("*");
			}
			var fileNames = new List<string>();
			
			var filename = searchPattern.TrimEnd (new char[] { '*' });
			filename = filename.Replace(@"/", @"\");
			foreach (var file in files)
			{
				if (file.IndexOf(filename) >= 0)
				{
					var data = file.Replace(filename, "");
					if (data.IndexOf(@"\") < 0)
					{
						fileNames.Add(data);
					}
				}
			}
			return fileNames.ToArray();
		}
	}
}
