using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Interfaces;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ComVisible(true), Guid("8CCA8C0F-4CE4-48C0-B2C9-E3BFBE06701E"), ClassInterface(ClassInterfaceType.None)]
    public class NodeList : BaseCOM, INodeList
    {
        /// <summary>
        /// Null only after the parameterless constructor, in which case Count, Add and the indexer
        /// throw.
        /// </summary>
        private readonly List<Node> _nodes;
        /// <summary>
        /// Set only for child lists; when present, Add attaches new nodes under this parent instead
        /// of posting them standalone.
        /// </summary>
        private UINode _parent;

        public NodeList()
        {

        }

        /// <summary>
        /// returns a list of nodes
        /// </summary>
        /// <param name="uiNodes">list with UINodes</param>
        internal NodeList(IEnumerable<UINode> uiNodes)
        {
            // A null source yields an empty list rather than a null field, so Count returns 0.
            _nodes = uiNodes != null ? uiNodes.Select(uiNode => new Node(uiNode)).ToList() : new List<Node>();
        }

        /// <summary>
        /// returns a list of child nodes
        /// </summary>
        /// <param name="parent">the parent node</param>
        internal NodeList(UINode parent)
        {
            _parent = parent;
            // Only the parent's current Childs are wrapped; later changes on the server are not
            // reflected here.
            _nodes = parent.Childs != null ? parent.Childs.Select(uiNode => new Node(uiNode)).ToList() : new List<Node>();
        }

        /// <summary>
        /// amount of contained nodes
        /// </summary>
        public int Count
        {
            get { return _nodes.Count; }
        }

        /// <summary>
        ///  get a node by index number
        /// </summary>
        /// <param name="index">the internal index, starting from 0 for the first entry</param>
        /// <returns>the addressed node</returns>
        public Node this[object index]
        {
            get { return getItem(index); }
        }

        /// <summary>
        /// add a new node to the list
        /// </summary>
        /// <param name="node">the node to be added. AutoID must be -1</param>
        public ErrInfo Add(Node node)
        {
            ErrInfo ret = new ErrInfo();
            try
            {
                // Only nodes with AutoID -1 are sent to the server; any other node is appended
                // locally without being posted.
                if (node.AutoID == -1)
                {
                    if (_parent != null)
                    {
                        ret = (new Node(_parent)).AddChild(node);
                    }
                    else
                    {
                        ret = node.Post();
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the node is not appended, so the list stays as it was.
                return Helper.BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            // The node is appended even when the returned ErrInfo reports a nonzero ErrNo.
            _nodes.Add(node);
            return ret;
        }

        public System.Collections.IEnumerator Enumerator
        {
            get { return _nodes.GetEnumerator(); }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Enumerator;
        }

        Node getItem(object index)
        {
            // A string index looks up by exact Title and returns null when nothing matches; any
            // other type is converted to an int position and throws when out of range.
            if (index.GetType() == typeof(string))
            {
                return _nodes.FirstOrDefault(n => n.Title == Convert.ToString(index));
            }
            return _nodes[Convert.ToInt32(index)];
        }
    }
}
