using System.Collections.Generic;
using System.ServiceModel;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace XTWcfServer.Interfaces
{
    /// <summary>
    /// All operations take the session handle first; IPackageMethods exposes the same operations
    /// without it. Some names and types differ between the two. GetSessionColums here matches
    /// GetSessionColumns there, and SetProgress matches SetNodeProgress. CheckStrucTimeStamp
    /// returns an int here but a TimeStampResult there. GetNodes takes a parent ID here, not the
    /// parent PackageData. Keep these pairs in step when an operation is added or renamed on either
    /// side.
    /// </summary>
    [ServiceContract]
    public interface IPackageService
    {
        /// <summary>
        /// returns all nodes depending on given parent node
        /// </summary>
        /// <param name="parentNode">
        /// the parent node
        /// if null all project nodes will be returned
        /// </param>
        /// <param name="forceReload">
        /// reloads data from database, if true
        /// </param>
        /// <returns>
        /// all child nodes of given parent
        /// </returns>
        [OperationContract]
        ICollection<PackageData> GetNodes(int handle, int parentID, bool forceReload = false);

        /// <summary>
        /// returns all project nodes
        /// </summary>
        /// <param name="forceReload">
        /// reloads data from database, if true
        /// </param>
        /// <returns>
        /// all project nodes
        /// </returns>
        [OperationContract]
        ICollection<PackageData> GetProjects(int handle, bool forceReload = false);

        /// <summary>
        /// returns all lists for the given node
        /// </summary>
        /// <param name="packageID">
        /// the ID of the node
        /// </param>
        /// <returns>
        /// all lists for the given node
        /// </returns>
        [OperationContract]
        PackageLists GetPackageLists(int handle, int packageID);

        /// <summary>
        /// returns the access group for the node data
        /// </summary>
        /// <returns>
        /// the data access object
        /// </returns>
        [OperationContract]
        AccessEntityData GetAccessColums(int handle);

        /// <summary>
        /// returns the access group for the session datas
        /// </summary>
        /// <returns>
        /// the data access object
        /// </returns>
        [OperationContract]
        AccessEntityData GetSessionColums(int handle);

        /// <summary>
        /// adds a new session in database
        /// </summary>
        /// <param name="packageID">
        /// the node to add session for
        /// </param>
        /// <param name="session">
        /// the session to add
        /// </param>
        [OperationContract]
        int AddSession(int handle, int packageID, SessionData session);

        /// <summary>
        /// updates a session in the database
        /// </summary>
        /// <param name="session">
        /// the session to update
        /// </param>
        [OperationContract]
        void EditSession(int handle, SessionData session);

        /// <summary>
        /// removes a session from database
        /// </summary>
        /// <param name="session">
        /// the session to delete
        /// </param>
        [OperationContract]
        void DeleteSession(int handle, int sessionID);

        /// <summary>
        /// moves a session to another node
        /// </summary>
        /// <param name="sessionID">
        /// the ID of the session to move
        /// </param>
        /// <param name="targetPackageID">
        /// the ID of the node to move session to
        /// </param>
        [OperationContract]
        void MoveSession(int handle, int sessionID, int targetPackageID);

        /// <summary>
        /// updates a package / project in the database
        /// </summary>
        /// <param name="package">
        /// the package to update
        /// </param>
        /// <param name="lists">
        /// lists with employees, contacts, groups and categories
        /// </param>
        /// <param name="bequeathNewEmployees">
        /// decides, if only added employees should be bequeathned or all by overwriting
        /// </param>
        /// <param name="bequeathResponsible"></param>
		[OperationContract]
        void EditPackage(int handle, PackageData package, PackageLists lists, bool bequeathNewEmployees, bool bequeathResponsible);

        /// <summary>
        /// replaces the employee list of the node
        /// </summary>
        /// <param name="package"></param>
        /// <param name="employees"></param>
        /// <param name="bequeathNewEmployees">decides, if only added employees should be bequeathned, else overwritten</param>
        [OperationContract]
        void SetPackageEmployees(int handle, PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees);

        /// <summary>
        /// adds a package in database
        /// </summary>
        /// <param name="newPackage">
        /// the new package/project
        /// </param>
        /// <param name="lists">
        /// lists with employees, contacts and categories
        /// </param>
        [OperationContract]
        int AddPackage(int handle, int parentID, PackageData package, PackageLists lists);

        /// <summary>
        /// moves a package/project inside the node tree
        /// </summary>
        /// <param name="newParentID">
        /// the ID of the new parent node / project
        /// </param>
        /// <param name="packageToMove">
        /// the package/project to move
        /// </param>
        /// <param name="moveAccess">
        /// if true, the access permissions will be moved, too.
        /// </param>
        [OperationContract]
        void MovePackage(int handle, int newParentID, PackageData packageToMove, bool moveAccess);

        /// <summary>
        /// removes a package/project from database
        /// </summary>
        /// <param name="package">
        /// the package to delete
        /// </param>
        [OperationContract]
        void DeletePackage(int handle, int packageID);

        /// <summary>
        /// copies a package/project from one parent node to another
        /// </summary>
        /// <param name="newParent">
        /// the ID of the new parent node / project
        /// </param>
        /// <param name="packageToCopy">
        /// the package/ project to copy
        /// </param>
        /// <param name="copyAccess">
        /// removes the copied package from favourites
        /// </param>
        /// <returns>
        /// the ID of the new package
        /// </returns>
        [OperationContract]
        int CopyPackage(int handle, int newParentID, int packageToCopyID, bool copyAccess);

        /// <summary>
        /// checks, if data has been changed by someone else
        /// </summary>
        /// <param name="packageID">the ID of the node</param>
        /// <returns></returns>
        [OperationContract]
        int CheckStrucTimeStamp(int handle, int packageID);

        /// <summary>
        /// gets the list of all favourite projects
        /// </summary>
        /// <returns>
        /// all the favourite projects
        /// </returns>
        [OperationContract]
        ICollection<FavouriteNodeData> GetFavouriteProjects(int handle);

        /// <summary>
        /// gets the list of all favourite child nodes of given parent
        /// </summary>
        /// <returns>
        /// all the favourite projects
        /// </returns>
        [OperationContract]
        ICollection<FavouriteNodeData> GetFavouriteNodes(int handle, FavouriteNodeData parent);

        /// <summary>
        /// gets all favourites
        /// </summary>
        /// <returns>
        /// all favourites
        /// </returns>
        [OperationContract]
        ICollection<PackageData> GetFavourites(int handle);

        /// <summary>
        /// creates a new favourite
        /// </summary>
        /// <param name="packageToAdd">
        /// the package to add to favourites
        /// </param>
		[OperationContract]
        void AddFavourite(int handle, PackageData packageToAdd);

        /// <summary>
        /// removes a package from favourites
        /// </summary>
        /// <param name="packageOrProjectToRemove">
        /// the package to remove from favourites
        /// </param>
        [OperationContract]
        void RemoveFavourite(int handle, FavouriteNodeData packageToRemove);

        /// <summary>
        /// startets a search for nodes
        /// </summary>
        /// <param name="searchCond">
        /// the condition to search for
        /// </param>
        /// <returns>
        /// returns all the nodes found
        /// </returns>
        [OperationContract]
        ICollection<PackageLists> SearchNodes(int handle, SearchNodesData searchCond);

        /// <summary>
        /// sets the dates for all subnodes to the one of given node
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void BequeathDates(int handle, int packageID);

        /// <summary>
        /// adds employees of a node to subnodes (recursive) that are not already in
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void BequeathEmployees(int handle, int packageID);

        /// <summary>
        /// sets the customer of all child nodes to the same one
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void BequeathCustomer(int handle, int packageID);

        /// <summary>
        /// bequeaths intenal wage for all employees of given node
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void BequeathWages(int handle, int packageID);

        /// <summary>
        /// returns node with new values from db, forgetting local changes
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        [OperationContract]
        void ForceReload(int handle, int nodeID);

        /// <summary>
        /// sets or removes some permanent state for a node
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="state"></param>
        [OperationContract]
        void SetState(int handle, int nodeID, NodeState state);

        /// <summary>
        /// sends a report if an employee has written to many hours to the nodes responsible employee
        /// </summary>
        /// <param name="responsibleID"></param>
        /// <param name="session"></param>
        /// <param name="additionalInfo"></param>
        [OperationContract]
        void SendExceededReport(
            int handle,
            int responsibleID,
            SessionData session,
            string additionalInfo,
            int restrictingNodeID
        );

        /// <summary>
        /// sets or removes the node finished status
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="finish"></param>
        [OperationContract]
        void FinishNode(int handle, int nodeID, bool finish);

        /// <summary>
        /// sends a report if an employee has written to many hours to the nodes responsible employee
        /// returns true if a message was sent
        /// </summary>
        /// <param name="responsibleID"></param>
        /// <param name="session"></param>
        /// <param name="additionalInfo"></param>
        [OperationContract]
        bool SendExceededReport2(
            int handle,
            int responsibleID,
            SessionData session,
            string additionalInfo,
            int restrictingNodeID
        );

        /// <summary>
        /// returns all specialized access objects for this node
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        [OperationContract]
        ICollection<AccessEntityData> GetNodeAccessList(int handle, int nodeID);

        /// <summary>
        /// returns a the last n changed packages
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ICollection<PackageLists> GetLastBooked(int handle, int count);


        /// <summary>
        /// Returns the access group for cost data. It sits alongside GetAccessColums for nodes and
        /// GetSessionColums for sessions and shares their spelling, which callers have to match
        /// exactly.
        /// </summary>
        [OperationContract]
        AccessEntityData GetCostColums(int handle);

        /// <summary>
        /// returns a list of all cost categories
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ICollection<CostCategoryData> GetCostCategories(int handle);

        /// <summary>
        /// adds a new cost item in database
        /// </summary>
        /// <param name="node"></param>
        /// <param name="cost"></param>
        [OperationContract]
        void AddCost(int handle, PackageData node, CostData cost);

        /// <summary>
        /// updates a cost object
        /// </summary>
        /// <param name="cost"></param>
        [OperationContract]
        void EditCost(int handle, CostData cost);

        /// <summary>
        /// deletes a cost object
        /// </summary>
        /// <param name="cost"></param>
        [OperationContract]
        void DeleteCost(int handle, CostData cost);

        /// <summary>
        /// moves a cost object to another node
        /// </summary>
        /// <param name="CostID"></param>
        /// <param name="targetNodeID"></param>
        [OperationContract]
        void MoveCost(int handle, int costID, int targetNodeID);

        /// <summary>
        /// updates the progress of the node
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="progress"></param>
        [OperationContract]
        void SetProgress(int handle, int nodeID, int progress);

        /// <summary>
        /// returns node and all child nodes
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        [OperationContract]
        ICollection<PackageLists> GetPackageTree(int handle, int nodeID, int maxSessions, bool withEmployees);

        /// <summary>
        /// updates the debit values
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="setToZero"></param>
        [OperationContract]
        void CalcDebitValues(int handle, int nodeID, bool setToZero);

        /// <summary>
        /// forces all child nodes to lie inside the date range of given node
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void AdjustDates(int handle, int nodeID);

        /// <summary>
        /// performs the loadpath command
        /// </summary>
        /// <param name="path"></param>
        [OperationContract]
        LoadPathResultData LoadPath(int handle, string path);

        /// <summary>
        /// adds employees of a node to subnodes (recursive) that are not already in
        /// </summary>
        /// <param name="nodeID"></param>
        [OperationContract]
        void BequeathEmployeesGroups(int handle, int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupdIDs);
    }
}
