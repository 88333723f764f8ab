using System;
using DalteRen.DataContracts;
using XTViewModel;

namespace StopWatchClient.ViewModel
{
    /// <summary>
    /// One stopwatch on a node. Kept with the open panes by BinaryFormatter, so it holds the node's ID and
    /// LoadNode finds the node again after a restart.
    /// </summary>
    [Serializable]
    public class vmStopwatch
    {
        private int _nodeID;
        [NonSerialized]
        private UINode _node;
        private DateTime _start;
        private TimeSpan _recorded;
        private DateTime? _runningSince;

        public vmStopwatch(UINode node)
        {
            ChangeNode(node);
            State = StopwatchState.Preliminary;
        }

        public StopwatchState State { get; private set; }

        /// <summary>
        /// The running time of all started spans up to now.
        /// </summary>
        public TimeSpan Elapsed => _recorded + (_runningSince.HasValue ? VMTools.CurrentDateTime - _runningSince.Value : TimeSpan.Zero);

        public UINode GetNode() => _node;

        public void ChangeNode(UINode node)
        {
            _node = node;
            _nodeID = node.Package.AutoID;
        }

        public bool LoadNode()
        {
            try
            {
                _node = UINode.GetUINodeByID(_nodeID);
            }
            catch (Exception)
            {
                _node = null;
            }
            return _node != null;
        }

        public void DoStart()
        {
            if (State == StopwatchState.Running) return;
            if (State == StopwatchState.Preliminary) _start = VMTools.CurrentDateTime;
            _runningSince = VMTools.CurrentDateTime;
            State = StopwatchState.Running;
        }

        /// <summary>
        /// Stops the running span; the recorded time stays until the session is booked.
        /// </summary>
        public void DoStop()
        {
            if (State != StopwatchState.Running) return;
            _recorded = Elapsed;
            _runningSince = null;
            State = StopwatchState.Paused;
        }

        /// <summary>
        /// The session to book: from the first start, with the recorded hours, for the current user.
        /// </summary>
        public UISession CreateSession()
        {
            var session = new SessionData
            {
                Date = _start.Date,
                StartTime = _start,
                EndTime = VMTools.CurrentDateTime,
                Hours = (decimal)Elapsed.TotalHours,
                EmployeeID = VMTools.Default.UserID,
                PackageID = _node.Package.AutoID,
                PackageProgress = _node.Package.Progress
            };
            return new UISession(session, _node);
        }
    }
}
