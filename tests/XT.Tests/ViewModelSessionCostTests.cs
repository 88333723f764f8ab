/*
 * Runs session, cost and cost-category commands through UIApplication.ExecuteCommand on nodes made
 * with ViewModelFixture.Create and checks the node lists, the package totals and the lists in
 * VMTools.Default. Each test builds a project with two child nodes, A and B, so a move can be
 * checked on both sides. Undo of each delete is checked by the action number it returns and by the
 * item coming back.
 */
using System;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;
using XTViewModel.VMCommand;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// View models: sessions, costs and cost categories as the session list, cost list and cost category
    /// windows run them
    /// </summary>
    public class ViewModelSessionCostTests : IClassFixture<ViewModelFixture>
    {
        /// <summary>
        /// Yesterday at midnight; session start and end times are hours added to it, and
        /// LastSessionDate must equal it.
        /// </summary>
        private readonly DateTime _day = DateTime.Today.AddDays(-1);

        public ViewModelSessionCostTests(ViewModelFixture core)
        {
        }

        [Fact]
        public void SessionsAreAddedEditedMovedAndDeleted()
        {
            UINode project = ViewModelFixture.Create(null, "Sessions");
            UINode a = ViewModelFixture.Create(project, "A");
            UINode b = ViewModelFixture.Create(project, "B");

            var session = new UISession(new SessionData { Date = _day, StartTime = _day.AddHours(8), EndTime = _day.AddHours(10), Hours = 2, Description = "first", EmployeeID = VMTools.Default.UserID }, a);
            // Set as the pending unstored session so the check after the add shows that the
            // command clears it.
            VMTools.Default.UnstoredSession = session;
            UIApplication.ExecuteCommand(new SessionAddCommandUI(a.Package, session));
            a.Refresh();
            Assert.Null(VMTools.Default.UnstoredSession);
            Assert.Equal(_day, VMTools.Default.LastSessionDate);
            UISession stored = a.Sessions.Single();
            Assert.Equal(session.Session.AutoID, stored.Session.AutoID);
            // The package's CreditHours take the session's 2 hours.
            Assert.Equal(2, a.Package.CreditHours);

            stored.Session.Description = "edited";
            UIApplication.ExecuteCommand(new SessionEditCommandUI(stored));
            a.Refresh(false, true);
            Assert.Equal("edited", a.Sessions.Single().Description);

            // The whole session list of A is passed, moving every session of it to B.
            UIApplication.ExecuteCommand(new SessionMoveCommandUI(a.Sessions, b));
            a.Refresh();
            Assert.Empty(a.Sessions);
            Assert.Equal(2, b.Sessions.Single().Hours);

            UIApplication.ExecuteCommand(new SessionDeleteCommandUI(b.Sessions.Single()));
            Assert.Empty(b.Sessions);
            Assert.Equal(SharedConst.ACTION_DELETESESSION, ViewModelFixture.Undo());
            Assert.Single(b.Sessions);
        }

        [Fact]
        public void CostsAndCostCategoriesAreAddedEditedMovedAndDeleted()
        {
            // OffsetEdit takes the offset as a whole number; 19 is stored as Offset 0.19, as
            // checked on the category read back from the list.
            var travel = new UICostCategory(new CostCategoryData { Name = "Travel", Description = "", Memo = "" }) { OffsetEdit = 19 };
            UIApplication.ExecuteCommand(new CostCategoryAddCommandUI(travel));
            // Wrapped afresh from the list so the edit works on the stored category with its
            // AutoID.
            var category = new UICostCategory(VMTools.Default.CostCategories.Single(c => c.Name == "Travel"));
            Assert.Equal(0.19m, category.CostCategory.Offset);
            category.CostCategory.Description = "trips";
            UIApplication.ExecuteCommand(new CostCategoryEditCommandUI(category));
            VMTools.Default.RefreshLists();
            Assert.Equal("trips", VMTools.Default.CostCategories.Single(c => c.Name == "Travel").Description);

            UINode project = ViewModelFixture.Create(null, "Costs");
            UINode a = ViewModelFixture.Create(project, "A");
            UINode b = ViewModelFixture.Create(project, "B");
            var cost = new UICost(new CostData { Date = _day, Description = "Train", EmployeeID = 1, ResponsibleID = 1 }, a);
            cost.CategoryID = category.CostCategory.AutoID;
            cost.NetCost = 100;
            // With the 0.19 offset: 100 + 100 × 0.19 = 119.
            Assert.Equal(119, cost.GrossCost);
            UIApplication.ExecuteCommand(new CostAddCommandUI(cost));
            Assert.Equal(100, a.Package.NetCost);

            UICost stored = a.Costs.Single();
            stored.NetCost = 80;
            UIApplication.ExecuteCommand(new CostEditCommandUI(stored));
            Assert.Equal(80, a.Costs.Single().Cost.NetCost);

            UIApplication.ExecuteCommand(new CostMoveCommandUI(a.Costs, b));
            Assert.Empty(a.Costs);
            // A's costs are empty at once after the move and still empty after reloading.
            a.Refresh();
            Assert.Empty(a.Costs);
            Assert.Equal(80, b.Package.NetCost);

            UIApplication.ExecuteCommand(new CostDeleteCommandUI(b.Costs.Single()));
            Assert.Empty(b.Costs);
            Assert.Equal(SharedConst.ACTION_DELETECOST, ViewModelFixture.Undo());
            Assert.Single(b.Costs);

            // The cost restored by the undo is deleted again before the category, which is then
            // deleted and brought back by undo.
            UIApplication.ExecuteCommand(new CostDeleteCommandUI(b.Costs.Single()));
            UIApplication.ExecuteCommand(new CostCategoryDeleteCommandUI(category));
            Assert.DoesNotContain(VMTools.Default.CostCategories, c => c.Name == "Travel");
            Assert.Equal(SharedConst.ACTION_DELETECOSTCATEGORY, ViewModelFixture.Undo());
            Assert.Contains(VMTools.Default.CostCategories, c => c.Name == "Travel");
        }
    }
}
