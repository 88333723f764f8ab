using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// The Edit, Post and Cancel redeclarations keep DispIds 101 to 103 on this dual interface.
    /// </summary>
    [ComVisible(true), Guid("DC9674E6-4668-428E-B37B-A063B181BE93"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContact : IBaseObject
    {
        [DispId(101)]
        new ErrInfo Edit();

        [DispId(102)]
        new ErrInfo Post();

        [DispId(103)]
        new ErrInfo Cancel();

        /// <summary>
        /// get the autoid
        /// </summary>
        [DispId(201)]
        int AutoID { get; }

        /// <summary>
        /// prename property
        /// </summary>
        [DispId(202)]
        string PreName { get; set; }

        /// <summary>
        /// surname property
        /// </summary>
        [DispId(203)]
        string SurName { get; set; }

        /// <summary>
        /// company
        /// </summary>
        [DispId(204)]
        Customer Company { get; }

        /// <summary>
        /// department
        /// </summary>
        [DispId(205)]
        string Department { get; set; }

        /// <summary>
        /// phone number
        /// </summary>
        [DispId(206)]
        string Phone { get; set; }

        /// <summary>
        /// fax number
        /// </summary>
        [DispId(207)]
        string Fax { get; set; }

        /// <summary>
        /// email address
        /// </summary>
        [DispId(208)]
        string Mail { get; set; }

        /// <summary>
        /// mobile number
        /// </summary>
        [DispId(209)]
        string Mobile { get; set; }
        /// <summary>
        /// deletes the contact
        /// </summary>
        [DispId(210)]
        ErrInfo Delete();

        /// <summary>
        /// sets the company of a contact
        /// </summary>
        /// <param name="customer">the target customer</param>
        [DispId(211)]
        ErrInfo SetCompany(Customer customer);
    }
}
