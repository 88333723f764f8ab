/*
 * Customer-service proxy that forwards each ICustomerMethods call over a channel to the
 * XTCustomer/ endpoint. Every call is prefixed with the session handle received at construction.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using DalteRen;
using DalteRen.DataContracts;
using XTWcfServer.Interfaces;

namespace WCFConnector2
{
    public class XTCustomerClient : WcfClientBase, ICustomerMethods
    {
        protected ChannelFactory<ICustomerService> _factory;
        protected ICustomerService _channelInstance;

        /// <summary>
        /// The current channel is reused while calls come within
        /// SharedConst.WcfClientKeepConnectionKeepAlive of each other; after a longer gap a new
        /// channel is created. The timestamp starts at DateTime.MinValue, so the first access
        /// always creates a channel. A Faulted channel resets the timestamp, so the next access
        /// replaces it.
        /// </summary>
        protected ICustomerService _channel
        {
            get
            {
                if (DateTime.Now > this._lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                }

                this._lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        protected DateTime _lastClientActicity = DateTime.MinValue;

        /// <summary>
        /// The handle stays fixed for the lifetime of this client.
        /// </summary>
        public XTCustomerClient(int handle, string baseAddress)
        {
            BaseAddress = baseAddress;
            _handle = handle;
            _factory = this.CreateChannelFactory<ICustomerService>("XTCustomer/");
        }

        public ICollection<CustomerData> GetCustomers()
        {
            return _channel.GetCustomers(this._handle);
        }

        public AccessEntityData GetAccessColumns() => _channel.GetAccessColumns(_handle);
        public int AddCustomer(CustomerData newCustomer, IEnumerable<WageData> wages) => _channel.AddCustomer(_handle, newCustomer, wages);
        public void EditCustomer(CustomerData customer, IEnumerable<WageData> wages) => _channel.EditCustomer(_handle, customer, wages);
        public void DeleteCustomer(int customerID) => _channel.DeleteCustomer(_handle, customerID);
        public ICollection<WageData> GetCustomerWages(int customerID) => _channel.GetCustomerWages(_handle, customerID);
        public void SetCustomerWages(int customerID, IEnumerable<WageData> wages) => _channel.SetCustomerWages(_handle, customerID, wages);
    }
}
