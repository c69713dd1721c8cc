/*
 * Tests DbcAutoDoc end to end: the console as a separate mono process, DbcReader on a sample
 * database, and the window driven inside its own message loop. The Database text covers both byte
 * orders, signed and unsigned values, multiplexing, a skipped BA_DEF_ line, the NS_ list's bare
 * CM_ and comments on the network, a node, a two-line message and a signal. TempFile gives each
 * file a fresh folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;
using CYLEBEX.FileConverters.Dbc;
using Cylebex.Tools.DbcAutoDoc;
using Xunit;

namespace Cylebex.Tests
{
    public class DbcAutoDocTests
    {
        private const string Database =
            "VERSION \"\"\n\nNS_ :\n\tCM_\n\tBO_TX_BU_\n\nBS_:\n\nBU_: Engine Dash\n\n" +
            "BO_ 100 EngineData: 8 Engine\n" +
            " SG_ EngineSpeed : 0|16@1+ (0.25,0) [0|16383.75] \"rpm\" Dash\n" +
            " SG_ Mode M : 16|2@1+ (1,0) [0|3] \"\" Dash\n" +
            " SG_ Temp m1 : 31|8@0- (1,-40) [-40|215] \"degC\" Dash,Engine\n\n" +
            "BO_ 200 DashStatus: 2 Dash\n" +
            " SG_ Brightness : 7|8@0+ (0.5,0) [0|100] \"%\" Engine\n\n" +
            "BA_DEF_ BO_ \"GenMsgCycleTime\" INT 0 10000;\n" +
            "CM_ \"Test network\";\n" +
            "CM_ BU_ Engine \"Engine controller\";\n" +
            "CM_ BO_ 100 \"Engine data,\nsent every 10 ms\";\n" +
            "CM_ SG_ 200 Brightness \"Display brightness\";\n";

        private static string TempFile(string name, string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        private static string RunDbcAutoDoc(params string[] args)
        {
            // Each argument is quoted so that paths with spaces survive. With no arguments, one
            // empty quoted argument is still passed.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" \"" + string.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit so that the child cannot
                // block on a full pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void ConsoleWritesThePageBesideTheInput()
        {
            string input = TempFile("network.dbc", Database);
            Assert.Contains("Transform successful", RunDbcAutoDoc(input));
            // Given only an input, the page is expected beside it with .html, and the two-line
            // comment's break must appear as <br/>.
            string page = File.ReadAllText(Path.ChangeExtension(input, ".html"));
            foreach (string text in new[] { "Test network", "Engine controller", "EngineData", "DashStatus", "EngineSpeed", "Temp", "Brightness", "Display brightness", "Motorola", "Intel", "Engine data,<br/>sent every 10 ms" })
            {
                Assert.Contains(text, page);
            }
        }

        [Fact]
        public void ConsoleReportsAMissingOrForeignInput()
        {
            string folder = Path.GetDirectoryName(TempFile("notes.txt", "BO_ 1 A: 8 B"));
            Assert.StartsWith("Error: Cannot find the specified input path", RunDbcAutoDoc(Path.Combine(folder, "missing.dbc")));
            // Both failures must be reported on standard output, and the rejected run must write
            // no page.
            Assert.Contains("Invalid file format", RunDbcAutoDoc(Path.Combine(folder, "notes.txt"), Path.Combine(folder, "notes.html")));
            Assert.False(File.Exists(Path.Combine(folder, "notes.html")));
        }

        private static ObjectItem Read(string text)
        {
            ObjectItem network = null;
            // ReadData replaces the reference it is given, so null is a valid starting value.
            new DbcReader { FileName = TempFile("read.dbc", text) }.ReadData(ref network);
            return network;
        }

        [Fact]
        public void ReaderReadsSignalsMultiplexersAndComments()
        {
            ObjectItem network = Read(Database);
            Assert.Equal("Test network", network.Values["Comment"]);
            // Items keep the order of the file, so the two BU_ nodes come before the two BO_
            // messages.
            Assert.Equal(new[] { "Node", "Node", "Message", "Message" }, network.Items.ConvertAll(item => item.Kind));
            ObjectItem message = network.Items[2];
            Assert.Equal("Engine data,\r\nsent every 10 ms", message.Values["Comment"]);
            Assert.Equal("8", message.Values["DLC"]);
            // A signal without an M or mN marker gets an empty Multiplexer, because an unmatched
            // group's Value is empty.
            Assert.Equal("", message.Items[0].Values["Multiplexer"]);
            Assert.Equal("M", message.Items[1].Values["Multiplexer"]);
            ObjectItem temp = message.Items[2];
            // The @0- of Temp reads as Motorola and Signed, and its receivers Dash,Engine are
            // rejoined with a comma and a space.
            Assert.Equal(new[] { "Temp", "m1", "31", "8", "Motorola", "Signed", "1", "-40", "-40", "215", "degC", "Dash, Engine" },
                new[] { "Name", "Multiplexer", "StartBit", "Length", "ByteOrder", "ValueType", "Factor", "Offset", "Minimum", "Maximum", "Unit", "Receivers" }.Select(name => temp.Values[name]));
            Assert.Equal("Display brightness", network.Items[3].Items[0].Values["Comment"]);
        }

        [Fact]
        public void ReaderStopsAtALineItCannotRead()
        {
            FormatException error = Assert.Throws<FormatException>(() => Read("BU_: A\nBO_ 1 Frame: 8 A\n SG_ Speed : 0|16@1+ (1,0) [0|1]\n"));
            Assert.Contains("line 3", error.Message);
            Assert.Contains("SG_ Speed", error.Message);
            Assert.Throws<FormatException>(() => Read("BO_ 1 Frame 8 A\n"));
        }

        [Fact]
        public void WindowGeneratesThePage()
        {
            string input = TempFile("window.dbc", Database);
            string output = Path.Combine(Path.GetDirectoryName(input), "page.html");
            string status = null;
            Exception failure = null;
            EventHandler drive = null;
            // The handler removes itself first so that it runs only once, at the first idle after
            // the window opens.
            drive = delegate
            {
                Application.Idle -= drive;
                Form form = Application.OpenForms[0];
                try
                {
                    form.Controls["inputTextBox"].Text = input;
                    form.Controls["outputTextBox"].Text = output;
                    ((Button)form.Controls["generateButton"]).PerformClick();
                    status = form.Controls["statusLabel"].Text;
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // The window is closed whether or not driving it succeeded, so that its loop ends
                // and the Invoke below returns before the asserts.
                form.Close();
            };
            Application.Idle += drive;
            // Main is static and non-public, so reflection finds and calls it; the test relies on
            // an empty argument array opening the window.
            typeof(MainForm).Assembly.GetType("Cylebex.Tools.DbcAutoDoc.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            Assert.Null(failure);
            Assert.Equal("Transform successful", status);
            Assert.Contains("DashStatus", File.ReadAllText(output));
        }
    }
}
