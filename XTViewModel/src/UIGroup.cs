/*
 * Wraps a GroupData for binding. It builds a caption from the group's name and employee count, and
 * a comma-separated list of member display names resolved through VMTools.Default.AllEmployees.
 */
using DalteRen.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using CommonStrings;


namespace XTViewModel
{
    public class UIGroup : INotifyPropertyChanged
    {
        #region FieldNotification
#pragma warning disable 0108
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore 0108
        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Properties
        public GroupData Group { get; set; }
        #endregion

        #region Constructors
        public UIGroup(GroupData group)
        {
            Group = group;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The count covers all employee IDs, while EmployeesText shows at most 50 names.
        /// </summary>
        public string GroupCaption { get { return string.Format("{0} ({1} {2})", Group.Name, Group.EmployeeIDs.Count(), Strings.Caption_Employees); } }
        public string EmployeesText { get {
                StringBuilder sb = new StringBuilder();
                foreach (int empID in Group.EmployeeIDs.Take(50)) {
                    // Single throws if an ID matches no employee in AllEmployees, or matches
                    // several.
                    sb.Append(VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID).Employee.DisplayName + ", ");
                }
                // Trims the final ", "; a group with no employees yields an empty string.
                if (sb.Length > 2) {
                    sb.Remove(sb.Length - 2, 2);
                }
                return sb.ToString();
            }
        }
        #endregion

    }
}
