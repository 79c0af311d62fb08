/*
 * Watches one directory and file filter with a FileSystemWatcher and turns its change, create and
 * delete events into a parameterless callback, timed by the chosen mode. Init stores path, filter,
 * mode and timings and then calls Start, which builds a new watcher from those fields and switches
 * events on. Pause and Continue only toggle event raising and the Paused flag on the current
 * watcher, while Stop disposes it and sets it to null. OnFileChanged picks the mode: call at once,
 * call once the file can be opened exclusively, call after a delay and then ignore events for a
 * while, or call once events have stopped for a given time. The callback may run on the watcher's
 * event thread or on a background thread started here.
 */
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    public class FileWatcher
    {
        #region Enum

        public enum FileWatcherType
        {
            Simple,
            WaitForFileToBecomeUnlocked,
            WaitTimeForNextChange,
            /// <summary>
            /// Handled exactly like WaitTimeForNextChange; both modes sleep for DelayInMilliseconds
            /// when it is above zero, so the difference comes only from the delay passed to Init.
            /// </summary>
            WaitTimeForNextChangeWithDelay,
            WaitTimeForNoChangesAnymore,
        }

        #endregion

        #region Private members

        private string Path = ""; 
        private string File = "";

        private FileSystemWatcher watcher;

        private Action FileHasChanged_Callback;

        /// <summary>
        /// Shared by event threads and the polling thread in WaitTimeForNoChangesAnymore mode;
        /// while it runs, a quiet-period wait is already pending.
        /// </summary>
        readonly Stopwatch StopWatch = new Stopwatch();

        /// <summary>
        /// In the WaitTimeForNextChange modes this is the time events stay switched off after the
        /// callback; in WaitTimeForNoChangesAnymore mode it is the quiet period before the
        /// callback.
        /// </summary>
        private int TimeInMilliseconds;       // wait time until callback is called
        private int DelayInMilliseconds;      // delay a bit - needed for example if process is writing and making a copy

        private FileWatcherType FWType;

        /// <summary>
        /// Read by the background thread of WaitForNextChange_Callback, so a Pause during its wait
        /// keeps events off.
        /// </summary>
        private bool Paused;

        /// <summary>
        /// With the 500 ms sleep between checks, a locked file is given up on after about 5
        /// seconds.
        /// </summary>
        private const int MAXRETRYCOUNT = 10;

        #endregion

        /// <summary>
        /// Example: mode WaitTimeForNextChangeWithDelay with 1000 and 200 waits 200 ms after an
        /// event, calls back, then ignores events for another 1000 ms.
        /// </summary>
        public void Init(string path, string file, Action callback, FileWatcherType type = FileWatcherType.Simple,
                                    int timeInMilliseconds = 0,
                                    int delayInMilliseconds = 0)
        {
            Path = path;
            File = file;

            FWType = type;

            TimeInMilliseconds = timeInMilliseconds;
            DelayInMilliseconds = delayInMilliseconds;

            SetCallback(callback);

            Start();
        }

        public void SetCallback(Action callback)
        {
            FileHasChanged_Callback = callback;
        }

        public void Start()
        {
            // Each Start builds a new watcher from the current Path and File, whereas Continue
            // reuses the existing one.
            CreateFileWatcher(Path, File);

            if (watcher != null)
            {
                Paused = false;
                watcher.EnableRaisingEvents = true;
            }
        }

        public void Pause()
        {
            if (watcher != null)
            {
                Paused = true;
                watcher.EnableRaisingEvents = false;
            }
        }

        public void Continue()
        {
            if (watcher != null)
            {
                Paused = false;
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// After Stop, Pause and Continue do nothing until Start is called again, and a pending
        /// WaitForNextChange thread sees null and does not switch events back on.
        /// </summary>
        public void Stop()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }

            watcher = null;
        }

        #region Functions

        private void CreateFileWatcher(string path, string file)
        {
            // Create a new FileSystemWatcher and set its properties.
            watcher = new FileSystemWatcher
            {
                Path = path,
                Filter = file,
                NotifyFilter = NotifyFilters.LastWrite,
            };

            // Add event handlers.
            watcher.Changed += OnFileChanged;
            // All three event kinds go through the same dispatch in OnFileChanged.
            watcher.Created += OnFileChanged;
            watcher.Deleted += OnFileChanged;
        }

        bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None fails with an IOException while any other handle is open; a
                // missing file raises FileNotFoundException, also an IOException, so a deleted
                // file counts as locked too.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        bool WaitForFileToBecomeUnlocked(string fullPath)
        {
            int retry = 0;

            FileInfo fileInfo = new FileInfo(fullPath);

            // Example: a file locked for 1.2 s fails the checks at 0, 0.5 and 1.0 s, so retry is
            // 3, then passes at 1.5 s; the call logs 3 retries and returns true.
            while (IsFileLocked(fileInfo) && (retry < MAXRETRYCOUNT))
            {
                retry++;

                Internals.Log?.Debug("File: {0} is locked...retry {1} of {2}", fullPath, retry, MAXRETRYCOUNT);

                Thread.Sleep(500);
            }

            // Catches a file freed during the final sleep, after the loop stopped on the retry
            // limit.
            if (IsFileLocked(fileInfo))   // one last time
            {
                Internals.Log?.Debug("File: {0} is locked...max retries reached...giving up.", fullPath);

                return false;
            }

            if (retry > 0)
                Internals.Log?.Debug("File: {0} was locked and became available after {1} retries", fullPath, retry);

            return true;
        }


        /// <summary>
        /// Runs on a thread-pool thread. In Simple and WaitForFileToBecomeUnlocked mode the
        /// callback therefore also runs off the UI thread.
        /// </summary>
        private void OnFileChanged(object source, FileSystemEventArgs e)
        {
            Internals.Log?.Debug("File: {0} {1}", e.FullPath, e.ChangeType);

            // The mode is read per event, so every event of one watcher follows the same path.
            if (FWType == FileWatcherType.WaitTimeForNoChangesAnymore)
            {
                WaitForNoChanges_Callback(e.FullPath);

                return;
            }
            else if ((FWType == FileWatcherType.WaitTimeForNextChange) || (FWType == FileWatcherType.WaitTimeForNextChangeWithDelay))
            {
                WaitForNextChange_Callback(e.FullPath);

                return;
            }
            else if (FWType == FileWatcherType.WaitForFileToBecomeUnlocked)
            {
                if (WaitForFileToBecomeUnlocked(e.FullPath))
                    DoCallback(e.FullPath);

                return;
            }

            DoCallback(e.FullPath);
        }

        private void WaitForNoChanges_Callback(string fullPath)
        {
            if (StopWatch.IsRunning)
            {
                // Each event during a pending wait restarts the quiet period instead of starting a
                // second thread.
                StopWatch.Restart();

                return;
            }

            StopWatch.Start();

            new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;

                // Example: with 500 ms and events at 0, 300 and 600 ms, the callback comes about
                // 1100 ms after the first event, up to 100 ms late because of the polling step.
                while (StopWatch.ElapsedMilliseconds < TimeInMilliseconds)
                {
                    Internals.Log?.Debug("WaitForNoChanges_Callback: {0} ms", StopWatch.ElapsedMilliseconds);

                    Thread.Sleep(100);
                }

                // Reset stops the stopwatch before the callback, so an event raised during the
                // callback starts a new cycle.
                StopWatch.Reset();

                Internals.Log?.Debug("WaitForNoChanges_Callback: DoCallback()");

                DoCallback(fullPath);
            }).Start();
        }

        private void WaitForNextChange_Callback(string fullPath)
        {
            // disable watching and wait time after callback:
            if (watcher != null)
            {
                // Events stay off through the delay, the callback and the wait time, so changes in
                // that span are dropped rather than queued; with no watcher nothing is called.
                watcher.EnableRaisingEvents = false;

                new Thread(() =>
                {
                    Thread.CurrentThread.IsBackground = true;

                    if (DelayInMilliseconds > 0)
                    {
                        Thread.Sleep(DelayInMilliseconds);
                    }

                    DoCallback(fullPath);

                    if (TimeInMilliseconds > 0)
                    { 
                        Thread.Sleep(TimeInMilliseconds);
                    }

                    // Stop may have dropped the watcher and Pause may hold it off meanwhile.
                    if (watcher != null && !Paused)
                    {
                        watcher.EnableRaisingEvents = true;
                    }

                }).Start();
            }
        }

        /// <summary>
        /// Nothing happens when no callback was set.
        /// </summary>
        private void DoCallback(string fullPath)
        {
            // make callback - if set
            FileHasChanged_Callback?.Invoke();
        }

        #endregion
    }
}
