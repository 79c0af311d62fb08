using System;
using System.Reflection;

namespace MelsaRa.Defrag.Launcher.WinApp
{
	/// <summary>
	/// Version class for the product.
	/// </summary>
	public static class ProductVersion
	{
		private static string _ProductName = null;
		private static string _Copyright = null;

		/// <summary>
		/// Formatted string with the version number (e.g. "17.3.53").
		/// </summary>
		public static string VersionString
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				if (version != null)
					return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Formatted string with the version number (e.g. "Version 15.1.1110").
		/// </summary>
		public static string VersionStringComplete
		{
			get
			{
				return string.Format(Properties.Resources.About_Version, VersionString);
			}
		}

		/// <summary>
		/// Company name.
		/// </summary>
		public static string Company
		{
			get
			{
				object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), inherit: true);
				if (array.Length != 0)
				{
					return ((AssemblyCompanyAttribute)array[0]).Company;
				}
				return "";
			}
		}

		/// <summary>
		/// Product name.
		/// </summary>
		public static string ProductName
		{
			get
			{
				// Cached after the first read; a missing attribute caches "" so the lookup is not
				// repeated.
				if (_ProductName is null)
				{
					object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), inherit: true);
					_ProductName = ((array.Length != 0) ? ((AssemblyProductAttribute)array[0]).Product : "");
				}
				return _ProductName;
			}
		}

		/// <summary>
		/// Copyright information.
		/// </summary>
		public static string Copyright
		{
			get
			{
				if (_Copyright is null)
				{
					object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), inherit: true);
					_Copyright = ((array.Length != 0) ? ((AssemblyCopyrightAttribute)array[0]).Copyright : "");
					// Replacement is case sensitive: "(c)" becomes "©" but "(C)" is left as it is.
					_Copyright = _Copyright.Replace("(c)", "©");
				}
				return _Copyright;
			}
		}

		/// <summary>
		/// Formatted string with the version number (e.g. "17.3.53").
		/// </summary>
		public static string GetVersionString()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			if (version != null)
				return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
			else
				return string.Empty;
		}
	}
}
