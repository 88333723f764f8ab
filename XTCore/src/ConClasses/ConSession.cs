using System;
using System.Data.Entity;
using System.Security;
using XTCore;
using XTCore.Access;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTModel;

namespace XTCore.ConClasses
{
    public class ConSession
    {
        private XTCore.Session _session;
        #region Constructors
        public ConSession( XTCore.Session session )
        {
            _session = session;
        }
        #endregion

        #region Methods
        public void MoveTo( UserPackage targetNode )
        {
            // Captured before any change so the source package can still be credited back and
            // timestamped after the session has moved.
            UserPackage oldPackage = _session.Node;
            string reason;
            // The caller's rights on the current package are checked first; a refusal throws
            // SecurityException carrying the reason CanMove gave.
            if( !CanMove( out reason ) )
                throw new SecurityException( reason );

            //Access Check (Nochmal in der Logik pruefen)
            if( !targetNode.AccDescriptor.HasAddSessionAccess() )
            {
                //Local Admins durfen immer verschieben
                if( !targetNode.AccDescriptor.HasLocalAdminAccess() || !oldPackage.AccDescriptor.HasLocalAdminAccess() )
                    throw new SecurityException( CommonStrings.Strings.Error_Access );
            }

            //Don't put packages on non-leaf nodes or nodes without Access)
            if( targetNode.Childs.Count > 0 )
                throw new ApplicationException( CommonStrings.Strings.Error_NodeNotLeaf );

            // Is there enough credit for the package (including all overbookings)
            if( InterfaceTools.CompareFloat( _session.Hours, targetNode.GetFreeCreditHours( _session.Node.PathIDs ), 0.001m ) == -1 )
                throw new ApplicationException( CommonStrings.Strings.Error_CreditHoursExceeded );
            // Checked after the credit test, so a closed target whose credit is also too small
            // reports the credit error.
            if( !targetNode.Actual )
                throw new ApplicationException( CommonStrings.Strings.Error_NodeNotActual );

            //Security: Is there still enough credit for billed hours?
            if( oldPackage.Billtype == BillType.PreBilled && oldPackage.CreditHours - _session.Hours < oldPackage.PreparedHours + oldPackage.BilledHours )
                throw new ApplicationException( CommonStrings.Strings.Error_TooMuchHoursBilled );

            //Check Data TS
            //Erstmal nur Strucktimestamp prüfen (da keine DBCheckChange gemacht wird)
            if( targetNode.CheckStrucTimeStamp() != TimeStampResult.Unchanged ||
                oldPackage.CheckStrucTimeStamp() != TimeStampResult.Unchanged )
                throw new ApplicationException( CommonStrings.Strings.Error_StructureChange );

            // Locks are taken in project ID order, lower ID first. When both packages share
            // a project the same lock object is re-entered, which Monitor allows on one thread.
            var sourceLock = XTApplication.GetCreditHourLock( oldPackage.GetProjectID() );
            var targetLock = XTApplication.GetCreditHourLock( targetNode.GetProjectID() );
            bool sourceFirst = oldPackage.GetProjectID() <= targetNode.GetProjectID();
            lock( sourceFirst ? sourceLock : targetLock )
            {
                lock( sourceFirst ? targetLock : sourceLock )
                {
                    //if local call to refresh SessionCache is avaliable, model should not be save here because
                    //other session could be in the context
                    Entities context = XTDatabase.XTDatabase.GetContext();
                    // All steps below share one context and are committed by the single
                    // SaveChanges at the end, so the credit shift and the move are saved together.
                    _session.MoveTo( targetNode, context );

                    // Credit follows the session: e.g. 2.5 hours adds 2.5 to the target and
                    // removes 2.5 from the source.
                    targetNode.AddCreditHours( _session.Hours, context );
                    oldPackage.AddCreditHours( -_session.Hours, context );

                    targetNode.RefreshSessions();
                    oldPackage.RefreshSessions();

                    //_package aktualisieren
                    targetNode.SetDataTimeStamp( context );
                    oldPackage.SetDataTimeStamp( context );

                    // Nothing is written to the database before this call; an exception earlier in
                    // the lock leaves the stored data untouched.
                    context.SaveChanges();
                }//end of lock targetNode
            }//end of lock oldPackage
        }
        #endregion

        #region Methods
        /// <summary>
        /// True only when the login user owns the session, may book on the node, the node is
        /// actual, the start date lies within the booking days and the overtime rules allow the
        /// date. Otherwise reason holds the first failing check.
        /// </summary>
        public bool CanEdit( out String reason )
        {
            reason = "";
            bool result = false;
            //Employee have to be actual user
            if( _session.Employee.AutoID == _session.Node.Application.LoginUser.AutoID )
            {
                //import and project admins allowed to edit sessions
                if( _session.Node.AccDescriptor.HasAddSessionAccess() && _session.Node.Actual )
                {
                    //Is date valid?
                    if( _session.Node.Application.Settings.CheckBookingDays( _session.UtcStart ) )

                    {
                        if( _session.Node.Application.LoginUser.IsOvertimeChangeAllowed( _session.Node.Application.Settings, _session.Date ) )
                        {
                            result = true;
                        }
                        else
                        {
                            reason = CommonStrings.Strings.Error_OvertimeDateExceeded;
                        }

                    }
                    else
                    {
                        reason = CommonStrings.Strings.Error_BookingDaysExceeded;
                    }

                }
                else
                {
                    reason = CommonStrings.Strings.Error_Access;
                }

            }
            else
            {
                reason = CommonStrings.Strings.Error_Access;
            }

            return result;
        }

        /// <summary>
        /// A local admin may move any session on an actual node with add-session rights; everyone
        /// else only their own sessions under the same conditions.
        /// </summary>
        public bool CanMove( out string reason )
        {
            reason = "";
            bool result = false;
            //local admin is always allowed to move sessions
            if( _session.Node.AccDescriptor.HasLocalAdminAccess() )
            {
                if( _session.Node.AccDescriptor.HasAddSessionAccess() && _session.Node.Actual )
                {
                    result = true;
                }
                else
                {
                    reason = CommonStrings.Strings.Error_Access;
                }

            }
            else if( _session.Node.AccDescriptor.HasAddSessionAccess() && _session.Node.Actual && _session.EmployeeID == _session.Node.AccDescriptor.userID )
            {
                result = true;
            }
            else
            {

                reason = CommonStrings.Strings.Error_Access;
            }

            return result;
        }

        /// <summary>
        /// Checks read-rights and overtime conditions and returns, wether or not the session is visible within the 
        /// session-chart
        /// </summary>
        /// <param name="app"></param>
        /// <returns>true if the data should be displayed, false if not</returns>
        public bool CanView( XTApplication app )
        {
            // Hidden only when the user chose to see just their own sessions, the session belongs
            // to someone else and the user is not local admin on the node.
            bool result = true;
            //Employee options
            if( app.Settings.UserSettings.SharedSettings.OnlyShowOwnSessions && _session.EmployeeID != app.LoginUser.AutoID )
            {
                if( !_session.Node.AccDescriptor.HasLocalAdminAccess() )
                {
                    result = false;
                }
            }
            return result;
        }
        #endregion
    }
}
