/*
 * Base class for the WCF client proxies. It picks a binding from the scheme of BaseAddress and
 * builds the endpoint address from BaseAddress plus a service suffix. It then creates a
 * ChannelFactory with certificate chain validation and a culture behaviour. Subclasses must set
 * BaseAddress before calling CreateChannelFactory, because both the binding and the address are
 * derived from it at that moment. All three bindings raise the message-size limit and the reader
 * quotas to their maximum.
 */
using System;
using System.ServiceModel;
using System.Configuration;
using System.ServiceModel.Channels;
using System.Xml;

namespace WCFConnector2
{
    public class WcfClientBase 
    {
        /// <summary>
        /// Server-issued session handle that the subclasses pass with most service calls; 0 means
        /// no connection has been started yet.
        /// </summary>
        protected int _handle = 0;

        public string BaseAddress { get; set; }

        public int Handle { get { return _handle; } }

        public Binding GetBindingForBaseAdress()
        {
            if (BaseAddress.ToLower().StartsWith("https"))
                return GetHttpsBinding();
            if (BaseAddress.ToLower().StartsWith("net.tcp"))
                return GetNetTcpBinding();
            if (BaseAddress.ToLower().StartsWith("http"))
                return GetHttpBinding();
            return null;
        }

        public static Binding GetHttpsBinding()
        {
            var httpb = new BasicHttpBinding();
            var httpSecurity = new BasicHttpSecurity();
            httpSecurity.Mode = BasicHttpSecurityMode.Transport;
            httpSecurity.Transport.ClientCredentialType = HttpClientCredentialType.None;
            
                httpb.Security = httpSecurity;
            // MaxBufferSize is kept equal to MaxReceivedMessageSize, which a buffered
            // BasicHttpBinding requires.
            httpb.MaxBufferSize = int.MaxValue;
            httpb.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            httpb.MaxReceivedMessageSize = 2147483647; // 2GB
            httpb.AllowCookies = true;
            
            return httpb;
        }

        public static Binding GetHttpBinding()
        {
            var httpb = new BasicHttpBinding();
            httpb.MaxBufferSize = int.MaxValue;
            httpb.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            httpb.MaxReceivedMessageSize = 2147483647; // 2GB
            httpb.AllowCookies = true;
            return httpb;
        }

        /// <summary>
        /// return tls secured io
        /// </summary>
        public static Binding GetNetTcpBinding()
        {
            var netTCP = new NetTcpBinding();
            var netTCPSecurity = new NetTcpSecurity();
            netTCPSecurity.Mode = SecurityMode.Transport;
            bool disableSecurity = false;
            // Only the value "true" (in any letter case) for DisableWcfSecurity turns transport
            // security off; a missing or different value keeps SecurityMode.Transport.
            if (WcfShared.WcfShared.Setting("DisableWcfSecurity") != null)
                if (WcfShared.WcfShared.Setting("DisableWcfSecurity").ToLower() == "true")
                    disableSecurity = true;
            netTCPSecurity.Transport.ClientCredentialType = TcpClientCredentialType.None;
            if(disableSecurity)
                netTCPSecurity.Mode = SecurityMode.None;
            netTCP.Security = netTCPSecurity;
            netTCP.MaxBufferSize = int.MaxValue;
            netTCP.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            netTCP.MaxReceivedMessageSize = 2147483647; // 2GB
            // Receive and send timeouts of one hour allow long calls and long idle periods on the
            // TCP channel.
            netTCP.ReceiveTimeout = new TimeSpan(1,0,0); // 1h
            netTCP.SendTimeout = new TimeSpan(1, 0, 0); ; // 1h
            return netTCP;
        }

        public void ConfigureChannelFactory(ChannelFactory factory)
        {
            
            // The server certificate is accepted only if it chains to a trusted root.
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
            var behaviour = new WcfShared.CultureBehaviour();
            factory.Endpoint.EndpointBehaviors.Add(behaviour);
        }

        public ChannelFactory<TChannel> CreateChannelFactory<TChannel>(string suffix)
        {
            ChannelFactory<TChannel> result = null;
            var binding = GetBindingForBaseAdress();
            var addr = GetServiceAddress(suffix);
            result = new ChannelFactory<TChannel>(binding, addr); 
            ConfigureChannelFactory(result);
            return result;
        }

        EndpointAddress GetServiceAddress(string suffix)
        {
            string address = BaseAddress + suffix;
            EndpointAddress epAddress;

            var endpointIdentity = WcfShared.WcfShared.Setting("EndpointAddressIdentity");

            if (!String.IsNullOrWhiteSpace(endpointIdentity))
            {
                var identity = new DnsEndpointIdentity(endpointIdentity);

                epAddress = new EndpointAddress(new Uri(address), identity, new AddressHeader[] { });
            }
            else
            {
                epAddress = new EndpointAddress(address);
            }

            return epAddress;
        }
    }
}
