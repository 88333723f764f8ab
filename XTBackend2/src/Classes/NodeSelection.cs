/*
 * Exposes a set of UI nodes to COM clients as an INodeSelection, with all of its list behaviour
 * taken from NodeList through the constructor.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using XTViewModel;
using System.Collections.Generic;
using DalteRen.DataContracts;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("BB3D379F-80A1-46DF-B4C2-C708DBF6A124")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NodeSelection : NodeList, INodeSelection
    {
        #region Constructor
        public NodeSelection(IEnumerable<UINode> uiNodes) : base(uiNodes) { }
        #endregion
    }
}
