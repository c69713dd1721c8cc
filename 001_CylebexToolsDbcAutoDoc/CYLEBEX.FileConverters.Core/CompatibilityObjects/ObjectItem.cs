using System.Collections.Generic;

namespace CYLEBEX.FileConverters.Core.CompatibilityObjects
{
    /// <summary>
    /// One node of the tree that readers and writers exchange, such as the network, a node, a
    /// message or a signal: its kind, its named values and its child items.
    /// </summary>
    public class ObjectItem
    {
        public ObjectItem(string kind)
        {
            Kind = kind;
            Values = new Dictionary<string, string>();
            Items = new List<ObjectItem>();
        }

        public string Kind { get; private set; }

        public Dictionary<string, string> Values { get; private set; }

        public List<ObjectItem> Items { get; private set; }
    }
}
