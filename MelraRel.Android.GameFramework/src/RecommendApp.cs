using System;
using System.Runtime.Serialization;
using Android.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// One entry of the recommend list. Id is the app's package name; only the DataMember fields
    /// come from the JSON, the rest is filled by RecommendGameManager.
    /// </summary>
    [DataContract]
    public class RecommendApp
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string IconUrl { get; set; }

        [DataMember]
        public string Icon346x200Url { get; set; }

        /// <summary>
        /// Chance in percent of being picked; zero is picked only when no weight draws.
        /// </summary>
        [DataMember]
        public int Weight { get; set; }

        public string AppId { get; set; }

        public Texture2D IconTexture { get; set; }

        public Texture2D Icon346x200Texture { get; set; }

        public bool Cached { get; set; }

        /// <summary>
        /// Opens the app's store page.
        /// </summary>
        public void AppDownload(object sender, EventArgs e)
        {
            Intent intent = Intent.ParseUri("market://details?id=" + Id, IntentUriType.None);
            Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
        }
    }
}
