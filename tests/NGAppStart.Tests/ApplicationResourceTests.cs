/*
 * Checks ApplicationResource against a config file written into the startup folder. The test reads
 * a setting's text and attribute, expects empty strings for missing names, expects a missing node
 * to be refused, and saves changes back. The file is deleted afterwards whatever the outcome.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace NGAppStart.Tests
{
    public class ApplicationResourceTests
    {
        [Fact]
        public void SettingsAreReadSetAndSaved()
        {
            string configPath = Path.Combine(Application.StartupPath, "AppConfig.xml");
            File.WriteAllText(configPath, "<AppConfig><settings><logs folder=\"old\">%DOCUMENTPATH%\\Logs</logs></settings>"
                + "<application /><paths /></AppConfig>");
            try
            {
                ApplicationResource resource = ApplicationResource.GetManager();

                // The stored %DOCUMENTPATH% token is read back as %PUBLIC%\Documents, so the
                // getter does not return the raw text.
                Assert.Equal(@"%PUBLIC%\Documents\Logs", resource.GetSettingNode("logs"));
                Assert.Equal("old", resource.GetSettingAttribute("logs", "folder"));
                Assert.Equal("", resource.GetSettingNode("missing"));
                Assert.Equal("", resource.GetSettingAttribute("logs", "missing"));
                // Setting a node that does not exist reports false rather than creating the node.
                Assert.False(resource.SetSettingNode("missing", "x"));

                Assert.True(resource.SetSettingAttribute("logs", "folder", "new"));
                Assert.True(resource.SetSettingNode("logs", "C:\\Logs"));
                Assert.True(resource.Save());

                // The file is reloaded from disk, so both changes must have been written by Save,
                // not only held in memory.
                XElement logs = XDocument.Load(configPath).Root.Element("settings").Element("logs");
                Assert.Equal("new", (string)logs.Attribute("folder"));
                Assert.Equal("C:\\Logs", logs.Value);
            }
            finally
            {
                // Under the test host the program's folder is the host's own
                File.Delete(configPath);
            }
        }
    }
}
