/*
 * Undoable removal of a session from its node. Execute takes the node from the session and asks a
 * ConSession wrapper whether the session may be edited. If it may, Execute deletes it through
 * ConNode and logs the removal; if not, it throws an ApplicationException carrying the refusal
 * text. Undo needs the node that Execute stored, writes a short undo entry and then re-adds the
 * same session object by running an AddSessionCommand, which writes its own create entry.
 */
using System;
using System.Linq;
using System.Data.Entity;

using DalteRen;
using DalteRen.Shared;
using DalteRen.Enums;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Commands
{
   public class DeleteSessionCommand : ICommand
   {
      protected Session _session;
      protected UserPackage _package;

      public DeleteSessionCommand(Session sessionToDelete)
      {
         _session = sessionToDelete;
      }

      public void Execute() 
      {
         // The node is captured at execution, not at construction, and Undo treats a null _package
         // as "not yet executed".
         _package = _session.Node;
         ConClasses.ConSession conSession = new ConClasses.ConSession(_session);
         string msg;
         if (conSession.CanEdit(out msg))
         {
            ConClasses.ConNode conNode = new ConClasses.ConNode(_session.Node);
            conNode.DeleteSession(_session);
            string oldData = InterfaceTools.LogThis(_session);
            string newData = string.Empty;
            string descr = string.Format("Removing Session from Node {0}\r\n{1}", _package.Path.ToString(), InterfaceTools.LogThis(_session));
            _package.Application.GetLog().AddLog(SharedConst.ACTION_DELETESESSION, descr, Constants.DATATYPE_SESSION, _session.AutoID, oldData, newData);
         }
         else
         {
            // msg holds the text that CanEdit filled in when it returned false.
            throw new System.ApplicationException(msg);
         }
      }

      public void Undo()
      {
         if (_package == null)
         {
            throw new System.ApplicationException("The command DeleteSession was not yet executed");
         }
         // Old and new data are left empty here because the AddSessionCommand run below writes the
         // detailed create entry.
         _package.Application.GetLog().AddLog(SharedConst.ACTION_CREATESESSION, "Undo Delete Session", Constants.DATATYPE_SESSION, _session.AutoID, "", "");
         AddSessionCommand asc = new AddSessionCommand(_package, _session);
         asc.Execute();
      }

      public string Header
      {
         get { return CommonStrings.Strings.Header_DeleteSession; }
      }


      public short GetActionID()
      {
         return SharedConst.ACTION_DELETESESSION;
      }
   }
}
