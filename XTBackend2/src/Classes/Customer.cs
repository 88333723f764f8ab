/*
 * Wraps one customer record for COM clients. Each getter reads the shared CustomerData, and each
 * setter passes its change to the base class's CheckSetter. Delete and Post send the record to the
 * host through UIApplication.ExecuteCommand, and any exception from those commands comes back as
 * an ErrInfo with code 42, not as a throw. Post picks the add or edit command from _state, which
 * the public constructor sets to Create. Linking and removing contacts or responsible persons is
 * answered with a "Not supported" error.
 */
using System;
using System.Runtime.InteropServices;
using XTViewModel;
using DalteRen.DataContracts;
using XTBackend2.Helper;
using CommonStrings;
using XTViewModel.VMCommand;
using DalteRen.Shared;

namespace XTBackend2.Classes
{
    /// <summary>
    /// The Guid fixes the COM class identity, so changing it breaks clients that were registered
    /// against the old value.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("85E4E10E-466F-48BD-9140-F9306E0E1BB7")]
    public class Customer : BaseObject, Interfaces.ICustomer
    {
        #region variables

        /// <summary>
        /// The one record that every property, Delete and Post work on. The constructors never
        /// leave it null, because a null argument is replaced by a fresh record.
        /// </summary>
        private CustomerData _data;

        #endregion

        #region ctor

        public Customer()
            : this((CustomerData)null)
        {
            // Only the public constructor sets the Create state, which makes Post run the add
            // command.
            _state = XTBackend2.Helper.ObjectState.Create;
        }

        internal Customer(CustomerData data = null)
            : base()
        {
            // AutoID -1 marks a customer that is not stored yet; Customers.AddCustomer relies on
            // it.
            _data = data ?? new CustomerData() { AutoID = -1 };
        }

        #endregion

        #region ICustomer Member

        /// <summary>
        /// Read-only for COM clients. It stays -1 for a customer made through either constructor
        /// without data, because nothing in this class assigns it.
        /// </summary>
        public int AutoID
        {
            get { return _data.AutoID; }
        }

        /// <summary>
        /// Lets other backend classes reach the record itself, not a copy built from the COM
        /// properties.
        /// </summary>
        internal CustomerData CustomerData { get { return _data; } }

        public string Name
        {
            get
            {
                // The COM name maps to the record's Title field.
                return _data.Title;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Title = value;
                });
            }
        }

        public string Street
        {
            get
            {
                return _data.Street;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Street = value;
                });
            }
        }

        public string PostalCode
        {
            get
            {
                return _data.PostalCode;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.PostalCode = value;
                });
            }
        }

        public string PostBox
        {
            get
            {
                return _data.PostBox;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.PostBox = value;
                });
            }
        }

        public string Place
        {
            get
            {
                return _data.Place;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Place = value;
                });
            }
        }

        public string Phone
        {
            get
            {
                return _data.Phone;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Phone = value;
                });
            }
        }

        public string Fax
        {
            get
            {
                return _data.Fax;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Fax = value;
                });
            }
        }

        public string Mail
        {
            get
            {
                return _data.Mail;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Mail = value;
                });
            }
        }

        public double WageExtern
        {
            get
            {
                // Stored as decimal and exposed as double. Setting NaN, infinity or a value
                // outside the decimal range throws OverflowException.
                return (double)_data.ExternalWage;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.ExternalWage = (decimal)value;
                });
            }
        }

        /// <summary>
        /// Each read builds a new EmployeeList with no arguments and passes nothing from _data, so
        /// two reads never return the same instance.
        /// </summary>
        public EmployeeList PICs
        {
            get
            {
                return new EmployeeList();
            }
        }

        /// <summary>
        /// Like PICs, this builds a new ContactList on every read and does not use the record.
        /// </summary>
        public ContactList Contacts
        {
            get
            {
                return new ContactList();
            }
        }

        public ErrInfo Delete()
        {
            // Runs outside the try, so its exceptions reach the caller directly.
            CheckBrowse();

            try
            {
                // The delete command gets the record itself, so the host identifies the customer
                // from its fields.
                UIApplication.ExecuteCommand(new CustomerDeleteCommandUI(_data));
            }
            catch (Exception ex)
            {
                // Every exception from the command maps to code 42, the same code this class uses
                // for access and not-supported errors.
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            // Success is code 0 with empty texts.
            return new ErrInfo(0, "", 0, "");
        }

        /// <summary>
        /// Returns error 42 at once and leaves both the record and the object state untouched. The
        /// three methods below do the same.
        /// </summary>
        public ErrInfo LinkContact(Contact contact)
        {
            return new ErrInfo(42, "Not supported", 0, "");
        }

        public ErrInfo LinkPIC(Employee employee)
        {
            return new ErrInfo(42, "Not supported", 0, "");
        }

        public ErrInfo RemoveContact(Contact contact)
        {
            return new ErrInfo(42, "Not supported", 0, "");
        }

        public ErrInfo RemovePIC(Employee Employee)
        {
            return new ErrInfo(42, "Not supported", 0, "");
        }

        public override ErrInfo Edit()
        {
            // If the user lacks edit access to customer columns, base.Edit is not called and error
            // 42 is returned with the access-denied text.
            if (!VMTools.Default.Columns.CustomerColumns.HasEditAccess)
            {
                return new ErrInfo(42, Strings.Error_Access, 0, "");
            }

            return base.Edit();
        }

        public override ErrInfo Post()
        {
            try
            {
                // base.Post runs only if no command threw; a failure returns error code 42
                // instead.
                if (_state == XTBackend2.Helper.ObjectState.Create)
                {
                    // A new customer is added with an empty wage list.
                    UIApplication.ExecuteCommand(new CustomerAddCommandUI(_data, new WageList()));
                }
                // This is a separate if, not an else, so _state is read again here. In the Create
                // state only the add branch matches.
                if (_state == XTBackend2.Helper.ObjectState.Edit)
                {
                    // The stored wages are loaded from the server and handed to the edit command
                    // together with the changed data.
                    var wages = new WageList(CurrentBackend.CurrentServer.Instance().CustomerMethods.GetCustomerWages(_data.AutoID));

                    UIApplication.ExecuteCommand(new CustomerEditCommandUI(_data, wages));
                }
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }
            // Reached only after a command succeeded, or when the state was neither Create nor
            // Edit and no command ran.
            return base.Post();
        }

        #endregion
    }
}
