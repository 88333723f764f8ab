/*
 * Books sessions and costs on leaf packages and checks the totals that the leaf nodes report, such
 * as CreditHours, NetCost and FreeNetCost. Daily session lists and undo of deletes are checked as
 * well. Another test shows that a credit lock refuses a booking over budget and that a failed
 * exceeded report is written to the log. Every session is built by the Session helper on the same
 * day, yesterday, for employee 1. A further test follows a cost category through adding, editing
 * and deleting, around a cost that uses it.
 */
using System;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Sessions, daily sessions, costs, cost categories and the exceeded-hours report through PackageClient
    /// and CoreClient
    /// </summary>
    public class SessionCostTests : IClassFixture<CoreFixture>
    {
        private readonly CoreClient _client;
        private readonly IPackageMethods _tree;
        /// <summary>
        /// Yesterday, worked out once for each test instance and shared by all sessions and costs
        /// in that test.
        /// </summary>
        private readonly DateTime _day = DateTime.Today.AddDays(-1);

        public SessionCostTests(CoreFixture core)
        {
            _client = core.Login();
            _tree = _client.GetPackageMethods();
        }

        /// <summary>
        /// Start and end are hours on _day; for example, Session(8, 2, …) runs from 8:00 to 10:00,
        /// with Hours set to 2 to match.
        /// </summary>
        private SessionData Session(int startHour, int hours, string text)
        {
            return new SessionData { Date = _day, StartTime = _day.AddHours(startHour), EndTime = _day.AddHours(startHour + hours), Hours = hours, Description = text, EmployeeID = 1 };
        }

        [Fact]
        public void SessionsAreAddedEditedMovedAndDeleted()
        {
            int project = PackageTreeTests.Add(_tree, -1, "Sessions");
            int a = PackageTreeTests.Add(_tree, project, "A");
            int b = PackageTreeTests.Add(_tree, project, "B");
            // AddSession returns the new session's ID, and the leaf's credit hours rise by the
            // session's 2 hours.
            int id = _tree.AddSession(_tree.GetPackageLists(a).Node, Session(8, 2, "first"));
            Assert.Equal(2, _tree.GetPackageLists(a).Node.CreditHours);

            var session = _tree.GetPackageLists(a).Sessions.Single(s => s.AutoID == id);
            session.Description = "edited";
            // The end time and Hours change together: the session now runs from 8:00 to 11:00,
            // which is 3 hours.
            session.EndTime = _day.AddHours(11);
            session.Hours = 3;
            _tree.EditSession(session);
            // Both forms of GetDailySessions list the edited session for that day.
            Assert.Equal("edited", _client.GetDailySessions(_day).Single(s => s.AutoID == id).Description);
            Assert.Equal(3, _client.GetDailySessions(_day, 1).Single(s => s.AutoID == id).Hours);

            // Moving the session carries its 3 hours from A to B.
            _tree.MoveSession(id, b);
            Assert.Empty(_tree.GetPackageLists(a).Sessions);
            Assert.Equal(3, _tree.GetPackageLists(b).Node.CreditHours);

            // Only the AutoID is set, which is enough to delete the session.
            _tree.DeleteSession(new SessionData { AutoID = id });
            Assert.Empty(_tree.GetPackageLists(b).Sessions);
            _client.UndoLastCommand(SharedConst.ACTION_DELETESESSION);
            Assert.Single(_tree.GetPackageLists(b).Sessions);
        }

        [Fact]
        public void BookingPastACreditLockIsRefusedAndReported()
        {
            int project = PackageTreeTests.Add(_tree, -1, "Locked");
            var lists = _tree.GetPackageLists(project);
            // The project allows 1 debit hour with a credit lock, and employee 1 is responsible
            // for it.
            lists.Node.DebitHours = 1;
            lists.Node.CreditLock = true;
            lists.Node.ResponsibleID = 1;
            _tree.EditPackage(lists.Node, lists);
            int leaf = PackageTreeTests.Add(_tree, project, "Leaf");

            // Two hours on the leaf exceed the project's single hour and are refused; nothing is
            // stored.
            Assert.ThrowsAny<Exception>(() => _tree.AddSession(_tree.GetPackageLists(leaf).Node, Session(13, 2, "too long")));
            Assert.Empty(_tree.GetPackageLists(leaf).Sessions);
            // A one-hour session fits exactly within the debit.
            _tree.AddSession(_tree.GetPackageLists(leaf).Node, Session(13, 1, "fits"));

            // a cost lock on the leaf holds under a parent without one
            var leafLists = _tree.GetPackageLists(leaf);
            leafLists.Node.DebitCost = 50;
            leafLists.Node.CostCreditLock = true;
            leafLists.Node.ResponsibleID = 1;
            _tree.EditPackage(leafLists.Node, leafLists);
            // With no costs booked, the free net cost equals the leaf's whole debit cost of 50.
            Assert.Equal(50, _tree.GetPackageLists(leaf).FreeNetCost);

            // no mail host is configured: the report is not sent, and the failure is logged
            var admin = _client.GetEmployeeMethods().GetEmployee(1);
            // The responsible employee gets a business mail address, so the report has a
            // recipient.
            admin.ContactBusiness = new ContactInfo { MailAdr = "admin@example.org" };
            _client.GetEmployeeMethods().EditEmployee2(admin, null);
            var session = Session(15, 2, "too long");
            session.PackageID = leaf;
            // The report fails and returns false; the log query below finds the error it left.
            Assert.False(_tree.SendExceededReport2(1, session, "please", project));
            var filter = _client.GetFilterOptions();
            // The log filter covers one hour on either side of now and keeps only error entries.
            filter.StartTime = DateTime.Now.AddHours(-1);
            filter.EndTime = DateTime.Now.AddHours(1);
            filter.ActionIDs = new System.Collections.Generic.List<int> { SharedConst.ACTION_ERROR };
            Assert.Contains(_client.GetLogEntries(filter), l => l.LogText.Contains("exceeded report") && l.LogText.Contains("host"));
        }

        [Fact]
        public void CostsAndCostCategoriesAreAddedEditedMovedAndDeleted()
        {
            _client.AddCostCategory(new CostCategoryData { Name = "Travel", Description = "", Memo = "" });
            var travel = _tree.GetCostCategories().Single(c => c.Name == "Travel");
            travel.Description = "trips";
            _client.EditCostCategory(travel);
            Assert.Equal("trips", _tree.GetCostCategories().Single(c => c.AutoID == travel.AutoID).Description);

            int project = PackageTreeTests.Add(_tree, -1, "Costs");
            int a = PackageTreeTests.Add(_tree, project, "A");
            int b = PackageTreeTests.Add(_tree, project, "B");
            // A cost of net 100 on A sets A's NetCost to 100.
            _tree.AddCost(_tree.GetPackageLists(a).Node, new CostData { Date = _day, NetCost = 100, GrossCost = 119, CategoryID = travel.AutoID, Description = "Train", EmployeeID = 1, ResponsibleID = 1 });
            var cost = _tree.GetPackageLists(a).Costs.Single();
            Assert.Equal(100, _tree.GetPackageLists(a).Node.NetCost);

            cost.NetCost = 80;
            _tree.EditCost(cost);
            Assert.Equal(80, _tree.GetPackageLists(a).Costs.Single().NetCost);
            // Moving the edited cost carries its net 80 from A to B.
            _tree.MoveCost(cost.AutoID, b);
            Assert.Empty(_tree.GetPackageLists(a).Costs);
            Assert.Equal(80, _tree.GetPackageLists(b).Node.NetCost);

            // The category cannot be deleted while a cost still uses it; after the cost is
            // deleted, the category can be.
            Assert.ThrowsAny<Exception>(() => _client.DeleteCostCategory(travel));
            _tree.DeleteCost(_tree.GetPackageLists(b).Costs.Single());
            Assert.Empty(_tree.GetPackageLists(b).Costs);
            _client.DeleteCostCategory(travel);
            Assert.DoesNotContain(_tree.GetCostCategories(), c => c.AutoID == travel.AutoID);
        }
    }
}
