using System.Collections.Generic;
using System.ServiceModel;
using DalteRen.DataContracts;

namespace XTWcfServer.Interfaces
{
    /// <summary>
    /// Every operation takes the session handle as its first argument. It identifies the caller's
    /// session, not a customer.
    /// </summary>
    [ServiceContract]
    public interface ICustomerService
    {
        /// <summary>
        /// returns a list of all customers
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// returns a list of all customers
        /// </returns>
        [OperationContract]
        ICollection<CustomerData> GetCustomers(int handle);

        /// <summary>
        /// returns a access object for customer table data
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <returns>
        /// returns a cached access object for customer table data
        /// </returns>
        [OperationContract]
        AccessEntityData GetAccessColumns(int handle);

        /// <summary>
        /// updates a customer with new values in db
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="customer">
        /// the customer witch should be saved with new values
        /// </param> 
        [OperationContract]
        void EditCustomer(int handle, CustomerData customer, IEnumerable<WageData> wages);

        /// <summary>
        /// deletes a customer from db
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="customer">
        /// customer to delete
        /// </param>
        [OperationContract]
        void DeleteCustomer(int handle, int customerID);

        /// <summary>
        /// creates a new customer in db
        /// </summary>
        /// <param name="handle">
        /// session handle
        /// </param>
        /// <param name="newCustomer">
        /// the customer to create
        /// </param>
        [OperationContract]
        int AddCustomer(int handle, CustomerData newCustomer, IEnumerable<WageData> wages);

        /// <summary>
        /// Reads the wage list of one customer, chosen by ID; SetCustomerWages is its counterpart.
        /// </summary>
        [OperationContract]
        ICollection<WageData> GetCustomerWages(int handle, int customerID);

        /// <summary>
        /// Replaces the wage list of one customer. AddCustomer and EditCustomer also accept a wage
        /// list together with the customer data.
        /// </summary>
        [OperationContract]
        void SetCustomerWages(int handle, int customerID, IEnumerable<WageData> wages);
	}
}
