/*
 * Exposes a list of Cost wrappers, one for each UICost passed in, to COM callers through an
 * indexer, a count and an enumerator. The indexer delegates to getItem, which reads an int as a
 * position and a string as a responsible employee's login name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTViewModel;
using XTBackend2.Helper;
using System.Collections;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("BA5F51D3-A1A6-4944-A1DA-62ECB1CCB0CD")]
    public class CostList : BaseCOM, Interfaces.ICostList
    {
        #region variables

        private List<Cost> _costs;

        #endregion

        #region ctor

        public CostList()
            : this((ICollection<UICost>)null)
        {
        }
        internal CostList(ICollection<UICost> data = null)
            : base()
        {
            // A null collection gives an empty list; each wrapper keeps the UICost it was built
            // from.
            _costs = data != null ? data.Select(c => new Cost(c)).ToList() : new List<Cost>();
        }

        #endregion
        #region ICostList Member

        public Cost this[object index]
        {
            get
            {
                return this.getItem(index);
            }
        }

        public int Count
        {
            get { return _costs.Count; }
        }

        public System.Collections.IEnumerator Enumerator
        {
            get { return _costs.GetEnumerator(); }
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
        /// With two costs, index 1 returns the second and index 2 returns null. A string is
        /// compared with each cost's Responsible.LoginName in order, and the first match is
        /// returned. Each cost scanned this way creates and caches its Responsible wrapper.
        /// </summary>
        private Cost getItem(object index)
        {
            if (index.GetType() == typeof(int))
            {
                int cur = Convert.ToInt32(index);
                if (cur < _costs.Count)
                {
                    return _costs[cur];
                }
            }

            if (index.GetType() == typeof(string))
            {
                return _costs.FirstOrDefault(c => c.Responsible.LoginName == Convert.ToString(index));
            }

            return null;
        }

        #endregion

    }
}
