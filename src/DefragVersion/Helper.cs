/*
 * Reads installation details of the product from the local machine registry. The values come from
 * two alternative install subkeys, a versioned subkey named after the installed edition, and the
 * base key. It also turns the installed-language value into "de" or "en". Nothing is cached, so
 * each property or method call opens the keys again. GetProductVersionProperty calls
 * GetProductEdition first, which reads the install subkeys, so one version lookup opens three
 * keys.
 */
using Microsoft.Win32;
using System;

namespace DefragVersion
{
	public static class Helper
	{
		/// <summary>
		/// Only GetProductGlobalProperty uses this constant; the other lookups write out their full
		/// paths inline.
		/// </summary>
		private const string DefragBaseRegKey = "SOFTWARE\\O&O\\O&O Defrag";

		public static bool IsBriraTecLanguageGerman
		{
			get
			{
				return GetBriraTecLanguage() == "de";
			}
		}

		/// <summary>
		/// This is also true when GetBriraTecLanguage returns null after a registry failure,
		/// because null != "de".
		/// </summary>
		public static bool IsBriraTecLanguageEnglish
		{
			get
			{
				return GetBriraTecLanguage() != "de";
			}
		}

		public static bool IsLanguageGerman
		{
			get
			{
				return GetLanguage() == "de";
			}
		}

		public static bool IsLanguageEnglish
		{
			get
			{
				return GetLanguage() != "de";
			}
		}

		public static string GetBriraTecLanguage()
		{
			RegistryKey registryKey = null;
			try
			{
				// The first subkey is preferred and the second is opened only if the first is
				// missing, which is the opposite priority from GetProductProperty.
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{372806CA-AE32-4A49-9CC1-EF9E3AB28D5C}");
				if (registryKey is null)
				{
					registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{1262E82C-9C97-4EF8-872F-60CC38AEA7CB}");
				}
				// A missing key, a missing value, a non-string value or any text other than "GER"
				// (case-insensitive) all give "en".
				if ((registryKey?.GetValue("InstalledProductLanguage") as string)?.Equals("GER", StringComparison.InvariantCultureIgnoreCase) ?? false)
				{
					return "de";
				}
				return "en";
			}
			catch
			{
				// Registry access errors give null, which the German checks treat as not German.
				return null;
			}
			finally
			{
				// This closes whichever subkey was opened, on every return and on the exception
				// path.
				registryKey?.Close();
			}
		}

		public static string GetLanguage()
		{
			try
			{
				// Any exception from the lookup falls through to "en", so unlike
				// GetBriraTecLanguage this never returns null.
				if ((GetProductProperty("InstalledProductLanguage") as string)?.Equals("GER", StringComparison.InvariantCultureIgnoreCase) ?? false)
				{
					return "de";
				}
			}
			catch
			{
			}
			return "en";
		}

		/// <summary>
		/// When both subkeys exist the second one wins.
		/// </summary>
		public static object GetProductProperty(string property)
		{
			using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{372806CA-AE32-4A49-9CC1-EF9E3AB28D5C}");
			using RegistryKey registryKey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{1262E82C-9C97-4EF8-872F-60CC38AEA7CB}");
			if (!(registryKey2 is null))
			{
				return registryKey2.GetValue(property);
			}
			return registryKey?.GetValue(property);
		}

		/// <summary>
		/// If the edition is null, C# concatenation drops it, so the "30" key itself is opened
		/// instead of an edition subkey.
		/// </summary>
		public static object GetProductVersionProperty(string property)
		{
			string productEdition = GetProductEdition();
			using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\30\\" + productEdition);
			return registryKey?.GetValue(property);
		}

		public static object GetProductGlobalProperty(string property)
		{
			using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(DefragBaseRegKey);
			return registryKey?.GetValue(property);
		}

		public static string GetProductDirectory()
		{
			return GetProductProperty("InstallLocation") as string;
		}

		public static string GetProductEdition()
		{
			return GetProductProperty("InstalledProductEdition") as string;
		}

		public static string GetProductVersion()
		{
			return GetProductVersionProperty("Version") as string;
		}

		public static string GetAffiliateID()
		{
			return GetProductGlobalProperty("AffiliateID") as string;
		}
	}
}
