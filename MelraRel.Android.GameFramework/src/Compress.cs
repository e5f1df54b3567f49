/*
 * Extracts a zip archive, read from a path, a byte array or a stream, into a folder under
 * /mnt/sdcard/ using the Android Java zip classes. Every overload ends in the stream overload. A
 * rooted path is opened from isolated storage and a relative one from the title container. The
 * stream overload passes the stream through the shared StateManager under a fixed key, then walks
 * the entries in order, making folders for names ending in '/' and copying file entries in
 * 4096-byte chunks. Entries whose canonical path falls outside the destination folder are skipped.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// 解压缩相关操作。
    /// </summary>
    public static class Compress
    {
        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipFilePath">zip文件路径</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        public static void Unzip(string zipFilePath, string destinationPath)
        {
            Unzip(zipFilePath, destinationPath, null);
        }

        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipFilePath">zip文件路径</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        /// <param name="password">解压密码</param>
        public static void Unzip(string zipFilePath, string destinationPath, string password)
        {
            // Rooted paths are read from the application's isolated store, and all others from the
            // packaged title content.
            if (Path.IsPathRooted(zipFilePath))
            {
                using (IsolatedStorageFile isolationStorage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(zipFilePath, FileMode.Open, isolationStorage))
                {
                    Unzip(fileStream, destinationPath, password);
                }
            }
            else
            {
                using (Stream fileStream = TitleContainer.OpenStream(zipFilePath))
                {
                    Unzip(fileStream, destinationPath, password);
                }
            }
        }

        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipData">zip数据</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        public static void Unzip(byte[] zipData, string destinationPath)
        {
            Unzip(zipData, destinationPath, null);
        }

        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipData">zip数据</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        /// <param name="password">解压密码</param>
        public static void Unzip(byte[] zipData, string destinationPath, string password)
        {
            // The bytes are copied into a MemoryStream and rewound, because reading starts at the
            // current position.
            using (MemoryStream fileStream = new MemoryStream())
            {
                fileStream.Write(zipData, 0, zipData.Length);
                fileStream.Position = 0;
                Unzip(fileStream, destinationPath, password);
            }
        }

        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipFileStream">压缩文件流</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        public static void Unzip(Stream zipFileStream, string destinationPath)
        {
            Unzip(zipFileStream, destinationPath, null);
        }

        /// <summary>
        /// 解压缩。
        /// </summary>
        /// <param name="zipFileStream">压缩文件流</param>
        /// <param name="destinationPath">目标路径（解压缩到哪个文件夹下）</param>
        /// <param name="password">解压密码</param>
        public static void Unzip(Stream zipFileStream, string destinationPath, string password)
        {
            // The stream is stored under a fixed key, the shared state saved, and the value read
            // back. Whatever Get returns for this key is the stream the entries are read from.
            StateManager.Shared.Set<Stream>("tmpZipFileStream", zipFileStream);
            StateManager.Shared.Save();
            zipFileStream = StateManager.Shared.Get<Stream>("tmpZipFileStream");

            int size = 4096;
            // Base folder for the containment check. Entry paths below are built from the same
            // prefix.
            Java.IO.File baseDirectory = new Java.IO.File("/mnt/sdcard/" + destinationPath);
            Java.Util.Zip.ZipInputStream localZipInputStream = new Java.Util.Zip.ZipInputStream(zipFileStream);
            Java.Util.Zip.ZipEntry localZipEntry;
            while ((localZipEntry = localZipInputStream.NextEntry) != null)
            {
                byte[] arrayOfByte = new byte[size];
                string str = localZipEntry.Name;
                // The doubled slash is collapsed by CanonicalPath before the check. For example,
                // an entry "../x" with destination "d" resolves to /mnt/sdcard/x, which is outside
                // /mnt/sdcard/d, so it is skipped.
                Java.IO.File localFile = new Java.IO.File("/mnt/sdcard/" + destinationPath + "//" + str);
                if (!IsInsideDirectory(baseDirectory, localFile))
                {
                    continue;
                }
                // Folder entries end in '/'. A file entry gets no Mkdirs, so its parent folder
                // must already exist from an earlier entry.
                if (str.EndsWith("/"))
                {
                    if (!localFile.Exists())
                        localFile.Mkdirs();
                }
                else
                {
                    Java.IO.OutputStream localOutputStream = new Java.IO.FileOutputStream(localFile);
                    int i;
                    // Read returns -1 at the end of the current entry rather than the whole
                    // archive, so each file receives only its own bytes.
                    while ((i = localZipInputStream.Read(arrayOfByte, 0, size)) != -1)
                    {
                        localOutputStream.Write(arrayOfByte, 0, i);
                    }
                    localOutputStream.Close();
                }
            }
        }

        /// <summary>
        /// Compares canonical paths, so '..' segments are resolved first. The separator is appended
        /// so that base /mnt/sdcard/data does not match a sibling such as /mnt/sdcard/data2/a.
        /// </summary>
        private static bool IsInsideDirectory(Java.IO.File baseDirectory, Java.IO.File file)
        {
            string basePath = baseDirectory.CanonicalPath;
            string filePath = file.CanonicalPath;
            // The base folder itself counts as inside.
            if (filePath == basePath)
            {
                return true;
            }
            if (!basePath.EndsWith(Java.IO.File.Separator))
            {
                basePath += Java.IO.File.Separator;
            }
            return filePath.StartsWith(basePath, StringComparison.Ordinal);
        }
    }
}
