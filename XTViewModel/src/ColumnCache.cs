/*
 * Lazily fetches column metadata and global access data for one session from that session's
 * backend server and keeps each result until Refresh discards it. Each property asks
 * CurrentServer.Instance(_handle) only on its first read, stores the object and returns the stored
 * one afterwards. Package, session and cost columns all come from the package method set; staff
 * and customer columns come from their own method sets; global access comes from the server
 * itself. The GetColumnByID extension finds one column inside any entity data returned here.
 */
using System.Linq;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel
{
    public class ColumnCache
    {
        /// <summary>
        /// Handle 0 selects the default server instance; any other value must have been registered
        /// through CurrentServer.CreateSession, or the first property read throws
        /// KeyNotFoundException from the dictionary lookup.
        /// </summary>
        private int _handle;
        protected AccessEntityData _packageColums;
        protected AccessEntityData _staffColumns;
        protected AccessEntityData _customerColumns;
        protected AccessGlobalData _globalAccess;
        protected AccessEntityData _sessionColumns;
        protected AccessEntityData _costColumns;

        public ColumnCache(int handle)
        {
            _handle = handle;
        }
        public AccessEntityData PackageColumns
        {
            get
            {
                // The cache test is a null check, so a fetch that returns null is repeated on
                // every read.
                if (_packageColums == null)
                {
                    IPackageMethods packageMethods = CurrentServer.Instance(_handle).PackageMethods;
                    _packageColums = packageMethods.GetAccessColums();
                }
                return _packageColums;
            }
        }

        public AccessEntityData StaffColumns
        {
            get
            {
                if (_staffColumns == null)
                {
                    IEmployeeMethods empMethods = CurrentServer.Instance(_handle).EmployeeMethods;
                    _staffColumns = empMethods.GetAccessColums();
                }
                return _staffColumns;
            }
        }

        public AccessEntityData CustomerColumns
        {
            get
            {
                if (_customerColumns == null)
                {
                    ICustomerMethods customerMethods = CurrentServer.Instance(_handle).CustomerMethods;
                    _customerColumns = customerMethods.GetAccessColumns();
                }
                return _customerColumns;
            }
        }

        public AccessGlobalData GlobalAccess
        {
            get
            {
                if (_globalAccess == null)
                {
                    _globalAccess = CurrentServer.Instance(_handle).Server.GetGlobalAccess();
                }
                return _globalAccess;
            }
        }

        public AccessEntityData SessionColumns
        {
            get
            {
                if (_sessionColumns == null)
                {
                    IPackageMethods packageMethods = CurrentServer.Instance(_handle).PackageMethods;
                    _sessionColumns = packageMethods.GetSessionColumns();
                }
                return _sessionColumns;
            }
        }

        public AccessEntityData CostColumns
        {
            get
            {
                if (_costColumns == null)
                {
                    IPackageMethods packageMethods = CurrentServer.Instance(_handle).PackageMethods;
                    _costColumns = packageMethods.GetCostColumns();
                }
                return _costColumns;
            }
        }

        /// <summary>
        /// Only clears this cache; the next read of each property fetches again through the
        /// session's existing connectors, which CurrentServer.RefreshConnectors resets separately.
        /// </summary>
        public void Refresh()
        {
            _customerColumns = null;
            _globalAccess = null;
            _packageColums = null;
            _staffColumns = null;
            _sessionColumns = null;
            _costColumns = null;
        }
    }

    public static class ColumnExtensions
    {
        public static AccessColumData GetColumnByID(this AccessEntityData access, int id)
        {
            // Returns null when no column has the ID, and the first match when several do.
            return access.Columns.FirstOrDefault(c => c.ColumnID ==id);
        }
    }
}
