/*
 * Undoable command that attaches a session to a package node. Execute adds the session through a
 * ConNode wrapper built on the package, keeps the session's AutoID and writes a create-session log
 * entry. Undo removes the same session object through a new ConNode and writes a delete-session
 * log entry. Both methods act on the package and session given to the constructor.
 */
using System.Data.Entity;

using DalteRen;
using DalteRen.Shared;
using DalteRen.Enums;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Commands
{
   public class AddSessionCommand : ICommand
   {
      /// <summary>
      /// Holds the session's AutoID once Execute has run; until then it keeps the int default of 0.
      /// </summary>
      public int newSessionID { get; set; }
      protected UserPackage _package;
      protected Session _session;

      public static AddSessionCommand Create(UserPackage package, Session session)
      {
         return new AddSessionCommand(package, session);
      }

      public AddSessionCommand(UserPackage package, Session session)
      {
         _package = package;
         _session = session;
      }

      public void Execute()
      {
         ConClasses.ConNode conNode = new ConClasses.ConNode(_package);
         conNode.AddSession(_session);
         // AutoID is read after AddSession, so it holds whatever value AddSession leaves on the
         // session object.
         newSessionID = _session.AutoID;
         string oldData = string.Empty;
         string newData = InterfaceTools.LogThis(_session);
         string descr = string.Format("Adding Session to Node {0}\r\n{1}", _package.Path.ToString(), InterfaceTools.LogThis(_session));
         // Old data is empty and new data is the serialized session, because the session did not
         // exist before this action.
         _package.Application.GetLog().AddLog(SharedConst.ACTION_CREATESESSION, descr, Constants.DATATYPE_SESSION, _session.AutoID, oldData, newData);
      }

      public void Undo()
      {
         // The session is serialized before DeleteSession so that the log keeps its state as old
         // data.
         string oldData = InterfaceTools.LogThis(_session);
         ConClasses.ConNode conNode = new ConClasses.ConNode(_package);
         conNode.DeleteSession(_session);
         string newData = string.Empty;
         string descr = string.Format("Undo Session Add to Node {0}\r\n{1}", _package.Path.ToString(), InterfaceTools.LogThis(_session));
         _package.Application.GetLog().AddLog(SharedConst.ACTION_DELETESESSION, descr, Constants.DATATYPE_SESSION, _session.AutoID, oldData, newData);
      }

      public string Header
      {
         get { return CommonStrings.Strings.Header_AddSession; }
      }


      public short GetActionID()
      {
         return SharedConst.ACTION_CREATESESSION;
      }
   }
}
