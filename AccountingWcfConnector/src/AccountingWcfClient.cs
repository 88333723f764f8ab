/*
 * Forwards accounting operations to a remote WCF service, sending the stored handle with each
 * call. Calls go through a channel property that reuses one channel while the client stays active
 * and creates a new one after a keep-alive idle period or a fault.
 */
using System;
using AccountingInterface;
using AccountingInterface.DataContracts;
using AccountingInterface.WcfInterfaces;
using System.ServiceModel;
using DalteRen;
using WcfShared;

namespace AccountingWcfConnector
{
    public class AccountingWcfClient : IAccountingMethods
    {
        protected int _handle;
        protected IAccountingService _channelInstance;
        protected ChannelFactory<IAccountingService> _factory;

        /// <summary>
        /// MinValue makes the first use of _service create a channel.
        /// </summary>
        protected DateTime _lastClientActicity = DateTime.MinValue;

        protected IAccountingService _service
        {
            get
            {
                // Creates a new channel if the last use was longer ago than the keep-alive span. A
                // fault on the channel resets the timestamp, so the next access also replaces it.
                if (DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                }
                // Each access restarts the idle span, so steady use keeps one channel.
                _lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        public AccountingWcfClient()
        {
            _factory = WcfShared.WcfShared.CreateChannelFactory<IAccountingService>("Accounting/");
            // A factory fault likewise forces a new channel on the next call.
            _factory.Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
        }

        public int CheckDeductLock()
        {
            return _service.CheckDeductLock(_handle);
        }

        public AccountingResult DeductNode(AccountingFilter filter)
        {
            return _service.DeductNode(_handle, filter);
        }

        public DeductableAmount GetDeductables(AccountingFilter filter)
        {
            return _service.GetDeductables(_handle, filter);
        }

        public void ReleaseDeductLock()
        {
            _service.ReleaseDeductLock(_handle);
        }

        public void SetDeductLock()
        {
            _service.SetDeductLock(_handle);
        }

        /// <summary>
        /// Until this is called, every call sends the default handle 0.
        /// </summary>
        public void SetHandle(int handle)
        {
            _handle = handle;
        }

        public AccountingFilter GetFilter()
        {
            return _service.GetFilter(_handle);
        }

        public void SaveFilter(AccountingFilter filter)
        {
            // The service receives the result of GetUpCastedClone for the AccountingFilter type,
            // not the caller's object.
            _service.SaveFilter(_handle, InterfaceTools.GetUpCastedClone<AccountingFilter>(filter, typeof(AccountingFilter)));
        }
    }
}
