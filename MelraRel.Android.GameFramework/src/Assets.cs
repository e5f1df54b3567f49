/*
 * Keeps records of assets grouped under string keys. Each Asset carries its group, key, path,
 * Type, loaded data, loaded flag and an Order. An AssetGroup maps keys to assets and counts as
 * loaded only when it holds at least one asset and every asset is loaded. IsLoading is a separate
 * flag that is set from outside.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MelraRel.Android.GameFramework
{
    class Asset
    {
        internal string Group { get; set; }
        internal string Key { get; set; }
        internal string Path { get; set; }
        internal Type Type { get; set; }
        internal Object data { get; set; }
        internal bool IsLoaded { get; set; }
        internal int Order { get; set; }

        internal Asset(string group, string key, string path, Type type, int order)
        {
            Group = group;
            Key = key;
            Path = path;
            Type = type;
            Order = order;
        }
    }

    class AssetGroup
    {
        internal string Key { get; set; }
        internal Dictionary<string, Asset> Assets { get; set; }
        internal bool IsLoaded
        {
            get 
            {
                if (Assets.Values.Count == 0)
                {
                    return false;
                }

                return Assets.Values.Any(a => !a.IsLoaded) == false;
            }
        }
        internal bool IsLoading { get; set; }
        internal int Order { get; set; }

        internal AssetGroup(string key, int order)
        {
            Key = key;
            // Assets are keyed by string; BackgroundContentManager.Load keeps the first asset
            // registered under a key.
            Assets = new Dictionary<string, Asset>();
            Order = order;
        }
    }
}
