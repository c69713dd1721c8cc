using System;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// Names the converter key that a reader or writer serves and the file extension it takes,
    /// such as ".dbc". InterfaceDiscovery chooses converters by these two.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataConverterAttribute : Attribute
    {
        public DataConverterAttribute(string key, string extension)
        {
            Key = key;
            Extension = extension;
        }

        public string Key { get; private set; }

        public string Extension { get; private set; }
    }
}
