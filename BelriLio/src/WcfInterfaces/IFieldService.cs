/*
 * Exposes reading and saving node fields as WCF operations, each taking an integer handle besides
 * the node ID.
 */
using System.ServiceModel;

using BelriLio.DataContracts;

namespace BelriLio.WcfInterfaces
{
    [ServiceContract()]
    public interface IFieldService
    {
        [OperationContract()]
        NodeFields GetNodeFields(int handle, int nodeID);

        [OperationContract()]
        void SaveNodeFields(int handle, int nodeID, NodeFields fields);
    }
}
