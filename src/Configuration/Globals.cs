/*
 * Holds fixed string constants for the launcher: a display name, folder names, config and log file
 * names, identifiers and two executable file names.
 */
namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    public static class Globals
    {
        public const string ApplicationName = "O&O Defrag 29";
        public const string FolderCompanyName = "OO Software";
        public const string FolderApplicationName = "OO Defrag";

        /// <summary>
        /// These file names carry no folder part.
        /// </summary>
        public const string ConfigFilename = "SoldaNor.cfg";
        public const string LogFilename = "SoldaNor.log";

        public const string CmdLogName = "OODLACMD";
        public const string UIAppName = "OODLAUI";
        public const string RenameIdentifier = "OODLA";

        /// <summary>
        /// Being const, these values are compiled into any other assembly that references them, so
        /// changes need those assemblies rebuilt.
        /// </summary>
        public const string BriraTecMUIApplicationFile = "BriraTecMUI.exe";
        public const string BriraTecClassicApplicationFile = "oodcnt.exe";
    }
}
