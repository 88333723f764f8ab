/*
 * Decides whether figures on a node's package may be edited: bill types only while nothing is
 * prepared or billed, and offered or calculated values only while no direct child package holds a
 * value of its own. Each check only reads the node and its children.
 */
using System.Linq;

namespace XTViewModel   
{
    public static class UINodeExtensions
    {
        public static bool AllowEditHoursBilltype(this UINode node)
        {
            return node.Package.PreparedHours == 0 && node.Package.BilledHours == 0;
        }
        public static bool AllowEditCostBilltype(this UINode node)
        {
            return node.Package.PreparedCost == 0 && node.Package.BilledCost == 0;
        }

        /// <summary>
        /// A node with no children returns true, because Any over an empty sequence is false.
        /// </summary>
        public static bool AllowEditOfferedHours(this UINode node)
        {
            return node.Childs.Any(c => c.Package.OfferedHours.HasValue) == false;
        }
        public static bool AllowEditOfferedCost(this UINode node)
        {
            return node.Childs.Any(c => c.Package.OfferedCost.HasValue) == false;
        }
        public static bool AllowEditCalculatedHours(this UINode node)
        {
            return node.Childs.Any(c => c.Package.CalculatedHours.HasValue) == false;
        }
        public static bool AllowEditCalculatedCost(this UINode node)
        {
            return node.Childs.Any(c => c.Package.CalculatedCost.HasValue) == false;
        }
    }
}
