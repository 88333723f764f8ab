/*
 * Builds WCF bindings, endpoint addresses, service hosts and client channel factories from
 * settings, and carries the caller's UI culture across each call in a SOAP header. Every helper
 * reads its values through Setting, which checks the run-time Settings collection before
 * appSettings. On the host side, CreateHost and ConfigureHostExt add a net.tcp endpoint when
 * HostBaseAdress is set and a basic HTTP endpoint when HostHttpAddress is set. On the client side,
 * CreateChannelFactory uses the tcp address when it is set and the HTTP address otherwise. Each
 * endpoint gets CultureBehaviour: the client inspector writes the culture name into the header,
 * and the dispatch inspector reads it and applies it to the service thread.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.Threading;

namespace WcfShared
{
    /// <summary>
    /// Installs a new CultureMessageInspector on whichever side the behaviour is applied to: the
    /// client runtime for channel factories, or the dispatch runtime for hosts.
    /// </summary>
    public class CultureBehaviour : IEndpointBehavior
    {
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new CultureMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CultureMessageInspector());
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // do nothing
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            // do nothing
        }
    }

    public class CultureMessageInspector : IClientMessageInspector, IDispatchMessageInspector
    {
        /// <summary>
        /// Both sides create and look up the header under this name with an empty namespace, so
        /// client and service must agree on both or FindHeader returns -1.
        /// </summary>
        private const string HeaderKey = "culture";

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Only add the culture header if the request has a SOAP envelope.
            if (request.Version.Envelope != EnvelopeVersion.None)
            {
                request.Headers.Add(MessageHeader.CreateHeader(HeaderKey, string.Empty, Thread.CurrentThread.CurrentUICulture.Name));
            }

            // No correlation state is needed, so AfterReceiveReply always receives null.
            return null;
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // Only deserialize the culture header if the request has a SOAP envelope.
            if (request.Version.Envelope != EnvelopeVersion.None)
            {
                // FindHeader returns the header's index, or -1 when the client sent no culture
                // header, in which case the thread's culture is left as it is.
                var li = request.Headers.FindHeader(HeaderKey, string.Empty);
                if (li != -1)
                {
                    // Only the UI culture is changed, so CurrentCulture on the service, which
                    // governs number and date formatting, stays as it was. A culture name the
                    // CultureInfo constructor does not recognise makes it throw, and the request
                    // fails.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(request.Headers.GetHeader<string>(li));
                }
            }

            return null;
        }


        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // do nothing
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // do nothing
        }
    }

    public class WcfShared
    {
        /// <summary>
        /// Settings given at run time (the COM backend's Init); the readers of the connection settings consult them before appSettings
        /// </summary>
        public static readonly System.Collections.Specialized.NameValueCollection Settings = new System.Collections.Specialized.NameValueCollection();

        /// <summary>
        /// A non-null run-time value always wins, even an empty string. If the key is in neither
        /// source, the result is null.
        /// </summary>
        public static string Setting(string key) => Settings[key] ?? ConfigurationManager.AppSettings[key];

        /// <summary>
        /// Returns a tcp binding with transport security and no client credential. Security is
        /// turned off only when DisableWcfSecurity equals "true" ignoring case; any other value, or
        /// no value, keeps Transport mode.
        /// </summary>
        public static Binding GetWcfBinding()
        {
            var binding = new NetTcpBinding();
            var security = new NetTcpSecurity();
            security.Mode = SecurityMode.Transport;

            var disableWcfSecurity = false;
            // Get security value from app settings
            if (Setting("DisableWcfSecurity") != null && Setting("DisableWcfSecurity").ToLower() == "true")
            {
                disableWcfSecurity = true;
            }
            security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            // bypass security for on site
            if (disableWcfSecurity)
            {
                security.Mode = SecurityMode.None;
            }

            binding.Security = security;
            // Accepts messages of up to 1,000,000,000 bytes. TimeSpan(1, 0, 0) is hours, minutes,
            // seconds, so both timeouts are one hour.
            binding.MaxReceivedMessageSize = 1000000000;
            binding.ReceiveTimeout = new TimeSpan(1, 0, 0);
            binding.SendTimeout = new TimeSpan(1, 0, 0);

            return binding;
        }

        /// <summary>
        /// Mirrors GetWcfBinding for BasicHttpBinding. Transport mode means the endpoint uses
        /// https, and setting DisableWcfSecurity to "true" drops it to plain http.
        /// </summary>
        public static Binding GetHttpsBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            var security = new BasicHttpSecurity();
            security.Mode = BasicHttpSecurityMode.Transport;

            var disableWcfSecurity = false;

            // Get security value from app settings
            if (Setting("DisableWcfSecurity") != null && Setting("DisableWcfSecurity").ToLower() == "true")
            {
                disableWcfSecurity = true;
            }
            security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            // bypass security for on site
            if (disableWcfSecurity)
            {
                security.Mode = BasicHttpSecurityMode.None;
            }

            binding.Security = security;
            binding.MaxReceivedMessageSize = 1000000000;
            binding.ReceiveTimeout = new TimeSpan(1, 0, 0);
            binding.SendTimeout = new TimeSpan(1, 0, 0);

            return binding;
        }

        /// <summary>
        /// Returns null when HostBaseAdress is missing or empty; the host and client helpers take
        /// null to mean there is no tcp endpoint.
        /// </summary>
        public static EndpointAddress GetServiceAddress(string suffix)
        {
            if (string.IsNullOrEmpty(Setting("HostBaseAdress")))
            {
                return null;
            }
            // The suffix is appended with no separator, so the base must already end with any
            // slash the path needs.
            var hostbase = Setting("HostBaseAdress") + suffix;

            EndpointAddress serverep;
            var dnsEndpointIdentity = Setting("EndpointAddressIdentity");
            // When EndpointAddressIdentity is set, the address carries a DNS identity, and that
            // name is what gets checked against the server's certificate instead of the host name
            // in the URI.
            if (!string.IsNullOrWhiteSpace(dnsEndpointIdentity))
            {
                var endpointIdentity = new DnsEndpointIdentity(dnsEndpointIdentity);
                serverep = new EndpointAddress(new Uri(hostbase), endpointIdentity, new AddressHeaderCollection());
            }
            else {
                serverep = new EndpointAddress(hostbase);
            }
            return serverep;
        }

        /// <summary>
        /// Works the same way as GetServiceAddress, but reads HostHttpAddress and shares the same
        /// EndpointAddressIdentity setting.
        /// </summary>
        public static EndpointAddress GetHttpAddress(string suffix)
        {
            if (string.IsNullOrEmpty(Setting("HostHttpAddress")))
            {
                return null;
            }
            var hostbase = Setting("HostHttpAddress") + suffix;

            EndpointAddress serverep;
            var dnsEndpointIdentity = Setting("EndpointAddressIdentity");
            if (!string.IsNullOrWhiteSpace(dnsEndpointIdentity))
            {
                var endpointIdentity = new DnsEndpointIdentity(dnsEndpointIdentity);
                serverep = new EndpointAddress(new Uri(hostbase), endpointIdentity, new AddressHeaderCollection());
            }
            else
            {
                serverep = new EndpointAddress(hostbase);
            }
            return serverep;
        }

        /// <summary>
        /// Replaces every endpoint with a single tcp endpoint. The address must not be null,
        /// because its Uri is read directly.
        /// </summary>
        public static void ConfigureHost(ServiceHost host, Type implementedContract, EndpointAddress address)
        {
            var binding = GetWcfBinding();

            host.Description.Endpoints.Clear();


            host.AddServiceEndpoint(
                implementedContract, // Interface
                binding,
                address.Uri).EndpointBehaviors.Add(new CultureBehaviour());
        }

        /// <summary>
        /// The HTTP address, when present, becomes the host's base address. This is what the empty
        /// relative address of the HTTP endpoint in ConfigureHostExt resolves against.
        /// </summary>
        public static ServiceHost CreateHost(Type serviceType, Type implementedContract, string suffix)
        {
            var address = GetHttpAddress(suffix);
            ServiceHost host;
            if (address != null)
            {
                host = new ServiceHost(serviceType, new Uri[]{ address.Uri });
            } else
            {
                host = new ServiceHost(serviceType);
            }
            ConfigureHostExt(host, implementedContract, suffix);
            return host;
        }

        public static void ConfigureHostExt(ServiceHost host, Type implementedContract, string suffix)
        {
            // Clearing first removes endpoints the host loaded from configuration, so only the
            // endpoints added below remain.
            host.Description.Endpoints.Clear();
                        
            var serverep = GetServiceAddress(suffix);
            if (serverep != null)
            {
                var binding = GetWcfBinding();
                host.AddServiceEndpoint(implementedContract, binding, serverep.Uri).EndpointBehaviors.Add(new CultureBehaviour());
            }

            var httpep = GetHttpAddress(suffix);
            if (httpep != null)
            {                
                var httpsbinding = GetHttpsBinding();
                // An empty relative address makes the endpoint listen at the host's base address,
                // which must have a matching scheme; CreateHost supplies one.
                var httpseplocal = string.Empty;
                // Endpoint creation for basicHttpBinding client that cannot understand tcp
                host.AddServiceEndpoint(implementedContract, httpsbinding, httpseplocal).EndpointBehaviors.Add(new CultureBehaviour());
            }
        }

        public static void TraceHostReady(ServiceHost host, string message)
        {
            // Logs the first net.tcp endpoint and the first basic HTTP endpoint, if present. The
            // binding types are compared exactly, so subclasses of these bindings are not matched.
            if (host.Description.Endpoints.Any(e => e.Binding.GetType() == typeof(NetTcpBinding)))
            {
                Trace.TraceInformation(message + ": " + host.Description.Endpoints.First(e => e.Binding.GetType() == typeof(NetTcpBinding)).Address.ToString());
            }
            if (host.Description.Endpoints.Any(e => e.Binding.GetType() == typeof(BasicHttpBinding)))
            {
                Trace.TraceInformation(message + ": " + host.Description.Endpoints.First(e => e.Binding.GetType() == typeof(BasicHttpBinding)).Address.ToString());
            }
        }

        public static void ConfigureChannelFactory(ChannelFactory factory)
        {
            // With ChainTrust, the server certificate is accepted only if it chains to a trusted
            // root authority.
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
            factory.Endpoint.EndpointBehaviors.Add(new CultureBehaviour());                       
        }

		/// <summary>
		/// Uses the tcp binding and address when HostBaseAdress is set. Otherwise it falls back to
		/// the https binding with the address from HostHttpAddress.
		/// </summary>
		public static ChannelFactory<TChannel> CreateChannelFactory<TChannel>(string suffix)
		{
			var addr = GetServiceAddress(suffix);
            ChannelFactory<TChannel> channelFactory = null;
            if (addr != null)
			{
                Binding binding;
                binding = GetWcfBinding();
                channelFactory = new ChannelFactory<TChannel>(binding, addr);
            } else
            {
                var httpsBinding = GetHttpsBinding();
                var addrHttp = GetHttpAddress(suffix);
                channelFactory = new ChannelFactory<TChannel>(httpsBinding, addrHttp);
            }

            // Applied on both paths, so every proxy from this factory sends the culture header and
            // validates certificates by chain trust.
            WcfShared.ConfigureChannelFactory(channelFactory);

            return channelFactory;
        }
	}
}
