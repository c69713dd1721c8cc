using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Dbc
{
    /// <summary>
    /// Reads a CAN database (.dbc) into a Network item holding its Node and Message items, each
    /// message holding its Signal items. BU_, BO_, SG_ and CM_ are read; other sections are skipped.
    /// </summary>
    [DataConverter("755BC705-AE99-4f50-A3EF-DC75A3F99C54", ".dbc")]
    public class DbcReader : IDataReader
    {
        private static readonly Regex messageLine = new Regex(@"^BO_\s+(\d+)\s+(\w+)\s*:\s*(\d+)\s+(\w+)$");
        // SG_ name [M | mN] : start|length@order sign (factor,offset) [min|max] "unit" receivers
        private static readonly Regex signalLine = new Regex(@"^SG_\s+(\w+)\s+(?:(M|m\d+M?)\s+)?:\s*(\d+)\|(\d+)@([01])([+-])\s*\(([^,]+),([^)]+)\)\s*\[([^|]+)\|([^\]]+)\]\s*""([^""]*)""\s*(.*)$");
        // CM_ [BU_ node | BO_ id | SG_ id signal] "text";
        private static readonly Regex commentText = new Regex(@"^CM_\s+(?:(BU_\s+\w+|BO_\s+\d+|SG_\s+\d+\s+\w+)\s+)?""(.*)""\s*;$", RegexOptions.Singleline);
        private static readonly string[] messageValues = { "Id", "Name", "DLC", "Transmitter" };
        private static readonly string[] signalValues = { "Name", "Multiplexer", "StartBit", "Length", "ByteOrder", "ValueType", "Factor", "Offset", "Minimum", "Maximum", "Unit", "Receivers" };

        public string FileName { get; set; }

        public void ReadData(ref ObjectItem item)
        {
            item = new ObjectItem("Network");
            // What a CM_ line can name, by the words that name it: "" is the network itself.
            Dictionary<string, ObjectItem> described = new Dictionary<string, ObjectItem>();
            described[""] = item;
            ObjectItem message = null;
            string[] lines = File.ReadAllLines(FileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                switch (line.Split(' ', '\t', ':')[0])
                {
                    case "BU_":
                        foreach (string name in line.Substring(line.IndexOf(':') + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            ObjectItem node = new ObjectItem("Node");
                            node.Values["Name"] = name;
                            item.Items.Add(node);
                            described["BU_ " + name] = node;
                        }
                        break;
                    case "BO_":
                        message = AddItem(item, "Message", messageValues, Read(messageLine, line, i));
                        described["BO_ " + message.Values["Id"]] = message;
                        break;
                    case "SG_":
                        Match sg = Read(signalLine, line, i);
                        if (message == null)
                        {
                            throw LineError(line, i);
                        }
                        ObjectItem signal = AddItem(message, "Signal", signalValues, sg);
                        signal.Values["ByteOrder"] = sg.Groups[5].Value == "1" ? "Intel" : "Motorola";
                        signal.Values["ValueType"] = sg.Groups[6].Value == "+" ? "Unsigned" : "Signed";
                        signal.Values["Receivers"] = string.Join(", ", sg.Groups[12].Value.Split(new[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                        described["SG_ " + message.Values["Id"] + " " + signal.Values["Name"]] = signal;
                        break;
                    case "CM_":
                        // The NS_ section lists CM_ alone; a comment has its opening quote on its first line.
                        if (!line.Contains("\""))
                        {
                            break;
                        }
                        // A comment runs on over lines up to its closing quote and semicolon; its
                        // line breaks are kept as CRLF whatever the platform.
                        while (!(line.Split('"').Length % 2 == 1 && line.EndsWith(";")) && i + 1 < lines.Length)
                        {
                            line += "\r\n" + lines[++i].TrimEnd();
                        }
                        Match cm = commentText.Match(line);
                        ObjectItem target;
                        if (cm.Success && described.TryGetValue(Regex.Replace(cm.Groups[1].Value, @"\s+", " "), out target))
                        {
                            target.Values["Comment"] = cm.Groups[2].Value;
                        }
                        break;
                }
            }
        }

        private static Match Read(Regex pattern, string line, int index)
        {
            Match match = pattern.Match(line);
            if (!match.Success)
            {
                throw LineError(line, index);
            }
            return match;
        }

        private static Exception LineError(string line, int index)
        {
            return new FormatException("Cannot read line " + (index + 1) + " of the DBC file: " + line);
        }

        private static ObjectItem AddItem(ObjectItem parent, string kind, string[] names, Match values)
        {
            ObjectItem child = new ObjectItem(kind);
            for (int i = 0; i < names.Length; i++)
            {
                child.Values[names[i]] = values.Groups[i + 1].Value.Trim();
            }
            parent.Items.Add(child);
            return child;
        }
    }
}
