/*
 * Undoable edit of a session, given as an original and a changed copy. Execute serializes both
 * copies and takes the node from the changed session. It then has ConNode.UpdateSession apply the
 * change and logs an edit entry showing both versions. Undo passes the two sessions to
 * UpdateSession in reverse order to put the original back, then logs an entry naming the restored
 * and the obsolete version. Undo throws until Execute has stored the node.
 */
using System;
using System.Data.Entity;

using DalteRen;
using DalteRen.Shared;
using DalteRen.Enums;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Commands
{
   public class EditSessionCommand : ICommand
   {
      protected Session _originalSession;
      protected Session _changedSession;
      protected UserPackage _package;

      public EditSessionCommand(Session originalSession, Session changedSession)
      {
         _originalSession = originalSession;
         _changedSession = changedSession;
      }

      public void Execute()
      {
         string oldData = InterfaceTools.LogThis(_originalSession);
         string newData = InterfaceTools.LogThis(_changedSession);
         // The node comes from the changed session, not the original. Undo reuses it and checks it
         // for null.
         _package = _changedSession.Node;
         ConClasses.ConNode conNode = new ConClasses.ConNode(_package);
         conNode.UpdateSession(_originalSession, _changedSession);
         string descr = string.Format("Changing Session in Node {0}\r\nOld: {1}\r\n New: {2}", _package.Path.ToString(), InterfaceTools.LogThis(_originalSession), InterfaceTools.LogThis(_changedSession));
         _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITSESSION, descr, Constants.DATATYPE_SESSION, _originalSession.AutoID, oldData, newData);
      }

      public void Undo()
      {
         if (_package == null)
         {
            throw new System.ApplicationException("The command EditSession was not yet executed");
         }
         ConClasses.ConNode conNode = new ConClasses.ConNode(_package);
         // The arguments are reversed compared with Execute: the changed session is now replaced
         // by the original.
         conNode.UpdateSession(_changedSession, _originalSession);
         string descr = string.Format("Undo Changing Session in Node {0}\r\nOld(Restored): {1}\r\n New(obsolete): {2}", _package.Path.ToString(), InterfaceTools.LogThis(_originalSession), InterfaceTools.LogThis(_changedSession));
         // Both versions are already in the description, so old and new data are empty. The entry
         // is keyed by the original session's AutoID.
         _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITSESSION, descr, Constants.DATATYPE_SESSION, _originalSession.AutoID, "", "");
      }

      public string Header
      {
         get { return CommonStrings.Strings.Header_EditSession; }
      }

      public short GetActionID()
      {
         return SharedConst.ACTION_EDITSESSION;
      }
   }
}
