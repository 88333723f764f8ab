/*
 * Database object contract: numeric ID plus its tracked DBState.
 */
using DalteRen.Enums;
namespace XTCore
{
    public interface IXTDBObject
    {
        int AutoID { get; set; }
        DBState DataState { get; set; }
    }
}
