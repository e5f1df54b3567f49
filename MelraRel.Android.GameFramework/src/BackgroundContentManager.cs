/*
 * Loads game content on a background thread, keyed by group name and asset key, with one
 * AEContentManager per group. Load only registers an asset under the lock; Update starts a loader
 * thread whenever something registered is still unloaded, and that thread loads it and updates
 * Progress. LoadSync instead loads on the caller's thread right away. UnLoad drops a group
 * together with its content manager, and Get hands back data only once the asset is marked loaded.
 * The lock object guards the two dictionaries shared between the game thread and the loader
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

using MelraRel.Android.GameFramework.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace MelraRel.Android.GameFramework
{
    public sealed class BackgroundContentManager : GameComponent
    {
        /// <summary>
        /// Fraction of registered assets that are loaded, from 0 to 1; for example, 3 of 4 loaded
        /// gives 0.75. The event fires only on change and is raised from the loader thread.
        /// </summary>
        public float Progress
        {
            get
            {
                return progress;
            }
            private set
            {
                if (progress != value)
                {
                    progress = value;
                    if (ProgressChanged != null)
                    {
                        ProgressChanged(this, new ProgressChangedEventArgs(progress));
                    }
                }
            }
        }

        public bool IsLoaded
        {
            get
            {
                // An empty cache counts as loaded, because Any over no groups is false.
                return !cache.Values.Any(ag => !ag.IsLoaded);
            }
        }

        public bool IsLoading
        {
            get
            {
                return cache.Values.Any(ag => ag.IsLoading);
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Each group has its own content manager, so unloading one group frees only that group's
        /// content.
        /// </summary>
        private Dictionary<string, AEContentManager> contents =
            new Dictionary<string, AEContentManager>();

        private Dictionary<string, AssetGroup> cache =
            new Dictionary<string, AssetGroup>();

        /// <summary>
        /// Both counters only increase, so the Order values follow registration order across all
        /// groups, even after unloads.
        /// </summary>
        private int counter;
        private int groupCounter;
        private float progress;
        private Thread loadAssetThread;
        /// <summary>
        /// Guards cache and contents, which the game thread and the loader thread both touch.
        /// </summary>
        private object loadLocker = new object();

        public BackgroundContentManager(AEGame context) : base(context) { }

        public override void Update(GameTime gameTime)
        {
            // Registered assets that are not loaded yet start the loader thread, one at a time.
            if (!IsLoaded && (loadAssetThread == null || !loadAssetThread.IsAlive))
            {
                // A background thread does not keep the process alive on exit.
                loadAssetThread = new Thread(LoadAssetThreadStart) { IsBackground = true };
                loadAssetThread.Start();
            }
            base.Update(gameTime);
        }

        private void LoadAssetThreadStart()
        {
            // Groups load in the order they were registered, and the assets of a group in theirs.
            // Progress is the share of all registered assets that are loaded.
            AssetGroup[] groups;
            // ToArray takes a snapshot under the lock, so Load or UnLoad on the game thread cannot
            // change the collection while it is being enumerated.
            lock (loadLocker)
                groups = cache.Values.Where(ag => !ag.IsLoaded).OrderBy(ag => ag.Order).ToArray();
            foreach (AssetGroup group in groups)
            {
                Asset[] assets;
                lock (loadLocker)
                {
                    // The group may have been unloaded since the snapshot.
                    if (!cache.ContainsValue(group))
                        continue;
                    group.IsLoading = true;
                    assets = group.Assets.Values.Where(a => !a.IsLoaded).OrderBy(a => a.Order).ToArray();
                }
                foreach (Asset asset in assets)
                {
                    // Loading happens outside the lock, so game-thread calls are not blocked while
                    // content is read. Assets registered after the snapshot are picked up by a
                    // later thread that Update starts.
                    LoadAsset(asset);
                    int loaded, total;
                    lock (loadLocker)
                    {
                        // Counts over the current cache, so the total shrinks when groups are
                        // unloaded. With groups of 3 and 1 assets and 2 loaded, this gives 0.5.
                        loaded = cache.Values.Sum(ag => ag.Assets.Values.Count(a => a.IsLoaded));
                        total = cache.Values.Sum(ag => ag.Assets.Count);
                    }
                    // Guards the division when every group was unloaded meanwhile.
                    if (total > 0)
                        Progress = (float)loaded / total;
                }
                group.IsLoading = false;
            }
        }

        private void LoadAsset(Asset asset)
        {
            // The loader thread skips an asset whose group was unloaded meanwhile.
            AEContentManager content;
            // The lookup is locked, but the load itself runs outside the lock.
            lock (loadLocker)
                if (!contents.TryGetValue(asset.Group, out content))
                    return;
            // Known types get a typed Load; any other type falls back to Load<object>.
            if (asset.Type == typeof(Texture2D))
            {
                asset.data = content.Load<Texture2D>(asset.Path);
            }
            else if (asset.Type == typeof(Model))
            {
                asset.data = content.Load<Model>(asset.Path);
            }
            else if (asset.Type == typeof(SpriteFont))
            {
                asset.data = content.Load<SpriteFont>(asset.Path);
            }
            else if (asset.Type == typeof(SoundEffect))
            {
                asset.data = content.Load<SoundEffect>(asset.Path);
            }
            else
            {
                asset.data = content.Load<object>(asset.Path);
            }

            // Set after data is stored, because Get reads data only once IsLoaded is true.
            asset.IsLoaded = true;
        }

        public void Load<T>(string group, string key, string path)
        {
            lock (loadLocker)
            {
                // Registering an existing group and key does nothing, so the first path and type are
                // kept. Load only registers the asset; the loader thread started by Update reads it.
                if (cache.ContainsKey(group) && cache[group].Assets.ContainsKey(key))
                {
                    return;
                }

                // A new group gets the next group order and its own content manager sharing the
                // game's services and root directory.
                if (!cache.ContainsKey(group))
                {
                    groupCounter++;
                    cache[group] = new AssetGroup(group, groupCounter);
                    contents[group] = new AEContentManager(base.Game.Services, base.Game.Content.RootDirectory);
                }
                counter++;

                cache[group].Assets[key] = new Asset(group, key, path, typeof(T), counter);
            }
        }

        public T LoadSync<T>(string group, string key, string path)
        {
            return this.LoadSync<T>(group, key, path, false);
        }

        public T LoadSync<T>(string group, string key, string path, bool forceReload)
        {
            // An unregistered asset is registered and then loaded at once on this thread. With
            // forceReload, the path is replaced and the asset loaded again.
            if (!cache.ContainsKey(group) ||
                !cache[group].Assets.ContainsKey(key))
            {
                this.Load<T>(group, key, path);
                // Load has just created the group and the key, so these lookups succeed.
                LoadAsset(cache[group].Assets[key]);
            }
            else if (forceReload)
            {
                cache[group].Assets[key].Path = path;
                LoadAsset(cache[group].Assets[key]);
            }

            // An asset that is registered but not loaded yet, with forceReload false, yields
            // default(T) here.
            return this.Get<T>(group, key);
        }

        public void UnLoad(string group)
        {
            lock (loadLocker)
            {
                if (cache.ContainsKey(group))
                {
                    // With the group gone from cache and contents, the loader thread's
                    // ContainsValue and TryGetValue checks skip it.
                    cache[group].Assets.Clear();
                    cache.Remove(group);
                }

                if (contents.ContainsKey(group))
                {
                    contents[group].Unload();
                    contents.Remove(group);
                }
            }
        }

        public void UnLoad()
        {
            // The keys are copied because UnLoad(group) removes entries from cache.
            string[] keys = cache.Keys.ToArray();
            foreach (string key in keys)
            {
                UnLoad(key);
            }
        }

        /// <summary>
        /// Gets asset stored in cache.
        /// </summary>
        /// <typeparam name="T">Content type.</typeparam>
        /// <param name="group">Asset group.</param>
        /// <param name="key">Asset key.</param>
        public T Get<T>(string group, string key)
        {
            // If asset was not found or it's not loaded, return default (null)
            if (!cache.ContainsKey(group) || !cache[group].Assets.ContainsKey(key) || !cache[group].Assets[key].IsLoaded)
            {
                return default(T);
            }
            // If T does not match the type of the stored object, this cast throws.
            return (T)cache[group].Assets[key].data;
        }

        public bool CheckLoaded(string group, string key)
        {
            if (!cache.ContainsKey(group) || !cache[group].Assets.ContainsKey(key))
            {
                // An unknown asset reports as loaded, so a caller waiting on it does not wait
                // forever.
                return true;
            }

            return cache[group].Assets[key].IsLoaded;
        }

        public bool CheckLoaded(string group)
        {
            if (!cache.ContainsKey(group))
            {
                // An unknown group also reports as loaded.
                return true;
            }

            return cache[group].IsLoaded;
        }
    }
}
