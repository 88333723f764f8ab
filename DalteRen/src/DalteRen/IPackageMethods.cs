/*
 * Node operations for the current session: reading projects, child nodes, package lists, trees,
 * favourites and searches; adding, editing, moving, copying and deleting packages, sessions and
 * costs; and bequeath calls that push a node's dates, customer, wages or employees down to its
 * subnodes. Many methods match an IPackageService operation of a similar name but take no session
 * handle. Some parameters differ, for example GetNodes takes a PackageData parent rather than an
 * ID.
 */
using System.Collections.Generic;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace DalteRen
{
    /// <summary>
    /// method group for manipulating node data of the current session
    /// </summary>
    public interface IPackageMethods
    {
        /// <summary>
        /// ForceReload defaults to false; the matching service operation documents true as
        /// reloading from the database.
        /// </summary>
        ICollection<PackageData> GetNodes(PackageData parent, bool ForceReload = false);

        ICollection<PackageData> GetProjects(bool ForceReload = false);

        PackageLists GetPackageLists(int packageID);

        AccessEntityData GetAccessColums();

        AccessEntityData GetSessionColumns();

        int AddSession(PackageData node, SessionData session);

        void EditSession(SessionData session);

        void DeleteSession(SessionData session);

        void MoveSession(int sessionID, int targetPackageID);

        /// <summary>
        /// With bequeathNewEmployees true, only newly added employees are passed to subnodes; with
        /// false, the whole list overwrites theirs.
        /// </summary>
        void EditPackage(PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployees = false, bool bequeathResponsible = false);

        void SetPackageEmployees(PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees = false);

        int AddPackage(int parentID, PackageData newPackage, PackageLists newLists);

        /// <summary>
        /// moveAccess true moves the node's access permissions along with it.
        /// </summary>
        void MovePackage(int newParentID, PackageData packageToMove, bool moveAccess);

        void DeletePackage(int packageID);

        /// <summary>
        /// Returns the ID of the created copy, which sits under newParentID.
        /// </summary>
        int CopyPackage(int newParentID, int packageToCopyID, bool copyAccess);

        /// <summary>
        /// Returns a TimeStampResult, while the service operation of the same name returns a plain
        /// int.
        /// </summary>
        TimeStampResult CheckStrucTimeStamp(int packageID);

        ICollection<FavouriteNodeData> GetFavouriteProjects();

        ICollection<FavouriteNodeData> GetFavouriteNodes(FavouriteNodeData parent);

        ICollection<PackageData> GetFavourites();

        void AddFavourite(PackageData favToAdd);

        void RemoveFavourite(FavouriteNodeData favToRemove);

        ICollection<PackageLists> SearchNodes(SearchNodesData searchCond);

        void BequeathDates(int packageID);

        void BequeathEmployees(int packageID);

        void BequeathCustomer(int packageID);

        void BequeathWages(int packageID);

        void ForceReload(int nodeID);

        void SetState(int nodeID, NodeState state);

        void SendExceededReport(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID);

        void FinishNode(int nodeID, bool finish);

        /// <summary>
        /// Same arguments as SendExceededReport, but returns true if a message was sent.
        /// </summary>
        bool SendExceededReport2(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID);

        ICollection<AccessEntityData> GetNodeAccessList(int nodeID);

        ICollection<PackageLists> GetLastBooked(int count);

        AccessEntityData GetCostColumns();

        ICollection<CostCategoryData> GetCostCategories();

        void AddCost(PackageData node, CostData cost);

        void EditCost(CostData cost);

        void DeleteCost(CostData cost);

        void MoveCost(int CostID, int targetNodeID);

        void SetNodeProgress(int nodeID, int progress);

        ICollection<PackageLists> GetPackageTree(int nodeID, int maxSessions, bool withEmployees);

        void CalcDebitValues(int nodeID, bool setToZero);

        void AdjustDates(int nodeID);

        LoadPathResultData LoadPath(string path);

        /// <summary>
        /// Unlike BequeathEmployees, takes explicit employee and group IDs to hand down from
        /// nodeID.
        /// </summary>
        void BequeathEmployeesGroups(int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupIDs);
    }
}
