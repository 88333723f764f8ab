/*
 * Defines the COM-visible dual contract for one customer record: address and contact fields, an
 * external wage rate, and links to responsible employees and to contacts. Field changes sit
 * alongside Edit, Post and Cancel, and each action returns an ErrInfo for the caller to inspect.
 */
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// The Guid identifies the interface to COM and late-bound callers bind by the DispIds, so
    /// changing either breaks clients built against the current type library.
    /// </summary>
    [ComVisible(true),
    Guid("EFCADD46-A9C4-4D7F-96EB-2B632835814A"),
    InterfaceType(InterfaceIsDual)]
    public interface ICustomer: IBaseObject
    {
        //methods
        [DispId(101)]
        ErrInfo Edit();

        [DispId(102)]
        ErrInfo Post();

        [DispId(103)]
        ErrInfo Cancel();

        // properties
        [DispId(201)]
        int AutoID { get; }

        [DispId(202)]
        string Name { get; set; }

        [DispId(203)]
        string Street { get; set; }

        [DispId(204)]
        string PostalCode { get; set; }

        [DispId(205)]
        string PostBox { get; set; }

        [DispId(206)]
        string Place { get; set; }

        [DispId(207)]
        string Phone { get; set; }

        [DispId(208)]
        string Fax { get; set; }

        [DispId(209)]
        string Mail { get; set; }

        [DispId(210)]
        double WageExtern { get; set; }

        //methods
        [DispId(301)]
        ErrInfo LinkPIC(Employee employee);

        [DispId(302)]
        ErrInfo RemovePIC(Employee Employee);

        [DispId(303)]
        ErrInfo LinkContact(Contact contact);

        [DispId(304)]
        ErrInfo RemoveContact(Contact contact);

        [DispId(305)]
        ErrInfo Delete();

        //properties
        [DispId(319)]
        EmployeeList PICs { get; }

        [DispId(322)]
        ContactList Contacts { get; }
    }
}
