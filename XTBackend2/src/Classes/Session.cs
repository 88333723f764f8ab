/*
 * Exposes one booked work session to COM clients by wrapping a UISession, and turns COM-side
 * changes into view-model commands. An object built with the parameterless constructor starts in
 * the Create state; Post then adds it under its node's package for the logged-in user, while an
 * object in the Edit state is saved with an edit command. Property setters only change the wrapped
 * data through CheckSetter; nothing reaches the application until Post. Delete and MoveTo run
 * their commands at once. Command failures are returned as ErrInfo rather than thrown to the COM
 * caller.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using XTViewModel;
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel.VMCommand;
using XTBackend2.Helper;
using XTBackend2.Interfaces;
using AttachmentsViewModel.ViewModel;
using AttachmentsViewModel;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("E842282C-F108-446D-B338-EA10C8E9D67B")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Session : BaseObject, ISession
    {
        #region Members
        UISession _data;
        Node _node;
        Employee _employee;
        Attachments _attachments;
        #endregion

        #region Constructor
        public Session() : this(null)
        {
            // Runs after the chained constructor, so objects made from COM are marked as new and
            // Post will add them.
            _state = ObjectState.Create;
        }

        internal Session(UISession data = null)
        {
            // The placeholder session hangs off a placeholder node, both with AutoID -1, so the
            // property getters have data to read before a Post.
            _data = data ?? new UISession(new SessionData { AutoID = -1 }, new UINode(new PackageData { AutoID = -1 }, 0), 0);
            _node = new Node(data?.XTNode);
        }
        #endregion

        internal UISession UISession => _data;

        #region ISessionList Members

        public int AutoID => _data.Session.AutoID;

        public Node Node => _node;

        public Employee Employee
        {
            get
            {
                if (_employee == null)
                    _employee = new Employee(new UIEmployee(_data.Session.EmployeeData));
                return _employee;
            }
        }

        public Attachments Attachments
        {
            get
            {
                // Fetches the attachment infos from the server on first read only; the cached list
                // is returned afterwards, so attachments added elsewhere later are not seen
                // through this object.
                if (_attachments == null)
                    _attachments = new Attachments(this._data.Session.AutoID, DalteRen.Enums.DataType.Session, AttachmentsCurrentServer.Instance(0).Server.GetSessionAttachmentInfos(_data.Session.AutoID).Select(ai => UIAttachmentInfo.GetForData(ai)));
                return _attachments;
            }
        }

        public DateTime Date { get { return _data.Session.Date; } set { CheckSetter(() => { _data.Session.Date = value; }); } }

        public DateTime StartTime { get { return _data.Session.StartTime; } set { CheckSetter(() => { _data.Session.StartTime = value; }); } }

        public DateTime EndTime { get { return _data.Session.EndTime; } set { CheckSetter(() => { _data.Session.EndTime = value; }); } }

        public double Hours
        {
            get { return (double)_data.Session.Hours; }
            // The explicit double-to-decimal cast throws OverflowException for NaN, infinity or
            // out-of-range values.
            set { CheckSetter(() => { _data.Session.Hours = (decimal)value; }); }
        }

        public double Pause
        {
            get { return (double)_data.Session.Pause; }
            set { CheckSetter(() => { _data.Session.Pause = (decimal)value; }); }
        }

        public string Description
        {
            get
            {
                return _data.Session.Description;
            }
            set
            {
                CheckSetter(() => { _data.Session.Description = value; });
            }
        }

        public string Memo
        {
            get
            {
                return _data.Session.Memo;
            }
            set
            {
                CheckSetter(() => { _data.Session.Memo = value; });
            }
        }

        /// <summary>
        /// The interface indexer forwards to the public one below, so both paths behave the same.
        /// </summary>
        string ISession.this[object id]
        {
            get { return this[id]; }
            set { this[id] = value; }
        }
        /// <summary>
        /// Hides the inherited indexer; reading or writing any key throws NotSupportedException.
        /// </summary>
        public new string this[object id]
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public ErrInfo Delete()
        {
            CheckBrowse();

            try
            {
                // Any exception from the command is caught below and returned as an ErrInfo with
                // code 42; success returns code 0.
                UIApplication.ExecuteCommand(new SessionDeleteCommandUI(_data));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo(0);
        }

        public ErrInfo MoveTo(Node node)
        {
            CheckBrowse();

            try
            {
                // The move command takes a list, so the single session is wrapped in a one-element
                // list with the target node's data.
                UIApplication.ExecuteCommand(new SessionMoveCommandUI(new List<UISession>() { _data }, node.UINodeData));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo(0);
        }

        public override ErrInfo Edit()
        {
            // Refused sessions return code 42 with the access message, and base.Edit is not
            // called.
            if (!VMTools.Default.Columns.SessionColumns.HasEditAccess)
            {
                return new ErrInfo(42, CommonStrings.Strings.Error_Access);
            }
            return base.Edit();
        }

        public override ErrInfo Post()
        {
            try
            {
                if (_state == ObjectState.Create)
                {
                    // a new session is booked by the logged-in user (ISession sets no employee)
                    _data.Session.EmployeeID = VMTools.Default.UserID;
                    // The session is added to the package of the node it already belongs to.
                    UIApplication.ExecuteCommand(new SessionAddCommandUI(_data.XTNode.Package, _data));
                }
                if (_state == ObjectState.Edit)
                {
                    UIApplication.ExecuteCommand(new SessionEditCommandUI(_data));
                }
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            // Reached only when no command threw; after a failure base.Post is skipped and the
            // error is returned instead.
            return base.Post();
        }

        #endregion
    }
}
