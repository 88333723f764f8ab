/*
 * Copies an employee into an EmployeeLists bundle: the employee data, each wage and each group are
 * cloned, so the bundle holds copies rather than the live objects.
 */
using System.Linq;
using DalteRen.DataContracts;

namespace XTCore.Employees
{
    public static class EmployeeExtensions
    {
        public static EmployeeLists GetEmployeeLists(this Employee employee)
        {
            EmployeeLists Result = new EmployeeLists();
            Result.Employee = ((EmployeeData)employee).Clone();
            employee.GetWages().ToList().ForEach(wage => { Result.Wages.Add(wage.Clone()); });
            employee.Groups.ToList().ForEach(group => { Result.Groups.Add(group.Clone()); });
            return Result;
        }
    }
}
