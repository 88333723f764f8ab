/*
 * Forwards package-tree, session, favourite, cost and inheritance operations to a remote service.
 * Every call carries the session handle given at construction. The _channel property supplies the
 * channel and recreates it after a pause longer than SharedConst.WcfClientKeepConnectionKeepAlive,
 * or after a fault. Some methods reshape their arguments or results on the way: they send only
 * AutoID instead of a whole data object, convert the timestamp result to an enum, or copy returned
 * sequences into lists. Several methods forward to service operations whose names differ from
 * their own.
 */
using DalteRen;
using Enums = DalteRen.Enums;
using System.Collections.Generic;
using DalteRen.DataContracts;
using System.Linq;
using System;
using XTWcfServer.Interfaces;


namespace XTWCFConnector
{
    public class PackageClient : IPackageMethods
    {
        protected System.ServiceModel.ChannelFactory<IPackageService> _factory;
        protected IPackageService _channelInstance;

        /// <summary>
        /// A new channel is made when the last access is older than the keep-alive interval, or
        /// when it was reset to MinValue at start or by a Faulted event. Each access stamps the
        /// current time.
        /// </summary>
        protected IPackageService _channel
        {
            get
            {
                if (DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((System.ServiceModel.ICommunicationObject)_channelInstance).Faulted +=
                        (o, a) => { _lastClientActicity = DateTime.MinValue; };
                }
                _lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        protected DateTime _lastClientActicity = DateTime.MinValue;


        /// <summary>
        /// Handle passed in by WFCClient. WFCClient.RenewPackageMethods replaces this whole client
        /// with a new one built on the current handle.
        /// </summary>
        protected int _handle;

        /// <summary>
        /// Only the factory is built here, from the "XTPackage/" path. The first channel appears on
        /// the first _channel access, because _lastClientActicity starts at MinValue.
        /// </summary>
        public PackageClient(int handle)
        {
            _factory = WcfShared.WcfShared.CreateChannelFactory<IPackageService>("XTPackage/");
            _handle = handle;
            _factory.Faulted +=
                 (o, a) =>
                 {
                     _lastClientActicity = DateTime.MinValue;
                 };
        }

        /// <summary>
        /// Only parent.AutoID crosses the channel, not the whole PackageData. A null parent throws
        /// NullReferenceException before any call.
        /// </summary>
        public ICollection<PackageData> GetNodes(PackageData parent, bool forceReload = false)
        {
            return _channel.GetNodes(_handle, parent.AutoID, forceReload);
        }

        /// <summary>
        /// The flag is forwarded as the service's force-reload argument.
        /// </summary>
        public ICollection<PackageData> GetProjects(bool forceRelaod = false)
        {
            return _channel.GetProjects(_handle, forceRelaod);
        }

        /// <summary>
        /// The Employees and Groups sequences of the returned object are replaced by List copies,
        /// so callers get materialized lists rather than the sequences as received. If either of
        /// them is null, ToList throws ArgumentNullException and nothing is returned.
        /// </summary>
        public PackageLists GetPackageLists(int packageID)
        {
            var x = _channel.GetPackageLists(_handle, packageID);
            x.Employees = x.Employees.ToList();
            x.Groups = x.Groups.ToList();

            return x;
        }

        public AccessEntityData GetAccessColums()
        {
            return _channel.GetAccessColums(_handle);
        }

        /// <summary>
        /// The session is added under the node's AutoID; the returned int is whatever the service's
        /// AddSession yields.
        /// </summary>
        public int AddSession(PackageData node, SessionData session)
        {
            return _channel.AddSession(_handle, node.AutoID, session);
        }

        /// <summary>
        /// Only the session's AutoID is sent, so deletion depends on that id alone.
        /// </summary>
        public void DeleteSession(SessionData session)
        {
            _channel.DeleteSession(_handle, session.AutoID);
        }

        public void EditSession(SessionData session)
        {
            _channel.EditSession(_handle, session);
        }

        public void EditPackage(PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployees, bool bequeathResponsible)
        {
            _channel.EditPackage(_handle, changedPackage, changedLists, bequeathNewEmployees, bequeathResponsible);
        }

        public int AddPackage(int parentID, PackageData newPackage, PackageLists newLists)
        {
            return _channel.AddPackage(_handle, parentID, newPackage, newLists);
        }

        public void MovePackage(int newParentID, PackageData packageToMove, bool moveAccess)
        {
            _channel.MovePackage(_handle, newParentID, packageToMove, moveAccess);
        }

        public void MoveSession(int sessionID, int targetPackageID)
        {
            _channel.MoveSession(_handle, sessionID, targetPackageID);
        }

        public void DeletePackage(int packageID)
        {
            _channel.DeletePackage(_handle, packageID);
        }

        public int CopyPackage(int newParentID, int packageToCopyID, bool copyAccess)
        {
            return _channel.CopyPackage(_handle, newParentID, packageToCopyID, copyAccess);
        }


        /// <summary>
        /// The service result is cast to Enums.TimeStampResult without a range check. A value with
        /// no matching member still comes back as that enum type.
        /// </summary>
        public Enums.TimeStampResult CheckStrucTimeStamp(int packageID)
        {
            return (Enums.TimeStampResult)_channel.CheckStrucTimeStamp(_handle, packageID);
        }

        public ICollection<FavouriteNodeData> GetFavouriteProjects()
        {
            return _channel.GetFavouriteProjects(_handle);
        }

        /// <summary>
        /// The whole parent favourite object is sent, not just an id as in GetNodes.
        /// </summary>
        public ICollection<FavouriteNodeData> GetFavouriteNodes(FavouriteNodeData parent)
        {
            return _channel.GetFavouriteNodes(_handle, parent);
        }

        public void SetPackageEmployees(PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees)
        {
            _channel.SetPackageEmployees(_handle, package, employees, bequeathNewEmployees);
        }

        public void AddFavourite(PackageData favToAdd)
        {
            _channel.AddFavourite(_handle, favToAdd);
        }

        public void RemoveFavourite(FavouriteNodeData favToRemove)
        {
            _channel.RemoveFavourite(_handle, favToRemove);
        }

        public ICollection<PackageLists> SearchNodes(SearchNodesData searchCond)
        {
            return _channel.SearchNodes(_handle, searchCond);
        }

        public void BequeathDates(int packageID)
        {
            _channel.BequeathDates(_handle, packageID);
        }

        public void BequeathEmployees(int packageID)
        {
            _channel.BequeathEmployees(_handle, packageID);
        }

        public void BequeathCustomer(int packageID)
        {
            _channel.BequeathCustomer(_handle, packageID);
        }

        public void BequeathWages(int packageID)
        {
            _channel.BequeathWages(_handle, packageID);
        }

        public ICollection<PackageData> GetFavourites()
        {
            return _channel.GetFavourites(_handle);
        }

        public void ForceReload(int nodeID)
        {
            _channel.ForceReload(_handle, nodeID);
        }

        public void SetState(int nodeID, Enums.NodeState state)
        {
            _channel.SetState(_handle, nodeID, state);
        }

        /// <summary>
        /// Client name and service name differ: this calls GetSessionColums.
        /// </summary>
        public AccessEntityData GetSessionColumns()
        {
            return _channel.GetSessionColums(_handle);
        }

        public void SendExceededReport(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID)
        {
            _channel.SendExceededReport(_handle, responsibleID, session, additionalInfo, restrictingNodeID);
        }

        public void FinishNode(int nodeID, bool finish)
        {
            _channel.FinishNode(_handle, nodeID, finish);
        }

        /// <summary>
        /// Same arguments as SendExceededReport, but returns the service's bool result instead of
        /// discarding it.
        /// </summary>
        public bool SendExceededReport2(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID)
        {
            return _channel.SendExceededReport2(_handle, responsibleID, session, additionalInfo, restrictingNodeID);
        }

        public ICollection<AccessEntityData> GetNodeAccessList(int nodeID)
        {
            return _channel.GetNodeAccessList(_handle, nodeID);
        }

        public ICollection<PackageLists> GetLastBooked(int count)
        {
            return _channel.GetLastBooked(_handle, count);
        }

        /// <summary>
        /// Forwards to the service's GetCostColums.
        /// </summary>
        public AccessEntityData GetCostColumns()
        {
            return _channel.GetCostColums(_handle);
        }

        public ICollection<CostCategoryData> GetCostCategories()
        {
            return _channel.GetCostCategories(_handle);
        }

        /// <summary>
        /// Unlike AddSession, the whole node object is sent rather than only its AutoID.
        /// </summary>
        public void AddCost(PackageData node, CostData cost)
        {
            _channel.AddCost(_handle, node, cost);
        }

        public void EditCost(CostData cost)
        {
            _channel.EditCost(_handle, cost);
        }

        public void DeleteCost(CostData cost)
        {
            _channel.DeleteCost(_handle, cost);
        }

        public void MoveCost(int costID, int targetNodeID)
        {
            _channel.MoveCost(_handle, costID, targetNodeID);
        }

        /// <summary>
        /// Calls the service's SetProgress; the progress value is passed through without a range
        /// check.
        /// </summary>
        public void SetNodeProgress(int nodeID, int progress)
        {
            _channel.SetProgress(_handle, nodeID, progress);
        }

        /// <summary>
        /// The maxSessions and withEmployees arguments are passed straight to the service.
        /// </summary>
        public ICollection<PackageLists> GetPackageTree(int nodeID, int maxSessions, bool withEmployees)
        {
            return _channel.GetPackageTree(_handle, nodeID, maxSessions, withEmployees);
        }

        public void CalcDebitValues(int nodeID, bool setToZero)
        {
            _channel.CalcDebitValues(_handle, nodeID, setToZero);
        }

        public void AdjustDates(int nodeID)
        {
            _channel.AdjustDates(_handle, nodeID);
        }

        public LoadPathResultData LoadPath(string path)
        {
            return _channel.LoadPath(_handle, path);
        }

        public void BequeathEmployeesGroups(int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupIDs)
        {
            _channel.BequeathEmployeesGroups(_handle, nodeID, employeeIDs, groupIDs);
        }

    }
}
