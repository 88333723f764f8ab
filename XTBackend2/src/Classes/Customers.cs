/*
 * Keeps a list of Customer wrappers built from CustomerData records and lets callers count it,
 * look up entries by position or title, add customers and enumerate them. The indexer, Count and
 * enumeration all read the same list, so a customer added through AddCustomer shows up in all
 * three. Lookups never change the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using XTViewModel;
using System.Collections;
using DalteRen.Shared;
using XTBackend2.Helper;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3AFEBE65-ADB0-4BDD-A655-32D2C7DCC348")]
    public class Customers : BaseCOM, Interfaces.ICustomers
    {
        #region variables

        private List<Customer> _customers;

        #endregion

        #region ctor

        /// <summary>
        /// The cast selects the CustomerData overload, so a new collection starts with an empty
        /// list.
        /// </summary>
        public Customers()
            : this((IEnumerable<CustomerData>)null)
        {
        }

        internal Customers(IEnumerable<CustomerData> data = null)
            : base()
        {
            // ToList wraps each record once at construction, so records added to the source
            // sequence later never appear here.
            _customers = data != null ? data.Select(cd => new Customer(cd)).ToList() : new List<Customer>();
        }

        #endregion

        #region ICustomers Member

        public int Count
        {
            get
            {
                return _customers.Count;
            }
        }

        public Customer this[object index]
        {
            get
            {
                return this.getItem(index);
            }
        }

        public ErrInfo AddCustomer(Customer customer)
        {
            try
            {
                // Only unstored customers with AutoID -1 run the add command with an empty wage
                // list. A failure returns before the list changes.
                if (customer.AutoID == -1)
                {
                    ErrInfo posted = customer.Post();
                    // A nonzero ErrNo from Post is returned as it is, so its own code is not
                    // replaced by 42.
                    if (posted.ErrNo != 0)
                        return posted;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Post reach the caller as error code 42 rather than as an
                // exception.
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }
            // No duplicate check is made, so adding the same customer twice lists it twice.
            _customers.Add(customer);

            return new ErrInfo(0, "", 0, "");
        }

        public System.Collections.IEnumerator Enumerator
        {
            get { return _customers.GetEnumerator(); }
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
        /// Int gives the position; a string gives the first customer whose Name, which is the
        /// Title, matches exactly. Other types, or an int at or past Count, give null.
        /// </summary>
        private Customer getItem(object index)
        {
            // The type must be exactly int, so a boxed long such as 2L falls through both checks
            // and gives null.
            if (index.GetType() == typeof(int))
            {
                int cur = Convert.ToInt32(index);
                if (cur < _customers.Count)
                {
                    return _customers[cur];
                }
            }

            if (index.GetType() == typeof(string))
            {
                // The == comparison is case-sensitive, so "acme" does not find "Acme", and with
                // duplicate titles the earliest entry wins.
                return _customers.FirstOrDefault(c => c.Name == Convert.ToString(index));
            }

            return null;
        }

        #endregion
    }
}
