/*
 * Runs a stopwatch on a leaf node, serializes and restores it with BinaryFormatter, then books its
 * time as a session through the desktop's command execution. The restored watch has no node until
 * LoadNode reloads it, and that node has the same package ID. The elapsed time survives the round
 * trip. The stored session is read back from the backend to check its package and employee.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StopWatchClient.ViewModel;
using XTViewModel;
using XTViewModel.VMCommand;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// What runs below the stopwatch pane (vmStopwatch): the watch runs, is kept and restored as the
    /// desktop keeps it, and its time is booked as a session of its node
    /// </summary>
    public class StopWatchClientTests : IClassFixture<ViewModelFixture>
    {
        /// <summary>
        /// The fixture is requested only so that its setup runs before the test.
        /// </summary>
        public StopWatchClientTests(ViewModelFixture core)
        {
        }

        [Fact]
        public void WatchRunsIsRestoredAndBookedAsSession()
        {
            UINode node = ViewModelFixture.Create(ViewModelFixture.Create(null, "Watched"), "Leaf");
            var watch = new vmStopwatch(node);
            Assert.Equal(StopwatchState.Preliminary, watch.State);
            watch.DoStart();
            watch.DoStop();
            Assert.Equal(StopwatchState.Paused, watch.State);

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, watch);
            stream.Position = 0;
            var restored = (vmStopwatch)new BinaryFormatter().Deserialize(stream);
            // The node is not part of the serialized state, so it is null right after
            // deserializing.
            Assert.Null(restored.GetNode());
            Assert.True(restored.LoadNode());
            Assert.Equal(node.Package.AutoID, restored.GetNode().Package.AutoID);
            Assert.Equal(watch.Elapsed, restored.Elapsed);

            var session = restored.CreateSession();
            session.Session.Description = "Stopwatch";
            UIApplication.ExecuteCommand(new SessionAddCommandUI(session.XTNode.Package, session));
            // The session's AutoID is set once the command has run, and that ID picks it out of
            // the day's sessions.
            var stored = CurrentBackend.CurrentServer.Instance().Server.GetDailySessions(session.Session.Date).Single(s => s.AutoID == session.Session.AutoID);
            Assert.Equal(new object[] { node.Package.AutoID, VMTools.Default.UserID }, new object[] { stored.PackageID, stored.EmployeeID });
        }
    }
}
