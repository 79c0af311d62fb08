/*
 * Tests Helper's reads from the product's registry keys and the version texts of ProductVersion.
 * The static constructor points the registry at a new temporary folder. Each instance deletes the
 * key tree named by Helper's private DefragBaseRegKey, so every test starts with no values.
 * SetValue writes values below that key under LocalMachine.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using DefragVersion;
using MelsaRa.Defrag.Launcher.WinApp;
using MelsaRa.Defrag.Launcher.WinApp.Properties;
using Microsoft.Win32;
using Xunit;

namespace Launcher.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// These are two product keys below the base key. The tests show that GetBriraTecLanguage
        /// prefers the first and GetLanguage the second.
        /// </summary>
        private const string FirstProductKey = "{372806CA-AE32-4A49-9CC1-EF9E3AB28D5C}";
        private const string SecondProductKey = "{1262E82C-9C97-4EF8-872F-60CC38AEA7CB}";

        /// <summary>
        /// The key is read by reflection, so the tests write under the same key that Helper reads.
        /// Renaming the field makes GetField return null and the class fail to initialize.
        /// </summary>
        private static readonly string BaseKey = (string)typeof(Helper).GetField("DefragBaseRegKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        static HelperTests()
        {
            // Mono keeps the machine registry in this folder; never touch the machine's own store.
            string folder = Path.Combine(Path.GetTempPath(), "launcher-tests", "registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        public HelperTests()
        {
            // With false, no exception is thrown when the tree does not exist yet.
            Registry.LocalMachine.DeleteSubKeyTree(BaseKey, false);
        }

        private static void SetValue(string subKey, string name, string value)
        {
            // A null subKey writes on the base key itself, as AffiliateID needs. CreateSubKey
            // opens the key when it already exists.
            using (var key = Registry.LocalMachine.CreateSubKey(BaseKey + (subKey == null ? "" : "\\" + subKey)))
            {
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void GermanProductShowsTheLauncherInGerman()
        {
            // Only the second key is set, which is still enough for GetBriraTecLanguage to answer
            // "de".
            SetValue(SecondProductKey, "InstalledProductLanguage", "GER");

            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Resources are looked up in the thread's UI culture, so switching it shows both
                // translations. The finally restores the culture for later tests.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Helper.GetBriraTecLanguage());
                Assert.Equal("Installation fehlt", Resources.MsgBox_InstallationMissing_Title);

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                Assert.Equal("Installation missing", Resources.MsgBox_InstallationMissing_Title);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void LanguageIsGermanOnlyForGerAndEachMethodPrefersItsOwnKey()
        {
            // With no keys, both methods fall back to "en".
            Assert.Equal("en", Helper.GetBriraTecLanguage());
            Assert.Equal("en", Helper.GetLanguage());

            // The value is compared without regard to case.
            foreach (string value in new[] { "GER", "ger", "Ger" })
            {
                SetValue(FirstProductKey, "InstalledProductLanguage", value);
                Assert.Equal("de", Helper.GetBriraTecLanguage());
                Assert.Equal("de", Helper.GetLanguage());
                Assert.True(Helper.IsLanguageGerman && Helper.IsBriraTecLanguageGerman);
            }

            SetValue(FirstProductKey, "InstalledProductLanguage", "ENG");
            Assert.Equal("en", Helper.GetBriraTecLanguage());
            Assert.True(Helper.IsLanguageEnglish && Helper.IsBriraTecLanguageEnglish);

            // both keys: the first wins for GetBriraTecLanguage, the second for GetLanguage
            SetValue(SecondProductKey, "InstalledProductLanguage", "GER");
            Assert.Equal("en", Helper.GetBriraTecLanguage());
            Assert.Equal("de", Helper.GetLanguage());
        }

        [Fact]
        public void ProductPropertiesComeFromTheirKeysOrAreNull()
        {
            // Each getter returns null while its value is absent.
            Assert.Null(Helper.GetProductDirectory());
            Assert.Null(Helper.GetProductEdition());
            Assert.Null(Helper.GetProductVersion());
            Assert.Null(Helper.GetAffiliateID());

            SetValue(SecondProductKey, "InstallLocation", "C:\\Program Files\\Product\\");
            SetValue(SecondProductKey, "InstalledProductEdition", "Professional");
            // The version lies below "30\" plus the edition. With the edition Professional, the
            // Workstation value must not be picked.
            SetValue("30\\Professional", "Version", "29.0.1");
            SetValue("30\\Workstation", "Version", "29.0.2");
            SetValue(null, "AffiliateID", "4711");

            Assert.Equal("C:\\Program Files\\Product\\", Helper.GetProductDirectory());
            Assert.Equal("Professional", Helper.GetProductEdition());
            Assert.Equal("29.0.1", Helper.GetProductVersion());
            Assert.Equal("4711", Helper.GetAffiliateID());
            // An unknown property name also gives null.
            Assert.Null(Helper.GetProductProperty("Missing"));
        }

        [Fact]
        public void ProductVersionTextsComeFromTheAssembly()
        {
            Assert.Equal("29.0.0", ProductVersion.VersionString);
            Assert.Equal("29.0.0", ProductVersion.GetVersionString());
            // VersionStringComplete puts "Version " before the same text that VersionString holds.
            Assert.Equal("Version 29.0.0", ProductVersion.VersionStringComplete);
            Assert.Equal("Copyright © 2026 Northwind", ProductVersion.Copyright);
            Assert.Equal("Northwind", ProductVersion.Company);
            Assert.Equal("Northwind Defrag", ProductVersion.ProductName);
        }
    }
}
