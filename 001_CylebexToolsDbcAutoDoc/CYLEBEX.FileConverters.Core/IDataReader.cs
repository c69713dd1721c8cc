using CYLEBEX.FileConverters.Core.CompatibilityObjects;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// A converter that reads one kind of file into the format-neutral item tree.
    /// </summary>
    public interface IDataReader
    {
        string FileName { get; set; }

        /// <summary>
        /// Reads FileName and puts the tree it builds in item.
        /// </summary>
        void ReadData(ref ObjectItem item);
    }
}
