/*
 * Declares the COM-visible dual contract for one group. It has a name, description and remark, a
 * read-only member list, and actions to add or remove members and to delete the group, each
 * returning an ErrInfo alongside Edit, Post and Cancel.
 */
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
        Guid("4D5EF795-D7AA-4F47-8083-70FDCD6FDC24"),
        InterfaceType(InterfaceIsDual)]
    public interface IGroup: IBaseObject
    {
        //methods
        [DispId(101)]
        ErrInfo Edit();

        [DispId(102)]
        ErrInfo Post();

        [DispId(103)]
        ErrInfo Cancel();

        //properties
        [DispId(201)]
        EmployeeList Members { get; }

        [DispId(202)]
        string Name { get; set; }

        [DispId(203)]
        string Description { get; set; }

        [DispId(204)]
        string Remark { get; set; }

        /// <summary>
        /// Members has no setter, so membership changes go through AddMember and RemoveMember.
        /// </summary>
        [DispId(205)]
        ErrInfo AddMember(Employee employee);

        [DispId(206)]
        ErrInfo RemoveMember(Employee employee);

        [DispId(207)]
        ErrInfo Delete();
    }
}
