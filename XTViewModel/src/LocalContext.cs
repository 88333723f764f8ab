/*
 * Per-session view-model context, kept in a static map by handle next to the matching
 * CurrentServer and RootNode sessions, with handle 0 as a default context. Login registers all
 * three under one new handle, runs the server login on a worker thread, and then either fills in
 * the user's tools and persistence or removes the registrations again; Logout saves settings, logs
 * out and removes them. Tree nodes are found by package ID, first in a per-context cache and
 * otherwise by walking the server's path list from the root, expanding each ancestor and caching
 * the children it meets. A list of at most 30 executed commands backs undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CurrentBackend;
using DalteRen.DataContracts;
using XTViewModel.Persistence;
using XTViewModel.VMCommand;

namespace XTViewModel
{
    public class LocalContext
    {
        protected static Dictionary<int, LocalContext> _instances = new Dictionary<int, LocalContext>();
        /// <summary>
        /// Built at type initialisation with handle 0, so its tools and server are the default
        /// ones.
        /// </summary>
        private static LocalContext _defaultInstance = new LocalContext(0);
        private int _handle;
        public bool StateSaved { get; set; }

        /// <summary>
        /// Keyed by Package.AutoID; the first node stored for an ID is kept for the life of the
        /// context.
        /// </summary>
        private Dictionary<int, UINode> _nodeStore = new Dictionary<int, UINode>();
        private List<UICommandKeeper> _commandStack = new List<UICommandKeeper>();

        public event Func<bool,Task> OnLoginChange;

        public Task FireLoginChange(bool didLogin)
        {
            // With no subscribers a completed task is returned; with several, the multicast call
            // returns only the last handler's task, so only that one is awaited by callers.
            return OnLoginChange?.Invoke(didLogin) ?? Task.CompletedTask;
        }

        public LocalContext(int handle)
        {
            _handle = handle;
            Tools = new VMTools(handle);
        }
        public VMTools Tools { get; set; }
        public UINode SelectedNode { get; set; }
        public CurrentServer Server
        {
            get
            {
                return CurrentServer.Instance(_handle);
            }
        }

        public RootNode Root
        {
            get
            {
                return RootNode.GetInstance(_handle);
            }
        }
        public int Handle
        {
            get 
            {
                return _handle;
            }
        }

        public PersistenceBase UserPersistance { get; set; }


        private UINode AddToNodeStore(UINode node)
        {
            // When the ID is already stored, the cached node is left alone and the node passed in
            // is still returned, so callers may get an object other than the cached one.
            if (!_nodeStore.ContainsKey(node.Package.AutoID))
            {
                _nodeStore.Add(node.Package.AutoID, node);
            }
            return node;
        }

        private UINode GetFromNodeStore(int nodeID)
        {
            if (_nodeStore.ContainsKey(nodeID))
            {
                return _nodeStore[nodeID];
            }
            return null;
        }

        public static LocalContext Instance(int handle = 0)
        {
            if (handle == 0)
            {
                return _defaultInstance;
            }
            else
            {
                lock (_instances)
                {
                    // Throws KeyNotFoundException for a handle that was never created or was
                    // already deleted.
                    return _instances[handle];
                }
            }
        }

        public static int CreateNewSessionHandle()
        {
            RootNode rootNode = new RootNode();
            // The handle comes from CurrentServer, so the server session, root node and context
            // all share one key.
            int handle = CurrentServer.CreateSession();
            RootNode.AddClientSession(handle, rootNode);
            lock(_instances)
            {
                _instances.Add(handle, new LocalContext(handle));
            }
            return handle;

        }

        public static async Task<int> Login(String userName, String password)
        {
            int handle = CreateNewSessionHandle();
            // The login call runs on the thread pool; a negative result is an error code, anything
            // else is the user ID.
            int loginReturn = await Task.Run(()=>CurrentServer.Instance(handle).Server.Login(userName, password));
            if (loginReturn>=0)
            {
                LocalContext session = Instance(handle);
                session.Tools.UserID = loginReturn;
                session.Tools.UserName = userName;
                session.UserPersistance = new PersistenceBase();
                session.UserPersistance.LoadFromUserSettings(session.Tools.UserSettings);
            }
            else
            {
                DeleteSessionHandle(handle);
                // The error code replaces the handle, so callers tell failure by sign; real
                // handles start at 420.
                handle = loginReturn;
            }

            return handle;
        }

        public async Task Logout()
        {
            // Needs UserPersistance, which only a successful Login sets; on the default context it
            // is null and this throws.
            UserPersistance.SaveToUserSettings(Tools.UserSettings);
            await Tools.SaveUserSettingsAsync();
            await Task.Run(()=>this.Server.Server.Logout());
            // Removes the handle from all three registries, after which Instance with this handle
            // throws.
            LocalContext.DeleteSessionHandle(_handle);
        }


        public static void DeleteSessionHandle(int handle)
        {
            CurrentServer.DeleteSession(handle);
            RootNode.RemoveClientSession(handle);
            // Like Instance and CreateNewSessionHandle, this removal is done under the lock.
            lock (_instances)
            {
                _instances.Remove(handle);
            }
            
        }

        internal async Task<UINode> GetUINodeByPath(IEnumerable<int> nodeIDs)
        {
            //look for the last of nodeIDs in the nodestore if we have it we can return it
            UINode output = GetFromNodeStore(nodeIDs.Last());
            if (output != null)
            {
                return output;
            }

            //get the parent for the node
            TreeNodeBase parentNode;

            // IDs run from the root down, so a single ID is a direct child of Root; for [5, 9, 12]
            // the call resolves [5, 9], which resolves [5] under Root.
            if (nodeIDs.Count() == 1)
            {
                parentNode = Root;
            }
            else
            {
                // Reverse, Skip(1), Reverse drops the last ID, giving the parent's path.
                parentNode = await GetUINodeByPath(nodeIDs.Reverse().Skip(1).Reverse());
            }
            // An ancestor that could not be resolved leaves the whole path unresolved.
            if (parentNode == null)
                return null;
            // Every ancestor on the path is marked expanded; then each child of the parent is
            // cached and the one whose AutoID equals the last ID is returned, and SingleOrDefault
            // throws if two children share it.
            parentNode.IsExpanded = true;


            //find the node in the childs of parentNode
            return await Task.Run(() => parentNode?.Childs
                      .Select(no => AddToNodeStore(no))
                      .SingleOrDefault(node => node.Package.AutoID == nodeIDs.Last()));
        }

        public async Task<UINode> GetUINodeByID(int nodeID) 
        {
            // A cache hit skips the server round trip and the path walk entirely.
            UINode output = GetFromNodeStore(nodeID);
            if (output != null)
            {
                return output;
            }

            //get the node path from the server
            PackageLists pathList = await Task.Run(() => Server.PackageMethods.GetPackageLists(nodeID));
            //If resolve path again the user options to expand the nodes gets lost, should go root, level by level
            //Expand only the childs of the found node, but we need to store the child into the node store and return it at the end of the query
            output = await GetUINodeByPath(pathList.Node.PathIDs);
            // If the path could not be resolved, output is null and is returned without caching.
            if (output != null)
            {
                AddToNodeStore(output);
            }

            return output;
        }

        public async Task<IEnumerable<UINode>> GetChildrenForID(int nodeID)
        {
            TreeNodeBase parent;
            if (nodeID == 0) //Root Node is passed as 0
            {
                parent = Root;
            }
            else
            {
                UINode node = await GetUINodeByID(nodeID);
                parent = node;
            }
            if (parent == null)
                return null;
            // Only an ID that resolved to a node, or Root for 0, is expanded here.
            parent.IsExpanded = true;
            // Select is deferred, so the worker thread only reads Childs; the children are cached
            // when the caller enumerates the result, and again on each later enumeration.
            return await Task.Run(() => parent?.Childs.Select(no => AddToNodeStore(no)));
        }

        public void ExecuteCommand(UICommand cmd)
        {
            // Only commands whose Execute returns true are kept for undo.
            if (cmd.Execute(_handle))
            {
                _commandStack.Add(new UICommandKeeper(cmd));
            }

            // Checked after adding, so the list reaches 31 at most and drops back to 30 by losing
            // its oldest command.
            if (_commandStack.Count > 30)
            {
                _commandStack.RemoveAt(0);
            }
                
        }

        /// <summary>
        /// Returns -1 when nothing is stored, -2 when undo fails (the command then stays on the
        /// list), otherwise the undone command's action ID.
        /// </summary>
        public async Task<short> UndoLastCommand()
        {
            if (_commandStack.Any())
            {
                UICommandKeeper lastCommand = _commandStack.Last();
                // The undo receives this context's handle.
                Task<bool> undoResult = lastCommand.Undo(_handle);
                await undoResult;
                // The task was already awaited, so Result is read without blocking.
                if (!undoResult.Result)
                {
                    return -2;
                }

                _commandStack.Remove(lastCommand);
                return lastCommand.GetActionID();   //return ID of last Undone command
            }

            return -1;//return no Commands on stack
        }

        public string GetLastCommandHeader()
        {
            if (!_commandStack.Any())
            {
                return string.Empty;
            }
            return _commandStack.Last().GetHeader();


        }
    }
}
