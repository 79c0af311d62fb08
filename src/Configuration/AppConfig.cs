using System;
using System.IO;

using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    /// <summary>
    /// Joins the launcher's settings file, the watcher on it and the log. Init is called once at
    /// startup; until then Settings holds the defaults.
    /// </summary>
    public static class AppConfig
    {
        #region Public members

        public const string SingleInstanceGuid = "{6F1C2B7E-3D5A-4E8B-9C21-0A7D4B5E8F36}";

        public static Settings Settings = new Settings();

        #endregion

        #region Private members

        private static string SettingsFilename;

        private static FileWatcher Watcher;

        // wait time without further changes before another program's write is read
        private const int WATCHERWAITTIME = 500;

        #endregion

        /// <summary>
        /// A null filename means Globals.ConfigFilename in the launcher's folder under the user's
        /// application data, which is created here. The log is written to the same folder. A
        /// missing or unreadable settings file keeps the defaults; false means the folder or the log
        /// could not be made.
        /// </summary>
        public static bool Init(string filename, bool watchSettingsFile)
        {
            try
            {
                if (filename == null)
                {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                    Globals.FolderCompanyName, Globals.FolderApplicationName);
                    Directory.CreateDirectory(folder);

                    filename = Path.Combine(folder, Globals.ConfigFilename);
                }

                SettingsFilename = filename;

                Settings.Load(SettingsFilename, ref Settings);

                if (Settings.AppLogEnabled)
                {
                    var log = new Log();
                    log.Initialize(Path.Combine(Path.GetDirectoryName(SettingsFilename), Globals.LogFilename));

                    Internals.Log = log;
                }

                if (watchSettingsFile)
                {
                    Watcher = new FileWatcher();
                    Watcher.Init(Path.GetDirectoryName(SettingsFilename), Path.GetFileName(SettingsFilename), SettingsFileChanged,
                                    FileWatcher.FileWatcherType.WaitTimeForNoChangesAnymore, WATCHERWAITTIME);
                }

                return true;
            }
            catch (Exception ex)
            {
                Internals.Log?.Error(ex);

                return false;
            }
        }

        public static void Save()
        {
            using (new PauseFileWatcher(Watcher))
            {
                Settings.Save();
            }
        }

        #region Functions

        private static void SettingsFileChanged()
        {
            Settings.Load(SettingsFilename, ref Settings);
        }

        #endregion
    }
}
