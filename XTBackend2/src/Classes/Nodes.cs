using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Interfaces;
using XTViewModel;

namespace XTBackend2.Classes
{
    /// <summary>
    /// COM-visible entry to the project tree; Projects holds the root's direct children.
    /// </summary>
    [ComVisible(true), Guid("8CC86813-267E-4421-9EAA-78F3F14FB542"), ClassInterface(ClassInterfaceType.None)]
    public class Nodes : BaseCOM, INodes
    {
        private RootNode _root;
        private NodeList _projects = null;

        public Nodes()
            : this(null)
        {

        }

        internal Nodes(RootNode root)
        {
            _root = root;
            // With a null root the project list is empty, but SearchNodes and NodeByPath then
            // throw.
            _projects = new NodeList(_root?.Childs);
        }

        /// <summary>
        /// returns a list of project nodes
        /// </summary>
        public NodeList Projects
        {
            get { return _projects; }
        }

        public ErrInfo AddProject(Node node)
        {
            return _projects.Add(node);
        }

        /// <summary>
        /// searches for the given string and returns the list of project nodes whose title contains the text
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns>NodeSelection object</returns>
        public NodeSelection SearchNodes(string searchText)
        {
            // Matching is case-sensitive and covers top-level projects only, not deeper nodes.
            return new NodeSelection(_root.Childs.Where(p => p.Title.Contains(searchText)).ToList());
        }

        /// <summary>
        /// returns a node addressed by a path string. example: nodes.NodeByPath("Dual Monitor\\Dual Monitor Prjoject")
        /// returns the child node with Title "Dual Monitor Project" in the project node "Dual Monitor"
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private UINode NodeByPath(List<string> searchText, TreeNodeBase node)
        {
            UINode targetNode = null;
            if (searchText.Count() > 0)
            {
                string name = searchText[0];
                // Expanding is set before Childs is read so the child collection is available for
                // the lookup.
                node.IsExpanded = true;
                // The first child with that exact Title wins when titles repeat.
                targetNode = node.Childs.FirstOrDefault(p => p.Title == name);
                if (targetNode != null && searchText.Count() > 1)
                {
                    // The list passed in is consumed one segment per level. For "A\\B" the first
                    // call matches A, removes it, then recurses with ["B"].
                    searchText.RemoveAt(0);
                    targetNode = NodeByPath(searchText, targetNode);
                    return targetNode;
                }
            }
            return targetNode;
        }

        public Node NodeByPath(string path)
        {
            // Empty segments are dropped, so "\\A\\\\B" resolves like "A\\B"; an empty path
            // returns null.
            UINode n = NodeByPath(path.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries).ToList(), _root);
            if (n == null)
            {
                return null;
            }
            return new Node(n);
        }
    }
}
