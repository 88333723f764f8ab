/*
 * Moves a session under another package node as an undoable command. The constructor records the
 * session's current node. Execute moves the session to the target through ConSession, and Undo
 * moves it back to the recorded node. Each step logs the session's data before and after the move.
 */
using CommonStrings;
using XTCore.ConClasses;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTModel;

namespace XTCore.Commands
{
    public class MoveSessionCommand : ICommand
    {
        #region Variables

        protected Session _session;
        protected UserPackage _target;
        protected UserPackage _oldParent;

        #endregion Variables


        #region Constructor

        public MoveSessionCommand(Session sessionToMove, UserPackage targetPackage)
        {
            _session = sessionToMove;
            _target = targetPackage;
            // Captured at construction, so Undo returns the session to where it was when the
            // command was created, not where it was when Execute ran.
            _oldParent = sessionToMove.Node;
        }
        #endregion Constructor


        #region ICommand Members
        public void Execute()
        {
            string log = InterfaceTools.LogThis(_session, typeof(SessionData));
            new ConSession(_session).MoveTo(_target);
            string newLog = InterfaceTools.LogThis(_session, typeof(SessionData));
            _target.Application.GetLog().AddLog(SharedConst.ACTION_MOVESESSIONS, "Move session", Constants.DATATYPE_SESSION, _session.AutoID, log, newLog);
        }


        public void Undo()
        {
            string log = InterfaceTools.LogThis(_session, typeof(SessionData));
            new ConSession(_session).MoveTo(_oldParent);
            string newLog = InterfaceTools.LogThis(_session, typeof(SessionData));
            // Undo also logs through the target package's application, so the target must still be
            // set.
            _target.Application.GetLog().AddLog(SharedConst.ACTION_MOVESESSIONS, "Undo action: Move session", Constants.DATATYPE_SESSION, _session.AutoID, log, newLog);
        }


        public string Header
        {
            get { return Strings.Header_MoveSession; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_MOVESESSIONS;
        }
        #endregion ICommand Members
    }
}
