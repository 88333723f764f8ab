/*
 * Keeps an in-memory list of CostCategory wrappers, built from either UI or data-contract category
 * records, and exposes it to COM by index, count and enumerator. AddCategory and DeleteCategory
 * keep the list in step with storage. A new category is posted before it is listed, and a deleted
 * one leaves the list only after the delete command succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using XTViewModel;
using DalteRen.DataContracts;
using XTBackend2.Helper;
using CommonStrings;
using XTViewModel.VMCommand;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2783D6ED-E928-4BBE-AD17-E4A4AE531060")]
    public class CostCategories : BaseCOM, Interfaces.ICostCategories
    {
        #region variables

        private readonly List<CostCategory> _costCategories;

        #endregion

        #region ctor

        /// <summary>
        /// The cast selects the UICostCategory overload; without it, a bare null would match both
        /// internal constructors.
        /// </summary>
        public CostCategories()
            : this((IEnumerable<UICostCategory>)null)
        {
        }
        /// <summary>
        /// A null argument yields an empty list.
        /// </summary>
        internal CostCategories(IEnumerable<UICostCategory> data = null)
            : base()
        {
            _costCategories = data != null ? data.Select(cc => new CostCategory(cc)).ToList() : new List<CostCategory>();
        }
        internal CostCategories(IEnumerable<CostCategoryData> data)
        {
            _costCategories = data.Select(cc => new CostCategory(cc)).ToList();
        }

        #endregion

        #region ICostCategories Member

        public CostCategory this[object index]
        {
            get
            {
                return this.getItem(index);
            }
        }

        public int Count
        {
            get { return _costCategories.Count; }
        }

        public ErrInfo AddCategory(CostCategory costCategory)
        {
            try
            {
                // AutoID -1 marks a category made through the public constructor and not yet
                // stored, so only such categories are posted. A posting error is returned and the
                // category is not listed, while an already stored category is listed without
                // posting.
                if (costCategory.AutoID == -1)
                {
                    ErrInfo posted = costCategory.Post();
                    if (posted.ErrNo != 0)
                        return posted;
                }
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }
            _costCategories.Add(costCategory);

            return new ErrInfo(0, "", 0, "");
        }

        public ErrInfo DeleteCategory(CostCategory costCategory)
        {
            try
            {
                // The delete runs on a new UICostCategory over the category's data. If it throws,
                // the error is returned and the list keeps the category.
                UIApplication.ExecuteCommand(new CostCategoryDeleteCommandUI(new UICostCategory(costCategory.CostCategoryData)));
            }
            catch (Exception ex)
            {
                return XTBackend2.Helper.BackendTools.AssignExceptionToErrInfo(ex, 42);
            }
            _costCategories.Remove(costCategory);

            return new ErrInfo(0, "", 0, "");
        }

        public System.Collections.IEnumerator Enumerator
        {
            get { return _costCategories.GetEnumerator(); }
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
        /// With three categories, index 2 returns the third, while index 3 falls through both tests
        /// to null. A string returns the first category whose Name equals it exactly. Any other
        /// index type, such as a long or a short, also returns null.
        /// </summary>
        private CostCategory getItem(object index)
        {
            if (index.GetType() == typeof(int))
            {
                int cur = Convert.ToInt32(index);
                if (cur < _costCategories.Count)
                {
                    return _costCategories[cur];
                }
            }

            if (index.GetType() == typeof(string))
            {
                return _costCategories.FirstOrDefault(cc => cc.Name == Convert.ToString(index));
            }

            return null;
        }

        #endregion
    }
}
