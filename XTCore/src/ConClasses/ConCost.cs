/*
 * Decides, for the one cost entry held in _cost, whether the current user may edit, move or view
 * it, and carries out a move to another package. CanEdit, CanMove and CanView only read the cost,
 * its package's access descriptor and the application's settings and access flags. MoveTo calls
 * CanMove first, then checks the target and origin packages, and only then changes data. The move
 * takes two per-project locks and opens one ReadCommitted transaction on a single context. It
 * passes that context to every write, so the record change, both packages' net and gross totals
 * and their timestamps are committed together.
 */
using System;
using XTModel;
using System.Security;
using XTCore.Costs;

namespace XTCore.ConClasses
{
    public class ConCost
    {
        #region Eigenschaften

        private Cost _cost;

        #endregion

        #region Konstruktoren
        public ConCost(Cost cost)
        {
            _cost = cost;
        }
        #endregion

        #region Methoden
        /// <summary>
        /// Only the cost's own employee may edit it. The checks run in order: owner, then
        /// add-session access, Actual flag and cost access, then booking days for the cost date.
        /// The first failing step sets reason, so another employee always gets Error_Access even
        /// when the date is also outside the booking window.
        /// </summary>
        public bool CanEdit(out string reason)
        {
            reason = "";
            bool result = false;

            if (_cost.EmployeeID == _cost.Node.Application.LoginUser.AutoID)
            {
                if (_cost.Node.AccDescriptor.HasAddSessionAccess() && _cost.Node.Actual &&
                    _cost.Node.Application.Access.HasCostAccess)
                {
                    if (_cost.Node.Application.Settings.CheckBookingDays(_cost.Date))
                        result = true;
                    else
                        reason = CommonStrings.Strings.Error_BookingDaysExceeded;
                }
                else
                    reason = CommonStrings.Strings.Error_Access;
            }
            else
                reason = CommonStrings.Strings.Error_Access;

            return result;
        }

        /// <summary>
        /// A local admin on the node may move any cost on an actual node with add-session access.
        /// Anyone else must also be the cost's employee, compared with the descriptor's userID
        /// rather than the login user. The cost-access check below runs last and overrides both
        /// branches.
        /// </summary>
        public bool CanMove(out string reason)
        {
            reason = "";
            bool result = false;

            if (_cost.Node.AccDescriptor.HasLocalAdminAccess())
            {
                if (_cost.Node.AccDescriptor.HasAddSessionAccess() && _cost.Node.Actual)
                    result = true;
                else
                    reason = CommonStrings.Strings.Error_Access;
            }
            else if (_cost.Node.AccDescriptor.HasAddSessionAccess() && _cost.Node.Actual && _cost.EmployeeID == _cost.Node.AccDescriptor.userID)
                result = true;
            else
                reason = CommonStrings.Strings.Error_Access;

            if (!_cost.Node.Application.Access.HasCostAccess)
            {
                //Auch wenn Admin darf er bei Fehlendem Zugriff nichts bewegen/ändern
                result = false;
                reason = CommonStrings.Strings.Error_Access;
                
            }
            return result;
        }

        /// <summary>
        /// Same rule as ConSession.CanView: another employee's cost is hidden when only the own
        /// sessions are to be shown and the user is not local admin on the node.
        /// </summary>
        public bool CanView(XTApplication app)
        {
            return !app.Settings.UserSettings.SharedSettings.OnlyShowOwnSessions || _cost.EmployeeID == app.LoginUser.AutoID
                || _cost.Node.AccDescriptor.HasLocalAdminAccess();
        }

        public void MoveTo(UserPackage targetNode)
        {
            #region Prüfungen

            UserPackage orgNode = _cost.Node;
            {
                string reason;
                if (!CanMove(out reason))
                    throw new System.Security.SecurityException(reason);
            }

            if (!targetNode.AccDescriptor.HasAddSessionAccess())
            {
                if (!(targetNode.AccDescriptor.HasLocalAdminAccess() && orgNode.AccDescriptor.HasLocalAdminAccess()))
                    throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
            }

            if (targetNode.Childs.Count > 0)
                throw new System.ApplicationException(CommonStrings.Strings.Error_NodeNotLeaf);

            if (_cost.NetCost > targetNode.GetFreeNetCost())
                throw new System.ApplicationException(CommonStrings.Strings.Error_NetCostExceeded);

            if (!targetNode.Actual)
                throw new System.ApplicationException(CommonStrings.Strings.Error_NodeNotActual);

            // Example: with an origin net cost of 1000, moving 300 leaves 700; with 200 prepared
            // and 600 billed (800), the move is refused.
            if (orgNode.Billtype == DalteRen.Enums.BillType.BudgetProjectFix)
                if (orgNode.NetCost - _cost.NetCost < orgNode.PreparedCost + orgNode.BilledCost)
                    throw new System.ApplicationException(CommonStrings.Strings.Error_TooMuchNetCostBilled);

            // The structure timestamps of both packages are compared last, so any earlier failure
            // is reported first.
            if (targetNode.CheckStrucTimeStamp() != DalteRen.Enums.TimeStampResult.OK ||
                orgNode.CheckStrucTimeStamp() != DalteRen.Enums.TimeStampResult.OK)
                throw new System.ApplicationException(CommonStrings.Strings.Error_StructureChange);
            #endregion

            // The per-project locks serialise net-cost changes. They are always taken in ascending
            // project order, whichever direction the move goes.
            object orgLock = XTApplication.GetNetCostLock(orgNode.GetProjectID());
            object targetLock = XTApplication.GetNetCostLock(targetNode.GetProjectID());
            bool orgFirst = orgNode.GetProjectID() <= targetNode.GetProjectID();
            lock (orgFirst ? orgLock : targetLock)
            {
                // If both projects yield the same lock object, the nested lock still succeeds
                // because Monitor locks are reentrant.
                lock (orgFirst ? targetLock : orgLock)
                {
                    Entities ent = XTDatabase.XTDatabase.GetContext();

                    // Disposing the transaction without Commit rolls back everything saved through
                    // ent, so an exception below undoes the partial move in the database.
                    using (System.Data.Entity.DbContextTransaction trans =
                        ent.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                    {
                        _cost.MoveTo(targetNode, ent);
                        targetNode.AddCost(_cost.NetCost, _cost.GrossCost, ent);
                        // _cost.Node still refers to the origin here, because Cost.MoveTo changes
                        // only PackageID and the stored row. The negative amounts are therefore
                        // booked on orgNode.
                        _cost.Node.AddCost(-(_cost.NetCost), -(_cost.GrossCost), ent);

                        targetNode.RefreshSessions();
                        orgNode.RefreshSessions();

                        targetNode.SetDataTimeStamp(ent);
                        orgNode.SetDataTimeStamp(ent);

                        ent.SaveChanges();

                        trans.Commit();
                    }
                }
            }
            
        }
        #endregion
    }
}
