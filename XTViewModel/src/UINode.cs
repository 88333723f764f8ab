using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel
{
    /// <summary>
    /// A package in the tree of one session handle. Its list data and children are read from the server on first use
    /// and again on refresh; the parameterless form is a placeholder that never asks the server.
    /// </summary>
    public class UINode : TreeNodeBase
    {
        protected bool isDummy;
        protected PackageLists _listData;
        protected ObservableCollection<UINode> _childs;
        protected bool _isExpanded;

        public UINode() : this(new PackageData { AutoID = -1 }, null, 0)
        {
            isDummy = true;
        }

        public UINode(PackageData package, int handle = 0) : this(package, null, handle)
        {
        }

        public UINode(PackageData package, PackageLists lists, int handle)
        {
            Package = package;
            _listData = lists;
            SetHandle(handle);
        }

        /// <summary>
        /// The node of the package, found in (and expanded into) the tree of the handle.
        /// </summary>
        public static UINode GetUINodeByID(int id, int handle = 0)
        {
            return System.Threading.Tasks.Task.Run(() => LocalContext.Instance(handle).GetUINodeByID(id)).Result;
        }

        protected IPackageMethods PackageMethods => CurrentServer.Instance(_contextHandle).PackageMethods;

        public UINode Parent { get; set; }
        public PackageData Package { get; set; }
        public bool ChangedByPlugin { get; set; }

        public PackageLists ListData
        {
            get
            {
                if (_listData == null)
                {
                    Load(false);
                }
                return _listData;
            }
            set { _listData = value; }
        }

        /// <summary>
        /// Reads the list data; refreshPackage also takes the package's values from it.
        /// </summary>
        private void Load(bool refreshPackage)
        {
            _listData = isDummy ? new PackageLists() : PackageMethods.GetPackageLists(Package.AutoID);
            if (refreshPackage)
            {
                InterfaceTools.CloneForType(_listData.Node, Package);
            }
            _listData.Node = Package;
        }

        public override ObservableCollection<UINode> Childs
        {
            get
            {
                if (_childs == null)
                {
                    _childs = new ObservableCollection<UINode>();
                    if (!isDummy)
                    {
                        Sync(_childs, PackageMethods.GetNodes(Package), this, _contextHandle, false);
                    }
                }
                return _childs;
            }
        }

        public override bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                if (value)
                {
                    _ = Childs;
                }
                NotifyPropertyChanged(nameof(IsExpanded));
            }
        }

        public override string PathText => Parent == null ? Title : Parent.PathText + "\\" + Title;
        public string Title => Package.Caption;
        public string Memo
        {
            get { return Package.Memo; }
            set { Package.Memo = value; }
        }
        public bool WebVisible
        {
            get { return (Package.Visibility & 2) == 2; }
            set { Package.Visibility = (short)(value ? Package.Visibility | 2 : Package.Visibility & ~2); }
        }
        public bool isRoot => Parent == null;
        public bool IsReadOnly => ListData.AccessPackage?.HasEditAccess != true;
        public bool CanEditNodeState => !IsReadOnly && LocalContext.Instance(_contextHandle).Tools.Columns.PackageColumns.GetColumnByID((int)DalteRen.Enums.ColumnsPackage.NODESTATE)?.Enabled != false;
        public bool HasChildren => Package.HasChilds;
        public ICollection<UICost> Costs => ListData.Costs?.Select(c => new UICost(c, this)).ToList();
        public ICollection<UISession> Sessions => ListData.Sessions?.Select(s => new UISession(s, this, _contextHandle)).ToList();

        /// <summary>
        /// A detached copy of package and list data under the same parent, for editing forms.
        /// </summary>
        public UINode FlatCone()
        {
            return new UINode(Package.Clone(), ListData.FlatClone(), _contextHandle) { Parent = Parent };
        }

        /// <summary>
        /// Reads package and list data again; cascadeChileds also for the loaded children, notifyParent also for the parents.
        /// </summary>
        public void Refresh(bool cascadeChileds = false, bool notifyParent = false)
        {
            RefreshData(cascadeChileds, notifyParent);
        }

        public void RefreshData(bool cascadeChilds, bool refreshParents = false)
        {
            if (isDummy)
            {
                return;
            }
            Load(true);
            NotifyPropertyChanged(string.Empty);
            if (cascadeChilds && _childs != null)
            {
                _childs.ToList().ForEach(c => c.RefreshData(true));
            }
            if (refreshParents)
            {
                Parent?.RefreshData(false, true);
            }
        }

        public void RefreshWithChilds()
        {
            RefreshData(true);
        }

        /// <summary>
        /// Reads the child list again: nodes that stay keep their state, new ones are added, gone ones removed.
        /// </summary>
        public virtual void SyncChilds(bool recursive = false)
        {
            if (!isDummy && _childs != null)
            {
                Sync(_childs, PackageMethods.GetNodes(Package), this, _contextHandle, recursive);
            }
            NotifyPropertyChanged(nameof(Childs));
        }

        public override void ForceRefresh()
        {
            if (isDummy)
            {
                return;
            }
            PackageMethods.ForceReload(Package.AutoID);
            RefreshData(false);
            SyncChilds(true);
        }

        /// <summary>
        /// Moves the node in the local tree below newParent, or to the projects when toRoot.
        /// </summary>
        public void MoveTo(UINode newParent, bool toRoot)
        {
            Siblings()?.Remove(this);
            Parent = toRoot ? null : newParent;
            Package.ParentID = Parent?.Package.AutoID;
            if (Parent != null)
            {
                Parent.Package.HasChilds = true;
            }
            ObservableCollection<UINode> siblings = Parent?.Childs ?? RootNode.GetInstance(_contextHandle).Childs;
            UINode loaded = siblings.FirstOrDefault(n => n.Package.AutoID == Package.AutoID);
            if (loaded != this)
            {
                siblings.Remove(loaded);
                siblings.Add(this);
            }
        }

        private ObservableCollection<UINode> Siblings() => Parent == null ? RootNode.GetInstance(_contextHandle).LoadedChilds : Parent._childs;

        /// <summary>
        /// The node of the package among the nodes already loaded in the tree of the handle, or null.
        /// </summary>
        protected UINode GetNodeIfVisibleStart(int packageID, int handle)
        {
            return Find(RootNode.GetInstance(handle).LoadedChilds, packageID);
        }

        private static UINode Find(IEnumerable<UINode> nodes, int packageID)
        {
            foreach (UINode node in nodes ?? Enumerable.Empty<UINode>())
            {
                UINode found = node.Package.AutoID == packageID ? node : Find(node._childs, packageID);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Brings a loaded child list in line with the server's list, in the server's order.
        /// </summary>
        internal static void Sync(ObservableCollection<UINode> list, IEnumerable<PackageData> packages, UINode parent, int handle, bool recursive)
        {
            List<PackageData> fresh = packages.ToList();
            foreach (UINode gone in list.Where(n => !fresh.Any(p => p.AutoID == n.Package.AutoID)).ToList())
            {
                list.Remove(gone);
            }
            for (int i = 0; i < fresh.Count; i++)
            {
                UINode node = list.FirstOrDefault(n => n.Package.AutoID == fresh[i].AutoID);
                if (node == null)
                {
                    list.Insert(i, new UINode(fresh[i], handle) { Parent = parent });
                    continue;
                }
                InterfaceTools.CloneForType(fresh[i], node.Package);
                node._listData = null;
                list.Move(list.IndexOf(node), i);
                if (recursive)
                {
                    node.SyncChilds(true);
                }
            }
        }
    }
}
