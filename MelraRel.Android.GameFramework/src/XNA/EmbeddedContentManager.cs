/*
 * Loads assets and strings from embedded resources. The constructor picks a resource set by
 * culture, and compiled assets go through XNA's ResourceContentManager. Raw image bytes are
 * decoded into textures and cached by asset name. UnLoad releases the content manager's assets and
 * empties the cache.
 */
using System.IO;
using System.Resources;
using System.Globalization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.XNA
{
	public class EmbeddedContentManager
	{
		private ResourceContentManager content;
		private ResourceManager resources;
		private Game context;
		private Dictionary<string, Texture2D> cache;

		public EmbeddedContentManager(Game context) : this(context, new CultureInfo("en-US")) {
		}

		public EmbeddedContentManager(Game context, CultureInfo culture)
		{
			this.context = context;

			// Any culture other than en-US tries Resource_zh_CN. An exception from that access is
			// swallowed and leaves resources null, so the default set below is used.
			if (culture.Name != "en-US") {
				try {
					resources = Resource_zh_CN.ResourceManager;
				} catch {
				}
			}
			if (resources == null) {
				resources = Resource.ResourceManager;
			}

			// Compiled assets and raw resources both read from the same resource set chosen above.
			content = new ResourceContentManager(context.Services, resources);
			cache = new Dictionary<string, Texture2D>();
		}

		public EmbeddedContentManager(Game context, ResourceManager resources)
		{
			this.context = context;
			this.resources = resources;

			content = new ResourceContentManager(context.Services, resources);
			cache = new Dictionary<string, Texture2D>();
		}

		public T Load<T>(string assetName)
		{
			return content.Load<T>(assetName);
		}

		public string GetString(string name)
		{
			return resources.GetString(name);
		}

		public string GetString(string name, CultureInfo culture)
		{
			return resources.GetString(name, culture);
		}

		public Texture2D LoadTexture2D(string assetName, bool notCompiled)
		{
			if (notCompiled)
			{
				if (!cache.ContainsKey(assetName))
				{
					// The resource object is read as a byte array and decoded once per name; later
					// calls return the cached texture.
					cache[assetName] = context.GraphicsDevice.LoadTextureStream(new MemoryStream((byte[])this.resources.GetObject(assetName)));
				}

				return cache[assetName];
			}

			// Compiled assets go through ResourceContentManager, which keeps its own cache.
			return this.Load<Texture2D>(assetName);
		}

		public void UnLoad()
		{
			this.content.Unload();
			// After clearing, the next raw texture request decodes the bytes again.
			this.cache.Clear();
		}
	}
}
