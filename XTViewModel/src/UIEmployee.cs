/*
 * Wraps an EmployeeData for binding, showing its login and names and resolving its group IDs
 * against VMTools.Default.Groups into names or GroupData objects. AddGroup and RemoveGroup assign
 * a new GroupIDs sequence rather than editing the existing one.
 */
using DalteRen.DataContracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CommonStrings;

namespace XTViewModel
{
    public class UIEmployee : INotifyPropertyChanged
    {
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
        public UIEmployee(EmployeeData data)
        {
            Employee = data;
        }
        #region Properties
        public EmployeeData Employee { get; set; }
        #endregion

        #region Public properties
        public string EmployeeText { get { return Employee.Login + " (" + Employee.SurName + ", " + Employee.FirstName + ")"; } }
        public string GroupsText {
            get {
                StringBuilder sb = new StringBuilder();
                // Lists at most the first 50 groups. Single throws if an ID has no match, or more
                // than one match, in VMTools.Default.Groups.
                foreach (int groupID in Employee.GroupIDs.Take(50)) {
                    sb.Append(VMTools.Default.Groups.Single(gr => gr.Group.AutoID == groupID).Group.Name + ", ");
                }
                // Drops the trailing ", " left after the last name. With no groups the builder
                // stays empty and an empty string is returned.
                if (sb.Length > 2) {
                    sb.Remove(sb.Length - 2, 2);
                }
                return sb.ToString();
            }
        }
        public List<GroupData> Groups
        {
            get { return Employee.GroupIDs.Select(id => VMTools.Default.Groups.Single(gr => gr.Group.AutoID == id).Group).ToList(); }
        }
        #endregion
        #region Modification
        public void AddGroup(GroupData group) {
            if (!Employee.GroupIDs.Contains(group.AutoID)) {
                // The Contains check means an ID already present is never added twice.
                Employee.GroupIDs = Employee.GroupIDs.Concat(new int[] { group.AutoID });
            }
        }
        public void RemoveGroup(GroupData group) {
            if (Employee.GroupIDs.Contains(group.AutoID)) {
                List<int> list = Employee.GroupIDs.ToList();
                // Removes every occurrence of the ID, not only the first.
                list.RemoveAll(id => id == group.AutoID);
                Employee.GroupIDs = list;
            }
        }
        #endregion
    }
}
