/*
 * Forwards package, session, cost and favourite operations to a remote service, passing the handle
 * given to the constructor as the first argument of every call. Every call goes through the
 * _channel property. It reuses one channel while calls keep arriving within the keep-alive
 * interval and otherwise builds a new one from the factory made in the constructor. A fault on the
 * channel makes the next call build a fresh one. Apart from the list copies in GetPackageLists,
 * the methods add no checks or handling, so service exceptions reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTWcfServer.Interfaces;

namespace WCFConnector2
{
    /// <summary>
    /// Client for projects, packages, sessions and favourites. The handle is copied when the client
    /// is created, so a later login on the owning client does not update it.
    /// </summary>
    public class XTPackageClient : WcfClientBase, IPackageMethods
    {
        /// <summary>
        /// Built once per client; every new channel comes from this factory, so its address and
        /// path stay fixed for the client's lifetime.
        /// </summary>
        protected ChannelFactory<IPackageService> _factory;
        /// <summary>
        /// The current channel; read it through _channel so that the idle check and the rebuild
        /// apply.
        /// </summary>
        protected IPackageService _channelInstance;

        /// <summary>
        /// Channel is rebuilt once the idle time exceeds the keep-alive interval, or after a fault,
        /// which resets the timestamp to MinValue; every use refreshes the timestamp.
        /// </summary>
        protected IPackageService _channel
        {
            get
            {
                // After a fault the timestamp is MinValue, so MinValue plus the interval lies in
                // the past and this test is true on the next access.
                if (DateTime.Now > this._lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    // Each new channel gets its own Faulted handler. The handler only resets the
                    // timestamp, so the channel is replaced at the next access, not at the moment
                    // of the fault.
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                }

                // Set after the check, so idle time is measured from the start of the latest call.
                this._lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        /// <summary>
        /// MinValue ensures the first property access creates the channel.
        /// </summary>
        protected DateTime _lastClientActicity = DateTime.MinValue;

        /// <summary>
        /// Sets BaseAddress and the handle before building the factory for the XTPackage/ path; no
        /// channel exists until the first call reads _channel.
        /// </summary>
        public XTPackageClient(int handle, string baseAddress)
        {
            BaseAddress = baseAddress;
            _handle = handle;
            _factory = this.CreateChannelFactory<IPackageService>("XTPackage/");
        }

        public void AddFavourite(PackageData favToAdd)
        {
            _channel.AddFavourite(_handle, favToAdd);
        }

        public int AddPackage(int parentID, PackageData newPackage, PackageLists newLists)
        {
            return _channel.AddPackage(_handle, parentID, newPackage, newLists);
        }

        public int AddSession(PackageData node, SessionData session)
        {
            // Only the node's AutoID is sent, so node must not be null.
            return _channel.AddSession(_handle, node.AutoID, session);
        }

        public TimeStampResult CheckStrucTimeStamp(int packageID)
        {
            // The server returns a raw value that is cast to the client-side enum; both sides must
            // use the same numbering.
            return (TimeStampResult)_channel.CheckStrucTimeStamp(_handle, packageID);
        }

        public void DeletePackage(int packageID)
        {
            _channel.DeletePackage(_handle, packageID);
        }

        public void DeleteSession(SessionData session)
        {
            // Only the session's AutoID is sent, so session must not be null.
            _channel.DeleteSession(_handle, session.AutoID);
        }

        public void EditSession(SessionData session)
        {
            _channel.EditSession(_handle, session);
        }

        public AccessEntityData GetAccessColums()
        {
            return _channel.GetAccessColums(_handle);
        }

        public ICollection<FavouriteNodeData> GetFavouriteNodes(FavouriteNodeData parent)
        {
            var list = _channel.GetFavouriteNodes(_handle, parent);
            return list;
        }

        public ICollection<FavouriteNodeData> GetFavouriteProjects()
        {
            return _channel.GetFavouriteProjects(_handle);
        }

        public ICollection<PackageData> GetNodes(PackageData parent, bool ForceReload = false)
        {
            // Only parent.AutoID is sent; a null parent throws before any call is made.
            return _channel.GetNodes(_handle, parent.AutoID, ForceReload);
        }

        /// <summary>
        /// The employee and group collections are replaced by List copies, so callers get lists
        /// they can change whatever collection type arrived; a null result or a null list on either
        /// property throws here.
        /// </summary>
        public PackageLists GetPackageLists(int packageID)
        {
            var x = _channel.GetPackageLists(_handle, packageID);
            x.Employees = x.Employees.ToList();
            x.Groups = x.Groups.ToList();

            return x;
        }

        public ICollection<PackageData> GetProjects(bool ForceReload = false)
        {
            return _channel.GetProjects(_handle, ForceReload);
        }

        public AccessEntityData GetSessionColumns()
        {
            return _channel.GetSessionColums(_handle);
        }

        public void MoveSession(int sessionID, int targetPackageID)
        {
            _channel.MoveSession(_handle, sessionID, targetPackageID);
        }

        public void RemoveFavourite(FavouriteNodeData favToRemove)
        {
            _channel.RemoveFavourite(_handle, favToRemove);
        }

        /// <summary>
        /// Both bequeath flags are passed through unchanged and default to false when omitted.
        /// </summary>
        public void EditPackage(PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployees = false, bool bequeathResponsible = false)
        {
            _channel.EditPackage(_handle, changedPackage, changedLists, bequeathNewEmployees, bequeathResponsible);
        }

        /// <summary>
        /// The one-line members below pass their arguments unchanged with the handle first;
        /// SetNodeProgress calls the service's SetProgress and GetCostColumns calls GetCostColums.
        /// </summary>
        public void MovePackage(int newParentID, PackageData packageToMove, bool moveAccess) => _channel.MovePackage(_handle, newParentID, packageToMove, moveAccess);
        public int CopyPackage(int newParentID, int packageToCopyID, bool copyAccess) => _channel.CopyPackage(_handle, newParentID, packageToCopyID, copyAccess);
        public void SetPackageEmployees(PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees) => _channel.SetPackageEmployees(_handle, package, employees, bequeathNewEmployees);
        public ICollection<PackageLists> SearchNodes(SearchNodesData searchCond) => _channel.SearchNodes(_handle, searchCond);
        public void BequeathDates(int packageID) => _channel.BequeathDates(_handle, packageID);
        public void BequeathEmployees(int packageID) => _channel.BequeathEmployees(_handle, packageID);
        public void BequeathCustomer(int packageID) => _channel.BequeathCustomer(_handle, packageID);
        public void BequeathWages(int packageID) => _channel.BequeathWages(_handle, packageID);
        public ICollection<PackageData> GetFavourites() => _channel.GetFavourites(_handle);
        public void ForceReload(int nodeID) => _channel.ForceReload(_handle, nodeID);
        public void SetState(int nodeID, NodeState state) => _channel.SetState(_handle, nodeID, state);
        /// <summary>
        /// SendExceededReport discards any result, while SendExceededReport2 returns the service's
        /// bool to the caller.
        /// </summary>
        public void SendExceededReport(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID) => _channel.SendExceededReport(_handle, responsibleID, session, additionalInfo, restrictingNodeID);
        public bool SendExceededReport2(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID) => _channel.SendExceededReport2(_handle, responsibleID, session, additionalInfo, restrictingNodeID);
        public void FinishNode(int nodeID, bool finish) => _channel.FinishNode(_handle, nodeID, finish);
        public ICollection<AccessEntityData> GetNodeAccessList(int nodeID) => _channel.GetNodeAccessList(_handle, nodeID);
        public ICollection<PackageLists> GetLastBooked(int count) => _channel.GetLastBooked(_handle, count);
        public AccessEntityData GetCostColumns() => _channel.GetCostColums(_handle);
        public ICollection<CostCategoryData> GetCostCategories() => _channel.GetCostCategories(_handle);
        public void AddCost(PackageData node, CostData cost) => _channel.AddCost(_handle, node, cost);
        public void EditCost(CostData cost) => _channel.EditCost(_handle, cost);
        public void DeleteCost(CostData cost) => _channel.DeleteCost(_handle, cost);
        public void MoveCost(int costID, int targetNodeID) => _channel.MoveCost(_handle, costID, targetNodeID);
        public void SetNodeProgress(int nodeID, int progress) => _channel.SetProgress(_handle, nodeID, progress);
        /// <summary>
        /// maxSessions and withEmployees go to the service as given; the client does not limit or
        /// filter the returned tree.
        /// </summary>
        public ICollection<PackageLists> GetPackageTree(int nodeID, int maxSessions, bool withEmployees) => _channel.GetPackageTree(_handle, nodeID, maxSessions, withEmployees);
        public void CalcDebitValues(int nodeID, bool setToZero) => _channel.CalcDebitValues(_handle, nodeID, setToZero);
        public void AdjustDates(int nodeID) => _channel.AdjustDates(_handle, nodeID);
        /// <summary>
        /// The path string is sent as it is; the client does not parse or check it.
        /// </summary>
        public LoadPathResultData LoadPath(string path) => _channel.LoadPath(_handle, path);
        public void BequeathEmployeesGroups(int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupIDs) => _channel.BequeathEmployeesGroups(_handle, nodeID, employeeIDs, groupIDs);
    }
}
