/*
 * Lists six filter options, numbered zero to five in declaration order.
 */
namespace XTBaseData.DataContracts
{
    public enum FilterOption
    {
        StartTime, 
        EndTime, 
        UserIDs, 
        ActionIDs, 
        DataIDs, 
        DataTypeIDs

    }
}
