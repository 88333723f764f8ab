// Stand-in for the XT application server (only its service contracts exist): written from the clients' calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using DalteRen.Shared;
using XTBaseData.DataContracts;
using XTWcfServer.Interfaces;

namespace XTServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class XTService : IXTServer
    {
        public ICollection<string> GetLoginList() => Sessions.Anonymous.GetLoginList();
        public int StartConnection(string clientVersion) => Sessions.Start();
        public int AutoLogin(int handle, string windowsUserName, string domain) => Sessions.Get(handle).AutoLogin(windowsUserName, domain);
        public int Login(int handle, string login, string password) => Sessions.Get(handle).Login(login, password);
        public int LoginSec(int handle, string login, string passwordEncrypted) => Sessions.Get(handle).Login(login, Encrypter.DecryptStringBase64(passwordEncrypted));
        public void Logout(int handle) => Sessions.Get(handle).Logout();
        public IEmployeeService GetEmployeeService(int handle) => null;
        public IPackageService GetPackageService(int handle) => null;
        public ICollection<SessionData> GetDailySessions(int handle, DateTime day) => Sessions.Get(handle).GetDailySessions(day);
        public ICollection<SessionData> GetDailySessions2(int handle, DateTime day, int employeeID) => Sessions.Get(handle).GetDailySessions(day, employeeID);
        public AccessGlobalData GetGlobalAccess(int handle) => Sessions.Get(handle).GetGlobalAccess();
        public bool HasPassword(string login) => Sessions.Anonymous.HasPassword(login);
        public void SetPassword(int handle, string login, string newPw) => Sessions.Get(handle).SetPassword(login, newPw);
        public void SetPasswordSec(int handle, string login, string newPwEncrypted) => Sessions.Get(handle).SetPassword(login, Encrypter.DecryptStringBase64(newPwEncrypted));
        public bool CheckPasswordSec(int handle, string passwordEncrypted) => Sessions.Get(handle).CheckPw(Encrypter.DecryptStringBase64(passwordEncrypted));
        public UserSettingsData GetUserSettings(int handle) => Sessions.Get(handle).GetUserSettings();
        public void SaveUserSettings(int handle, UserSettingsData settings) => Sessions.Get(handle).SaveUserSettings(settings);
        public GlobalSettingsData GetGlobalSettings(int handle) => Sessions.Get(handle).GetGlobalSettings();
        public void SaveGlobalSettings(int handle, GlobalSettingsData settings) => Sessions.Get(handle).SaveGlobalSettings(settings);
        public string GetLastCommandHeader(int handle) => Sessions.Get(handle).GetLastCommandHeader();
        public void UndoLastCommand(int handle, short actionID) => Sessions.Get(handle).UndoLastCommand(actionID);
        public string GetServerVersion() => Sessions.Anonymous.GetServerVersion();
        public LicenceData GetLicence() => Sessions.Anonymous.GetLicence();
        public UpdateResult GetUpdateState(string clientVersionText) => Sessions.Anonymous.GetUpdateState(clientVersionText);
        public byte[] GetUpdateFile() => new WebClient().DownloadData(ConfigurationManager.AppSettings["HttpUpdateFolder"] + "/" + SharedConst.XT_UPDATE_ZIP);
        public void AddCostCategory(int handle, CostCategoryData category) => Sessions.Get(handle).AddCostCategory(category);
        public void EditCostCategory(int handle, CostCategoryData category) => Sessions.Get(handle).EditCostCategory(category);
        public void DeleteCostCategory(int handle, CostCategoryData category) => Sessions.Get(handle).DeleteCostCategory(category);
        public ICollection<LogData> GetLogEntries(int handle, FilterData filter) => Sessions.Get(handle).GetLogEntries(filter);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class PackageService : IPackageService
    {
        private static IPackageMethods P(int handle) => Sessions.Get(handle).GetPackageMethods();

        public ICollection<PackageData> GetNodes(int handle, int parentID, bool forceReload = false) => P(handle).GetNodes(new PackageData { AutoID = parentID }, forceReload);
        public ICollection<PackageData> GetProjects(int handle, bool forceReload = false) => P(handle).GetProjects(forceReload);
        public PackageLists GetPackageLists(int handle, int packageID) => P(handle).GetPackageLists(packageID);
        public AccessEntityData GetAccessColums(int handle) => P(handle).GetAccessColums();
        public AccessEntityData GetSessionColums(int handle) => P(handle).GetSessionColumns();
        public int AddSession(int handle, int packageID, SessionData session) => P(handle).AddSession(new PackageData { AutoID = packageID }, session);
        public void EditSession(int handle, SessionData session) => P(handle).EditSession(session);
        public void DeleteSession(int handle, int sessionID) => P(handle).DeleteSession(new SessionData { AutoID = sessionID });
        public void MoveSession(int handle, int sessionID, int targetPackageID) => P(handle).MoveSession(sessionID, targetPackageID);
        public void EditPackage(int handle, PackageData package, PackageLists lists, bool bequeathNewEmployees, bool bequeathResponsible) => P(handle).EditPackage(package, lists, bequeathNewEmployees, bequeathResponsible);
        public void SetPackageEmployees(int handle, PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees) => P(handle).SetPackageEmployees(package, employees, bequeathNewEmployees);
        public int AddPackage(int handle, int parentID, PackageData package, PackageLists lists) => P(handle).AddPackage(parentID, package, lists);
        public void MovePackage(int handle, int newParentID, PackageData packageToMove, bool moveAccess) => P(handle).MovePackage(newParentID, packageToMove, moveAccess);
        public void DeletePackage(int handle, int packageID) => P(handle).DeletePackage(packageID);
        public int CopyPackage(int handle, int newParentID, int packageToCopyID, bool copyAccess) => P(handle).CopyPackage(newParentID, packageToCopyID, copyAccess);
        public int CheckStrucTimeStamp(int handle, int packageID) => (int)P(handle).CheckStrucTimeStamp(packageID);
        public ICollection<FavouriteNodeData> GetFavouriteProjects(int handle) => P(handle).GetFavouriteProjects();
        public ICollection<FavouriteNodeData> GetFavouriteNodes(int handle, FavouriteNodeData parent) => P(handle).GetFavouriteNodes(parent);
        public ICollection<PackageData> GetFavourites(int handle) => P(handle).GetFavourites();
        public void AddFavourite(int handle, PackageData packageToAdd) => P(handle).AddFavourite(packageToAdd);
        public void RemoveFavourite(int handle, FavouriteNodeData packageToRemove) => P(handle).RemoveFavourite(packageToRemove);
        public ICollection<PackageLists> SearchNodes(int handle, SearchNodesData searchCond) => P(handle).SearchNodes(searchCond);
        public void BequeathDates(int handle, int packageID) => P(handle).BequeathDates(packageID);
        public void BequeathEmployees(int handle, int packageID) => P(handle).BequeathEmployees(packageID);
        public void BequeathCustomer(int handle, int packageID) => P(handle).BequeathCustomer(packageID);
        public void BequeathWages(int handle, int packageID) => P(handle).BequeathWages(packageID);
        public void ForceReload(int handle, int nodeID) => P(handle).ForceReload(nodeID);
        public void SetState(int handle, int nodeID, NodeState state) => P(handle).SetState(nodeID, state);
        public void SendExceededReport(int handle, int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID) => P(handle).SendExceededReport(responsibleID, session, additionalInfo, restrictingNodeID);
        public void FinishNode(int handle, int nodeID, bool finish) => P(handle).FinishNode(nodeID, finish);
        public bool SendExceededReport2(int handle, int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID) => P(handle).SendExceededReport2(responsibleID, session, additionalInfo, restrictingNodeID);
        public ICollection<AccessEntityData> GetNodeAccessList(int handle, int nodeID) => P(handle).GetNodeAccessList(nodeID);
        public ICollection<PackageLists> GetLastBooked(int handle, int count) => P(handle).GetLastBooked(count);
        public AccessEntityData GetCostColums(int handle) => P(handle).GetCostColumns();
        public ICollection<CostCategoryData> GetCostCategories(int handle) => P(handle).GetCostCategories();
        public void AddCost(int handle, PackageData node, CostData cost) => P(handle).AddCost(node, cost);
        public void EditCost(int handle, CostData cost) => P(handle).EditCost(cost);
        public void DeleteCost(int handle, CostData cost) => P(handle).DeleteCost(cost);
        public void MoveCost(int handle, int costID, int targetNodeID) => P(handle).MoveCost(costID, targetNodeID);
        public void SetProgress(int handle, int nodeID, int progress) => P(handle).SetNodeProgress(nodeID, progress);
        public ICollection<PackageLists> GetPackageTree(int handle, int nodeID, int maxSessions, bool withEmployees) => P(handle).GetPackageTree(nodeID, maxSessions, withEmployees);
        public void CalcDebitValues(int handle, int nodeID, bool setToZero) => P(handle).CalcDebitValues(nodeID, setToZero);
        public void AdjustDates(int handle, int nodeID) => P(handle).AdjustDates(nodeID);
        public LoadPathResultData LoadPath(int handle, string path) => P(handle).LoadPath(path);
        public void BequeathEmployeesGroups(int handle, int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupdIDs) => P(handle).BequeathEmployeesGroups(nodeID, employeeIDs, groupdIDs);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class EmployeeService : IEmployeeService
    {
        private static IEmployeeMethods E(int handle) => Sessions.Get(handle).GetEmployeeMethods();

        public ICollection<EmployeeData> GetEmployeeList(int handle) => E(handle).GetEmployeeList();
        public AccessEntityData GetAccessColums(int handle) => E(handle).GetAccessColums();
        public ICollection<EmployeeData> GetActiveEmployees(int handle) => E(handle).GetActiveEmployees();
        public ICollection<EmployeeData> GetAllEmployees(int handle) => E(handle).GetAllEmployess();
#pragma warning disable CS0618
        public void EditEmployee(int handle, EmployeeData employee) => E(handle).EditEmployee(employee);
        public int AddEmployee(int handle, EmployeeData newEmployee) => E(handle).AddEmployee(newEmployee);
        public void SetEmployeeWages(int handle, int employeeID, ICollection<WageData> wages) => E(handle).SetEmployeeWages(employeeID, wages);
#pragma warning restore CS0618
        public void DeleteEmployee(int handle, int employeeID) => E(handle).DeleteEmployee(employeeID);
        public AccessGlobalData GetEmployeeGlobalAccess(int handle, int employeeID) => E(handle).GetEmployeeGlobalAccess(employeeID);
        public void SetEmployeeGlobalAccess(int handle, int employeeID, AccessGlobalData access) => E(handle).SetEmployeeGlobalAccess(employeeID, access);
        public AccessEntityData GetEmployeeCustomerAccess(int handle, int employeeID) => E(handle).GetEmployeeCustomerAccess(employeeID);
        public void SetEmployeeCustomerAccess(int handle, int employeeID, AccessEntityData access) => E(handle).SetEmployeeCustomerAccess(employeeID, access);
        public AccessEntityData GetEmployeeEmployeeAccess(int handle, int employeeID) => E(handle).GetEmployeeEmployeeAccess(employeeID);
        public void SetEmployeeEmployeeAccess(int handle, int employeeID, AccessEntityData access) => E(handle).SetEmployeeEmployeeAccess(employeeID, access);
        public AccessEntityData GetEmployeePackageAccess(int handle, int employeeID) => E(handle).GetEmployeePackageAccess(employeeID);
        public void SetEmployeePackageAccess(int handle, int employeeID, AccessEntityData access) => E(handle).SetEmployeePackageAccess(employeeID, access);
        public AccessEntityData GetEmployeeSessionAccess(int handle, int employeeID) => E(handle).GetEmployeeSessionAccess(employeeID);
        public void SetEmployeeSessionAccess(int handle, int employeeID, AccessEntityData access) => E(handle).SetEmployeeSessionAccess(employeeID, access);
        public AccessEntityData GetEmployeeNodeAccess(int handle, int employeeID, int nodeID) => E(handle).GetEmployeeNodeAccess(employeeID, nodeID);
        public void SetEmployeeNodeAccess(int handle, int employeeID, int nodeID, AccessEntityData access) => E(handle).SetEmployeeNodeAccess(employeeID, nodeID, access);
        public AccessEntityData GetEmployeeNodeLocalAccess(int handle, int employeeID, int nodeID) => E(handle).GetEmployeeNodeLocalAccess(employeeID, nodeID);
        public ICollection<WageData> GetEmployeeWages(int handle, int employeeID) => E(handle).GetEmployeeWages(employeeID);
        public void SetNewPassword(int handle, int employeeID, string newPW, bool ignoreSecurity) => E(handle).SetNewPassword(employeeID, newPW, ignoreSecurity);
        public EmployeeData GetEmployee(int handle, int employeeID) => E(handle).GetEmployee(employeeID);
        public AccessEntityData GetEmployeeCostAccess(int handle, int employeeID) => E(handle).GetEmployeeCostAccess(employeeID);
        public void SetEmployeeCostAccess(int handle, int employeeID, AccessEntityData access) => E(handle).SetEmployeeCostAccess(employeeID, access);
        public ICollection<GroupData> GetGroups(int handle) => E(handle).GetGroups();
        public int CreateGroup(int handle, GroupData group) => E(handle).CreateGroup(group);
        public void EditGroup(int handle, GroupData group) => E(handle).EditGroup(group);
        public void DeleteGroup(int handle, int groupID) => E(handle).DeleteGroup(groupID);
        public void SetGroupEmployees(int handle, int groupID, IEnumerable<int> employeeIDs) => E(handle).SetGroupEmployees(groupID, employeeIDs);
        public IEnumerable<EmployeeData> GetGroupEmployees(int handle, int groupID) => new List<EmployeeData>(E(handle).GetGroupEmployees(groupID));
        public void RemoveFromNodes(int handle, int employeeID, bool withFinished) => E(handle).RemoveFromNodes(employeeID, withFinished);
        public void EditEmployee2(int handle, EmployeeData employee, ICollection<WageData> wages) => E(handle).EditEmployee2(employee, wages);
        public int AddEmployee2(int handle, EmployeeData newEmployee, ICollection<WageData> wages) => E(handle).AddEmployee2(newEmployee, wages);
        public EmployeeLists GetEmployeeLists(int handle, int employeeID) => E(handle).GetEmployeeLists(employeeID);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class CustomerService : ICustomerService
    {
        private static ICustomerMethods C(int handle) => Sessions.Get(handle).GetCustomerMethods();

        public ICollection<CustomerData> GetCustomers(int handle) => C(handle).GetCustomers();
        public AccessEntityData GetAccessColumns(int handle) => C(handle).GetAccessColumns();
        public void EditCustomer(int handle, CustomerData customer, IEnumerable<WageData> wages) => C(handle).EditCustomer(customer, wages);
        public void DeleteCustomer(int handle, int customerID) => C(handle).DeleteCustomer(customerID);
        public int AddCustomer(int handle, CustomerData newCustomer, IEnumerable<WageData> wages) => C(handle).AddCustomer(newCustomer, wages);
        public ICollection<WageData> GetCustomerWages(int handle, int customerID) => C(handle).GetCustomerWages(customerID).Select(w => w.Clone()).ToList(); // plain WageData on the wire
#pragma warning disable CS0618
        public void SetCustomerWages(int handle, int customerID, IEnumerable<WageData> wages) => C(handle).SetCustomerWages(customerID, wages);
#pragma warning restore CS0618
    }
}
