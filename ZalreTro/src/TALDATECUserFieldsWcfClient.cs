/*
 * Wraps a WCF field service so callers can read and save per-node field data, with each call
 * sending a session handle along with the node ID. Clients come from a lazily built default or
 * from a table keyed by context handle, which AddSession fills and RemoveSession empties. Every
 * call goes through _service, which reuses one channel until it idles past a keep-alive span or
 * faults. SaveNodeFields checks that AdditionalInfo looks like JSON before sending.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using BelriLio;
using BelriLio.DataContracts;
using BelriLio.WcfInterfaces;
using WCFConnector2;
using DalteRen;
using Newtonsoft.Json.Linq;

namespace ZalreTro
{
    public class TALDATECUserFieldsWcfClient : WcfClientBase, FieldMethods
    {
        protected static TALDATECUserFieldsWcfClient _defaultInstance = null;

        /// <summary>
        /// Builds a fresh client bound to the session data and registers it under contextHandle;
        /// Dictionary.Add throws if that handle is already registered.
        /// </summary>
        public static void AddSession(int contextHandle, object sessionData)
        {
            lock (_instances)
            {
                TALDATECUserFieldsWcfClient client = new TALDATECUserFieldsWcfClient();
                client.SetSessionData(sessionData);

                _instances.Add(contextHandle, client);
            }
        }

        public static void RemoveSession(int contextHandle)
        {
            lock (_instances)
            {
                _instances.Remove(contextHandle);
            }
        }

        protected static Dictionary<int, TALDATECUserFieldsWcfClient> _instances = new Dictionary<int, TALDATECUserFieldsWcfClient>();

        /// <summary>
        /// Handle 0 returns the shared default client, created on first use; any other handle must
        /// have been registered through AddSession, or the dictionary lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public static TALDATECUserFieldsWcfClient Instance(int contextHandle = 0)
        {
            if (contextHandle == 0)
            {
                if (_defaultInstance == null)
                {
                    _defaultInstance = new TALDATECUserFieldsWcfClient();
                }

                return _defaultInstance;
            }

            lock (_instances)
            {
                return _instances[contextHandle];
            }
        }

        protected ChannelFactory<IFieldService> _factory;
        protected IFieldService _channelInstance;

        public TALDATECUserFieldsWcfClient()
        {
            // HostBaseAdress is used only when HostHttpAddress is null or empty.
            if (string.IsNullOrEmpty(WcfShared.WcfShared.Setting("HostHttpAddress")))
            {
                BaseAddress = WcfShared.WcfShared.Setting("HostBaseAdress");
            }
            else
            {
                BaseAddress = WcfShared.WcfShared.Setting("HostHttpAddress");
            }
            _factory = CreateChannelFactory<IFieldService>("TALDATECUserFields/");
            // Resetting the stamp to MinValue makes the next _service access open a new channel.
            _factory.Faulted += (o, a) => { _lastClientActicity = DateTime.MinValue; };
        }

        protected IFieldService _service
        {
            get
            {
                // The stamp starts at MinValue and is refreshed on every access, so the first call
                // always opens a channel, and a steadily used channel is kept.
                if (System.DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => { _lastClientActicity = DateTime.MinValue; };
                }

                _lastClientActicity = System.DateTime.Now;
                return _channelInstance;
            }
        }

        public NodeFields GetNodeFields(int nodeID)
        {
            return _service.GetNodeFields(_handle, nodeID);
        }

        protected DateTime _lastClientActicity = DateTime.MinValue;

        public void SetSessionData(object sessionData)
        {
            // sessionData must be a boxed int, or the cast throws InvalidCastException.
            _handle = (int)sessionData;
        }

        /// <summary>
        /// Input must be wrapped in matching braces or brackets after trimming, and must also parse
        /// with Json.NET. For example, "[1,2" passes the bracket check but fails to parse, so its
        /// error is printed and false is returned.
        /// </summary>
        static bool IsValidJson(String Input)
        {
            Input = Input.Trim();

            if ((Input.StartsWith("{") && Input.EndsWith("}")) || (Input.StartsWith("[") && Input.EndsWith("]")))
            {
                try
                {
                    JToken.Parse(Input);

                    return true;
                }
                catch (Newtonsoft.Json.JsonReaderException d)
                {
                     Console.WriteLine(d.Message);

                    return false;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public void SaveNodeFields(int nodeID, NodeFields data)
        {
            // A null or empty AdditionalInfo skips validation; invalid text throws before any
            // service call.
            if (data.AdditionalInfo != null && !string.IsNullOrEmpty(data.AdditionalInfo.ToString()) && !IsValidJson(data.AdditionalInfo.ToString()))
            {
                throw new System.ArgumentException("Invalid JSON string for 'Additional Infos'");
            }

            _service.SaveNodeFields(_handle, nodeID, data);
        }

    }
}
