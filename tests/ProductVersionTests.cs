using System.Globalization;
using MelsaRa.Defrag.Launcher.WinApp;
using MelsaRa.Defrag.Launcher.WinApp.Properties;
using Xunit;

namespace Launcher.Tests
{
    public class ProductVersionTests
    {
        [Fact]
        public void TextsComeFromTheAssemblyAttributes()
        {
            Assert.Equal("29.0.0", ProductVersion.VersionString);
        }
    }
}
