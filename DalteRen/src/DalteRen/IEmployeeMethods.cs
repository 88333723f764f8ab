namespace DalteRen
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using DalteRen.DataContracts;

    /// <summary>
    /// Provides methods for modifing users
    /// </summary>
    public interface IEmployeeMethods
    {
        /// <summary>
        /// Returns a list of all active employees and their data.
        /// </summary>
        /// <returns>Array of EmployeeData.</returns>
        ICollection<EmployeeData> GetEmployeeList();

        /// <summary>
        /// Returns a list of all active employees and their data.
        /// </summary>
        /// <returns>Array of EmployeeData.</returns>
        ICollection<EmployeeData> GetActiveEmployees();

        /// <summary>
        /// Returns a list of all employees and their data.
        /// </summary>
        /// <returns>Array of EmployeeData.</returns>
        ICollection<EmployeeData> GetAllEmployess();

        /// <summary>
        /// Returns an employee based on parameter ID.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>EmployeeData</returns>
        EmployeeData GetEmployee(int employeeID);

        /// <summary>
        /// Returns rights to employees
        /// </summary>
        AccessEntityData GetAccessColums();

        /// <summary>
        /// EditEmployee2 takes the wages together with the employee, so employee data and wages are
        /// passed in one call.
        /// </summary>
        [Obsolete("Please use EditEmployee2")]
        void EditEmployee(EmployeeData employee);

        /// <summary>
        /// Deletes an employee based on parameter ID.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        void DeleteEmployee(int employeeID);

        /// <summary>
        /// Adds an employee to the system.
        /// </summary>
        /// <param name="newEmployee">New employee to add.</param>
        /// <returns>the Id of the newly created Employee</returns>
        /// <remarks><paramref name="newEmployee"/>.AutoID will be invalid. Use returned ID to get the entity associated with it.</remarks>
        [Obsolete("Please use AddEmployee2")]
        int AddEmployee(EmployeeData newEmployee);

        /// <summary>
        /// Get global access rights of employee.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>Global access rights.</returns>
        AccessGlobalData GetEmployeeGlobalAccess(int employeeID);

        /// <summary>
        /// Set global access rights of employee.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessGlobalData</param>
        void SetEmployeeGlobalAccess(int employeeID, AccessGlobalData access);

        /// <summary>
        /// Get access rights of employee on customer.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeCustomerAccess(int employeeID);

        /// <summary>
        /// Set access rights of employee on customer.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeeCustomerAccess(int employeeID, AccessEntityData access);

        /// <summary>
        /// Get access rights of employee on employee.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeEmployeeAccess(int employeeID);

        /// <summary>
        /// Set access rights of employee on employee.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeeEmployeeAccess(int employeeID, AccessEntityData access);

        /// <summary>
        /// Get access rights of employee on package.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeePackageAccess(int employeeID);

        /// <summary>
        /// Set access rights of employee on package.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeePackageAccess(int employeeID, AccessEntityData access);

        /// <summary>
        /// Get access rights of employee on session.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeSessionAccess(int employeeID);

        /// <summary>
        /// Set access rights of employee on session.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeeSessionAccess(int employeeID, AccessEntityData access);

        /// <summary>
        /// Get access rights of employee on node.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeNodeAccess(int employeeID, int nodeID);

        /// <summary>
        /// Set access rights of employee on node.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeeNodeAccess(int employeeID, int nodeID, AccessEntityData access);

        /// <summary>
        /// Get local access rights of employee on node.
        /// This method ignores all parent nodes and shows only the access rights SPECIFIC for this node
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeNodeLocalAccess(int employeeID, int nodeID);

        /// <summary>
        /// Gets a users wages.
        /// </summary>
        /// <param name="employeeID">The AutoID of the employee.</param>
        /// <returns>The wages of the employee</returns>
        ICollection<WageData> GetEmployeeWages(int employeeID);

        /// <summary>
        /// Sets a users wages.
        /// </summary>
        /// <param name="employeeID">The AutoID of the employee.</param>
        /// <param name="wages">new list of the wages</param>
        [Obsolete("Do not use it any more")]
        void SetEmployeeWages(int employeeID, ICollection<WageData> wages);

        /// <summary>
        /// Change password of users
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="newPW">new password</param>
        /// <remarks>Use it for admins to change passwords of users. Don't use it to change old password - you need access rights for that.</remarks>
        void SetNewPassword(int employeeID, string newPW, bool ignoreSecurity);

        /// <summary>
        /// Get Access rigths of cost
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>AccessEntityData</returns>
        AccessEntityData GetEmployeeCostAccess(int employeeID);

        /// <summary>
        /// Set Access rigths of cost
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <param name="access">AccessEntityData</param>
        void SetEmployeeCostAccess(int employeeID, AccessEntityData access);

        /// <summary>
        /// Get list of of groups
        /// </summary>
        /// <returns>ICollection of GroupData</returns>
        ICollection<GroupData> GetGroups();

        /// <summary>
        /// Create group of employees
        /// </summary>
        /// <param name="group">GroupData</param>
        /// <returns>AutoID of new group</returns>
        int CreateGroup(GroupData group);

        /// <summary>
        /// Edit group of employees
        /// </summary>
        /// <param name="group">GroupData</param>
        void EditGroup(GroupData group);

        /// <summary>
        /// Delete group of employees
        /// </summary>
        /// <param name="groupID">ID of group</param>
        void DeleteGroup(int groupID);

        /// <summary>
        /// Set employees in group
        /// </summary>
        /// <param name="groupID">ID of group</param>
        /// <param name="employeeIDs">List of employees</param>
        void SetGroupEmployees(int groupID, IEnumerable<int> employeeIDs);

        /// <summary>
        /// Get employees of group
        /// </summary>
        /// <param name="groupID">ID of group</param>
        IEnumerable<EmployeeData> GetGroupEmployees(int groupID);

        /// <summary>
        /// Remove employee from package
        /// </summary>
        /// <param name="employeeID"></param>
        /// <param name="withFinished"></param>
        void RemoveFromNodes(int employeeID, bool withFinished);


        /// <summary>
        /// Saves the employee and its wages in one call. It takes over from the obsolete
        /// EditEmployee and SetEmployeeWages.
        /// </summary>
        void EditEmployee2(EmployeeData employee, ICollection<WageData> wages);

        /// <summary>
        /// Returns the ID of the new employee. As with AddEmployee, use the returned ID rather than
        /// newEmployee.AutoID to look up the created entity.
        /// </summary>
        int AddEmployee2(EmployeeData newEmployee, ICollection<WageData> wages);

        /// <summary>
        /// Returns contains all simple employee related lists for packageview.
        /// </summary>
        /// <param name="employeeID">Employee ID</param>
        /// <returns>EmployeeLists</returns>
        EmployeeLists GetEmployeeLists(int employeeID);
    }
}
