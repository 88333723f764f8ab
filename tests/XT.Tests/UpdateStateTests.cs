/*
 * Writes an update state with SaveStateToXml into a new temp folder, reads it back through
 * GetUpdateStateFromURI given a file URI, and checks that a file that is not there sets
 * connectionProblem instead of throwing.
 */
using System;
using System.IO;
using XTUpdate;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The update check reads the published update state
    /// </summary>
    public class UpdateStateTests
    {
        [Fact]
        public void UpdateStateIsReadFromTheUpdateFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var manager = new XTUpdateManager();
            manager.SaveStateToXml(Path.Combine(folder, "xtupdatestate.xml"), new XTUpdateState { availableVersion = "4.9.2.193" });

            XTUpdateState state = manager.GetUpdateStateFromURI(new Uri(Path.Combine(folder, "xtupdatestate.xml")).AbsoluteUri);
            Assert.False(state.connectionProblem);
            Assert.Equal("4.9.2.193", state.availableVersion);

            Assert.True(manager.GetUpdateStateFromURI(new Uri(Path.Combine(folder, "missing.xml")).AbsoluteUri).connectionProblem);
        }
    }
}
