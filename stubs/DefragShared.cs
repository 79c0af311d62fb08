// Stand-in for the product's shared library (MelsaRa.Defrag.Shared.*), which is not part of this
// project and is served by no registry. Only the members the launcher calls, written from its
// callers. The command line takes a language code as /lang:CODE, for example /lang:de.
using System;
using System.IO;

namespace MelsaRa.Defrag.Shared.Configuration
{
    public class AppStartUI
    {
        public class Parameters
        {
            public string LangCode { get; set; } = string.Empty;
        }

        public Parameters Param { get; } = new Parameters();

        public void ParseParameters(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("/lang:", StringComparison.OrdinalIgnoreCase))
                    Param.LangCode = arg.Substring("/lang:".Length);
            }
        }
    }

    public static class SharedConfig
    {
        public static class UserSettings
        {
            public static string GetConfigFilename()
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Northwind", "Northwind Defrag", "UserSettings.xml");
            }
        }
    }

    public static class SharedGlobals
    {
        public const string ProductNameLong = "Northwind Defrag 29 Professional Edition";
        public const string IntensiveOptimize = "Intensive Optimization";
        public const string DiskCleaner = "Northwind DiskCleaner";
    }
}

namespace MelsaRa.Defrag.Shared.Properties
{
    public static class Resources
    {
        public static string FortressMode => "Fortress Mode";
    }
}
