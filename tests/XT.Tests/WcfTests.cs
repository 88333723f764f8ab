/*
 * Exercises the server's WCF services end to end. WcfFixture opens the service hosts in this
 * process only once, and its Login helper sets the admin password if none exists and then logs in.
 * WcfTests creates a package, edits it and reads it back through both IXT client families, and
 * also adds an employee as a package member. WcfPluginTests logs in a WFCClient for each test and
 * passes its session handle to each plug-in client before calling it. Each test reads the saved
 * value back through a client to check that the server stored it.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DalteRen;
using DalteRen.DataContracts;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The server stand-in's services, hosted in this process at App.config's HostHttpAddress, over a fresh database
    /// behind the licence check
    /// </summary>
    public class WcfFixture : CoreFixture
    {
        /// <summary>
        /// The field is static, so the hosts opened by the first fixture instance are reused by
        /// every later instance, in any test class.
        /// </summary>
        private static List<ServiceHost> _hosts;

        public WcfFixture()
        {
            if (_hosts == null)
            {
                _hosts = XTServer.Program.Open();
            }
        }

        /// <summary>
        /// Logs in through a WCF client, setting the first password as the login window does
        /// </summary>
        public static T Login<T>(T client) where T : IXT
        {
            // The password is set only when the account has none, so a second login uses the
            // existing password instead of replacing it.
            if (!client.HasPassword("admin"))
            {
                client.SetPassword("admin", "secret");
            }
            // A login that returns zero or a negative value fails the test here, before the client
            // is returned.
            Assert.True(client.Login("admin", "secret") > 0);
            return client;
        }
    }

    /// <summary>
    /// Login and a package edit through each IXT client family (XTWCFConnector and WCFConnector2)
    /// </summary>
    public class WcfTests : IClassFixture<WcfFixture>
    {
        private static void EditPackageThrough(IXT client)
        {
            IPackageMethods tree = client.GetPackageMethods();
            // The caption includes the client's type name, so the packages created by the two
            // connector tests can be told apart.
            int project = PackageTreeTests.Add(tree, -1, "Remote " + client.GetType().Name);
            var lists = tree.GetPackageLists(project);
            lists.Node.Description = "edited remotely";
            lists.Employees = lists.Employees.ToList();
            lists.Groups = lists.Groups.ToList();
            tree.EditPackage(lists.Node, lists);
            // The package lists are fetched again from the server, so the check covers the stored
            // description and not the local object that was edited.
            Assert.Equal("edited remotely", tree.GetPackageLists(project).Node.Description);
            Assert.Contains(tree.GetProjects(true), p => p.AutoID == project);
            Assert.Contains("admin", client.GetLoginList());
        }

        [Fact]
        public void LoginAndPackageEditThroughTheWcfConnector()
        {
            EditPackageThrough(WcfFixture.Login(new XTWCFConnector.WFCClient()));
        }

        [Fact]
        public void LoginAndPackageEditThroughTheStandardWcfConnector()
        {
            EditPackageThrough(WcfFixture.Login(new WCFConnector2.XTServiceClient()));
        }

        [Fact]
        public void PersonInChargeIsAddedThroughTheStandardWcfConnector()
        {
            IXT client = WcfFixture.Login(new WCFConnector2.XTServiceClient());
            IPackageMethods tree = client.GetPackageMethods();
            int project = PackageTreeTests.Add(tree, -1, "In charge");
            // AddEmployee2 returns the new employee's id. The contact objects are empty and the
            // wage list has no entries.
            int employee = client.GetEmployeeMethods().AddEmployee2(new EmployeeData { Login = "charge", SurName = "C", FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo(), HoursPerDay = 8 }, new List<WageData>());
            var lists = tree.GetPackageLists(project);
            // The employee record is fetched from the server and added to the package's Employees.
            // EditPackage then stores the membership, and the test checks it by AutoID.
            lists.Employees.Add(client.GetEmployeeMethods().GetEmployee(employee));
            tree.EditPackage(lists.Node, lists);
            Assert.Contains(tree.GetPackageLists(project).Employees, e => e.AutoID == employee);
        }
    }

    /// <summary>
    /// One use of each plug-in through its WCF client, on the session handle of a logged-in WFCClient
    /// </summary>
    public class WcfPluginTests : IClassFixture<WcfFixture>
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this initializer logs in
        /// again for every test.
        /// </summary>
        private readonly XTWCFConnector.WFCClient _client = WcfFixture.Login(new XTWCFConnector.WFCClient());

        /// <summary>
        /// Adds a package node under -1 through the logged-in client and returns the new node's id.
        /// </summary>
        private int Node(string caption)
        {
            return PackageTreeTests.Add(_client.GetPackageMethods(), -1, caption);
        }

        [Fact]
        public void AccountingFilterIsSavedAndReadOverWcf()
        {
            // The current user settings are saved back unchanged before the plug-in is used, in
            // the same way as in ExportProfileIsAddedOverWcf.
            _client.SaveUserSettings(_client.GetUserSettings());
            var accounting = new AccountingWcfConnector.AccountingWcfClient();
            // The accounting client is tied to the WFCClient's session through its handle.
            // Accounting and export use SetHandle, while the other plug-in clients use
            // SetSessionData.
            accounting.SetHandle(_client.GetHandle());
            var filter = accounting.GetFilter();
            filter.NodeIds = new[] { Node("Billing") };
            accounting.SaveFilter(filter);
            // The node-id arrays are compared element by element, so the filter read back must
            // hold the same ids in the same order.
            Assert.Equal(filter.NodeIds, accounting.GetFilter().NodeIds);
        }

        [Fact]
        public void AttachmentTypeIsCreatedOverWcf()
        {
            var attachments = new AttachmentsWcfConnector.AttachmentsWcfClient();
            attachments.SetSessionData(_client.GetHandle());
            int id = attachments.AddAttachmentType(new AttachmentsInterface.DataContracts.AttachmentTypeData { Title = "Invoice", Description = "", Memo = "", Suffixes = "pdf" });
            Assert.Contains(attachments.GetAttachmentTypes(), t => t.AutoID == id && t.Title == "Invoice");
        }

        [Fact]
        public void UserFieldsAreSavedOverWcf()
        {
            // the user-fields client of ZalreTro, the one class there that implements FieldMethods
            var type = System.Reflection.Assembly.Load("ZalreTro").GetTypes().Single(t => typeof(BelriLio.FieldMethods).IsAssignableFrom(t));
            // The type found above must have a public parameterless constructor, or CreateInstance
            // throws.
            var fields = (BelriLio.FieldMethods)System.Activator.CreateInstance(type);
            fields.SetSessionData(_client.GetHandle());
            int node = Node("Fields remote");
            _client.GetPackageMethods().GetPackageLists(node);
            var data = fields.GetNodeFields(node);
            data.ArticleNr = "R-1";
            fields.SaveNodeFields(node, data);
            Assert.Equal("R-1", fields.GetNodeFields(node).ArticleNr);
        }

        [Fact]
        public void ExportProfileIsAddedOverWcf()
        {
            _client.SaveUserSettings(_client.GetUserSettings());
            var export = new NodeExportWcfConnector.NodeExportSClient();
            export.SetHandle(_client.GetHandle());
            export.AddExportFilter(new NodeExportInterface.DataContracts.ExportFilter
            {
                SettingsName = "Remote", NodeId = -1, Active = true, EmployeeIDs = new List<int>(), GroupIDs = new List<int>(),
                SessionsFrom = System.DateTime.Today.AddDays(-7), SessionsUntil = System.DateTime.Today, XSLFilePath = "nodes.xsl"
            });
            // The new profile is found by its SettingsName, because AddExportFilter returns no id.
            Assert.Contains(export.GetExportFilters(), f => f.SettingsName == "Remote");
        }

        [Fact]
        public void WorkCalendarMonthIsReadAndEditedOverBothClients()
        {
            int emp = _client.GetEmployeeMethods().AddEmployee2(new EmployeeData { Login = "remote", SurName = "R", FirstName = "F", ContactBusiness = new ContactInfo(), ContactPrivate = new ContactInfo(), HoursPerDay = 8 }, new List<WageData>());
            var day = new System.DateTime(2021, 3, 1);
            // Two separate connector classes are used through the same IWorkCalendar interface,
            // and both are bound to one session.
            WorkCalendarInterface.IWorkCalendar first = new WorkCalendarWcfConnector.WorkCalendarWcfClient(), second = new WorkCalendarWcfConnector2.WorkCalendarWcfClient();
            first.SetSessionData(_client.GetHandle());
            second.SetSessionData(_client.GetHandle());
            // Single fails unless the month list holds exactly one entry for 1 March.
            var monday = first.GetMonthHours(emp, 2021, 3).Single(d => d.Date == day);
            monday.Remark = "remote";
            first.SaveDay(monday);
            // The second client reads what the first client saved. This shows that both clients
            // reach the same stored calendar.
            Assert.Equal("remote", second.GetMonthHours(emp, 2021, 3).Single(d => d.Date == day).Remark);
        }
    }
}
