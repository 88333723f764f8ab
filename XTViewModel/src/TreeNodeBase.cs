/*
 * Abstract base for tree nodes that hold an integer context handle and raise property-change
 * notifications. Subclasses supply the child collection, expansion state, refresh behaviour and
 * path text.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DalteRen.DataContracts;

namespace XTViewModel{
    public abstract class TreeNodeBase : INotifyPropertyChanged {
        /// <summary>
        /// Written only through SetHandle and read back through GetHandle; the base class never
        /// interprets the value.
        /// </summary>
        protected int _contextHandle;
        protected void SetHandle(int handle) {
            _contextHandle = handle;
        }
        /// <summary>
        /// Raises PropertyChanged with the given property name, and only when at least one handler
        /// is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String info) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties
        public abstract ObservableCollection<UINode> Childs { get; }
        public abstract bool IsExpanded { get; set; }
        public int GetHandle() {
            return _contextHandle;
        }
        public abstract void ForceRefresh();
        public abstract string PathText { get; }
        #endregion
    };
}
