/*
 * Replaces one employee's global access settings as a command. The constructor stores the employee
 * id and the new settings, and reads that employee's current settings as the before-image. Execute
 * applies the new settings through an AccessControl for that employee and logs the old and new
 * images, but only when the caller is supervisor.
 */
using System;

using XTCore.Access;

using DalteRen.DataContracts;
using DalteRen;
using XTModel;
using System.Security;
using XTDatabase;


namespace XTCore.Commands
{
    public partial class AccessGlobalChangeCommand : ICommand
    {
        #region fields
        private int _employeeID = -1;
        private AccessGlobalData _newAccess;
        private XTApplication _application;
        #endregion
        #region constructors

        public AccessGlobalChangeCommand( XTApplication application, int employeeID, AccessGlobalData access )
        {
            _application = application;
            this._employeeID = employeeID;
            this._newAccess = access;
            // Read at construction, so the logged before-image is the state when the command was
            // built, not when it runs.
            this._originalAccess = ReadGlobalAccess(employeeID);
        }
        #endregion

        #region ICommand Members

        public void Execute()
        {
            // Checked before any state is read, so a refused call writes neither data nor log.
            if( !_application.Access.IsSupervisor )
            {
                throw new SecurityException( CommonStrings.Strings.Error_Access );
            }
            //log Original
            string logOldData = InterfaceTools.LogThis( _originalAccess );

            AccessControl _accControl = new AccessControl( _employeeID );
            // Applied through a fresh AccessControl for the edited employee, not through the
            // caller's own access.
            _accControl.ApplyGlobalChanges( _newAccess );

            String logData = InterfaceTools.LogThis( _newAccess, typeof( AccessGlobalData ) );
            _application.GetLog().AddLog( SharedConst.ACTION_CHANGEACCESS, "AccessGlobalChangeCommand", Constants.DATATYPE_ACCESS, 0, logOldData, logData );
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CHANGEGLOCALACCESS;
        }
        #endregion
    }
}
