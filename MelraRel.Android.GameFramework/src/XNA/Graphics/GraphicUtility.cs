/*
 * Loads images into textures and converts their pixels to premultiplied alpha. The path overload
 * opens a stream, from the app package for relative paths or from isolated storage for rooted
 * ones, passes it to the stream overload, and closes it afterwards. The byte-array overload wraps
 * the bytes in a memory stream and repeats the conversion while holding a monitor on a static
 * string, so byte-array loads run one at a time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Media;
namespace MelraRel.Android.GameFramework.XNA.Graphics
{
	public class GraphicUtility
	{
        /// <summary>
        /// Lock object for the byte-array overload, shared by every call because it is static.
        /// </summary>
        private static string MonitorOBJ = "AEGameGraphicUtilityControl";

		/// <summary>
		/// Relative paths open from the app package through TitleContainer; rooted paths open from
		/// the application's isolated storage.
		/// </summary>
		public static Texture2D LoadTextureStream (GraphicsDevice graphics, string path)
		{
            Texture2D texture2D = null;

			// For example, "Textures/a.png" is relative and goes to TitleContainer, while
			// "/data/a.png" is rooted and opens from isolated storage.
			if (!System.IO.Path.IsPathRooted (path)) {
				using (var stream = TitleContainer.OpenStream (path)) {
					texture2D = LoadTextureStream (graphics, stream);
				}
			} else {
				// The nested usings close the file stream before the store is disposed.
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication ()) {
					using (var stream = new IsolatedStorageFileStream(path,FileMode.Open,store))
					{
						texture2D = LoadTextureStream (graphics, stream);
					}
				}
			}
			
			return texture2D;
		}

        /// <summary>
        /// Decodes an image and rewrites every pixel as premultiplied colour so it blends correctly
        /// with premultiplied alpha.
        /// </summary>
        public static Texture2D LoadTextureStream(GraphicsDevice graphics, Stream stream)
        {
            Texture2D texture2D = null;

		    try {
                texture2D = Texture2D.FromStream(graphics, stream);
				// One entry per pixel: a 4x2 texture needs 8 colours for GetData.
				Color[] data = new Color[texture2D.Width * texture2D.Height];
				texture2D.GetData<Color> (data);
				for (var i = 0; i < data.Length; i++) {
					// Each channel is scaled by alpha/255: (200,100,50,128) becomes about
					// (100,50,25,128).
					data [i] = Color.FromNonPremultiplied (data[i].R, data[i].G, data[i].B, data[i].A);
				}
				texture2D.SetData<Color> (data);
			}
			catch(Exception)
			{
			}

            return texture2D;
        }

        /// <summary>
        /// Same conversion as the stream overload, but failures are rethrown to the caller.
        /// </summary>
        public static Texture2D LoadTextureStream(GraphicsDevice graphics, byte[] data)
        {
            Texture2D texture2D = null;

            // Entered before the try, so the finally block exits only a monitor this call holds.
            System.Threading.Monitor.Enter(MonitorOBJ);
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    texture2D = Texture2D.FromStream(graphics, stream);
                    Color[] colors = new Color[texture2D.Width * texture2D.Height];
                    texture2D.GetData<Color>(colors);
                    for (var i = 0; i < colors.Length; i++)
                    {
                        colors[i] = Color.FromNonPremultiplied(colors[i].R, colors[i].G, colors[i].B, colors[i].A);
                    }
                    texture2D.SetData<Color>(colors);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The lock is released whether decoding succeeds or throws.
                System.Threading.Monitor.Exit(MonitorOBJ);
            }

            return texture2D;
        }
	}
}
