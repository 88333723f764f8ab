namespace DalteRen
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using DalteRen.DataContracts;

    /// <summary>
    /// Method prototypes for customers and wages
    /// </summary>
    public interface ICustomerMethods
    {
        /// <summary>
        /// Gets a list of all available customers.
        /// </summary>
        /// <returns>A list of CustomerData</returns>
        ICollection<CustomerData> GetCustomers();

        /// <summary>
        /// Gets the access rights for customers for the logged in user
        /// </summary>
        /// <returns>AccessEntity</returns>
        AccessEntityData GetAccessColumns();

        /// <summary>
        /// Stores a customer assigned to its AutoID.
        /// </summary>
        /// <param name="customer">Customer to save</param>
        void EditCustomer(CustomerData customer, IEnumerable<WageData> wages);

        /// <summary>
        /// Removes a customer from DB.
        /// <br>requires Admin</br>
        /// </summary>
        /// <param name="customerID">The ID of the customer.</param>
        void DeleteCustomer(int customerID);

        /// <summary>
        /// Stores a new customer into DB.
        /// <br>requires Admin or DetailChange</br>
        /// </summary>
        /// <param name="newCustomer">Customer to add</param>
        /// <returns>The ID of the newly created customer.</returns>
        /// <remarks><paramref name="newCustomer"/>.AutoID will be invalid. Use returned ID to get the entity associated with it.</remarks>
        int AddCustomer(CustomerData newCustomer, IEnumerable<WageData> wages);

        /// <summary>
        /// get the current and the future wages of a customer.
        /// </summary>
        /// <param name="customerID">The ID of the customer.</param>
        /// <returns>The wages of the customer.</returns>
        ICollection<WageData> GetCustomerWages(int customerID);

        /// <summary>
        /// sets new wages for the customer. all previous wages will be overwritten 
        /// The previous wage will be split into more than one wage if more than one wage overlaps
        /// </summary>
        /// <param name="customerID">The ID of the customer.</param>
        /// <param name="wages">The wages of the customer from the form, containing the new wage</param>
        [System.Obsolete("Method is not used any more")]
        void SetCustomerWages(int customerID, IEnumerable<WageData> wages);
    }
}
