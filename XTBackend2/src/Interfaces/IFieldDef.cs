using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Supplies information about one field
    /// </summary>
    [ComVisible(true), Guid("6B3D52E9-37D8-4980-92D2-4485BF6ED976"), InterfaceType(InterfaceIsDual)]
    public interface IFieldDef
    {
        /// <summary>
        /// The fields column in the database.
        /// </summary>
        [DispId(201)]
        int Number { get; }

        /// <summary>
        /// A short version of the fields' purpose.
        /// </summary>
        [DispId(202)]
        string Title { get; }

        /// <summary>
        /// The a description of the fields' purpose for the actual language. To be used for exports only.
        /// </summary>
        [DispId(203)]
        string ExportTitle { get; }

        /// <summary>
        /// Determines wether the title should have one or more lines.
        /// </summary>
        [DispId(204)]
        int Lines { get; }
    }
}
