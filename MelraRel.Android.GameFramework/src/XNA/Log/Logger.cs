/*
 * Appends timestamped text lines to log files in isolated storage, and reads or deletes those
 * files. Info writes only while Debug is set, while Warning and Error always write. All writing
 * goes through Write, which checks free space, appends to the last name in the shared logFiles
 * list, and rotates to a new file once the current one is large enough. logFiles starts empty and
 * is filled from the directory by whichever method needs it first, so its last entry is the file
 * that ReadLast reads and Write appends to.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Text;

namespace MelraRel.Android.GameFramework.XNA.Log
{
    /// <summary>
    /// Provides a simple file logger
    /// </summary>
    public static class Logger
    {
        #region Member Properties

        private const string ROOT_DIRECTORY = "__AEData";

        /// <summary>
        /// Minimum free space, 524,288 bytes. Once a check finds less, notEnoughSpace stays set for
        /// the rest of the process and every later write is dropped.
        /// </summary>
        private const long requiredSpace = (512 * 1024);
        /// <summary>
        /// Rotation threshold of 262,144 bytes, compared with the file length after each append.
        /// </summary>
        private const long singleLogFileSize = (64 * 1024) * 4;        

        private static bool notEnoughSpace = false;
        private static string currentLogFileName = null;
        private static long currentLogFileSize = 0;

        /// <summary>
        /// Cached file names within the directory; the cache is refilled from storage only when it
        /// is empty.
        /// </summary>
        private static List<string> logFiles = new List<string>();

        /// <summary>
        /// Gets or sets value indicating whether logger works in debugging mode.
        /// </summary>
        public static bool Debug
        {
            get;
            set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Write info log; only while Debug is set.
        /// </summary>
        /// <param name="module">Logger call module name</param>
        /// <param name="message">Log content</param>
        public static void Info(string module, string message)
        {
            if (Logger.Debug)
            {
                Write(LogLevel.Info.ToString(), module, message);
            }
        }

        /// <summary>
        /// Write warning log.
        /// </summary>
        /// <param name="module">Logger call module name</param>
        /// <param name="message">Log content</param>
        public static void Warning(string module, string message)
        {
            Write(LogLevel.Warning.ToString(), module, message);
        }

        /// <summary>
        /// Write error log.
        /// </summary>
        /// <param name="module">Logger call module name</param>
        /// <param name="message">Log content</param>
        public static void Error(string module, string message)
        {
            Write(LogLevel.Error.ToString(), module, message);
        }

        /// <summary>
        /// Read last log file.
        /// </summary>
        /// <returns></returns>
        public static string ReadLast()
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoStore.DirectoryExists(ROOT_DIRECTORY))
                    return "";

                if (logFiles.Count == 0)
                {
                    // Only .log files directly inside the directory count, here and in every other
                    // method.
                    logFiles.AddRange(isoStore.GetFileNames(Path.Combine(ROOT_DIRECTORY, "*.log")));

                    if (logFiles.Count == 0)
                        return "";
                }

                // Only the last cached file is read, as one string; older files are ignored.
                using (var fileStream = isoStore.OpenFile(Path.Combine(ROOT_DIRECTORY, logFiles.Last()), FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(fileStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Read last log file.
        /// </summary>
        /// <returns></returns>
        public static string ReadLast(LogLevel filter)
        {            
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoStore.DirectoryExists(ROOT_DIRECTORY))
                    return "";

                if (logFiles.Count == 0)
                {
                    logFiles.AddRange(isoStore.GetFileNames(Path.Combine(ROOT_DIRECTORY, "*.log")));

                    if (logFiles.Count == 0)
                        return "";
                }

                StringBuilder sb = new StringBuilder();

                // Each written line starts with "[" and the level name, so Warning matches lines
                // beginning "[Warning". Continuation lines of a multi-line message do not match
                // and are left out.
                string filterStr = "[" + filter.ToString();

                using (var fileStream = isoStore.OpenFile(Path.Combine(ROOT_DIRECTORY, logFiles.Last()), FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(fileStream))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (line.StartsWith(filterStr))
                        {
                            sb.AppendLine(line);
                        }
                    }
                }
                
                return sb.ToString();
            }
        }

        /// <summary>
        /// Clear all log files.
        /// </summary>
        public static void Clear()
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoStore.DirectoryExists(ROOT_DIRECTORY))
                    return;

                if (logFiles.Count == 0)
                {
                    logFiles.AddRange(isoStore.GetFileNames(Path.Combine(ROOT_DIRECTORY, "*.log")));

                    if (logFiles.Count == 0)
                        return;
                }

                // Deletes from the end so RemoveAt never shifts an entry still to be visited; the
                // cache ends up empty.
                for (int i = logFiles.Count - 1; i >= 0; i--)
                {
                    isoStore.DeleteFile(Path.Combine(ROOT_DIRECTORY, logFiles[i]));
                    logFiles.RemoveAt(i);
                }
            }
        }

        private static void Write(string logLevel, string module, string message)
        {            
            // Produces "[level module timestamp.mmm] message", with the timestamp in the invariant
            // culture and the milliseconds zero-padded, so 7 ms is written as .007.
            var line = string.Format("[{0} {1} {2}.{3:000}] {4}",
                logLevel, module,
                DateTime.Now.ToString(CultureInfo.InvariantCulture),
                DateTime.Now.Millisecond,
                message);

            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!notEnoughSpace)
                {
                    if (isoStore.AvailableFreeSpace < requiredSpace)
                    {
                        notEnoughSpace = true;
                        return;
                    }
                    
                    if (!isoStore.DirectoryExists(ROOT_DIRECTORY))
                        isoStore.CreateDirectory(ROOT_DIRECTORY);

                    if (logFiles.Count == 0)
                    {
                        logFiles.AddRange(isoStore.GetFileNames(Path.Combine(ROOT_DIRECTORY, "*.log")));

                        // An empty directory gets a fresh name; the file itself is created by the
                        // Append open below.
                        if (logFiles.Count == 0)
                            logFiles.Add(NewLogFile());
                    }

                    using (var fileStream = isoStore.OpenFile(Path.Combine(ROOT_DIRECTORY, logFiles.Last()), FileMode.Append, FileAccess.Write))
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine(line);
                        writer.Flush();
                        // Length after the flush, which is the file size including this line.
                        currentLogFileSize = fileStream.Length;
                    }

                    // Rotation deletes every file except the current one and appends a new name,
                    // so right after it the cache holds two entries: the full file and a new one
                    // not yet created. The next rotation then deletes the full one. For example, a
                    // write that brings the file to 262,200 bytes triggers rotation, and the next
                    // line goes to the new file.
                    if (currentLogFileSize >= singleLogFileSize)
                    {
                        if (logFiles.Count > 1)
                            for (int i = logFiles.Count - 2; i >= 0; i--)
                            {
                                isoStore.DeleteFile(Path.Combine(ROOT_DIRECTORY, logFiles.ElementAt(i)));
                                logFiles.RemoveAt(i);
                            }

                        logFiles.Add(NewLogFile());
                    }
                }
            }            
        }

        private static string NewLogFile()
        {
            // The name is the current file time followed by a random number from 100 to 998, since
            // the upper bound of Next is exclusive.
            return string.Format("{0}{1}.log", DateTime.Now.ToFileTime(), RandomManager.Current.Next(100, 999));
        }
        #endregion
    }
}
