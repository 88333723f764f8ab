using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.DataContracts;
using XTCore;

namespace XTIntermediate
{
    /// <summary>
    /// Tree access for the in-process connector: the core's packages handed out as data contracts.
    /// </summary>
    public static class XTNode
    {
        /// <summary>
        /// A package as data contract, with HasChilds set from the loaded tree.
        /// </summary>
        internal static PackageData ToData(UserPackage node)
        {
            PackageData data = ((PackageData)node).Clone();
            data.HasChilds = node.HasChildren;
            return data;
        }

        /// <summary>
        /// Readable, and shown by the user's settings: active or finished work, and with JustUserAP
        /// only the packages the user works on (groups included).
        /// </summary>
        internal static bool IsVisible(XTApplication app, UserPackage node)
        {
            if (!(node.Actual ? app.Settings.ShowActualWork : app.Settings.ShowFinishedWork))
                return false;
            if (app.Settings.JustUserAP && !node.GetResolvedEmployees(null).Any(em => em.AutoID == app.Access.UserID))
                return false;
            return node.AccDescriptor.HasReadAccess();
        }

        private static UserPackage GetPackage(XTApplication app, int nodeID)
        {
            UserPackage node = app.GetUserPackage(nodeID);
            if (node == null)
                throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " NodeID: " + nodeID);
            return node;
        }

        public static List<PackageData> GetProjects(XTApplication app, bool reload)
        {
            if (reload)
                app.RefreshProjects(true);
            return app.GetProjects().Where(p => IsVisible(app, p)).Select(ToData).ToList();
        }

        public static List<PackageData> GetNodes(XTApplication app, int parentID, bool reload)
        {
            UserPackage parent = GetPackage(app, parentID);
            if (reload)
                parent.RefreshAll();
            return parent.Childs.Where(c => IsVisible(app, c)).Select(ToData).ToList();
        }

        public static void ForceNodeReload(XTApplication app, int nodeID)
        {
            GetPackage(app, nodeID).RefreshAll();
        }

        /// <summary>
        /// The node and its readable descendants, parents first, with at most maxSessions sessions
        /// in all; without employees the employee lists stay empty.
        /// </summary>
        public static List<PackageLists> GetNodeTree(int nodeID, int maxSessions, bool withEmployees, XTApplication app)
        {
            var result = new List<PackageLists>();
            var pending = new Stack<UserPackage>();
            pending.Push(GetPackage(app, nodeID));
            while (pending.Count > 0)
            {
                UserPackage node = pending.Pop();
                if (!node.AccDescriptor.HasReadAccess())
                    continue;
                PackageLists lists = node.GetListData(false);
                lists.Sessions = lists.Sessions.Take(Math.Max(0, maxSessions)).ToList();
                maxSessions -= lists.Sessions.Count;
                if (!withEmployees)
                    lists.Employees = new List<EmployeeData>();
                lists.Node.HasChilds = node.HasChildren;
                result.Add(lists);
                foreach (UserPackage child in Enumerable.Reverse(node.Childs))
                    pending.Push(child);
            }
            return result;
        }

        /// <summary>
        /// Opens a path of captions joined with "\" (as PackagePath writes it), starting at the
        /// projects. Nodes holds the packages found along the path, root first.
        /// </summary>
        public static LoadPathResultData LoadPath(XTApplication app, string path)
        {
            var result = new LoadPathResultData { LeafID = -1 };
            var nodes = new List<PackageData>();
            IEnumerable<UserPackage> level = app.GetProjects();
            UserPackage node = null;
            foreach (string caption in (path ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = level.FirstOrDefault(p => string.Equals(p.Caption, caption.Trim(), StringComparison.OrdinalIgnoreCase));
                if (node == null || !node.AccDescriptor.HasReadAccess())
                {
                    result.Nodes = nodes;
                    return result;
                }
                nodes.Add(ToData(node));
                level = node.Childs;
            }
            result.Nodes = nodes;
            if (node != null)
            {
                result.LeafID = node.AutoID;
                result.ListData = node.GetListData();
                result.Success = true;
            }
            return result;
        }
    }
}
