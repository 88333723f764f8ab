/*
 * Gates employee and group lookups on staff read access. Without it, lists are empty and single
 * lookups return null, except in GetEmployees.
 */
using System.Collections.Generic;
using System.Linq;

namespace XTCore.ConClasses
{
    public class ConEmployee : XTCore.Employees.Employee
    {
        public static System.Collections.Generic.ICollection<XTCore.Employees.Employee> GetEmployees(
            XTApplication app,
            bool bActive = true, bool bArchived = false)
        {
            // Without staff read access, the login user is returned as the only element, whatever
            // bActive and bArchived say, so a caller always sees at least that user.
            if (app.Access.StaffColumns.HasReadAccess)
                return XTCore.Employees.Employee.GetEmployees(bActive, bArchived);
            else
                return new Employees.Employee[] { app.LoginUser };
        }

        public static Employees.Employee GetEmployee(XTApplication app, int employeeID)
        {
            if (app.Access.StaffColumns.HasReadAccess)
                return XTCore.Employees.Employee.GetEmployee(employeeID);
            else
                return null;
        }

        public static IEnumerable<Employees.Group> GetGroups(XTApplication app)
        {
            if (app.Access.StaffColumns.HasReadAccess)
                return XTCore.Employees.Group.GetGroups();
            else
                return Enumerable.Empty<XTCore.Employees.Group>();                
        }

        public static Employees.Group GetGroup(XTApplication app, int groupID)
        {
            if (app.Access.StaffColumns.HasReadAccess)
                return XTCore.Employees.Group.GetGroup(groupID);
            else
                return null;
        }

    }
}
