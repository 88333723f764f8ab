using System.Collections.Generic;
using System.ServiceModel;
using DalteRen.DataContracts;

namespace XTWcfServer.Interfaces
{
    /// <summary>
    /// contains methods to change security configuration
    /// </summary>
    [ServiceContract]
    public interface IEmployeeService
    {
        /// <summary>
        /// returns the list of employees for dropdown usage
        /// </summary>
        /// <remarks>
        /// only for dropdown, because the data is saved in cached storage
        /// </remarks>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// list of logins
        /// </returns>
        [OperationContract]
        ICollection<EmployeeData> GetEmployeeList(int handle);

        /// <summary>
        /// returns an access object for employee table dats
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// returns a cached data access object
        /// </returns>
        [OperationContract]
        AccessEntityData GetAccessColums(int handle);

        /// <summary>
        /// returns a list of all employees without those flagged as archived
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// list of all employees without those flagged as archived
        /// </returns>
        [OperationContract]
        ICollection<EmployeeData> GetActiveEmployees(int handle);

        /// <summary>
        /// returns a list of all employees including those flagged as archived
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// list of all employees including those flagged as archived
        /// </returns>
        [OperationContract]
        ICollection<EmployeeData> GetAllEmployees(int handle);

        /// <summary>
        /// updates a given employee with new values in database
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employee">
        /// the employee with updated values to save in db
        /// </param>
        [OperationContract]
        void EditEmployee(int handle, EmployeeData employee);

        /// <summary>
        /// deletes an employee from database
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employee">
        /// employee to delete
        /// </param>
        [OperationContract]
        void DeleteEmployee(int handle, int employeeID);

        /// <summary>
        /// creates a new employee in database
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="newEmployee">
        /// the employee to create
        /// </param>
        [OperationContract]
        int AddEmployee(int handle, EmployeeData newEmployee);

        /// <summary>
        /// receives name and value pairs as a list of all exisiting
        /// access options to global xt options
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to read from db
        /// </param>
        /// <returns>
        /// name, value pairs for global access
        /// </returns>
        [OperationContract]
        AccessGlobalData GetEmployeeGlobalAccess(int handle, int employeeID);

        /// <summary>
        /// saves changes to an employees global xt access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to set the access for
        /// </param>
        /// <param name="access">
        /// name, value pairs for global access, which should be saved in database
        /// </param>
        [OperationContract]
        void SetEmployeeGlobalAccess(int handle, int employeeID, AccessGlobalData access);


        /// <summary>
        /// returns an employees xt customer table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to get the access for
        /// </param>
        [OperationContract]
        AccessEntityData GetEmployeeCustomerAccess(int handle, int employeeID);

        /// <summary>
        /// saves changes to an employees xt customer table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to set the access for
        /// </param>
        /// <param name="access">
        /// name, value pairs for data access, which should be saved in database
        /// </param>
        [OperationContract]
        void SetEmployeeCustomerAccess(int handle, int employeeID, AccessEntityData access);

        /// <summary>
        /// returns an employees xt employee table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to get the access for
        /// </param>
        [OperationContract]
        AccessEntityData GetEmployeeEmployeeAccess(int handle, int employeeID);

        /// <summary>
        /// saves changes to an employees xt employee table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to set the access for
        /// </param>
        /// <param name="access">
        /// name, value pairs for data access, which should be saved in database
        /// </param>
        [OperationContract]
        void SetEmployeeEmployeeAccess(int handle, int employeeID, AccessEntityData access);

        /// <summary>
        /// returns an employees xt package table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to get the access for
        /// </param>
        [OperationContract]
        AccessEntityData GetEmployeePackageAccess(int handle, int employeeID);

        /// <summary>
        /// saves changes to an employees xt package table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to set the access for
        /// </param>
        /// <param name="access">
        /// name, value pairs for data access, which should be saved in database
        /// </param>
        [OperationContract]
        void SetEmployeePackageAccess(int handle, int employeeID, AccessEntityData access);

        /// <summary>
        /// returns an employees xt session table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to get the access for
        /// </param>
        [OperationContract]
        AccessEntityData GetEmployeeSessionAccess(int handle, int employeeID);

        /// <summary>
        /// saves changes to an employees xt session table access rights
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the id of the employee to set the access for
        /// </param>
        /// <param name="access">
        /// name, value pairs for data access, which should be saved in database
        /// </param>
        [OperationContract]
        void SetEmployeeSessionAccess(int handle, int employeeID, AccessEntityData access);

