/*
 * Lazily creates one backend client, chosen by the BackendConnector app setting (Core or WCF), and
 * keeps it in a static field. It also passes session data to that client in the form each client
 * type takes. Any other setting leaves the field null, so Server returns null and tries again on
 * the next access.
 */
namespace NodeExportClient
{
    using System;
    using System.Configuration;
    using NodeExportCoreConnector;
    using NodeExportInterface;
    using NodeExportWcfConnector;

    public class CurrentServer
    {
        protected static INodeExport _server;

        public static INodeExport Server
        {
            get
            {
                if (_server == null)
                {
                    var connector = ConfigurationManager.AppSettings["BackendConnector"];
                    if (connector.Equals("Core"))
                    {
                        _server = new NodeExportCoreClient();
                    }

                    if (connector.Equals("WCF"))
                    {
                        _server = new NodeExportSClient();
                    }

                    // The new client takes its session from the backend's default instance, as AttachmentsCurrentServer does.
                    if (_server != null)
                        SetSessionData(CurrentBackend.CurrentServer.Instance(0).GetSessionData());
                }

                return _server;
            }
        }

        /// <summary>
        /// Reads Server, which returns the already assigned field when called from the getter. For
        /// WCF the data must be a boxed int, or the cast throws.
        /// </summary>
        internal static void SetSessionData(object sessionData)
        {
            var connector = ConfigurationManager.AppSettings["BackendConnector"];
            if (connector.Equals("Core"))
            {
                (Server as NodeExportCoreClient).SetApplication(sessionData);
            }

            if (connector.Equals("WCF"))
            {
                (Server as NodeExportSClient).SetHandle((int)sessionData);
            }
        }
    }
}
