/*
 * Three node states numbered 0 to 2; Unchanged is another name for nsOK.
 */
namespace DalteRen.Enums
{
    public enum NodeState
    {
        nsOK, nsWarning, nsCritical, Unchanged = nsOK
    }
}
