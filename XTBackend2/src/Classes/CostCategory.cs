/*
 * Wraps one CostCategoryData record for COM callers, exposing its name, offset, description and
 * memo, with each setter passing its change through the inherited CheckSetter. A wrapper made by
 * the public constructor starts in Create state around a blank record with AutoID -1. Post then
 * sends an add command, or an edit command in Edit state, before calling the base Post. Delete
 * sends a delete command after CheckBrowse. Each command is sent with a new UICostCategory built
 * over the same record, and exceptions come back as ErrInfo values.
 */
using System;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using XTBackend2.Helper;
using CommonStrings;
using XTViewModel;
using XTViewModel.VMCommand;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("467DD0AE-6D8A-4446-A537-965EB65D2ECB")]
    public class CostCategory : BaseObject, Interfaces.ICostCategory
    {
        #region variabales

        private CostCategoryData _data;

        #endregion

        #region ctor

        /// <summary>
        /// The cast picks the UICostCategory overload, which passes null on so that the blank
        /// record is created.
        /// </summary>
        public CostCategory()
            : this((UICostCategory)null)
        {
            _state = XTBackend2.Helper.ObjectState.Create;
        }
        internal CostCategory(UICostCategory data = null)
            : this(data?.CostCategory)
        {
        }
        internal CostCategory(CostCategoryData data = null)
            : base()
        {
            // AutoID -1 is the value CostCategories.AddCategory checks to decide that a category
            // still has to be posted.
            _data = data ?? new CostCategoryData() { AutoID = -1 };
        }

        #endregion

        #region internal

        internal CostCategoryData CostCategoryData { get { return _data; } }

        #endregion

        #region ICostCategory Member

        public int AutoID
        {
            get { return _data.AutoID; }
        }

        public string Name
        {
            get
            {
                return _data.Name;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Name = value;
                });
            }
        }

        /// <summary>
        /// The record holds a decimal while callers see a double. A double outside the decimal
        /// range, or NaN, throws OverflowException when converted inside the setter.
        /// </summary>
        public double Offset
        {
            get
            {
                return (double)_data.Offset;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Offset = (decimal)value;
                });
            }
        }

        public string Description
        {
            get
            {
                return _data.Description;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Description = value;
                });
            }
        }

        public string Memo
        {
            get
            {
                return _data.Memo;
            }
            set
            {
                CheckSetter(() =>
                {
                    _data.Memo = value;
                });
            }
        }

        public ErrInfo Delete()
        {
            CheckBrowse();

            try
            {
                UIApplication.ExecuteCommand(new CostCategoryDeleteCommandUI(new UICostCategory(_data)));
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            return new ErrInfo(0, "", 0, "");
        }

        /// <summary>
        /// In any state other than Create or Edit no command is sent. An exception returns early
        /// and skips base.Post.
        /// </summary>
        public override ErrInfo Post()
        {
            try
            {
                if (_state == XTBackend2.Helper.ObjectState.Create)
                {
                    UIApplication.ExecuteCommand(new CostCategoryAddCommandUI(new UICostCategory(_data)));
                }
                else if (_state == XTBackend2.Helper.ObjectState.Edit)
                {
                    UIApplication.ExecuteCommand(new CostCategoryEditCommandUI(new UICostCategory(_data)));
                }
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }

            return base.Post();
        }

        #endregion
    }
}
