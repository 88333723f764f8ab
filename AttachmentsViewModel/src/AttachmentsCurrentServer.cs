/*
 * Lazily builds one attachments backend client, chosen by the "BackendConnector" setting, and
 * hands it out through a shared static field. Handle 0 returns the default object, and any other
 * handle is looked up in the dictionary.
 */
using AttachmentsCoreConnector;
using AttachmentsInterface;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace AttachmentsViewModel
{
    public class AttachmentsCurrentServer
    {
        /// <summary>
        /// Static, so the default object and every handled object share this single client.
        /// </summary>
        protected static IAttachments _server = null;
        protected static AttachmentsCurrentServer _defaultInstance = new AttachmentsCurrentServer();
        protected static Dictionary<int, AttachmentsCurrentServer> _instances = new Dictionary<int, AttachmentsCurrentServer>();

        public static AttachmentsCurrentServer Instance(int handle = 0)
        {
            if (handle == 0)
                return _defaultInstance;
            return _instances[handle];
        }

        public IAttachments Server
        {
            get
            {
                if (_server == null)
                {
                    var type = WcfShared.WcfShared.Setting("BackendConnector");

                    // A setting that matches neither "Core" nor "WCF" leaves the client null, so
                    // Server returns null and the next access tries again.
                    if (type.Equals("Core"))
                    {
                        _server = new AttachmentsCoreClient();
                    }

                    if (type.Equals("WCF"))
                    {
                        _server = new AttachmentsWcfConnector.AttachmentsWcfClient();
                    }

                    // The new client takes its session from the backend's default instance, as WorkCalCurrentServer does.
                    _server?.SetSessionData(CurrentBackend.CurrentServer.Instance(0).GetSessionData());
                }

                return _server;
            }
        }

        internal void SetSessionData(object sessionData)
        {
            // Going through Server creates the client first if needed, then replaces the session
            // it copied from the backend.
            Server.SetSessionData(sessionData);
        }
    }
}
