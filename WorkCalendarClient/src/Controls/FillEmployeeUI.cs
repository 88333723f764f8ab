/*
 * Opens the vacation-account fill dialog modally for one employee, owned by the given window.
 */
using System.Windows;
using XTBaseData;

namespace WorkCalendarClient.Controls
{
    public class FillEmployeeUI
    {
        public static void Perform(int employeeID, Window owner)
        {
            FillVacationAccount f = new FillVacationAccount();
            f.Owner = owner;
            f.ShowDialog(employeeID);
        }
    }
}
