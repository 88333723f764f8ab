/*
 * Holds one lazily created accounting backend client, chosen by the BackendConnector app setting,
 * and feeds it session data. The Core client takes the session object as it is, while the WCF
 * client takes it as an int handle.
 */
using System;
using System.Configuration;
using AccountingInterface;

namespace AccountingUI
{
    public class CurrentServer
    {
        #region Methods
        internal static void SetSessionData(object sessionData)
        {
            // When called from the Server getter, _server is already assigned, so the Server read
            // here returns that client rather than creating another.
            var bc = ConfigurationManager.AppSettings["BackendConnector"];
            if (bc.Equals("Core"))
            {
                (Server as AccountingCoreConnector.AccountingCoreClient).SetApplication(sessionData);
            }
            if (bc.Equals("WCF"))
            {
                (Server as AccountingWcfConnector.AccountingWcfClient).SetHandle((int)sessionData);
            }
        }
        #endregion Methods

        #region Properties

        protected static IAccountingMethods _server;
        public static IAccountingMethods Server
        {
            get
            {
                // If the setting matches neither "Core" nor "WCF" (compared case-sensitively),
                // _server stays null, null is returned, and the next access tries again.
                if (_server == null)
                {
                    var bc = ConfigurationManager.AppSettings["BackendConnector"];
                    if (bc.Equals("Core"))
                    {
                        _server = new AccountingCoreConnector.AccountingCoreClient();
                    }
                    if (bc.Equals("WCF"))
                    {
                        _server = new AccountingWcfConnector.AccountingWcfClient();
                    }
                    // The new client takes its session from the backend's default instance, as AttachmentsCurrentServer does.
                    if (_server != null)
                        SetSessionData(CurrentBackend.CurrentServer.Instance(0).GetSessionData());
                }
                return _server;
            }
        }
        #endregion Properties
    }
}