        /// <summary>
        /// returns the access object for the given nodeID
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the employee to get deduced rights for
        /// </param>
        /// <param name="nodeID">
        /// the id of the node
        /// </param>
        /// <returns>
        /// the deduced access
        /// </returns>
        [OperationContract]
        AccessEntityData GetEmployeeNodeAccess(int handle, int employeeID, int nodeID);

        /// <summary>
        /// sets the rights for a specific node
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the employee to set the rights for
        /// </param>
        /// <param name="nodeID">
        /// the node id
        /// </param>
        /// <param name="access">
        /// the access object
        /// </param>
        [OperationContract]
        void SetEmployeeNodeAccess(int handle, int employeeID, int nodeID, AccessEntityData access);

        /// <summary>
        /// returns the access object for the given nodeID
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="employeeID"></param>
        /// <param name="nodeID">the id of the node</param>
        /// <returns></returns>
        [OperationContract]
        AccessEntityData GetEmployeeNodeLocalAccess(int handle, int employeeID, int nodeID);

        /// <summary>
        /// returns the list of wages of an employee
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the employee to get the wagelist for
        /// </param>
        /// <returns>
        /// the employees list of wages
        /// </returns>
        [OperationContract]
        ICollection<WageData> GetEmployeeWages(int handle, int employeeID);

        /// <summary>
        /// sets the list of wages of an employee
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the employee to set the wagelist for
        /// </param>
        /// <param name="wages">
        /// the new list to set
        /// </param>
        [OperationContract]
        void SetEmployeeWages(int handle, int employeeID, ICollection<WageData> wages);

        /// <summary>
        /// resets the password of an employee to a new value
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="employeeID">
        /// the employee to set the new password for
        /// </param>
        /// <param name="newPW">
        /// the new password
        /// </param>
        /// <param name="ignoreSecurity">
        /// Switches the check if user has the right to change pw off
        /// </param>
        [OperationContract]
        void SetNewPassword(int handle, int employeeID, string newPW, bool ignoreSecurity);

        /// <summary>
        /// returns detailed employee data and access rights
        /// </summary>
        /// <param name="handle">login</param>
        /// <param name="employeeID"></param>
        /// <returns></returns>
        [OperationContract]
        EmployeeData GetEmployee(int handle, int employeeID);

        ///<summary>
        /// returns the access for cost cost table data
        /// </summary>
        [OperationContract]
        AccessEntityData GetEmployeeCostAccess(int handle, int employeeID);

        /// <summary>
        /// Saves the cost table access of one employee and is the counterpart of
        /// GetEmployeeCostAccess. It follows the same pattern as the other Set...Access operations:
        /// the employee ID plus an AccessEntityData.
        /// </summary>
        [OperationContract]
        void SetEmployeeCostAccess(int handle, int employeeID, AccessEntityData access);

        /// <summary>
        /// gets a list of all groups
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [OperationContract]
        ICollection<GroupData> GetGroups(int handle);

        /// <summary>
        /// creates a new group
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        [OperationContract]
        int CreateGroup(int handle, GroupData group);

        /// <summary>
        /// edits a group
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="group"></param>
        [OperationContract]
        void EditGroup(int handle, GroupData group);

        /// <summary>
        /// deletes a group
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="groupID"></param>
        [OperationContract]
        void DeleteGroup(int handle, int groupID);

        /// <summary>
        /// sets the employees to the group
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="groupID"></param>
        /// <param name="employeeIDs"></param>
        [OperationContract]
        void SetGroupEmployees(int handle, int groupID, IEnumerable<int> employeeIDs);

        /// <summary>
        /// gets the employees of the group
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<EmployeeData> GetGroupEmployees(int handle, int groupID);

        /// <summary>
        /// removes employee from all packages he is permanently assigned to
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="employeeID"></param>
        /// <param name="withFinished"></param>
        [OperationContract]
        void RemoveFromNodes(int handle, int employeeID, bool withFinished);

		/// <summary>
		/// Takes the wage list together with the employee data in one call, unlike EditEmployee,
		/// which takes no wages. Wages can otherwise be written separately through
		/// SetEmployeeWages.
		/// </summary>
		[OperationContract]
        void EditEmployee2(int handle, EmployeeData employee, ICollection<WageData> wages);

        /// <summary>
        /// Returns the new employee's ID like AddEmployee, but also takes the wage list in the same
        /// call instead of a later SetEmployeeWages.
        /// </summary>
        [OperationContract]
		int AddEmployee2(int handle, EmployeeData newEmployee, ICollection<WageData> wages);

        /// <summary>
        /// Returns the lists belonging to one employee, chosen by ID, in a single EmployeeLists
        /// object.
        /// </summary>
        [OperationContract]
        EmployeeLists GetEmployeeLists(int handle, int employeeID);

    }
}
