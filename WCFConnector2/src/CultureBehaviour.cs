/*
 * Endpoint behaviour whose only effect is on the client side: applied to a client endpoint, it
 * adds a CultureMessageInspector to that client runtime. The dispatch, binding-parameter and
 * validation hooks do nothing.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace WCFConnector2
{
    public class CultureBehaviour : IEndpointBehavior
    {
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(new CultureMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // no implementation required
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // no implementation required
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            // no implementation required
        }
    }
}
