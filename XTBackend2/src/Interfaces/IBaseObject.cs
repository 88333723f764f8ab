using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using XTBackend2.Helper;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Edit, Post and Cancel use DispIds 101 to 103, which derived interfaces reuse with new
    /// declarations.
    /// </summary>
    [ComVisible(true), Guid("495364F9-7CE6-4501-B13D-4D17CF8EFC53"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBaseObject
    {
        /// <summary>
        /// sets the object into 'edit' state
        /// </summary>
        [DispId(101)]
        ErrInfo Edit();

        /// <summary>
        /// post changes to database
        /// </summary>
        [DispId(102)]
        ErrInfo Post();

        /// <summary>
        /// cancels changes
        /// </summary>
        [DispId(103)]
        ErrInfo Cancel();
    }
}
