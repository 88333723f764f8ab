/*
 * Checks backend-wide behaviour through CoreClient: start-up without a licence file, settings
 * persistence, logout, licence data, audit log queries and the update check. Most tests open a new
 * session with CoreFixture.Login, and show that changes persist by reading them through a second
 * login. LoginTests gets its own fixture instance, so its first user still has no password when it
 * starts.
 */
using System;
using System.IO;
using System.Linq;
using DalteRen.DataContracts;
using XTCore;
using XTCore.Encryption;
using XTCoreConnector;
using XTUpdate;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Backend start, login, passwords, settings, global access, licence data, audit log, update check,
    /// through CoreClient as the clients create it
    /// </summary>
    public class BackendTests : IClassFixture<CoreFixture>
    {
        /// <summary>
        /// Kept so that each test can open new sessions.
        /// </summary>
        private readonly CoreFixture _core;

        public BackendTests(CoreFixture core)
        {
            _core = core;
        }

        [Fact]
        public void BackendDoesNotStartWithoutLicenceFile()
        {
            // Clearing _initDone makes the next CoreClient run the start-up again, which throws
            // because the licence file is missing. The finally block sets the flag back so later
            // tests do not repeat the start-up.
            CoreFixture.SetStatic(typeof(XTApplication), "_initDone", false);
            try
            {
                var ex = Assert.Throws<FileNotFoundException>(() => new CoreClient());
                Assert.Contains("XTLicence.lic", ex.Message);
            }
            finally
            {
                CoreFixture.SetStatic(typeof(XTApplication), "_initDone", true);
            }
        }

        [Fact]
        public void UserAndGlobalSettingsAreSavedAndReadBack()
        {
            var client = _core.Login();
            var user = client.GetUserSettings();
            user.ShowFinishedWork = true;
            // UserValues is a string-keyed dictionary stored together with the user settings.
            user.UserValues["TimeZone"] = "Europe/Berlin";
            client.SaveUserSettings(user);
            var global = client.GetGlobalSettings();
            global.DenyFutureBooking = true;
            client.SaveGlobalSettings(global);

            // The second login must read the values from storage, not from the first session's
            // objects.
            var again = _core.Login();
            Assert.True(again.GetUserSettings().ShowFinishedWork);
            Assert.Equal("Europe/Berlin", again.GetUserSettings().UserValues["TimeZone"]);
            Assert.True(again.GetGlobalSettings().DenyFutureBooking);
        }

        [Fact]
        public void SettingsAndFavouritesAreReadFromTheObjectSavedAfterStaffChanged()
        {
            var client = _core.Login();
            // The settings object is fetched before the staff change replaces the cached login
            // user.
            var user = client.GetUserSettings();
            var tree = client.GetPackageMethods();
            int project = PackageTreeTests.Add(tree, -1, "Settings");
            // the employee cache now holds a new copy of the login user
            StaffTests.AddEmployee(client.GetEmployeeMethods(), "sam");
            // Until saved, the change is not visible, and the new project is not yet a favourite.
            Assert.False(client.GetUserSettings().JustUserAP);
            Assert.Empty(tree.GetFavourites());

            user.JustUserAP = true;
            // Saving the settings object fetched earlier must still be seen by GetUserSettings
            // afterwards.
            client.SaveUserSettings(user);
            tree.AddFavourite(tree.GetPackageLists(project).Node);
            Assert.True(client.GetUserSettings().JustUserAP);
            Assert.Contains(tree.GetFavourites(), f => f.AutoID == project);
        }

        [Fact]
        public void LogoutDropsTheRights()
        {
            var client = _core.Login();
            client.Logout();
            // After Logout any call may fail. Adding a customer is expected to fail with
            // SecurityException in particular.
            Assert.ThrowsAny<Exception>(() => client.GetGlobalAccess());
            Assert.Throws<System.Security.SecurityException>(() => client.GetCustomerMethods().AddCustomer(new CustomerData { Title = "Late" }, new WageData[0]));
        }

        [Fact]
        public void LicenceDataAndServerVersionReachTheClients()
        {
            // The licence instance is changed in the running process, and GetLicence must return
            // these values.
            XTLicence.Instance.LicenceTaker = "Test Licensee";
            XTLicence.Instance.Switches.EnableWorkCalendar = true;
            var licence = _core.Login().GetLicence();
            Assert.Equal("Test Licensee", licence.LicenceTaker);
            Assert.True(licence.Switches.EnableWorkCalendar);
            // GetServerVersion answers on a client that has not logged in.
            Assert.False(string.IsNullOrEmpty(new CoreClient().GetServerVersion()));
        }

        [Fact]
        public void AuditLogIsQueriedByTimeAndAction()
        {
            var client = _core.Login();
            // Covers one hour before and after now. The password set when the fixture logs in is
            // expected to appear in the log.
            var filter = client.GetFilterOptions();
            filter.StartTime = DateTime.Now.AddHours(-1);
            filter.EndTime = DateTime.Now.AddHours(1);
            Assert.Contains(client.GetLogEntries(filter), e => e.ActionID == DalteRen.SharedConst.ACTION_SETEMPLOYEEPASSWORD);
            // Restricted to node deletions, the query returns nothing because no node deletion is
            // logged on this database.
            filter.ActionIDs = new System.Collections.Generic.List<int> { DalteRen.SharedConst.ACTION_DELETENODE };
            Assert.Empty(client.GetLogEntries(filter));
        }

        [Fact]
        public void UpdateCheckComparesWithThePublishedVersion()
        {
            // App.config's HttpUpdateFolder points at this folder
            string folder = Path.Combine(TestDatabase.Folder, "update");
            Directory.CreateDirectory(folder);
            new XTUpdateManager().SaveStateToXml(Path.Combine(folder, "xtupdatestate.xml"), new XTUpdateState { availableVersion = "4.9.2.193" });
            var client = new CoreClient();
            UpdateResult result = client.GetUpdateState("4.9.2.190");
            Assert.Equal(UpdateState.updateAvailable, result.State);
            Assert.Equal("4.9.2.193", result.AvailableVersion);
            Assert.Equal(UpdateState.actual, client.GetUpdateState("4.9.2.193").State);
            // Without the state file, the check reports connectionProblem.
            File.Delete(Path.Combine(folder, "xtupdatestate.xml"));
            Assert.Equal(UpdateState.connectionProblem, client.GetUpdateState("4.9.2.193").State);
        }
    }

    /// <summary>
    /// Login on a database whose first user has no password yet
    /// </summary>
    public class LoginTests : IClassFixture<CoreFixture>
    {
        public LoginTests(CoreFixture core)
        {
        }

        [Fact]
        public void FirstLoginSetsThePasswordThenOnlyTheRightOneWorks()
        {
            var client = new CoreClient();
            Assert.Contains("admin", client.GetLoginList());
            // The first user has no password at first, so SetPassword sets it.
            Assert.False(client.HasPassword("admin"));
            client.SetPassword("admin", "secret");
            Assert.True(client.HasPassword("admin"));
            // Once a password exists, SetPassword must throw instead of replacing it.
            Assert.Throws<System.Security.SecurityException>(() => client.SetPassword("admin", "other"));
            // A wrong password and an unknown user both give negative results. The right pair
            // gives 1.
            Assert.True(client.Login("admin", "other") < 0);
            Assert.True(client.Login("nobody", "secret") < 0);
            Assert.Equal(1, client.Login("admin", "secret"));
            Assert.True(client.CheckPw("secret"));
            Assert.False(client.CheckPw("other"));
            Assert.True(client.GetGlobalAccess().HasSupervisorAccess);
            client.Logout();
        }
    }
}
