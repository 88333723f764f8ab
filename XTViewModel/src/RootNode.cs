/*
 * Keeps one tree root per session handle: handle 0 uses a static default, other handles are
 * registered and removed by the client sessions. The projects are read from the server on the
 * first read of Childs and later synced, so nodes that stay keep their state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CurrentBackend;

namespace XTViewModel
{
    /// <summary>
    /// The invisible top of the tree of one session handle: its children are the projects.
    /// </summary>
    public class RootNode : TreeNodeBase
    {
        /// <summary>
        /// The handle 0 root, never put into the dictionary.
        /// </summary>
        private static RootNode _defaultInstance = new RootNode();
        /// <summary>
        /// Locked on every access; GetInstance with an unregistered handle throws from the
        /// dictionary indexer.
        /// </summary>
        private static readonly Dictionary<int, RootNode> _instances = new Dictionary<int, RootNode>();
        private ObservableCollection<UINode> _childs;
        private bool _isExpanded = true;

        public static RootNode GetInstance(int handle = 0)
        {
            if (handle == 0)
            {
                return _defaultInstance;
            }
            lock (_instances)
            {
                return _instances[handle];
            }
        }

        public static void AddClientSession(int handle, RootNode root)
        {
            // The handle is set before registering, so a lookup never returns an unbound root;
            // adding a handle twice throws.
            root.SetHandle(handle);
            lock (_instances)
            {
                _instances.Add(handle, root);
            }
        }

        public static void RemoveClientSession(int handle)
        {
            lock (_instances)
            {
                _instances.Remove(handle);
            }
        }

        /// <summary>
        /// Null until Childs is first read, so searches can look at loaded nodes without starting a
        /// server load.
        /// </summary>
        internal ObservableCollection<UINode> LoadedChilds => _childs;

        public override ObservableCollection<UINode> Childs
        {
            get
            {
                if (_childs == null)
                {
                    _childs = new ObservableCollection<UINode>();
                    // The list exists before SyncProjects, which skips an unset list.
                    SyncProjects();
                }
                return _childs;
            }
        }

        public override bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; NotifyPropertyChanged(nameof(IsExpanded)); }
        }

        /// <summary>
        /// The root adds nothing to the path, so top-level nodes show just their title.
        /// </summary>
        public override string PathText => string.Empty;

        /// <summary>
        /// Reads the project list again; projects that stay keep their nodes.
        /// </summary>
        public void SyncProjects()
        {
            Sync(false, false);
        }

        public override void ForceRefresh()
        {
            Sync(true, true);
        }

        private void Sync(bool reload, bool recursive)
        {
            // Before the first Childs read there is nothing to sync, so nothing is asked of the
            // server.
            if (_childs != null)
            {
                // SyncProjects passes reload and recursive as false; ForceRefresh passes true for
                // both, reloading the projects and resyncing loaded children.
                UINode.Sync(_childs, CurrentServer.Instance(_contextHandle).PackageMethods.GetProjects(reload), null, _contextHandle, recursive);
                NotifyPropertyChanged(nameof(Childs));
            }
        }
    }
}
