using NodeExportClient;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The export command's connector (NodeExportClient's CurrentServer) takes the session from the backend by itself
    /// </summary>
    public class NodeExportClientTests : IClassFixture<ViewModelFixture>
    {
        public NodeExportClientTests(ViewModelFixture core)
        {
            CoreFixture.SetStatic(typeof(CurrentServer), "_server", null);
            // the user's settings are stored, as after any session of the desktop
            var server = CurrentBackend.CurrentServer.Instance().Server;
            server.SaveUserSettings(server.GetUserSettings());
        }

        [Fact]
        public void ConnectorWorksWithoutModuleSessionHandOver()
        {
            Assert.NotNull(CurrentServer.Server.GetExportFilters());
        }
    }
}
