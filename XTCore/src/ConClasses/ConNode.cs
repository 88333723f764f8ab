/*
 * Wraps one UserPackage node of a package tree and carries out the guarded operations on it. These
 * are booking, changing and removing work sessions and costs, deleting the node, checking a move,
 * and pushing dates, customer, employees and wages down to child nodes. Each booking method first
 * runs its checks: package permission, free budget, booking-day limits, structure timestamp,
 * data-annotation and contract validation. Then, under a per-project lock, it opens a
 * ReadCommitted transaction on a fresh context, writes the row, adjusts package totals and
 * progress, saves, commits, and finally refreshes the package's session cache. Session methods
 * share the credit-hour lock and cost methods share the net-cost lock, so changes to one project's
 * hour or cost totals run one at a time. The recursive methods wrap each child in a new ConNode,
 * walk the subtree depth-first and work through the caller's context, recording prior values in
 * caller-supplied dictionaries where they take one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using System.Security;
using CommonStrings;
using FirebirdSql.Data.FirebirdClient;
using XTCore.Costs;
using XTCore.Employees;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTModel;
using FbException = FirebirdSql.Data.FirebirdClient.FbException;

namespace XTCore.ConClasses
{
    /// <summary>
    /// Holds no state beyond the wrapped package, so a new instance can be created for any node on
    /// demand, as the recursive methods do for each child.
    /// </summary>
    public class ConNode
    {
        /// <summary>
        /// The node every operation acts on, set once by the constructor; recursion never reassigns
        /// it but wraps each child in a separate ConNode.
        /// </summary>
        private UserPackage _package;

        /// <summary>
        /// Returns false if this node or any descendant is billable but not yet billed, stopping at
        /// the first such node. For example, a billed root with one billable, unbilled grandchild
        /// yields false.
        /// </summary>
        internal bool CanFinish()
        {
            if (_package.IsNodeBillable() && !_package.IsBilled)
                return false;

            foreach (UserPackage child in _package.Childs)
            {
                ConNode cndChild = new ConNode(child);
                if (!cndChild.CanFinish())
                    return false;
            }

            return true;
        }

        public ConNode(UserPackage package)
        {
            _package = package;
        }

        /// <summary>
        /// Checks run from the cheapest package-level limits to the database-dependent ones, and
        /// nothing is written until every check has passed.
        /// </summary>
        public void AddSession(Session session)
        {
            string reason;
            decimal freeHours;

            // CanAddSession supplies both the refusal text and the free hours used by the next
            // check; its reason is thrown as a plain Exception, unlike the other checks.
            if (!_package.CanAddSession(out reason, out freeHours))
                throw new Exception(reason);

            // The session length is snapped using the settings' SnapValue before comparison, so
            // the snapped duration, not the raw hours, must fit into the free hours.
            if (InterfaceTools.SnapDuration(session.Hours, (int)_package.Application.Settings.SnapValue) > freeHours)
                throw new ApplicationException(Strings.Error_DebitHoursExceeded);

            if (!_package.Application.Settings.CheckBookingDays(session.UtcStart))
                throw new ApplicationException(Strings.Error_BookingDaysExceeded);

            // Whether overtime may still be changed is decided for the logged-in user at the
            // session's UTC start.
            if (!_package.Application.LoginUser.IsOvertimeChangeAllowed(_package.Application.Settings, session.UtcStart))
                throw new ApplicationException(Strings.Error_OvertimeDateExceeded);

            //check if Strucktimestamp has changed
            TimeStampResult sstResult = _package.CheckStrucTimeStamp();
            // When the package structure has changed since it was loaded, the package is logged
            // and dropped from the application's cached user packages before throwing, so the
            // caller has to load it again.
            if (sstResult != TimeStampResult.Ok)
            {
                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot add Session due to Structimestamp problem: " + sstResult.ToString(),
                    Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");
                _package.Application.RemoveUserPackage(_package.AutoID);
                throw new ApplicationException(Strings.Error_StructureChange);
            }

            //Remove null characters
            session.Description = InterfaceTools.RemoveNullFromString(session.Description);
            session.Memo = InterfaceTools.RemoveNullFromString(session.Memo);

            //validate description and memo
            List<ValidationResult> valResults = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(session);
            // The final true makes TryValidateObject check all property attributes, not only
            // Required ones.
            if (!Validator.TryValidateObject(session, context, valResults, true))
            {
                string validationText = InterfaceTools.GetValidationText(valResults, typeof(SessionData));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot add Session due to validation problem: " + validationText,
                    Constants.DATATYPE_PACKAGE, _package.AutoID, string.Empty, InterfaceTools.LogThis(session));

                throw new ValidationException(validationText);
            }

            //validation by contract
            IEnumerable<ValidationResult> contractres = session.Validate();
            // Only the first contract violation is logged and thrown; any further results are
            // ignored.
            if (contractres.Any())
            {
                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot add Session due to validation problem: " + contractres.First().ErrorMessage,
                    Constants.DATATYPE_PACKAGE, _package.AutoID, string.Empty, InterfaceTools.LogThis(session));

                throw new ValidationException(contractres.First().ErrorMessage);
            }

            //check Session hours
            Tools.CheckSesssionResult checkRes = Tools.CheckSessionHours(_package.Application.GetDailySessions(session.Date), session,
                _package.Application.Settings, out freeHours);

            // The freeHours value from CanAddSession is overwritten by CheckSessionHours here and
            // is not read again.
            if (Tools.CheckSesssionResult.TooManyHours == checkRes)
                throw new ApplicationException(Strings.Error_TooMuchHours);

            if (Tools.CheckSesssionResult.SessionOverlap == checkRes)
                throw new ApplicationException(Strings.Error_SessionOverlap);

            if (Tools.CheckSesssionResult.FutureBookingDenied == checkRes)
                throw new ApplicationException(Strings.Error_FutureBookingDenied);

            // Both wages are taken for the session's date; if either lookup yields null, the
            // matching session wage is left null through the null-conditional access.
            PackageWage currentPackageWage = _package.GetWage(session.Date);
            WageData employeeWage = Employee.GetEmployee(session.EmployeeID).GetWage(session.Date);

            session.WageIntern = employeeWage?.WageIntern;
            session.WageExtern = currentPackageWage?.WageExtern;

            // The lock is keyed by project, so concurrent session changes within one project
            // serialize their credit-hour updates, while other projects proceed.
            lock (XTApplication.GetCreditHourLock(_package.GetProjectID()))
            {
                XTModel.Entities con = XTDatabase.XTDatabase.GetContext();
                using (var tran = con.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // Overtime is booked for the logged-in user with the removal flag false; the
                    // delete and update paths pass true for the session being taken away.
                    _package.Application.LoginUser.HandleOvertime(session.UtcStart, session.UtcEnd, session.Hours, con, _package.Application, false);

                    session.InsertIntoDB(_package, _package.Application.LoginUser, con);
                    // Credit hours are increased by the raw session hours, not the snapped value
                    // used in the budget check.
                    _package.AddCreditHours(session.Hours, con);
                    // Progress is saved and the parent's progress recalculated only when the
                    // session reports a different value, avoiding needless writes up the tree.
                    if (_package.Progress != session.PackageProgress)
                    {
                        _package.Progress = session.PackageProgress;
                        _package.SaveChanges(con, false, false);
                        _package.Parent.CalculateProgress(con);
                    }

                    // A single SaveChanges before Commit sends everything pending on this context,
                    // so the insert, hour totals and progress succeed or fail together.
                    con.SaveChanges();
                    tran.Commit();
                }
            }

            // The session cache is refreshed after the lock is released and the transaction
            // committed, so it reads the stored state.
            _package.RefreshSessions();
        }

        /// <summary>
        /// Follows AddSession's pattern but uses cost limits and the net-cost lock, without
        /// overtime, contract validation or daily-hour checks.
        /// </summary>
        public void AddCost(Cost cost)
        {
            string reason;
            decimal freeCost;

            if (!_package.CanAddCost(out reason, out freeCost))
                throw new Exception(reason);

            // The net amount is compared directly with the free cost, with no snapping or
            // tolerance.
            if (cost.NetCost > freeCost)
                throw new ApplicationException(Strings.Error_DebitCostExceeded);

            if (!_package.Application.Settings.CheckBookingDays(cost.Date))
                throw new ApplicationException(Strings.Error_BookingDaysExceeded);

            // Future costs are refused by comparing calendar dates in UTC; a cost dated today
            // passes.
            if (cost.Date.Date > DateTime.UtcNow.Date)
                throw new ApplicationException(Strings.Error_FutureBookingDenied);

            //check if Strucktimestamp has changed
            TimeStampResult sstResult = _package.CheckStrucTimeStamp();
            if (sstResult != TimeStampResult.Ok)
            {
                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot add Cost due to Structimestamp problem: " + sstResult.ToString(),
                    Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");
                _package.Application.RemoveUserPackage(_package.AutoID);
                throw new ApplicationException(Strings.Error_StructureChange);
            }

            //Remove null characters
            cost.Description = InterfaceTools.RemoveNullFromString(cost.Description);
            cost.Memo = InterfaceTools.RemoveNullFromString(cost.Memo);

            //validate description and memo
            List<ValidationResult> valResults = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(cost);
            // A failed annotation check throws without writing a log entry, unlike the session
            // paths.
            if (!Validator.TryValidateObject(cost, context, valResults, true))
                throw new ValidationException(InterfaceTools.GetValidationText(valResults, typeof(CostData)));

            lock (XTApplication.GetNetCostLock(_package.GetProjectID()))
            {
                XTModel.Entities con = XTDatabase.XTDatabase.GetContext();
                using (var tran = con.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    cost.InsertIntoDB(_package, _package.Application.LoginUser, con);
                    // Both net and gross totals of the package are increased; the budget check
                    // above only considered the net amount.
                    _package.AddCost(cost.NetCost, cost.GrossCost, con);
                    if (_package.Progress != cost.PackageProgress)
                    {
                        _package.Progress = cost.PackageProgress;
                        _package.SaveChanges(con, false, false);
                        _package.Parent.CalculateProgress(con);
                    }

                    con.SaveChanges();
                    tran.Commit();
                }
            }

            // RefreshSessions is also called after a cost change.
            _package.RefreshSessions();
        }

        public void DeleteSession(Session sessionToDelete)
        {
            string reason = "";

            // Deletion requires that the session itself be editable; a refusal surfaces as a
            // SecurityException carrying the reason.
            if (!new ConSession(sessionToDelete).CanEdit(out reason))
                throw new SecurityException(reason);

            lock (XTApplication.GetCreditHourLock(_package.GetProjectID()))
            {
                XTModel.Entities context = XTDatabase.XTDatabase.GetContext();
                using (var tran = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // The row is looked up by the session's AutoID; if it is already gone, the
                    // removal is skipped but the hour and overtime reversal below still run.
                    ARBSIT sitSession = context.ARBSIT.Where(session => session.ARBEITSSITZUNGSID == sessionToDelete.AutoID).FirstOrDefault();
                    if (sitSession != null)
                        context.ARBSIT.Remove(sitSession);
                    // This save sends the delete before the totals are adjusted, within the same
                    // uncommitted transaction.
                    context.SaveChanges();

                    // Passing the negated hours reverses the credit that was added when the
                    // session was booked.
                    _package.AddCreditHours(-sessionToDelete.Hours, context);
                    // Overtime is reversed for the session's own employee with the removal flag
                    // true, not for the logged-in user.
                    sessionToDelete.Employee.HandleOvertime(sessionToDelete.UtcStart, sessionToDelete.UtcEnd,
                                                            sessionToDelete.Hours, context, _package.Application, true);

                    context.SaveChanges();
                    tran.Commit();
                }
            }

            _package.RefreshSessions();
        }

        public void DeleteCost(Cost costToDelete)
        {

            string reason = "";
            if (!new ConCost(costToDelete).CanEdit(out reason))
                throw new SecurityException(reason);

            // Uses the net-cost lock so it cannot interleave with AddCost or UpdateCost on the
            // same project.
            lock (XTApplication.GetNetCostLock(_package.GetProjectID()))
            {
                XTModel.Entities context = XTDatabase.XTDatabase.GetContext();
                using (var tran = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // A missing row is skipped, but the package totals are still reduced by the
                    // cost's amounts.
                    COSTS dbCost = context.COSTS.Where(cost => cost.AUTOID == costToDelete.AutoID).FirstOrDefault();
                    if (dbCost != null)
                        context.COSTS.Remove(dbCost);
                    context.SaveChanges();

                    // Negated net and gross amounts undo what AddCost added for this cost.
                    _package.AddCost(-costToDelete.NetCost, -costToDelete.GrossCost, context);

                    context.SaveChanges();
                    tran.Commit();
                }
            }

            _package.RefreshSessions();
        }

        public void UpdateSession(Session oldSession, Session newSession)
        {
            string reason = "";
            // Free credit hours are fetched before any permission or validation check, so a budget
            // refusal comes first.
            decimal cr = _package.GetFreeCreditHours(null);
            // Only the change in hours, new minus old, is weighed against the free credit,
            // compared with a tolerance of 0.01.
            if (InterfaceTools.CompareFloat(newSession.Hours - oldSession.Hours, cr, .01M) == -1)
                throw new ApplicationException(CommonStrings.Strings.Error_DebitHoursExceeded);

            // Both the stored and the edited version must be editable, so an edit can neither
            // touch a locked session nor turn one into a locked state.
            if (!new ConSession(oldSession).CanEdit(out reason))
                throw new SecurityException(reason);

            if (!new ConSession(newSession).CanEdit(out reason))
                throw new SecurityException(reason);
            //Remove null characters
            newSession.Description = InterfaceTools.RemoveNullFromString(newSession.Description);
            newSession.Memo = InterfaceTools.RemoveNullFromString(newSession.Memo);

            //validate description and memo
            List<ValidationResult> valResults = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(newSession);
            if (!Validator.TryValidateObject(newSession, context, valResults, true))
            {
                string validationText = InterfaceTools.GetValidationText(valResults, typeof(SessionData));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot edit Session due to validation problem: " + validationText,
                    Constants.DATATYPE_PACKAGE, _package.AutoID, InterfaceTools.LogThis(oldSession), InterfaceTools.LogThis(newSession));

                throw new ValidationException(validationText);
            }

            //validation by contract
            IEnumerable<ValidationResult> contractres = newSession.Validate();
            if (contractres.Any())
            {
                _package.Application.GetLog().AddLog(SharedConst.ACTION_ERROR,
                    "Cannot edit Session due to validation problem: " + contractres.First().ErrorMessage,
                    Constants.DATATYPE_PACKAGE, _package.AutoID, InterfaceTools.LogThis(oldSession), InterfaceTools.LogThis(newSession));

                throw new ValidationException(contractres.First().ErrorMessage);
            }

            //check Session hours
            var checkRes = Tools.CheckSessionHours(_package.Application.GetDailySessions(newSession.Date), newSession,
                _package.Application.Settings, out cr);

            // cr is overwritten by CheckSessionHours and is only used for the budget check above.
            if (Tools.CheckSesssionResult.TooManyHours == checkRes)
                throw new ApplicationException(CommonStrings.Strings.Error_TooMuchHours);

            if (Tools.CheckSesssionResult.SessionOverlap == checkRes)
                throw new ApplicationException(CommonStrings.Strings.Error_SessionOverlap);

            if (Tools.CheckSesssionResult.FutureBookingDenied == checkRes)
                throw new ApplicationException(CommonStrings.Strings.Error_FutureBookingDenied);

            lock (XTApplication.GetCreditHourLock(_package.GetProjectID()))
            {
                XTModel.Entities con = XTDatabase.XTDatabase.GetContext();
                using (var tran = con.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    newSession.UpdateInDB(con);

                    // Only the difference is booked: old 3.5 hours changed to 5 adds 1.5, changed
                    // to 2 adds -1.5.
                    decimal dhours = newSession.Hours - oldSession.Hours;
                    _package.AddCreditHours(dhours, con);
                    // The old session's overtime is reversed before the new one's is applied, each
                    // against its own employee, so a change of employee or time moves the overtime
                    // correctly.
                    oldSession.Employee.HandleOvertime(oldSession.UtcStart, oldSession.UtcEnd,
                                                        oldSession.Hours, con, _package.Application, true);
                    newSession.Employee.HandleOvertime(newSession.UtcStart, newSession.UtcEnd,
                                                        newSession.Hours, con, _package.Application, false);

                    if (_package.Progress != newSession.PackageProgress)
                    {
                        _package.Progress = newSession.PackageProgress;
                        _package.SaveChanges(con, false, false);
                        _package.Parent.CalculateProgress(con);
                    }

                    con.SaveChanges();
                    tran.Commit();
                }
            }

            _package.RefreshSessions();
        }


        public void UpdateCost(Cost oldCost, Cost newCost)
        {
            string reason = "";

            // As in UpdateSession, only the net-cost increase of the edit is compared with the
            // free net cost, using a 0.01 tolerance.
            decimal free = _package.GetFreeNetCost();
            if (InterfaceTools.CompareFloat(newCost.NetCost - oldCost.NetCost, free, .01M) == -1)
                throw new ApplicationException(CommonStrings.Strings.Error_DebitCostExceeded);

            if (!new ConCost(oldCost).CanEdit(out reason))
                throw new SecurityException(reason);

            if (!new ConCost(newCost).CanEdit(out reason))
                throw new SecurityException(reason);

            //Remove null characters
            newCost.Description = InterfaceTools.RemoveNullFromString(newCost.Description);
            newCost.Memo = InterfaceTools.RemoveNullFromString(newCost.Memo);

            //validate description and memo
            List<ValidationResult> valResults = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(newCost);
            if (!Validator.TryValidateObject(newCost, context, valResults, true))
                throw new ValidationException(InterfaceTools.GetValidationText(valResults, typeof(CostData)));

            lock (XTApplication.GetNetCostLock(_package.GetProjectID()))
            {
                XTModel.Entities con = XTDatabase.XTDatabase.GetContext();
                using (var tran = con.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    newCost.UpdateInDB(con);

                    // Net and gross are booked as differences: net 100 changed to 80 gives -20 on
                    // the package's net total.
                    decimal dNetCost = newCost.NetCost - oldCost.NetCost;
                    decimal dGrossCost = newCost.GrossCost - oldCost.GrossCost;
                    _package.AddCost(dNetCost, dGrossCost, con);
                    if (_package.Progress != newCost.PackageProgress)
                    {
                        _package.Progress = newCost.PackageProgress;
                        _package.SaveChanges(con, false, false);
                        _package.Parent.CalculateProgress(con);
                    }

                    con.SaveChanges();
                    tran.Commit();
                }
            }

            _package.RefreshSessions();
        }

        /// <summary>
        /// Collects every failed condition as a newline-separated message instead of stopping at
        /// the first; the move is allowed only when no text was added.
        /// </summary>
        public bool CanMoveTo(UserPackage target, out string reason)
        {
            reason = string.Empty;
            // A target that already has sessions of its own cannot receive this node.
            if (target.Sessions.Count > 0)
                reason += Strings.Error_TargetContainsSessions + Environment.NewLine;

            // Walks from the target up through its parents; meeting this node's AutoID means the
            // target is this node or one of its descendants. For example, for node 7 and a target
            // whose chain is 12, 9, 7, the check fails.
            UserPackage check = target;
            while (check != null)
            {
                if (check.AutoID == _package.AutoID)
                    reason += Strings.Error_TargetIsChildNode + Environment.NewLine;
                check = check.Parent;
            }

            // A node marked Actual may not be moved under a target that is not Actual.
            if (!target.Actual && _package.Actual)
                reason += Strings.Error_CannotMoveToFinished + Environment.NewLine;

            if (target.CheckStrucTimeStamp() != TimeStampResult.Ok ||
                _package.CheckStrucTimeStamp() != TimeStampResult.Ok)
                reason += Strings.Error_StructureChange + Environment.NewLine;

            decimal freeHours;
            decimal freeCost;

            // The target's free debit must hold this node's whole debit: with 40 debit hours and
            // 30 free hours on the target, the hours message is added.
            target.GetFreeDebit(out freeHours, out freeCost);

            if (_package.DebitHours > freeHours)
                reason += Strings.Error_DebitHoursExceeded + Environment.NewLine;

            if (_package.DebitCost > freeCost)
                reason += Strings.Error_DebitCostExceeded + Environment.NewLine;

            if (_package.CheckStrucTimeStamp() != TimeStampResult.Ok ||
                target.CheckStrucTimeStamp() != TimeStampResult.Ok)
                reason += Strings.Error_NodeStrucTimestamp + Environment.NewLine;

            // Both nodes need full access; this last message gets no trailing newline.
            if (!_package.AccDescriptor.HasFullAccess() || !target.AccDescriptor.HasFullAccess())
                reason += Strings.Error_Access;

            return string.IsNullOrWhiteSpace(reason);
        }

        public void Delete()
        {
            // Logs any exception under the delete action before it is rethrown, keeping the full
            // exception text.
            void LogException(Exception ex)
            {
                _package.Application.GetLog().AddLog(SharedConst.ACTION_DELETENODE,
                    "Exception deleting package: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");
            }

            if (!_package.AccDescriptor.HasDeleteAccess())
                throw new SecurityException(Strings.Error_Access);

            string reason;
            if (!_package.CanDelete(out reason))
                throw new ApplicationException(reason);

            // Deletion is refused when the node's structure changed since loading, though unlike
            // AddSession the package stays in the cache.
            if (_package.CheckStrucTimeStamp() != TimeStampResult.Ok)
                throw new ApplicationException(Strings.Error_StructureChange);

            // The package data is logged before the delete is attempted, so the log keeps its
            // content even if deletion fails.
            _package.Application.GetLog().AddLog(SharedConst.ACTION_DELETENODE,
                "Deleting Package: " + InterfaceTools.LogThis(_package, typeof(PackageData)), Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");

            XTModel.Entities con = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (var tran = con.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // The parent is given the deleted node's group and employee IDs within the
                    // same transaction as DoDelete.
                    _package.DoDelete(con);
                    _package.Parent?.CheckGroupsEmployeesNecessary(
                        con, _package.Groups.Select(gr => gr.AutoID),
                        _package.Employees.Select(em => em.AutoID));
                    // Saving here makes foreign-key conflicts surface as DbUpdateException inside
                    // the try, where they are turned into readable messages.
                    con.SaveChanges();

                    // A root node has no parent whose totals need to be reduced.
                    if (!_package.IsRoot)
                    {
                        // The parent is refreshed before subtracting, then each non-null figure of
                        // the deleted node is taken off: parent offered hours 100 minus a child's
                        // 20 leaves 80. If a parent figure is null, the lifted subtraction keeps
                        // it null.
                        _package.Parent.RefreshAll(con);
                        if (_package.OfferedHours != null)
                            _package.Parent.OfferedHours -= _package.OfferedHours;
                        if (_package.OfferedCost != null)
                            _package.Parent.OfferedCost -= _package.OfferedCost;
                        if (_package.CalculatedHours != null)
                            _package.Parent.CalculatedHours -= _package.CalculatedHours;
                        if (_package.CalculatedCost != null)
                            _package.Parent.CalculatedCost -= _package.CalculatedCost;

                        // Hours, progress and billed state are recalculated on the parent before
                        // its data is saved, so the saved figures match the reduced totals.
                        _package.Parent.CalculateHours(false, con);
                        _package.Parent.CalculateProgress(con);
                        _package.Parent.SetBilled(con, false);
                        _package.Parent.SaveData(con, true, false);
                        con.SaveChanges();
                    }

                    // Leaving the using block without Commit, as an exception does, disposes the
                    // transaction and rolls back the delete and the parent updates.
                    tran.Commit();
                }
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                LogException(ex);
                // The Firebird error sits two levels below the DbUpdateException; SQLSTATE 23000
                // is the standard integrity-constraint-violation class.
                FbException fbEx = ex.InnerException?.InnerException as FbException;
                if (fbEx != null && fbEx.SQLSTATE == "23000")
                {
                    // A violation naming the session foreign key becomes a message that the node
                    // still has sessions; the original exception is kept as the inner exception.
                    if (fbEx.Errors.Any(e => ((e.Number == 335544466) && (e.Message?.Contains("FK_ARBSIT_ARBPAK") ?? false))))
                        throw new ApplicationException(Strings.Error_NodeContainsSessions, ex);
                    if (fbEx.Errors.Any(e => ((e.Number == 335544466) && (e.Message?.Contains("FK_COSTS_ARBPAK") ?? false))))
                        throw new ApplicationException(Strings.Error_NodeContainsCosts, ex);
                }

                // Any other update failure is rethrown unchanged, preserving its stack trace.
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Edit access is checked again on each node as the recursion descends, so a child without
        /// edit access stops the walk with a SecurityException.
        /// </summary>
        public void BequeathDates(XTModel.Entities ent, IDictionary<int, Tuple<DateTime?, DateTime?>> originalValues)
        {
            if (!_package.AccDescriptor.HasEditAccess())
                throw new SecurityException(Strings.Error_Access);

            foreach (UserPackage child in _package.Childs)
            {
                // The child's dates are recorded before they are overwritten; Add throws if the
                // same AutoID is already in the dictionary.
                originalValues.Add(child.AutoID, new Tuple<DateTime?, DateTime?>(child.StartDate, child.TargetDate));
                string strBefore = InterfaceTools.LogThis(child, typeof(PackageData));

                // The parent's dates are copied as they are, null values included.
                child.StartDate = _package.StartDate;
                child.TargetDate = _package.TargetDate;

                string strAfter = InterfaceTools.LogThis(child, typeof(PackageData));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHDATES, "Bequeath dates of node: " + child.AutoID.ToString(),
                                                     Constants.DATATYPE_PACKAGE, _package.AutoID, strBefore, strAfter);

                // The recursion runs after the child's dates are set, so grandchildren receive the
                // same dates through it; the child is saved afterwards.
                var cndChild = new ConNode(child);
                cndChild.BequeathDates(ent, originalValues);

                child.SaveChanges(ent, false, false);
            }
        }

        /// <summary>
        /// Works bottom-up: leaves return at once, and each parent takes the earliest start and the
        /// latest target of its already adjusted children.
        /// </summary>
        public void AdjustDates(XTModel.Entities context, IDictionary<int, Tuple<DateTime?, DateTime?>> originalValues)
        {
            if (!_package.AccDescriptor.HasEditAccess())
                throw new SecurityException(Strings.Error_Access);

            if (!_package.HasChildren)
                return;

            // These act as sentinels; if every child's date is null, the sentinel itself stays and
            // is assigned to the package.
            var minStart = DateTime.MaxValue;
            var maxTarget = DateTime.MinValue;

            // Only nodes with children are recorded, since leaves return before this point.
            originalValues.Add(_package.AutoID, new Tuple<DateTime?, DateTime?>(_package.StartDate, _package.TargetDate));
            // The snapshot is taken before the children are adjusted and serves as the
            // before-value of the log entry.
            var backup = InterfaceTools.LogThis(_package, typeof(PackageData));
            foreach (var child in _package.Childs)
            {
                ConNode cndChild = new ConNode(child);
                // Children are adjusted first, so their dates already reflect their own subtrees
                // when they are compared. For example, children spanning day 3 to day 20 and day 8
                // to day 10 give the parent day 3 to day 20.
                cndChild.AdjustDates(context, originalValues);

                if (child.StartDate < minStart && child.StartDate != null)
                    minStart = (DateTime)child.StartDate;

                if (child.TargetDate > maxTarget && child.TargetDate != null)
                    maxTarget = (DateTime)child.TargetDate;
            }
            // The node is saved and logged only if either date actually changed.
            if ((minStart != _package.StartDate) || (maxTarget != _package.TargetDate))
            {
                _package.StartDate = minStart;
                _package.TargetDate = maxTarget;
                _package.SaveChanges(context, false, false);
                var after = InterfaceTools.LogThis(_package, typeof(PackageData));
                _package.Application.GetLog().AddLog(SharedConst.ACTION_ADJUSTDATES, "Adjust dates of node: " + _package.AutoID.ToString(),
                                                     Constants.DATATYPE_PACKAGE, _package.AutoID, backup, after);
            }
        }

        /// <summary>
        /// Unlike BequeathDates, each child is saved and logged before the recursion descends into
        /// it; no undo values are recorded.
        /// </summary>
        public void BequeathCustomer(XTModel.Entities ent)
        {
            if (!_package.AccDescriptor.HasEditAccess())
                throw new SecurityException(Strings.Error_Access);

            foreach (UserPackage child in _package.Childs)
            {
                string strBefore = InterfaceTools.LogThis(child, typeof(PackageData));

                child.Customer = _package.Customer;
                child.SaveChanges(ent, false, false);

                string strAfter = InterfaceTools.LogThis(child, typeof(PackageData));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHDATES, "Bequeath customer of child node: " +
                    child.GetProjectID().ToString() + "for node " + _package.GetProjectID().ToString(),
                    Constants.DATATYPE_PACKAGE, _package.AutoID, strBefore, strAfter);

                ConNode cndChild = new ConNode(child);
                cndChild.BequeathCustomer(ent);
            }
        }

        /// <summary>
        /// Requires local-admin access rather than edit access, checked on every node of the
        /// recursion.
        /// </summary>
        public void BequeathEmployees(XTModel.Entities ent, IDictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>> dictOldValues)
        {
            if (!_package.AccDescriptor.HasLocalAdminAccess())
                throw new SecurityException(Strings.Error_Access);

            foreach (UserPackage child in _package.Childs)
            {
                // The before-snapshot clones the node and resolves each assigned employee to full
                // employee data for the log.
                string strBefore = InterfaceTools.LogThis(new PackageLists()
                {
                    Employees = child.Employees.Select(e => Employee.GetEmployee(e.AutoID)).ToList<EmployeeData>(),
                    Node = ((PackageData)child).Clone()
                }, typeof(PackageLists));

                // The recorded values are copies taken at this point, so later changes to the
                // child's collections do not alter what Undo restores.
                dictOldValues.Add(child.AutoID,
                                  new Tuple<IEnumerable<int>, IEnumerable<int>>(
                                        child.Employees.Select(em => em.AutoID).ToList(),
                                        child.Groups.Select(gr => gr.AutoID).ToList()));

                // Both the employee and the group assignments of the child are replaced by the
                // parent's.
                child.SetEmployees(_package.Employees);
                child.SetGroups(_package.Groups);
                child.SaveChanges(ent, false, false);

                string strAfter = InterfaceTools.LogThis(new PackageLists()
                {
                    Employees = child.Employees.Select(e => Employee.GetEmployee(e.AutoID)).ToList<EmployeeData>(),
                    Node = ((PackageData)child).Clone()
                }, typeof(PackageLists));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHEMPLOYEES, "Employee bequeathed to node: " +
                   child.GetProjectID().ToString(),
                   Constants.DATATYPE_PACKAGE, _package.AutoID, strBefore, strAfter);

                // The recursion starts from the already updated child, so the parent's assignments
                // reach every descendant.
                ConNode cndChild = new ConNode(child);
                cndChild.BequeathEmployees(ent, dictOldValues);
            }
        }

        /// <summary>
        /// Replaces each descendant's wages with the parent's wages, logging cloned before and
        /// after lists; no undo values are recorded.
        /// </summary>
        public void BequeathWages(XTModel.Entities ent)
        {
            if (!_package.AccDescriptor.HasEditAccess())
                throw new SecurityException(Strings.Error_Access);

            foreach (UserPackage child in _package.Childs)
            {
                // The wages are cloned so the snapshot stays independent of the wage list that
                // SetWages replaces.
                string strBefore = InterfaceTools.LogThis(new PackageLists()
                {
                    Wages = child.Wages.Select(wa => ((WageData)wa).Clone()).ToList(),
                    Node = ((PackageData)child).Clone()
                }, typeof(PackageLists));

                // The child's wages are set from the parent's and saved before the recursion, so
                // grandchildren copy from an already updated child.
                child.SetWages(_package.Wages);
                child.SaveChanges(ent, false, false);

                string strAfter = InterfaceTools.LogThis(new PackageLists()
                {
                    Wages = child.Wages.Select(wa => ((WageData)wa).Clone()).ToList(),
                    Node = ((PackageData)child).Clone()
                }, typeof(PackageLists));

                _package.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHWAGES, " Wage bequeathed to node: " +
                    child.Caption.ToString(),
                    Constants.DATATYPE_PACKAGE, _package.AutoID, strBefore, strAfter);

                ConNode cndChild = new ConNode(child);
                cndChild.BequeathWages(ent);
            }
        }
    }
}
