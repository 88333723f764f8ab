/*
 * COM collection of Group wrappers built from UIGroup records. It can add a group, saving it first
 * when it is new, and delete a group through a command before dropping it from the list. The
 * indexer resolves a position or a group name through getItem, and enumeration goes through the
 * Enumerator property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using XTViewModel.VMCommand;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3C57DE29-32B8-49B6-9267-1CBD3A0A5289")]
    [ComVisible(true)]
    public class Groups : BaseCOM, Interfaces.IGroups
    {
        #region " -- Felder --"

        /// <summary>
        /// Never null after construction, because the constructor supplies an empty list for null
        /// data.
        /// </summary>
        List<Classes.Group> _groups = null;

        #endregion

        #region "-- Konstruktoren --"
        public Groups()
            : this(null)
        {

        }

        internal Groups(IEnumerable<XTViewModel.UIGroup> data = null)
        {
            _groups = data != null ? data.Select(g => { return new Classes.Group(g); }).ToList() : new List<Classes.Group>();
        }
        #endregion



        #region "-- Eigenschaften --"
        public Classes.Group this[object index]
        { get { return getItem(index); } }

        public int Count
        {
            get { return _groups.Count; }
        }
        #endregion

        #region "-- Funktionen --"
        /// <summary>
        /// A group whose record has AutoID -1 is posted first, and a non-zero ErrNo stops the add.
        /// Saved groups are appended without a server call, and duplicates are not checked.
        /// </summary>
        public ErrInfo AddGroup(Group group)
        {
            try
            {
                if (group.GroupData.AutoID == -1)
                {
                    ErrInfo posted = group.Post();
                    if (posted.ErrNo != 0)
                        return posted;
                }

            }
            catch (Exception e)
            {
               return BackendTools.AssignExceptionToErrInfo(e,42);
            }

            _groups.Add(group);

            return new ErrInfo();
        }
        /// <summary>
        /// The group leaves the list only if the delete command did not throw. Remove compares by
        /// reference, so a group object not in this list is a no-op locally, but the delete command
        /// still runs.
        /// </summary>
        public ErrInfo DeleteGroup(Group group)
        {
            try
            {
                XTViewModel.UIApplication.ExecuteCommand(new GroupDeleteCommandUI(group.GroupData));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
   
            _groups.Remove(group);

            return new ErrInfo();
        }
 
        #endregion


        #region " -- Interfaces --"

        #endregion

        public System.Collections.IEnumerator Enumerator
        {
            get { return _groups.GetEnumerator(); }
        }

        /// <summary>
        /// Uses the same list enumerator as the Enumerator property.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return Enumerator;
        }

        #region " -- Helper --"
        /// <summary>
        /// An Int32 below Count returns that position. A string returns the group whose Name
        /// matches. If two groups share that name, SingleOrDefault throws
        /// InvalidOperationException. Other types, or positions at or past Count, return null.
        /// </summary>
        Classes.Group getItem(object index)
        {
            if (index.GetType() == typeof(Int32))
            {
                Int32 index2 = Convert.ToInt32(index);
                if (index2 < _groups.Count)
                    return _groups[index2];
            }

            if (index.GetType() == typeof(string))
            {
                return _groups.SingleOrDefault(c => { return c.Name == Convert.ToString(index); });
            }

            return null;
        }
        #endregion

    }
}
