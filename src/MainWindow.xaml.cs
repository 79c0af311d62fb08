/*
 * Launcher window that starts one of two installed executables and then exits. On load it reads
 * the install location from the registry; if none is found it shows an error and shuts down.
 * Otherwise it restores the "remember" checkbox and, when that is set, launches the stored choice
 * at once; holding Shift skips this auto-launch. A button click, or the auto-launch, stores the
 * choice in AppConfig.Settings, starts the file through the shell and shuts down. Closing the
 * window saves the settings. The window also uses reflection to keep the static menu drop
 * alignment forced to false.
 */
using DefragVersion;
using MelsaRa.Defrag.Launcher.WinApp.Configuration;
using MelsaRa.Defrag.Launcher.WinApp.Properties;
using MelsaRa.Shared.Lib.Base.Online;
using MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using SystemParameters = System.Windows.SystemParameters;

namespace MelsaRa.Defrag.Launcher.WinApp
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// This reflects a private static field of SystemParameters. It stays null if the field is
		/// not found, and EnsureStandardPopupAlignment checks for that.
		/// </summary>
		private static FieldInfo _menuDropAlignmentField;

		public MainWindow()
		{
			InitializeComponent();

			// initialize popup Alignment
			_menuDropAlignmentField = typeof(SystemParameters)
				.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
			// The alignment is applied once here, and then again on every static system-parameter
			// change.
			EnsureStandardPopupAlignment();

			// hook into this change event
			SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
		}

		private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			EnsureStandardPopupAlignment();
		}

		private static void EnsureStandardPopupAlignment()
		{
			// It writes only when the current value is true; the target is null because the field
			// is static.
			if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
				_menuDropAlignmentField.SetValue(null, false);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Init_Launcher();
		}

		private void SaveSettings()
		{
			// An indeterminate checkbox state (null) is saved as false.
			AppConfig.Settings.RememberChoice = Dashboard_RememberSelection.IsChecked ?? false;
			AppConfig.Save();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// This also persists any LaunchChoice set by LaunchModern or LaunchClassic.
			SaveSettings();
		}

		private void MainWindow_LaunchModern_Click(object sender, RoutedEventArgs e)
		{
			LaunchModern();
		}

		private void MainWindow_LaunchClassic_Click(object sender, RoutedEventArgs e)
		{
			LaunchClassic();
		}

		private void MelsaRaLogo_Click(object sender, RoutedEventArgs e)
		{
			Browser.OpenURI(ProductURI.HomeURI);
		}

		private void Init_Launcher()
		{
			// GetAppPath returns null both when the keys are missing and when the registry lookup
			// throws.
			if (GetAppPath() == null)
			{
				MessageBoxEx.Show(Properties.Resources.MsgBox_InstallationMissing_Text, Properties.Resources.MsgBox_InstallationMissing_Title,
					MessageBoxButton.OK, MessageBoxImage.Hand);
				Application.Current.Shutdown();
			}
			else
			{
				Dashboard_RememberSelection.IsChecked = AppConfig.Settings.RememberChoice;

				// Holding Shift while the window loads leaves it open for a manual choice, with
				// the checkbox already restored.
				if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
					return;

				// If the remembered choice is neither Modern nor Classic, nothing is launched.
				if (AppConfig.Settings.RememberChoice)
				{
					if (AppConfig.Settings.LaunchChoice == Settings.LaunchChoiceEnum.Modern)
					{
						LaunchModern();
					}
					if (AppConfig.Settings.LaunchChoice == Settings.LaunchChoiceEnum.Classic)
					{
						LaunchClassic();
					}
				}
			}
		}

		private void LaunchModern()
		{
			AppConfig.Settings.LaunchChoice = Settings.LaunchChoiceEnum.Modern;
			LaunchApp();
		}

		private void LaunchClassic()
		{
			AppConfig.Settings.LaunchChoice = Settings.LaunchChoiceEnum.Classic;
			LaunchApp();
		}

		private void LaunchApp()
		{
			// Any choice other than Classic maps to the MUI executable.
			string fileToBeLaunched = AppConfig.Settings.LaunchChoice == Settings.LaunchChoiceEnum.Classic ? Globals.BriraTecClassicApplicationFile : Globals.BriraTecMUIApplicationFile;

			string appPath = GetAppPath();
			// A null path makes the launch do nothing, with no message.
			if (appPath != null)
			{
				string path = System.IO.Path.Combine(appPath, fileToBeLaunched);
				try
				{
					ProcessStartInfo processStartInfo = new ProcessStartInfo();
					processStartInfo.FileName = path;
					processStartInfo.UseShellExecute = true;
					Process.Start(processStartInfo);
					// Shutdown happens only after Process.Start succeeds; on an exception the
					// window stays open and shows the error.
					Application.Current.Shutdown();
				}
				catch
				{
					MessageBoxEx.Show(Properties.Resources.Msg_Err_ApplicationCouldNotBeLaunched, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		private string GetAppPath()
		{
			try
			{
				// The lookup order matches Helper.GetBriraTecLanguage: the first subkey wins when
				// it exists.
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{372806CA-AE32-4A49-9CC1-EF9E3AB28D5C}");
				if (registryKey == null)
					registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\O&O\\O&O Defrag\\{1262E82C-9C97-4EF8-872F-60CC38AEA7CB}");

				// Using on a null key is allowed. A non-string value makes the cast throw, which
				// returns null.
				using (registryKey)
					return (string)registryKey?.GetValue("InstallLocation");
			}
			catch
			{
				return null;
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			// These helpers run once the window's native source exists, after the constructor's
			// InitializeComponent.
			MaximizeWindow.InitMaximizeWindow(this);
			SingleInstanceEx.InitSingleInstance(this);
			SnapLayoutEx.InitSnapLayout(this);
		}
	}
}
