/*
 * Client message inspector that adds a header named "culture", with an empty namespace, to each
 * outgoing request. The header carries the calling thread's UI culture name; replies are left
 * untouched.
 */
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace WCFConnector2
{
    public class CultureMessageInspector : IClientMessageInspector
    {
        private const string HeaderKey = "culture";

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Messages with EnvelopeVersion.None have no SOAP envelope to carry headers, so they
            // go out without the culture header.
            if (request.Version.Envelope != EnvelopeVersion.None)
                request.Headers.Add(MessageHeader.CreateHeader(HeaderKey, string.Empty, Thread.CurrentThread.CurrentUICulture.Name));

            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // no implementation required
        }
    }
}
