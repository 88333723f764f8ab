/*
 * Extends the contact list with AddContact at DispId 301, above the list's own DispIds 201 and
 * 202.
 */
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("4F06B793-499E-4308-9ED7-9C45589FEC94"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContacts : IContactList
    {
        /// <summary>
        /// creates a new contact
        /// </summary>
        [DispId(301)]
        ErrInfo AddContact(Contact contact);
    }
}
