using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Holds information about Errors.
    /// </summary>
    [ComVisible(true), Guid("0844EEF8-9CF9-47C7-AA8D-1C8FE5EB13B5"), InterfaceType(InterfaceIsDual)]
    public interface IErrInfo
    {
        /// <summary>
        /// returnValue
        /// </summary>
        [DispId(201)]
        int ErrNo { get; set; }

        /// <summary>
        /// description for returnValue
        /// </summary>
        [DispId(202)]
        string ErrDescr { get; }

        /// <summary>
        /// internal returnValue. Set only from data representation layer
        /// </summary>
        [DispId(203)]
        int InternalErrNo { get; }

        /// <summary>
        /// description for internal returnValue.
        /// </summary>
        [DispId(204)]
        string InternalErrDescr { get; }

    }
}
