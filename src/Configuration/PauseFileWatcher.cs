/*
 * Pauses a FileWatcher for the lifetime of this object, usually a using block, and lets it
 * continue on disposal. The constructor pauses, Dispose or the finalizer calls Continue once, and
 * a null watcher is tolerated.
 */
using MelsaRa.Defrag.Launcher.WinApp.Configuration;
using System;
using System.Configuration;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    public class PauseFileWatcher : IDisposable
    {
        #region Private member

        private readonly FileWatcher Watcher;

        private bool disposed = false;

        #endregion

        #region Construction / Destruction

        public PauseFileWatcher(FileWatcher watcher)
        {
            Watcher = watcher;

            if (Watcher != null)
            {
                Watcher.Pause();
            }
        }

        ~PauseFileWatcher()
        {
            Dispose(false);
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes Continue run only once, however often Dispose is called.
            if (this.disposed)
                return;

            if (Watcher != null)
            {
                Watcher.Continue();
            }

            disposed = true;
        }
    }
}
