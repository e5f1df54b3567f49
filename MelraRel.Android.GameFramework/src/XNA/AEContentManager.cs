/*
 * Extends ContentManager so that asset names with a non-.xnb extension load as Texture2D straight
 * from the image file, cached by name and disposed with the manager, while other loads go through
 * the base pipeline. OpenStream reads rooted names from isolated storage, adding .xnb when there
 * is no extension, and reads relative names that have an extension from the title container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.XNA
{
	public class AEContentManager : ContentManager
	{
		public AEContentManager(IServiceProvider serviceProvider) : this(serviceProvider, String.Empty)
		{
		}

		public AEContentManager(IServiceProvider serviceProvider, string rootDirectory)
			: base(serviceProvider, rootDirectory)
		{
			loadedAssets = new Dictionary<String, Object>();
			disposableAssets = new List<IDisposable>();
		}

		/// <summary>
		/// Cached textures are disposed only when disposing is true, but both collections are set
		/// to null either way, which makes later Load calls throw ObjectDisposedException.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			lock (loadLocker)
			{
				try
				{
					if (disposing)
					{
						if (disposableAssets != null)
						{
							foreach (IDisposable asset in disposableAssets)
								asset.Dispose();
							disposableAssets.Clear();
						}
						if (loadedAssets != null)
							loadedAssets.Clear();
					}
				}
				finally
				{
					loadedAssets = null;
					disposableAssets = null;
				}
				base.Dispose(disposing);
			}
		}

		private Object loadLocker = new Object();
		private Dictionary<String, Object> loadedAssets;
		private List<IDisposable> disposableAssets;

		public override T Load<T>(String assetName)
		{
			lock (loadLocker)
			{
				if (loadedAssets == null)
					throw new ObjectDisposedException(this.ToString());

				if (String.IsNullOrEmpty(assetName))
					throw new ArgumentNullException("assetName");

				// load resource from content stream

				if (Path.HasExtension(assetName) && Path.GetExtension(assetName).ToLower() != ".xnb")
				{
					// Only Texture2D is decoded directly, and other types with a raw extension
					// fall back to base.Load; the cache key is the exact name, so "a.png" and
					// "A.png" load separately.
					if (typeof(T) == typeof(Texture2D))
					{
						// check for asset in cache

						if (loadedAssets.ContainsKey(assetName))
							return (T)loadedAssets[assetName];

						Object asset = null;

						// The stream is closed once the texture is built; the graphics device
						// comes from the service provider.
						using (Stream stream = OpenStream(assetName))
							asset = GraphicUtility.LoadTextureStream((ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService).GraphicsDevice, stream);

						// save a reference to the asset

						loadedAssets[assetName] = asset;

						// check if IDisposable and store accordingly

						var disposableAsset = asset as IDisposable;

						if (disposableAsset != null)
						{
							if (!(disposableAssets.Contains(disposableAsset)))
								disposableAssets.Add(disposableAsset);
						}

						return (T)asset;
					}

					return base.Load<T>(assetName);
				}

				return base.Load<T>(assetName);
			}

		}

		protected override Stream OpenStream(string assetName)
		{

			if (Path.IsPathRooted(assetName))
			{
				// A rooted name without an extension gets .xnb, so "/save/level1" opens
				// "/save/level1.xnb" in the user store.
				if (!Path.HasExtension(assetName))
				{
					using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
						return new IsolatedStorageFileStream(Path.ChangeExtension(assetName, "xnb"), FileMode.Open, storage);
				}
				else
				{
					using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
						return new IsolatedStorageFileStream(assetName, FileMode.Open, storage);
				}
			}
			else
			{
				// Names without an extension follow the base pipeline; names with one are opened
				// raw from the title container, relative to RootDirectory.
				if (!Path.HasExtension(assetName))
					return base.OpenStream(assetName);
				else
					return Microsoft.Xna.Framework.TitleContainer.OpenStream(Path.Combine(this.RootDirectory, assetName));
			}

		}
	}

}
