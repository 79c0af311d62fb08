/*
 * Tests the launcher's settings, log and file watcher against real files in a temporary folder.
 * Each AppConfig test first calls Restart, which resets the static state Settings keeps between
 * loads and puts defaults in place, so that Init behaves like a new start of the launcher. Dispose
 * clears the static log that Init may have set. The watcher tests share one watched file and count
 * callbacks in instance fields. Results are checked by polling with WaitUntil, because file events
 * arrive late.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using MelsaRa.Defrag.Launcher.WinApp.Configuration;
using MelsaRa.Shared.Lib.Base.Logging;
using Xunit;

// Settings, AppConfig and the log keep static state, and the registry tests set the registry's
// folder once: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, settings
        /// file, log and watched file.
        /// </summary>
        private readonly string Folder = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// Internals.Log is static and Init only replaces it when logging is on. Without this, a
        /// later test could write to this test's log, and a later failing Init would report its
        /// error there.
        /// </summary>
        public void Dispose()
        {
            Internals.Log?.DeInitialize();
            Internals.Log = null;
        }

        private string SettingsFile => Path.Combine(Folder, Globals.ConfigFilename);

        private string LogText()
        {
            // Sharing read and write lets the read succeed while the log still has the file open.
            using (var stream = new FileStream(Path.Combine(Folder, Globals.LogFilename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Polls until the condition holds or the time is up; file events come late on a busy machine.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition, int milliseconds)
        {
            var stopwatch = Stopwatch.StartNew();
            // The condition is checked before the clock, so a condition that already holds returns
            // true at once. A false result means it still failed after the limit, which the tests
            // use to assert that something did not happen.
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Writes settings as another program would.
        /// </summary>
        private static void WriteFromOutside(string filename, Settings settings)
        {
            // Writing the file directly skips Settings.Save and AppConfig's watcher pause, so Load
            // and the watcher see a change they did not make.
            using (var writer = new StreamWriter(filename))
            {
                new XmlSerializer(typeof(Settings)).Serialize(writer, settings);
            }
        }

        /// <summary>
        /// What a new start of the launcher sees: default settings and nothing loaded yet.
        /// </summary>
        private static void Restart()
        {
            // The field is private and static, so it outlives a test. Renaming it in Settings
            // makes GetField return null and this line throw.
            typeof(Settings).GetField("LastSettingsContentLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AppConfig.Settings = new Settings();
        }

        [Fact]
        public void ChoiceIsRememberedAcrossStarts()
        {
            Restart();
            // The folder is new, so there is no settings file and Init keeps the defaults:
            // RememberChoice off and Classic.
            Assert.True(AppConfig.Init(SettingsFile, false));
            Assert.False(AppConfig.Settings.RememberChoice);
            Assert.Equal(Settings.LaunchChoiceEnum.Classic, AppConfig.Settings.LaunchChoice);

            AppConfig.Settings.RememberChoice = true;
            AppConfig.Settings.LaunchChoice = Settings.LaunchChoiceEnum.Modern;
            AppConfig.Save();

            // Restart drops the values in memory, so the asserts below pass only if Save wrote
            // them and Init read them back.
            Restart();
            Assert.True(AppConfig.Init(SettingsFile, false));
            Assert.True(AppConfig.Settings.RememberChoice);
            Assert.Equal(Settings.LaunchChoiceEnum.Modern, AppConfig.Settings.LaunchChoice);

            // nothing changed since the load: Save writes nothing
            File.Delete(SettingsFile);
            AppConfig.Save();
            Assert.False(File.Exists(SettingsFile));
        }

        [Fact]
        public void InitFailsWhenTheLogCannotBeOpened()
        {
            Restart();
            // Init opens a log only when AppLogEnabled holds. This test therefore passes only
            // while the default settings turn logging on, and the folder named like the log file
            // makes that open fail.
            Directory.CreateDirectory(Path.Combine(Folder, Globals.LogFilename));

            Assert.False(AppConfig.Init(SettingsFile, false));
        }

        [Fact]
        public void LoadAnswersChangedUnchangedOrNotUsed()
        {
            var settings = new Settings();
            // kept shows whether Load swapped in another object through ref.
            var kept = settings;

            // With no file, Load returns null and leaves the object in place.
            Assert.Null(Settings.Load(SettingsFile, ref settings));
            Assert.Same(kept, settings);

            settings.Language = "de-DE";
            settings.Save();
            // After the object's own Save, Load returns false and keeps the same instance.
            Assert.False(Settings.Load(SettingsFile, ref settings));
            Assert.Same(kept, settings);

            WriteFromOutside(SettingsFile, new Settings { Language = "de-DE", RememberChoice = true });
            // Content written by another program gives true, and the values from the file arrive.
            Assert.True(Settings.Load(SettingsFile, ref settings));
            Assert.True(settings.RememberChoice);

            File.WriteAllText(SettingsFile, "<Settings");
            // Broken XML gives null again, and the values from the last good load stay.
            Assert.Null(Settings.Load(SettingsFile, ref settings));
            Assert.True(settings.RememberChoice);
        }

        [Fact]
        public void OutsideChangeIsReadAgainButOwnSaveIsNotReported()
        {
            Restart();
            // true starts the watcher, which AppConfig sets up with a 500 ms quiet time.
            Assert.True(AppConfig.Init(SettingsFile, true));

            AppConfig.Settings.RememberChoice = true;
            AppConfig.Save();
            Assert.True(File.Exists(SettingsFile));
            // Save runs inside PauseFileWatcher. This check waits the full 1.5 s, three times the
            // quiet time, and passes only if "File: " never reaches the log.
            Assert.False(WaitUntil(() => LogText().Contains("File: "), 1500));

            WriteFromOutside(SettingsFile, new Settings { RememberChoice = true, LaunchChoice = Settings.LaunchChoiceEnum.Modern });
            // The outside write must reach AppConfig.Settings through the watcher's reload, within
            // up to 10 s for slow file events.
            Assert.True(WaitUntil(() => AppConfig.Settings.LaunchChoice == Settings.LaunchChoiceEnum.Modern, 10000));
        }

        [Fact]
        public void LogWritesOneLinePerCallWithLevelAndFormattedText()
        {
            var log = new Log();
            string filename = Path.Combine(Folder, Globals.LogFilename);
            log.Initialize(filename);
            log.Info("{0} {1} started", "Northwind Defrag 29", "29.0.0");
            log.Error("Unhandled exception", new InvalidOperationException("boom"));
            log.Warning(new IOException("locked"), "File: {0}", "a.cfg");
            log.DeInitialize();
            // Debug after DeInitialize must add nothing, which the count of three lines checks.
            log.Debug("after the end");

            string[] lines = File.ReadAllLines(filename);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("[Info] Northwind Defrag 29 29.0.0 started", lines[0]);
            Assert.EndsWith("[Error] Unhandled exception InvalidOperationException: boom", lines[1]);
            Assert.EndsWith("[Warning] File: a.cfg IOException: locked", lines[2]);
            // Each line starts with a timestamp whose first 23 characters must parse as a date and
            // time.
            Assert.True(DateTime.TryParse(lines[0].Substring(0, 23), out _));
        }

        private string Watched => Path.Combine(Folder, "watched.txt");

        /// <summary>
        /// Interlocked is used because the callback can run off the test thread.
        /// </summary>
        private int Callbacks;

        private DateTime LastCallback;

        private FileWatcher Watch(FileWatcher.FileWatcherType type, int timeInMilliseconds = 0, int delayInMilliseconds = 0)
        {
            // The file exists before watching starts, so later writes are changes and not a
            // creation.
            File.WriteAllText(Watched, "0");
            var watcher = new FileWatcher();
            watcher.Init(Folder, Path.GetFileName(Watched), () => { LastCallback = DateTime.Now; Interlocked.Increment(ref Callbacks); },
                            type, timeInMilliseconds, delayInMilliseconds);
            return watcher;
        }

        [Fact]
        public void DebounceCallsBackOnceAfterTheChangesStop()
        {
            // The quiet time is 400 ms. Five writes 150 ms apart never leave 400 ms of quiet, so
            // only the last write can start the countdown.
            var watcher = Watch(FileWatcher.FileWatcherType.WaitTimeForNoChangesAnymore, 400);

            DateTime lastWrite = DateTime.MinValue;
            for (int i = 1; i <= 5; i++)
            {
                File.AppendAllText(Watched, i.ToString());
                lastWrite = DateTime.Now;
                Thread.Sleep(150);
            }

            Assert.True(WaitUntil(() => Callbacks > 0, 10000));
            Assert.False(WaitUntil(() => Callbacks > 1, 1500));
            // There must be one callback, no second one within 1.5 s, and it must come at least
            // 400 ms after the last write.
            Assert.True((LastCallback - lastWrite).TotalMilliseconds >= 400);
            watcher.Stop();
        }

        [Fact]
        public void ThrottleCallsBackAfterTheDelayAndDropsChangesUntilTheWaitTimeIsOver()
        {
            // The wait time is 1000 ms and the delay 300 ms, so the first change calls back no
            // sooner than 300 ms after the write.
            Watch(FileWatcher.FileWatcherType.WaitTimeForNextChangeWithDelay, 1000, 300);

            DateTime firstWrite = DateTime.Now;
            File.AppendAllText(Watched, "1");
            Assert.True(WaitUntil(() => Callbacks > 0, 10000));
            Assert.True((LastCallback - firstWrite).TotalMilliseconds >= 300);

            // a change within the wait time is lost; watching goes on after it
            File.AppendAllText(Watched, "2");
            Assert.False(WaitUntil(() => Callbacks > 1, 1500));
            // Appending goes on until a second callback comes, which shows that watching resumes
            // once the wait time is over.
            Assert.True(WaitUntil(() => { File.AppendAllText(Watched, "3"); return Callbacks > 1; }, 10000));
        }

        [Fact]
        public void LockedFileIsReportedOnceItIsUnlocked()
        {
            var watcher = Watch(FileWatcher.FileWatcherType.WaitForFileToBecomeUnlocked);

            // FileShare.None keeps the file locked. No callback may come during the 1.5 s it stays
            // locked.
            using (var stream = new FileStream(Watched, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                stream.WriteByte((byte)'1');
                stream.Flush();
                Assert.False(WaitUntil(() => Callbacks > 0, 1500));
            }

            // Closing the stream unlocks the file, and the callback must follow.
            Assert.True(WaitUntil(() => Callbacks > 0, 10000));
            watcher.Stop();
        }
    }
}
