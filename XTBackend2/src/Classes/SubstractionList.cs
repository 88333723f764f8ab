/*
 * Holds a list of Substraction objects for COM clients, with Count, an index and enumeration over
 * one list created empty in the constructor. Unlike SessionList, the items are stored once rather
 * than rebuilt, so repeated reads return the same objects.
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
    [Guid("ACAA21BE-4571-4001-8CCF-2A7BA16A2B62")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SubstractionList : BaseCOM, ISubstractionList
    {
        #region Members
        /// <summary>
        /// Readonly, so the list instance never changes after construction, though its contents
        /// could.
        /// </summary>
        readonly List<Substraction> _substractions;
        #endregion

        #region Constructor
        public SubstractionList()
            : base()
        {
            _substractions = new List<Substraction>();
        }
        #endregion

        #region ISubstractionList Members

        public int Count
        {
            get { return _substractions.Count; }
        }

        public Substraction this[object index]
        {
            get
            {
                return getItem(index);
            }
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator Enumerator
        {
            get
            {
                return _substractions.GetEnumerator();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerator;
        }
        #endregion

        #region Privates

        Substraction getItem(object index)
        {
            // Any index that is not a boxed int, such as a string "1" or a long, returns null.
            if (index.GetType() == typeof(int))
            {
                var i = Convert.ToInt32(index);
                // Past-the-end indexes return null: with 3 items, index 3 gives null. Negative
                // ints pass this check and make the List indexer throw
                // ArgumentOutOfRangeException.
                if (i < _substractions.Count)
                    return _substractions[i];
            }
            return null;
        }

        #endregion
    }
}
