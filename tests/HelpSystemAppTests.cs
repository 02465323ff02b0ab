/*
 * Runs HelpSystemApp.exe and expects its entire standard output to be one navigation line, in the
 * format InternetExplorer.Navigate prints, pointing at the online docs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

namespace Tests
{
    public class HelpSystemAppTests
    {
        [Fact]
        public void SendsInternetExplorerToTheOnlineDocs()
        {
            Process process = Programs.Run("HelpSystemApp.exe", new Dictionary<string, string>());

            Assert.Equal("Internet Explorer: https://www.northwind.example/docs/gfx_apps/",
                process.StandardOutput.ReadToEnd().Trim());
        }
    }
}
