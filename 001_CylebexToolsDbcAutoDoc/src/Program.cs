/*
 * Turns a .dbc file into an HTML page, either from the command line or through MainForm. One or
 * two arguments run the conversion on the console; none or more than two open the window.
 * GenerateDocumentation checks the input file and the XSLT beside the executable, then gets a
 * reader and an SDF writer from InterfaceDiscovery. DoTransform reads the data into an object
 * tree, renders it as SDF XML text and applies the XSLT to write the output. The static fields
 * hold the paths for the current run, so Main must set appPath before any conversion.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace Cylebex.Tools.DbcAutoDoc
{
    static class Program
    {
        /// <summary>
        /// Overwritten by each GenerateDocumentation call and read later by DoTransform.
        /// </summary>
        private static string inputDbcFile = "";
        private static string outputFileName = "";
        private static string appPath = "";
        /// <summary>
        /// Looked up in appPath, the executable's folder, not in the working directory.
        /// </summary>
        private static string transformFile = "htmltransform.xslt";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // This handler sees only exceptions raised on the Windows Forms UI thread;
            // console-mode errors reach the catch below instead.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            try
            {
                // Must be set before GenerateDocumentation, which builds the transform path from
                // it.
                appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                //Do the GUI
                if (args.Length == 0 || args.Length > 2)
                {
                    // Example: `tool a.dbc` writes a.html beside the input, and `tool a.dbc
                    // out.html` writes out.html.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }
                else
                {
                    //Do the console
                    if (args.Length == 1)
                        GenerateDocumentation(args[0], DefaultOutputFileName(args[0]));
                    else
                        GenerateDocumentation(args[0], args[1]);

                    // Reached only if GenerateDocumentation returned without throwing.
                    Console.WriteLine("Transform successful");
                }
            }
            catch (Exception ex)
            {
                // Prints only the message, with no stack trace and no trailing newline.
                WriteErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The page's default path: the input's folder and name, with .html.
        /// </summary>
        internal static string DefaultOutputFileName(string inputFile)
        {
            // Example: C:\data\car.dbc gives C:\data\car.html.
            return Path.Combine(Path.GetDirectoryName(inputFile), Path.GetFileNameWithoutExtension(inputFile) + ".html");
        }

        /// <summary>
        /// The conversion that the console and MainForm share: writes the page for the .dbc
        /// inputFile to outputFile, or throws with what went wrong.
        /// </summary>
        internal static void GenerateDocumentation(string inputFile, string outputFile)
        {
            inputDbcFile = inputFile;
            outputFileName = outputFile;

            // Both files are checked before plugin discovery, so a missing file fails with a
            // readable message.
            if (!File.Exists(inputDbcFile))
            {
                throw new Exception("Cannot find the specified input path - " + inputDbcFile);
            }
            if (!File.Exists(appPath + "\\" + transformFile))
            {
                throw new Exception("Cannot find the transform file, " + transformFile);
            }

            InterfaceDiscovery.InitialiseAvailableConverters();
            // The writer lookup below uses the same identifier string; null means no reader
            // accepted this file.
            IDataReader dbcReader = InterfaceDiscovery.GetValidDataReader("755BC705-AE99-4f50-A3EF-DC75A3F99C54", inputDbcFile);
            if (dbcReader == null)
            {
                throw new Exception("Couldn't find a data reader for " + inputDbcFile + ". Invalid file format.");
            }
            dbcReader.FileName = inputDbcFile;
            IDataWriter tmpSdfTranslator = InterfaceDiscovery.GetValidDataWriter("755BC705-AE99-4f50-A3EF-DC75A3F99C54", "temp.sdf");
            if (tmpSdfTranslator == null)
            {
                throw new Exception("Couldn't create intermediary SDF converter. Ensure the SDF plugin is available.");
            }
            // This writer's output is taken as a string by GetTextData in DoTransform.
            tmpSdfTranslator.FileName = "temp.sdf";

            DoTransform(ref dbcReader, ref tmpSdfTranslator);
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBox.Show("An error has occured\n\n" + e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void DoTransform(ref IDataReader dbcReader, ref IDataWriter tmpSdfTranslator)
        {
            ObjectItem tmpO = null;
            // ReadData fills tmpO through the ref parameter, starting from null.
            dbcReader.ReadData(ref tmpO);
            string tmpSdf = tmpSdfTranslator.GetTextData(tmpO);
            // Each CRLF becomes the escaped text "&lt;br/&gt;", so after parsing, the text holds
            // the characters "<br/>" rather than a br element.
            tmpSdf = tmpSdf.Replace("\r\n", "&lt;br/&gt;");

            XmlDocument xslt = new XmlDocument();
            xslt.Load(appPath + "\\" + transformFile);

            XmlDocument xml = new XmlDocument();
            // With no resolver, external references such as DTDs are not fetched while parsing.
            xml.XmlResolver = null;
            xml.LoadXml(tmpSdf);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The page gets no <?xml?> declaration line.
            settings.OmitXmlDeclaration = true;

            XmlWriter writer = null;
            try
            {
                // Creates the output file, or overwrites it if it already exists.
                writer = XmlWriter.Create(outputFileName, settings);

                XslCompiledTransform tmpTransform = new XslCompiledTransform();
                tmpTransform.Load(xslt);
                tmpTransform.Transform(xml, writer);
            }
            finally
            {
                // Closing in finally releases the output file even when Load or Transform throws.
                if (writer != null)
                    writer.Close();
            }
        }

        private static void WriteErrorMessage(string message)
        {
            // The original colour is restored, so only the "Error: " prefix prints in red.
            ConsoleColor c = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write("Error: ");
            Console.ForegroundColor = c;
            Console.Write(message);
        }
    }
}
