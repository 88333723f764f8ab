/*
 * Holds contacts in a protected list and exposes them to COM callers through an indexer, a count
 * and an enumerator. The indexer passes its object argument to getItem, which reads an int as a
 * position and a string as a name. Contacts derives from this class and appends to the same list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0DD049C6-9069-4715-8D94-30E73E46723E")]
    public class ContactList : Interfaces.IContactList
    {
        #region variables

        /// <summary>
        /// Protected so that the Contacts subclass can append to it; the constructor creates it
        /// empty.
        /// </summary>
        protected List<Contact> _contacts;

        #endregion

        #region ctor

        public ContactList()
            : base()
        {
            _contacts = new List<Contact>();
        }

        #endregion

        #region IContactList Member

        public Contact this[object index]
        {
            get
            {
                return this.getItem(index);
            }
        }

        public int Count
        {
            get { return _contacts.Count; }
        }

        public IEnumerator Enumerator
        {
            get { return _contacts.GetEnumerator(); }
        }

        #endregion

        #region IEnumerable Member

        public IEnumerator GetEnumerator()
        {
            return this.Enumerator;
        }

        #endregion

        #region private

        /// <summary>
        /// Only a boxed int or a string is handled. An int at or past Count falls through to the
        /// string test and yields null. A string is compared with SurName first, and with PreName
        /// only if no surname equals it. So a contact whose surname matches wins over an earlier
        /// contact whose first name matches.
        /// </summary>
        private Contact getItem(object index)
        {
            if (index.GetType() == typeof(int))
            {
                int cur = Convert.ToInt32(index);
                if (cur < _contacts.Count)
                {
                    return _contacts[cur];
                }
            }

            if (index.GetType() == typeof(string))
            {
                var con = _contacts.FirstOrDefault(c => c.SurName == Convert.ToString(index));

                if (con == null)
                {
                    con = _contacts.FirstOrDefault(c => c.PreName == Convert.ToString(index));
                }

                return con;
            }

            return null;
        }

        #endregion
    }
}
