using System.Collections.Generic;
using System.Text;
using System.Xml;
using CYLEBEX.FileConverters.Core;
using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Sdf
{
    /// <summary>
    /// Writes the item tree as SDF, an XML text: an element named after each item's kind, holding
    /// an element for each of its values and then its child items.
    /// </summary>
    [DataConverter("755BC705-AE99-4f50-A3EF-DC75A3F99C54", ".sdf")]
    public class SdfWriter : IDataWriter
    {
        public string FileName { get; set; }

        public string GetTextData(ObjectItem item)
        {
            // No line break is put between elements and those inside values are left as they
            // are, so a CRLF in the text stands only inside a value.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.NewLineHandling = NewLineHandling.None;
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                WriteItem(writer, item);
            }
            return text.ToString();
        }

        private static void WriteItem(XmlWriter writer, ObjectItem item)
        {
            writer.WriteStartElement(item.Kind);
            foreach (KeyValuePair<string, string> value in item.Values)
            {
                writer.WriteElementString(value.Key, value.Value);
            }
            foreach (ObjectItem child in item.Items)
            {
                WriteItem(writer, child);
            }
            writer.WriteEndElement();
        }
    }
}
