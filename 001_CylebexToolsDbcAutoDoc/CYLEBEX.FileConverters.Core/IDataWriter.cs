using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// A converter that writes the format-neutral item tree as one kind of file.
    /// </summary>
    public interface IDataWriter
    {
        string FileName { get; set; }

        /// <summary>
        /// Returns the tree as the text of that kind of file.
        /// </summary>
        string GetTextData(ObjectItem item);
    }
}
