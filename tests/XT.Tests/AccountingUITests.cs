using AccountingUI;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The accounting window's connector (AccountingUI's CurrentServer) takes the session from the backend by itself
    /// </summary>
    public class AccountingUITests : IClassFixture<ViewModelFixture>
    {
        public AccountingUITests(ViewModelFixture core)
        {
            CoreFixture.SetStatic(typeof(CurrentServer), "_server", null);
            // the user's settings are stored, as after any session of the desktop
            var server = CurrentBackend.CurrentServer.Instance().Server;
            server.SaveUserSettings(server.GetUserSettings());
        }

        [Fact]
        public void ConnectorWorksWithoutModuleSessionHandOver()
        {
            Assert.NotNull(CurrentServer.Server.GetFilter());
        }
    }
}
