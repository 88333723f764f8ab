/*
 * Decides whether a package node counts as prepared for billing. A leaf is prepared when its hours
 * side (Billtype) and its cost side (CostBilltype) each either are Mixed or have a prepared amount
 * equal to the amount that type bills, and the node is billable. A parent is prepared when each
 * billable child is, checked recursively.
 */
using System.Collections.Generic;
using static XTCore.PackageExtensions;
using DalteRen.Enums;
using static DalteRen.InterfaceTools;
using XTCore;

namespace NodeExportCore
{
    public static class package
    {
        public static bool IsPrepared(this UserPackage package)
        {
            bool ret = false;
            // Both prepared values at zero, compared at 0.001, returns false before any child is
            // looked at, for leaves and parents alike.
            if (CompareFloat(package.PreparedCost, 0, 0.001M) == 0 && CompareFloat(package.PreparedHours, 0, 0.001M) == 0)
            {
                return false;
            }
            if (package.Childs.Count == 0)
            {
                // Writes back to the package, so calling this check turns Combined into Mixed
                // permanently.
                if (package.Billtype == BillType.Combined)
                    package.Billtype = BillType.Mixed;
                if (package.CostBilltype == BillType.Combined)
                    package.CostBilltype = BillType.Mixed;

                bool billNodeSet = false;
                bool costNodeSet = false;

                if (package.Billtype == BillType.Offered)
                {
                    // A null OfferedHours counts as 0.
                    if (CompareFloat(package.OfferedHours.GetValueOrDefault(), package.PreparedHours, 0.001M) == 0) billNodeSet = true;
                }
                if (package.Billtype == BillType.Credit)
                {
                    if (CompareFloat(package.CreditHours, package.PreparedHours, 0.001M) == 0) billNodeSet = true;
                }
                if (package.Billtype == BillType.Mixed)
                {
                    billNodeSet = false;
                }

                if (package.CostBilltype == BillType.Offered)
                {
                    if (CompareFloat(package.OfferedCost.GetValueOrDefault(), package.PreparedCost, 0.001M) == 0) costNodeSet = true;
                }
                if (package.CostBilltype == BillType.Credit)
                {
                    if (CompareFloat(package.NetCost, package.PreparedCost, 0.001M) == 0) costNodeSet = true;
                }
                if (package.CostBilltype == BillType.Mixed)
                {
                    costNodeSet = false;
                }


                // A Mixed side always passes, and a bill type not handled above leaves the flag
                // false. For example, Offered with 10 offered and 10 prepared hours plus a Mixed
                // cost side gives true.
                ret = costNodeSet || package.CostBilltype == BillType.Mixed;
                ret = ret && (billNodeSet || package.Billtype == BillType.Mixed);

                if (CompareFloat(package.PreparedCost, 0, 0.001M) == 0 && CompareFloat(package.PreparedHours, 0, 0.001M) == 0 || !package.IsNodeBillable())
                {
                    ret = false;
                }
            }
            else
            {
                ret = true;
                foreach (var child in package.Childs)
                {
                    // Children that are not billable are ignored, whatever their state.
                    if (!child.IsPrepared() && child.IsNodeBillable())
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }
    }
}
