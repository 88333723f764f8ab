/*
 * Lists the sessions of one UI node to COM clients with Count, an index and enumeration. The
 * session wrappers are rebuilt from the node each time they are needed, so Count, the index and
 * enumeration all read the node's current sessions, and two reads of the same index return
 * different Session objects. A list with no node is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using XTViewModel;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("105B65F0-A208-42E1-8055-7CB0D226721E")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SessionList : BaseCOM, ISessionList
    {
        #region Constructor
        /// <summary>
        /// COM needs a public parameterless constructor; a list made this way has no node and so
        /// always reports zero sessions.
        /// </summary>
        public SessionList() : this(null) { }

        internal SessionList(UINode node = null)
        {
            _node = node;
        }
        #endregion

        #region Members
        protected UINode _node;
        #endregion

        protected List<Session> Sessions {
            get
            {
                if (_node == null)
                    return new List<Session>();
                // Builds a new Session for every session on each access; for a node with 3
                // sessions, reading Count and then item 0 builds 6 wrappers.
                return _node.Sessions.Select(s => new Session(s)).ToList();
            }
        }

        #region ISessionList Members
        public Session this[object index]
        {
            get
            {
                return getItem(index);
            }
        }

        public int Count
        {
            get { return Sessions.Count;}
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator Enumerator
        {
            get
            {
                return Sessions.GetEnumerator();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerator;
        }
        #endregion

        #region Privates

        Session getItem(object index)
        {
            // Only a boxed int is accepted; a long, short or string index returns null. An int
            // outside 0 to Count-1 is passed straight to the List indexer, which throws
            // ArgumentOutOfRangeException.
            if (index.GetType() == typeof(int))
                return Sessions[Convert.ToInt32(index)];
            return null;
        }
        #endregion
    }
}
