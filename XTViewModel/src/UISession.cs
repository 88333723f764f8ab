/*
 * Wraps one session record for the session lists, pairing it with an optional node and a handle
 * that is fixed once constructed. Every display property reads straight through the current
 * Session, so assigning a new Session changes them all at once, and a null Session makes each of
 * them throw.
 */
using System;
using DalteRen.DataContracts;

namespace XTViewModel
{
    /// <summary>
    /// A session as the session lists show it, with the node it is booked on (if known).
    /// </summary>
    public class UISession
    {
        public UISession(SessionData session, int handle = 0) : this(session, null, handle)
        {
        }

        public UISession(SessionData session, UINode node, int handle = 0)
        {
            Session = session;
            XTNode = node;
            Handle = handle;
        }

        public SessionData Session { get; set; }
        public UINode XTNode { get; set; }
        public int Handle { get; }

        public DateTime Date => Session.Date;
        public DateTime Start => Session.StartTime;
        public DateTime? End => Session.EndTime;
        public decimal Hours => Session.Hours;
        public decimal Pause => Session.Pause;
        /// <summary>
        /// Editor is null rather than an exception when the session carries no employee data.
        /// </summary>
        public string Editor => Session.EmployeeData?.DisplayName;
        public string Description => Session.Description;
        public decimal? WageIntern => Session.WageIntern;
        public decimal? WageExtern => Session.WageExtern;
    }
}
