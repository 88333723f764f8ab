/*
 * Adds insertion on top of ContactList: AddContact appends the given contact to the inherited list
 * and reports success.
 */
using System;
using System.Runtime.InteropServices;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("52581C64-BEA6-4A6D-A9E4-047D37842C87")]
    public class Contacts : ContactList, Interfaces.IContacts
    {
        #region ctor

        public Contacts()
            : base()
        {
        }
        #endregion

        #region IContacts Member

        /// <summary>
        /// Nothing is checked before the append, and every call returns the zero ErrInfo.
        /// </summary>
        public ErrInfo AddContact(Contact contact)
        {
            _contacts.Add(contact);

            return new ErrInfo(0, "", 0, "");
        }

        #endregion
    }
}
