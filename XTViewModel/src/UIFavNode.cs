/*
 * Favourite-tree node built on UINode, wrapping the server's favourite data for one package node.
 * Its children come from the server's favourite-node list for this node, sorted by title, loaded
 * on the first read of FavChilds or again on SyncChilds; Childs hands them out as a new UINode
 * collection. Static helpers build the top-level favourite projects (loaded one level deep),
 * expand chains of child favourites, refresh one node by package ID and test whether a node may be
 * added without overlapping an existing favourite's ancestry.
 */
using CurrentBackend;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalteRen.DataContracts;

namespace XTViewModel
{
    public class UIFavNode : UINode, INotifyPropertyChanged
    {
        protected FavouriteNodeData _data;

        public bool IsFavouriteOrIsParentFavourite
        {
            get
            {
                return FavData.IsFavourite || FavData.IsParentFavourite;
            }
        }

        public FavouriteNodeData FavData
        {
            get { return _data; }
        }

        public UIFavNode(FavouriteNodeData data_p) 
            : base()
        {
            _data = data_p;
            Package = data_p.Node;
            isDummy = false;
        }

        public override void SyncChilds(bool recursive = false)
        {
            // Children are reloaded from the server before the base sync runs, and FavChilds
            // listeners are told afterwards; a node returned by GetNodeIfVisibleStart for the same
            // package is then synced too.
            LoadChilds(true);
            base.SyncChilds(recursive);

            NotifyPropertyChanged("FavChilds");

            UINode checkForVisibleNode = GetNodeIfVisibleStart(Package.AutoID, _contextHandle);
            if (checkForVisibleNode!=null)
            {
                checkForVisibleNode.SyncChilds(recursive);
            }
        }

        protected void LoadChilds(bool avoidRecursion=false)
        {
            _favChilds = new System.Collections.ObjectModel.ObservableCollection<UIFavNode>();
            List<UIFavNode> children = new List<UIFavNode>();

            // Each child gets this node as parent and the same handle, so its own server lookups
            // use the same session.
            foreach (FavouriteNodeData favData in CurrentServer.Instance(_contextHandle).PackageMethods.GetFavouriteNodes(_data))
            {                
                UIFavNode newNode = new UIFavNode(favData);
                newNode.Parent = this;
                newNode._contextHandle = _contextHandle;
                children.Add(newNode);

                // With avoidRecursion false, each child loads its own children with recursion off,
                // so loading reaches at most two levels below this node.
                if(!avoidRecursion)
                {
                    // should not theorautically happen because we always save the node hierarchy in order to save the favourite.
                    // so even a prent FAv will have all it's packages having a node.
                    // a favourite child without parent favs is no more possible
                    newNode.LoadChilds(true); 
                }

                
            }
            //Sort the children by title
            _favChilds = new System.Collections.ObjectModel.ObservableCollection<UIFavNode>(children.OrderBy((fn) => fn.Title));
            // Once set, FavChilds never reloads by itself; only SyncChilds or another LoadChilds
            // call fetches again.
            _childsLoaded = true;
        }

        public override System.Collections.ObjectModel.ObservableCollection<UINode> Childs
        {
            get
            {
                // A new collection is built on each read, so adding to or removing from it does
                // not change _favChilds.
                return new System.Collections.ObjectModel.ObservableCollection<UINode>(FavChilds);
            }
        }

        protected System.Collections.ObjectModel.ObservableCollection<UIFavNode> _favChilds;
        protected bool _childsLoaded = false;
        public System.Collections.ObjectModel.ObservableCollection<UIFavNode> FavChilds
        {
            get
            {
                if (!_childsLoaded)
                {
                    LoadChilds();
                }
                return _favChilds;
            }
        }

        public static System.Collections.ObjectModel.ObservableCollection<UIFavNode> GetFavProjects(int contextHandle = 0)
        {
            System.Collections.ObjectModel.ObservableCollection<UIFavNode> returnList
                = new System.Collections.ObjectModel.ObservableCollection<UIFavNode>();

            // Top-level nodes get no parent and the given handle, which defaults to the default
            // session 0.
            foreach (FavouriteNodeData favProject in CurrentServer.Instance(contextHandle).PackageMethods.GetFavouriteProjects())
            {
                UIFavNode fPack = new UIFavNode(favProject);
                fPack.Parent = null;
                fPack._contextHandle = contextHandle;
                //1 level deep is enough to auto Expand
                fPack.LoadChilds(true);
                returnList.Add(fPack);
            }
                
            return returnList;
        }

        public static void AutoExpand(IEnumerable<UIFavNode> favNodes)
        {
            foreach(UIFavNode favNode in favNodes)
            {
                // Descends only through nodes flagged IsChildFavourite; reading FavChilds loads
                // children that are not loaded yet.
                if (favNode.FavData.IsChildFavourite)
                {
                    favNode.IsExpanded = true;
                    AutoExpand(favNode.FavChilds);
                }
            }
        }

        public static void RefreshFavNode(IEnumerable<UIFavNode> favNodes, int nodeIdToRefresh)
        {
            foreach(UIFavNode favNode in favNodes)
            {
                // The return ends only this level's loop, so callers higher up keep scanning their
                // remaining siblings.
                if (favNode.FavData.Node.AutoID == nodeIdToRefresh)
                {
                    favNode.SyncChilds(false);
                    return;
                }
                else if (favNode._childsLoaded)
                {
                    // Branches whose children were never loaded are skipped, so the search causes
                    // no server load.
                    RefreshFavNode(favNode.FavChilds, nodeIdToRefresh);
                }
            }
        }

        public static bool CanAddFavourite(IEnumerable<UIFavNode> favNodes, UINode nodeToAdd)
        {
            foreach (UIFavNode favNode in favNodes)
            { 
                // For each favourite, adding fails if it is nodeToAdd or an ancestor of it, or if
                // nodeToAdd is the favourite or an ancestor of it; with favourite 7 and nodeToAdd
                // 12 whose parents are 9 and then 7, the first walk meets 7 and returns false.
                if (favNode.FavData.IsFavourite)
                {
                    UINode check = nodeToAdd;
                    while (check!=null)
                    {
                        if (favNode.Package.AutoID == check.Package.AutoID)
                        {
                            return false;
                        }
                        check = check.Parent;
                    }
                    check = favNode;
                    while(check != null)
                    {
                        if (nodeToAdd.Package.AutoID == check.Package.AutoID)
                        {
                            return false;
                        }
                        check = check.Parent;
                    }
                }
                else if(!CanAddFavourite(favNode.FavChilds, nodeToAdd))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
