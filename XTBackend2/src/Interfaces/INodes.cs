/*
 * Declares the COM-visible dual entry point to the node tree. It offers the Projects list,
 * AddProject for a new top node, SearchNodes returning a NodeSelection for a text, and NodeByPath
 * resolving a path string to a Node.
 */
using System;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Root node for XT-Backend
    /// </summary>
    [ComVisible(true), Guid("C392A03E-3B34-4257-87C6-1213F5898D75"), InterfaceType(InterfaceIsDual)]
    public interface INodes
    {

        [DispId(201)]
        NodeList Projects { get; }

        [DispId(202)]
        ErrInfo AddProject(Node node);

        [DispId(203)]
        NodeSelection SearchNodes (String searchText);

        [DispId(204)]
        Node NodeByPath(string path);
    }
}
