// Stand-in for the Java API that Xamarin.Android binds (Java.Lang, Java.IO, Java.Util.Zip): the called members,
// doing the real work through System.IO and System.IO.Compression. Android's external storage root
// "/mnt/sdcard" maps to the folder in ANDROID_SDCARD, or to "sdcard" in the user's local data folder.
using System;
using System.IO;
using System.IO.Compression;

namespace Java.Lang
{
    public class Object { }
}

namespace Java.IO
{
    public class File
    {
        public static readonly string Separator = "/";
        const string SdCard = "/mnt/sdcard";
        readonly string path;

        public File(string path)
        {
            path = path.Replace("//", "/");
            if (path.StartsWith(SdCard, StringComparison.Ordinal))
                path = Path.Combine(SdCardRoot, path.Substring(SdCard.Length).TrimStart('/'));
            this.path = path;
        }

        public static string SdCardRoot =>
            Environment.GetEnvironmentVariable("ANDROID_SDCARD")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sdcard");

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool Mkdirs() { if (Directory.Exists(path)) return false; Directory.CreateDirectory(path); return true; }
        public string CanonicalPath => Path.GetFullPath(path).TrimEnd('/');
        public string AbsolutePath => path;
    }

    public class OutputStream
    {
        protected Stream stream;
        public void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public void Close() => stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) { stream = System.IO.File.Create(file.AbsolutePath); }
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry
    {
        internal ZipArchiveEntry Entry;
        public string Name => Entry.FullName;
    }

    /// <summary>Reads a zip entry by entry: NextEntry moves on, Read returns -1 at the end of the current entry.</summary>
    public class ZipInputStream
    {
        readonly ZipArchive archive;
        int index = -1;
        Stream current;

        public ZipInputStream(Stream stream) { archive = new ZipArchive(stream, ZipArchiveMode.Read, true); }

        public ZipEntry NextEntry
        {
            get
            {
                current?.Dispose();
                current = null;
                if (++index >= archive.Entries.Count) return null;
                return new ZipEntry { Entry = archive.Entries[index] };
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (index < 0 || index >= archive.Entries.Count) return -1;
            current ??= archive.Entries[index].Open();
            int n = current.Read(buffer, offset, count);
            return n == 0 ? -1 : n;
        }
    }
}
