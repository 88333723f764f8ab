/*
 * Declares reading and saving a node's fields, plus handing in untyped session data.
 */
namespace BelriLio
{
    public interface FieldMethods
    {
        void SetSessionData(object sessionData);

        DataContracts.NodeFields GetNodeFields(int nodeID);

        void SaveNodeFields(int nodeID, DataContracts.NodeFields data);
    }
}
