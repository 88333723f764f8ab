/*
 * Gates customer lookups on the application's customer read access: without it the list comes back
 * empty, and a single lookup returns null instead of the customer.
 */
using System.Collections.Generic;

namespace XTCore.ConClasses
{
    public class ConCustomer : Customer
    {
        public static System.Collections.Generic.ICollection<Customer> GetAllCustomers(XTApplication app)
        {
            if (app.Access.CustomerColumns.HasReadAccess)
                return Customer.GetAllCustomers();
            else
                return new List<Customer>();
        }

        public static Customer GetCustomer(XTApplication app, int customerID)
        {
            if (app.Access.CustomerColumns.HasReadAccess)
                return Customer.GetCustomer(customerID);
            else
                return null;
        }

    }
}
