namespace MelsaRa.Defrag.Launcher.WinApp;

using System;
using System.Windows;
using MelsaRa.Defrag.Launcher.WinApp.Configuration;
using MelsaRa.Defrag.Shared.Configuration;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.Base.Tools;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

public partial class App: Application
{
	/// <summary>
	/// The instance of our MainWindow
	/// </summary>
	public MainWindow mainWindow;

	/// <summary>
	/// Manager for single instances (only one allowed)
	/// </summary>
	private SingleInstance SingleInstance = new( AppConfig.SingleInstanceGuid );

	/// <summary>
	/// Module to read / write settings for culture and layout
	/// </summary>
	private BasicUserSettings BasicUserSettings = new();

	/// <summary>
	/// Parameters of our App
	/// </summary>
	static AppStartUI AppStart = new();

	private string[] Args;

	/// <summary>
	/// Manager for access to all language resources we need. Initial parameterized then
	/// </summary>
	private AppResourceManager AppResourceManager = new();

	/// <summary>
	/// Initializes the language settings of the application based on the available configuration and user settings.
	/// </summary>
	/// <remarks>
	/// This method determines the application's language by checking the user settings, app start parameters, 
	/// and system configuration. If no specific language is defined, it defaults to the Windows display language.
	/// Replacement texts for localization are also initialized here.
	/// </remarks>
	private void InitLanguage()
	{
		// Initialize config file ( settings)
		BasicUserSettings.Init( SharedConfig.UserSettings.GetConfigFilename() );

		// Language Setting - user selected or default os
		string DefinedLanguage;

		// A language code given as a parameter takes precedence over the culture stored in the
		// user settings.
		if( ! string.IsNullOrEmpty( AppStart.Param.LangCode ) )
		{
			// The parameter holds a language code, which has to be converted into a culture name
			// before it can be applied.
			DefinedLanguage = SettingsBase.ConvertLangCodeToCulture( AppStart.Param.LangCode );
		}
		else
		{
			DefinedLanguage = BasicUserSettings.LanguageCulture;
		}

		// nothing set ?
		// Get current Windows display language
		if( string.IsNullOrEmpty( DefinedLanguage ) )
			DefinedLanguage = DefragVersion.Helper.GetLanguage();

		UICulture.SetCurrentCulture( DefinedLanguage );

		// Resource texts contain placeholders such as #APPNAME#, which are swapped for the product
		// values registered below.
		AppResourceManager.ReplacementTexts ReplacementTexts = new AppResourceManager.ReplacementTexts();

		ReplacementTexts.AddReplacement( "#APPNAME#", "Northwind Defrag" );
		ReplacementTexts.AddReplacement( "#COMPANY#", "Northwind" );
		ReplacementTexts.AddReplacement( "#FULLAPPNAME#", SharedGlobals.ProductNameLong );
		ReplacementTexts.AddReplacement( "#REGWIZARD#", "Northwind RegWizard" );
		ReplacementTexts.AddReplacement( "#HOMEURI#", ProductURI.HomeURI );
		ReplacementTexts.AddReplacement( "#INTENSIVEOPTIMIZE#", SharedGlobals.IntensiveOptimize );
		ReplacementTexts.AddReplacement( "#FORTRESSMODE#", MelsaRa.Defrag.Shared.Properties.Resources.FortressMode );
		ReplacementTexts.AddReplacement( "#DISKCLEANER#", SharedGlobals.DiskCleaner );
		ReplacementTexts.Finish();

		AppResourceManager.SetReplacements( ReplacementTexts );
	}
	private void Application_Startup( object sender, StartupEventArgs e )
	{
		// Logging is null-conditional, so startup goes on without output when no logger is set.
		Internals.Log?.Info( MelsaRa.Defrag.Launcher.WinApp.Properties.Resources.Log_AppStart, "Northwind Defrag 29", ProductVersion.VersionString );

		// Hook up to unhandled error handling
		Application.Current.DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;
		// DispatcherUnhandledException only covers the UI thread; this handler also catches
		// exceptions from other threads, where the process terminates after logging.
		AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

		//
		// do not allow multiple instances (because of the used named pipes scheme)
		//
		if( !SingleInstance.IsFirstInstanceOfApplication( true ) )
		{
			// Shutdown happens before the configuration is loaded or any window is created, so the
			// second instance leaves no UI behind.
			Internals.Log?.Warning( "Another instance of this application is running: this instance will be shut down" );
			SafeShutdown();
			return;
		}

		// initialize AppConfig
		if( !AppConfig.Init( null, true ) )
		{
			Internals.Log?.Error( "Error while initializing configuration" );
			SafeShutdown();
			return;
		}

		// handle command line parameters
		AppStart.ParseParameters( e.Args );

		InitLanguage();

		Args = e.Args;

		// Apply UI culture: the launcher's own language, else the product's, where neither a
		// parameter nor the user settings gave one
		if( string.IsNullOrEmpty( AppStart.Param.LangCode ) && string.IsNullOrEmpty( BasicUserSettings.LanguageCulture ) )
			UICulture.SetCurrentCulture( string.IsNullOrEmpty( AppConfig.Settings.Language ) ? DefragVersion.Helper.GetBriraTecLanguage() : AppConfig.Settings.Language );

		// instantiate MainWindow and show it
		Internals.Log?.Debug( "Creating main window" );
		mainWindow = new MainWindow();
		// Closing the main window ends the application even if other windows are still open.
		Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
		Application.Current.MainWindow = mainWindow;
		mainWindow.Show();
	}

	/// <summary>
	/// Handler for unhandled exceptions of all threads
	/// </summary>
	private void CurrentDomainOnUnhandledException( object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs )
	{
		Internals.Log?.Error( "Unhandled exception", (Exception) unhandledExceptionEventArgs.ExceptionObject );
	}

	/// <summary>
	/// Handler for unhandled exceptions of all threads
	/// </summary>
	private void CurrentOnDispatcherUnhandledException( object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs )
	{
		// Handled is left false, so WPF still ends the application after this exception has been
		// logged.
		Internals.Log?.Error( "Unhandled exception", dispatcherUnhandledExceptionEventArgs.Exception );
	}

	/// <summary>
	/// The try block keeps a failure while logging or deinitializing the log from skipping
	/// base.OnExit, so WPF's own exit handling always runs.
	/// </summary>
	protected override void OnExit( ExitEventArgs e )
	{
		try
		{
			Internals.Log?.Info( MelsaRa.Defrag.Launcher.WinApp.Properties.Resources.Log_AppExits, "Northwind Defrag 29", ProductVersion.VersionString );

			Internals.Log?.DeInitialize();
		}
		catch
		{
			// ignored
		}

		base.OnExit( e );
	}

	/// <summary>
	/// Safely terminates the application by deinitializing the single instance manager and shutting down the application.
	/// </summary>
	/// <remarks>
	/// This method ensures that resources associated with the single instance manager are released before
	/// the application exits. It is useful for performing cleanup operations during shutdown.
	/// </remarks>
	public void SafeShutdown()
	{
		// The single-instance registration is released before Shutdown is requested.
		SingleInstance.DeInitialize();
		Shutdown();
	}
}

public static class ProductURI
{
	public static string HomeURI { get { return "https://www.northwind.example/"; } }
}
