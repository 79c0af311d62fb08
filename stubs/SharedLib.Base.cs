// Stand-in for the company's shared base library (MelsaRa.Shared.Lib.Base.*), which is not part
// of this project and is served by no registry. Only the members the launcher calls, written from
// its callers. SingleInstance.IsFirstInstanceOfApplication(global): true takes the mutex machine
// wide (all user sessions), false only within the current session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace MelsaRa.Shared.Lib.Base.Logging
{
    public static class Internals
    {
        /// <summary>
        /// The launcher's log; null until AppConfig.Init sets it.
        /// </summary>
        public static MelsaRa.Defrag.Launcher.WinApp.Configuration.Log Log;
    }
}

namespace MelsaRa.Shared.Lib.Base.FileEx
{
    public static class LockedFile
    {
        private const int MAXRETRYCOUNT = 10;

        /// <summary>
        /// Waits up to about half a second until the file exists and can be opened for reading.
        /// </summary>
        public static bool WaitForFileToRead(string filename)
        {
            for (int retry = 0; ; retry++)
            {
                try
                {
                    using (new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    if (retry == MAXRETRYCOUNT)
                        return false;
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Creates or truncates the file, opened without sharing.
        /// </summary>
        public static StreamWriter CreateTextFile(string filename)
        {
            return new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None));
        }
    }
}

namespace MelsaRa.Shared.Lib.Base.Tools
{
    public class SingleInstance
    {
        private readonly string Guid;
        private Mutex Mutex;

        public SingleInstance(string guid)
        {
            Guid = guid;
        }

        public bool IsFirstInstanceOfApplication(bool global)
        {
            Mutex = new Mutex(true, (global ? "Global\\" : "Local\\") + Guid, out bool createdNew);
            if (!createdNew)
            {
                Mutex.Dispose();
                Mutex = null;
            }
            return createdNew;
        }

        public void DeInitialize()
        {
            Mutex?.ReleaseMutex();
            Mutex?.Dispose();
            Mutex = null;
        }
    }
}

namespace MelsaRa.Shared.Lib.Base.Settings
{
    public class SettingsBase
    {
        /// <summary>
        /// "de" gives "de-DE".
        /// </summary>
        public static string ConvertLangCodeToCulture(string langCode)
        {
            return CultureInfo.CreateSpecificCulture(langCode).Name;
        }
    }

    /// <summary>
    /// The user settings file, XML with this class as its root.
    /// </summary>
    public class BasicUserSettings : SettingsBase
    {
        public string LanguageCulture { get; set; } = string.Empty;

        public void Init(string filename)
        {
            if (!File.Exists(filename))
                return;

            using (var stream = File.OpenRead(filename))
            {
                LanguageCulture = ((BasicUserSettings)new XmlSerializer(typeof(BasicUserSettings)).Deserialize(stream)).LanguageCulture;
            }
        }
    }
}

namespace MelsaRa.Shared.Lib.Base.Localization
{
    public static class UICulture
    {
        public static void SetCurrentCulture(string name)
        {
            var culture = CultureInfo.GetCultureInfo(name);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    /// <summary>
    /// Keeps the placeholder texts (such as #APPNAME#) and the values they stand for.
    /// </summary>
    public class AppResourceManager
    {
        public class ReplacementTexts
        {
            private readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
            private bool Finished;

            public void AddReplacement(string placeholder, string text)
            {
                if (Finished)
                    throw new InvalidOperationException("Replacement texts are finished.");
                Texts[placeholder] = text;
            }

            public void Finish()
            {
                Finished = true;
            }
        }

        private ReplacementTexts Replacements = new ReplacementTexts();

        public void SetReplacements(ReplacementTexts replacementTexts)
        {
            Replacements = replacementTexts;
        }
    }
}

namespace MelsaRa.Shared.Lib.Base.Online
{
    public static class Browser
    {
        public static void OpenURI(string uri)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
