/*
 * Sets an employee's password through AccessControl, reading the stored hash first so that Undo
 * can write it back directly. Both Create overloads resolve the employee and his login, and the
 * constructor rejects an ID of zero or less and a null login. Execute checks access, reads the
 * hash, then writes the new password. Undo sets the kept hash and saves, with no access check of
 * its own.
 */
using System.Linq;
using System.Security;
using DalteRen;
using XTCore.Access;
using XTModel;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable change of an employee's password (an empty one clears it). Allowed for the
    /// employee himself, for a supervisor, with ignoreSecurity, or while no password is set yet;
    /// Undo writes the former hash back. Passwords are never logged.
    /// </summary>
    public class EmployeeSetPasswordCommand : ICommand
    {
        protected XTApplication _app;
        protected int _employeeID;
        protected string _login;
        protected string _newPassword;
        protected bool _ignoreSecurity;
        /// <summary>
        /// Filled by Execute; null before that, and also null when no hash is stored. Undo writes
        /// it back as it is.
        /// </summary>
        protected string _oldHash;

        public static EmployeeSetPasswordCommand Create(string login, string newPassword, XTApplication app, bool ignoreSecurity)
        {
            // The login is matched ignoring case. With no match, FirstOrDefault gives 0, which the
            // constructor rejects.
            int id = XTDatabase.XTDatabase.GetContext().MITARBEI.Where(e => e.NAME.ToLower() == login.ToLower()).Select(e => e.MITARBEITERID).FirstOrDefault();
            return new EmployeeSetPasswordCommand(id, login, newPassword, app, ignoreSecurity);
        }

        public static EmployeeSetPasswordCommand Create(int employeeID, string newPassword, XTApplication app, bool ignoreSecurity)
        {
            // An unknown ID gives a null login through ?., and the constructor rejects it.
            return new EmployeeSetPasswordCommand(employeeID, Employees.Employee.GetEmployee(employeeID)?.Login, newPassword, app, ignoreSecurity);
        }

        public EmployeeSetPasswordCommand(int employeeID, string login, string newPassword, XTApplication app, bool ignoreSecurity)
        {
            if (employeeID <= 0 || login == null)
            {
                throw new System.ApplicationException(CommonStrings.Strings.Error_InvalidEmployee);
            }
            _employeeID = employeeID;
            _login = login;
            _newPassword = newPassword;
            _app = app;
            _ignoreSecurity = ignoreSecurity;
        }

        protected void CheckAccess()
        {
            // Allowed when security is ignored, or when the logged-in user is this employee or a
            // supervisor.
            bool allowed = _ignoreSecurity || (_app.Access.IsLoggedIn && (_app.Access.UserID == _employeeID || _app.Access.IsSupervisor));
            // HasPassword is asked only when the rules above deny access, and it goes by _login,
            // not by _employeeID.
            if (!allowed && AccessControl.HasPassword(_login))
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
        }

        public void Execute()
        {
            CheckAccess();
            Entities ent = XTDatabase.XTDatabase.GetContext();
            // Read before SetPasswordInDB so that Undo has the former hash.
            _oldHash = ent.MITARBEI.Where(e => e.MITARBEITERID == _employeeID).Select(e => e.PASSWORT).FirstOrDefault();
            // Written through AccessControl by login, not through the context ent.
            AccessControl.SetPasswordInDB(_login, _newPassword, false);
            _app.GetLog().AddLog(GetActionID(), "Set password of " + _login, Constants.DATATYPE_EMPLOYEE, _employeeID, "", "");
        }

        public void Undo()
        {
            // The right was checked when the command ran in this application.
            Entities ent = XTDatabase.XTDatabase.GetContext();
            // Sets the column directly instead of going through AccessControl, so the exact former
            // hash, or null, comes back.
            ent.MITARBEI.Find(_employeeID).PASSWORT = _oldHash;
            ent.SaveChanges();
            _app.GetLog().AddLog(GetActionID(), "Undo action: set password of " + _login, Constants.DATATYPE_EMPLOYEE, _employeeID, "", "");
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_SetPassword; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_SETEMPLOYEEPASSWORD;
        }
    }
}
