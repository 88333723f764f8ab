/*
 * Wraps one UICost for COM callers. Its properties read and write the cost's fields directly and
 * turn the employee, responsible and category data into wrapper objects on first access. Setters
 * pass their change through the inherited CheckSetter, while Delete and MoveTo call CheckBrowse
 * first. Changes reach storage only through UIApplication.ExecuteCommand: Post picks the add or
 * edit command from the inherited _state, and Delete and MoveTo send their own commands.
 * Exceptions from these commands come back as ErrInfo values instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using XTViewModel;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using CommonStrings;
using XTViewModel.VMCommand;
using DalteRen.Shared;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("58CFED55-CC64-47E3-8E2B-B9C638CA4C96")]
    public class Cost : BaseObject, Interfaces.ICost
    {
        #region variables

        /// <summary>
        /// Not null after construction, because the internal constructor substitutes a placeholder
        /// cost when given null.
        /// </summary>
        private UICost _data = null;
        private Employee _employee = null;
        private Employee _responsible = null;
        private CostCategory _costCategory = null;

        private Node _node = null;

        #endregion

        #region ctor

        /// <summary>
        /// Chains with null so that the internal constructor builds a placeholder cost with AutoID
        /// -1. It then marks the object for creation, so that Post sends the add command.
        /// </summary>
        public Cost()
            : this((UICost)null)
        {
            _state = XTBackend2.Helper.ObjectState.Create;
        }
        /// <summary>
        /// Used to wrap existing data, as CostList does; the state is left as the base constructor
        /// sets it.
        /// </summary>
        internal Cost(UICost data = null)
            : base()
        {
            _data = data ?? new UICost(new CostData() { AutoID = -1 }, new UINode());
        }

        #endregion

        #region internal

        internal UICost UICost { get { return _data; } }

        #endregion

        #region ICost Member

        public Node Node
        {
            get
            {
                // Created with no arguments on first read and cached; it is not built from _data.
                if (_node == null)
                {
                    _node = new Node();
                }

                return _node;
            }
        }

        public Employee Employee
        {
            get
            {
                if (_employee == null)
                {
                    // Built once from the employee data present at first read; later reads return
                    // the same wrapper.
                    _employee = new Employee(new UIEmployee(_data.Cost.EmployeeData));
                }

                return _employee;
            }
        }

        public DateTime Date
        {
            get
            {
                return _data.Cost.Date;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Cost.Date = value;
                });
            }
        }

        public CostCategory Category
        {
            get
            {
                if (_costCategory == null)
                {
                    _costCategory = new CostCategory(_data.Cost.Category);
                }

                return _costCategory;
            }
            set
            {
                // Keeps the wrapper for the getter and copies its AutoID into the underlying
                // CategoryID. A category that still has AutoID -1 is therefore stored as -1.
                CheckSetter(() =>
                {
                    _costCategory = value;
                    _data.CategoryID = value.AutoID;
                });
            }
        }

        public Employee Responsible
        {
            get
            {
                if (_responsible == null)
                {
                    _responsible = new Employee(new UIEmployee(_data.Cost.ResponsibleData));
                }

                return _responsible;
            }
            set
            {
                // Stores the employee behind the wrapper's UIEmployee, while the cached wrapper
                // serves later reads of Responsible.
                CheckSetter(() =>
                {
                    _responsible = value;
                    _data.Responsible = value.UIEmployee.Employee;
                });
            }
        }

        public decimal NetCost
        {
            get
            {
                return _data.NetCost;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.NetCost = value;
                });
            }
        }

        public decimal GrossCost
        {
            get
            {
                return _data.GrossCost;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.GrossCost = value;
                });
            }
        }

        public string Description
        {
            get
            {
                return _data.Cost.Description;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Cost.Description = value;
                });
            }
        }

        public string Memo
        {
            get
            {
                return _data.Cost.Memo;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Cost.Memo = value;
                });
            }
        }

        public ErrInfo Delete()
        {
            CheckBrowse();

            try
            {
                // A failing command is reported through an ErrInfo built from the exception rather
                // than thrown to the caller.
                UIApplication.ExecuteCommand(new CostDeleteCommandUI(_data));
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            return new ErrInfo(0, "", 0, "");
        }

        public ErrInfo MoveTo(Node node)
        {
            CheckBrowse();

            try
            {
                // The move command takes a list, so the single cost goes in as a one-item list,
                // and the target is passed as a new UINode over the node's package.
                UIApplication.ExecuteCommand(new CostMoveCommandUI(new List<UICost> { _data }, new UINode(node.UINodeData.Package)));
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            return new ErrInfo(0, "", 0, "");
        }

        public override ErrInfo Edit()
        {
            // Refuses before the base edit when the cost columns deny edit access, returning code
            // 42 with the access-error text.
            if (!VMTools.Default.Columns.CostColumns.HasEditAccess)
            {
                return new ErrInfo(42, Strings.Error_Access, 0, "");
            }
            return base.Edit();
        }

        public override ErrInfo Post()
        {
            try
            {
                // Neither state check changes _state, so at most one command runs. In any other
                // state no command is sent and only base.Post is called.
                if (_state == XTBackend2.Helper.ObjectState.Create)
                {
                    // a new cost is booked by the logged-in user (ICost sets no employee)
                    _data.Cost.EmployeeID = VMTools.Default.UserID;
                    UIApplication.ExecuteCommand(new CostAddCommandUI(_data));
                }
                if (_state == XTBackend2.Helper.ObjectState.Edit)
                {
                    UIApplication.ExecuteCommand(new CostEditCommandUI(_data));
                }
            }
            catch (Exception ex)
            {
                // Returning here skips base.Post, so a failed command leaves the base post step
                // undone.
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            return base.Post();
        }

        #endregion
    }
}
