/*
 * Checks the text forms of the two settings records: StartupArgs as a single XML element and
 * UpdaterConfig as one line per field.
 */
using System.Xml.Linq;
using Xunit;

namespace Melrovik.Client.AutoUpdater.Tests
{
    public class RecordTests
    {
        [Fact]
        public void StartupArgsToStringIsOneXmlElementWithAnAttributeEachSetting()
        {
            StartupArgs args = new StartupArgs { Debug = true, ClientVersion = 120, ApplicationPath = "/opt/client", ProcessID = 7,
                DBConnection = "Data Source=client.db;Password=\"a&b<c\"" };

            XElement element = XDocument.Parse(args.ToString()).Root;

            Assert.Equal("StartupArgs", element.Name.LocalName);
            // Nine attributes appear whatever is set; an unset string such as UpdateUrl comes out
            // as an empty attribute rather than a missing one.
            Assert.Equal(9, System.Linq.Enumerable.Count(element.Attributes()));
            Assert.Equal("True", (string)element.Attribute("Debug"));
            Assert.Equal("120", (string)element.Attribute("ClientVersion"));
            Assert.Equal("/opt/client", (string)element.Attribute("ApplicationPath"));
            Assert.Equal("", (string)element.Attribute("UpdateUrl"));
            // The connection string holds quotes, & and <, so reading it back equal after parsing
            // shows these are escaped.
            Assert.Equal(args.DBConnection, (string)element.Attribute("DBConnection"));
        }

        [Fact]
        public void UpdaterConfigToStringDumpsOneLineEachField()
        {
            UpdaterConfig config = new UpdaterConfig { LastVersion = 120, NeedRestart = true, MD5 = "AB" };

            // lines[0] holds no field and the first field is on lines[1]; the spacing around names
            // and '=' differs between lines, so these asserts pin the exact text.
            string[] lines = config.ToString().Split(new[] { "\r\n" }, System.StringSplitOptions.None);

            Assert.Equal(10, lines.Length);
            Assert.Equal("   LastVersion=\"120\" ", lines[1]);
            Assert.Equal("   MustCloseMainForm  =\"True\" ", lines[6]);
            Assert.Equal("   MD5 =\"AB\" ", lines[9]);
        }
    }
}
