/*
 * Sets a node state on a package and all its descendants, then saves each ancestor for which
 * CheckNodeState returns true, and can reverse this. Before changing a node, Execute records its
 * previous state in _oldStates keyed by AutoID. It saves every node with one shared context and
 * flushes once at the end. Undo writes every recorded state back and logs each node. Ancestors are
 * recorded even when CheckNodeState returns false, so Undo rewrites them with their recorded
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

using DalteRen;
using DalteRen.Enums;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTModel;

namespace XTCore.Commands
{
   public class PackageSetStateCommand : ICommand
   {
      protected int _nodeID;
      protected NodeState _state;
      protected XTApplication _app;
      /// <summary>
      /// Previous state for each package AutoID, cleared at the start of Execute. Dictionary.Add
      /// throws on a duplicate key, so a node can be recorded only once per run.
      /// </summary>
      protected Dictionary<int, NodeState> _oldStates = new Dictionary<int, NodeState>();

      public static PackageSetStateCommand Create(XTApplication app, int nodeID, NodeState state)
      {
         return new PackageSetStateCommand(app, nodeID, state);
      }

      public PackageSetStateCommand(XTApplication app, int nodeID, NodeState state) 
      {
         _nodeID = nodeID;
         _state = state;
         _app = app;
      }

      /// <summary>
      /// Walks depth-first through all descendants, giving each the same state and saving it before
      /// moving into its own children.
      /// </summary>
      private void SetChildStates(UserPackage node, NodeState state, Entities ent)
      {
         foreach (UserPackage cn in node.Childs)
         {

            string oldData = InterfaceTools.LogThis(cn, typeof(PackageData));
            
            _oldStates.Add(cn.AutoID, cn.NodeState);
            cn.NodeState = state;
            
            cn.SaveChanges(ent, false, false);

            string newData = InterfaceTools.LogThis(cn, typeof(PackageData));
            _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Set State for child node " + cn.Path.ToString(), Constants.DATATYPE_PACKAGE, cn.AutoID, oldData, newData);
            SetChildStates(cn, state, ent);
         }
      }
      public void Execute()
      {
         UserPackage p = _app.GetUserPackage(_nodeID);
         try
         {

            string oldData = InterfaceTools.LogThis(p, typeof(PackageData));

            Entities ent = XTDatabase.XTDatabase.GetContext();
            _oldStates.Clear();
            // The target node's old state is stored first, so Undo restores it as well.
            _oldStates.Add(_nodeID, p.NodeState);
            p.NodeState = _state;
            p.SaveChanges(ent, false, false);

            string newData = InterfaceTools.LogThis(p, typeof(PackageData));
            _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Set State for child node: " + p.Caption.ToString(), Constants.DATATYPE_PACKAGE, p.AutoID, oldData, newData);

            SetChildStates(p, _state, ent);

            // Walks up from the parent to the root; a root node starts with null and skips the
            // loop.
            p = p.IsRoot ? null : p.Parent;
            while (p != null)
            {
               oldData = InterfaceTools.LogThis(p, typeof(PackageData));
               // Recorded before CheckNodeState runs, so Undo gets the ancestor's state from
               // before the check.
               _oldStates.Add(p.AutoID, p.NodeState);
               if (p.CheckNodeState())
               {
                  p.SaveChanges(ent, false, false);

                  newData = InterfaceTools.LogThis(p, typeof(PackageData));
                  _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Set State for parent node: " + p.Caption.ToString(), Constants.DATATYPE_PACKAGE, p.AutoID, oldData, newData);
               }

               p = p.IsRoot ? null : p.Parent;
            }
            ent.SaveChanges();
         }
         catch (Exception ex)
         {
            _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Exception saving node state: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _nodeID, "", "");
            throw;
         }
      }

      public void Undo()
      {
         try
         {
            Entities ent = XTDatabase.XTDatabase.GetContext();
            // Each recorded node is given its stored state and saved. If Execute never ran, the
            // dictionary is empty and only the final SaveChanges runs.
            foreach (var old in _oldStates)
            {
               UserPackage up = _app.GetUserPackage(old.Key);
               string oldData = InterfaceTools.LogThis(up,typeof(PackageData));
               up.NodeState = old.Value;
               up.SaveChanges(ent, false, false);
               string newData = InterfaceTools.LogThis(up, typeof(PackageData));
               _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Undo action: Set State for node " + up.Caption.ToString(), Constants.DATATYPE_PACKAGE, up.AutoID, oldData, newData);

            }

            ent.SaveChanges();
         }
         catch (Exception ex)
         {
            _app.GetLog().AddLog(SharedConst.ACTION_SETNODESTATE, "Exception undoing node state: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _nodeID, "", "");
            throw;
         }
      }

      public string Header
      { 
         get 
         {
            return CommonStrings.Strings.Header_SetNodeState;
         }
      }


      public short GetActionID()
      {
         return SharedConst.ACTION_SETNODESTATE;
      }
   }
}
