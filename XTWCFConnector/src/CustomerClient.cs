/*
 * Forwards customer and wage operations to a remote service. The handle given at construction is
 * passed as the first argument of every call. Each method goes through the _channel property,
 * which reuses one channel while calls keep coming, and builds a new one from the factory after a
 * pause or a fault.
 */
using System;
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;
using XTWcfServer.Interfaces;

namespace XTWCFConnector
{
    public class CustomerClient : ICustomerMethods
    {
        protected System.ServiceModel.ChannelFactory<ICustomerService> _factory;
        protected ICustomerService _channelInstance;
        /// <summary>
        /// Sliding keep-alive. Every access moves _lastClientActicity to now, so calls spaced
        /// closer than SharedConst.WcfClientKeepConnectionKeepAlive keep reusing one channel. A gap
        /// longer than that interval makes a new channel. So does a reset of the time to MinValue,
        /// which is the starting value and is also set by the Faulted handlers on the channel and
        /// the factory.
        /// </summary>
        protected ICustomerService _channel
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

        protected int _handle;

        public CustomerClient(int handle)
        {
            _factory = WcfShared.WcfShared.CreateChannelFactory<ICustomerService>("XTCustomer/");
            _handle = handle;
            // A fault on the factory also forces a fresh channel on the next access.
            _factory.Faulted +=
                (o, a) => { _lastClientActicity = DateTime.MinValue; };
        }


        public ICollection<CustomerData> GetCustomers()
        {
            return _channel.GetCustomers(_handle);
        }

        public AccessEntityData GetAccessColumns()
        {
            return _channel.GetAccessColumns(_handle);
        }

        public void EditCustomer(CustomerData customer, IEnumerable<WageData> wages)
        {
            _channel.EditCustomer(_handle, customer, wages);
        }

        public void DeleteCustomer(int customerID)
        {
            _channel.DeleteCustomer(_handle, customerID);
        }

        public int AddCustomer(CustomerData newCustomer, IEnumerable<WageData> wages)
        {
            return _channel.AddCustomer(_handle, newCustomer, wages);
        }

        public ICollection<WageData> GetCustomerWages(int customerID)
        {
            return _channel.GetCustomerWages(_handle, customerID);
        }

        public void SetCustomerWages(int customerID, IEnumerable<WageData> wages)
        {
            _channel.SetCustomerWages(_handle, customerID, wages);
        }
    }
}
