/*
 * Runs deductions through AccountingCoreClient against the fixture's backend and reads the nodes
 * back to check their prepared and billed hours. The constructor logs in, binds the accounting
 * client to that session's application and stores the login user's settings, so that reading and
 * saving the filter has stored settings to work on. Every deduction goes through Deduct, which
 * previews the amounts and then submits them. All tests in the class share one fixture database,
 * so each test creates its own projects and packages.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AccountingCoreConnector;
using AccountingInterface.DataContracts;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// Deduct and its filter, lock and undo, through AccountingCoreClient as the accounting window calls it
    /// </summary>
    public class AccountingTests : IClassFixture<CoreFixture>
    {
        /// <summary>
        /// Kept so that a test can log in as a different user on the same database.
        /// </summary>
        private readonly CoreFixture _core;
        private readonly CoreClient _client;
        private readonly IPackageMethods _tree;
        /// <summary>
        /// Has no session until the constructor calls SetApplication, so it must not be used before
        /// that call.
        /// </summary>
        private readonly AccountingCoreClient _acc = new AccountingCoreClient();

        public AccountingTests(CoreFixture core)
        {
            _core = core;
            _client = core.Login();
            _tree = _client.GetPackageMethods();
            _acc.SetApplication(_client.GetApplication());
            // the user's settings are stored, as after any session of the desktop
            _client.SaveUserSettings(_client.GetUserSettings());
        }

        /// <summary>
        /// Creates a new top-level project (parent -1) with one actual Offered package under it,
        /// and returns the package's ID rather than the project's. For example,
        /// AddOffered("Deduct", 10) returns a leaf with 10 offered hours.
        /// </summary>
        private int AddOffered(string caption, decimal offered)
        {
            int project = PackageTreeTests.Add(_tree, -1, caption);
            return _tree.AddPackage(project, new PackageData { Caption = "Offer", Actual = true, Billtype = BillType.Offered, OfferedHours = offered }, PackageTreeTests.NewLists());
        }

        /// <summary>
        /// The window's preview fills the amounts, then OK deducts them
        /// </summary>
        private XDocument Deduct(AccountingFilter filter)
        {
            // The filter passed in is changed here. Each call copies the amounts from a new
            // preview into both the total and the amount fields, so any amounts from an earlier
            // step are overwritten.
            var amounts = _acc.GetDeductables(filter);
            filter.TotalHours = filter.HoursAmount = amounts.HoursDeductable;
            filter.TotalCosts = filter.CostsAmount = amounts.CostsDeductable;
            // The result's ExportData bytes are parsed as XML. The tests read the TotalHours
            // element and the DeductUnit elements from it.
            return XDocument.Load(new MemoryStream(_acc.DeductNode(filter).ExportData));
        }

        private PackageData Node(int id)
        {
            // Reads the node from the tree on each call, so the assertions see the values stored
            // after every deduction.
            return _tree.GetPackageLists(id).Node;
        }

        [Fact]
        public void DeductionIsPreparedBilledAndReversedWithItsXmlAndUndo()
        {
            int leaf = AddOffered("Deduct", 10);
            // Step1 with PerformDeduction false only produces the XML; no node is changed.
            var filter = new AccountingFilter { NodeIds = new[] { leaf }, Step1 = true, PerformDeduction = false };

            var dryRun = Deduct(filter);
            // Only the integer part is compared, so the result does not depend on the decimal
            // separator or on trailing digits. The 10 offered hours appear as "10" before any '.'
            // or ','.
            Assert.Equal("10", dryRun.Root.Element("TotalHours").Value.Split('.', ',')[0]);
            // Package units are identified as "PK" followed by the package ID. Project units use
            // "PR", as in ParentUnitSumsAllSelectedChildren.
            Assert.Contains(dryRun.Root.Elements("DeductUnit"), u => u.Element("Node").Attribute("ID").Value == "PK" + leaf);
            Assert.Equal(0, Node(leaf).PreparedHours);

            // The same filter with PerformDeduction set now books the 10 hours as prepared.
            filter.PerformDeduction = true;
            Deduct(filter);
            Assert.Equal(10, Node(leaf).PreparedHours);

            // Step2 moves the prepared hours to billed: prepared becomes 0 and billed becomes 10.
            filter.Step1 = false;
            filter.Step2 = true;
            Deduct(filter);
            Assert.Equal(new[] { 0m, 10m }, new[] { Node(leaf).PreparedHours, Node(leaf).BilledHours });
            Assert.Equal(AccountingInterface.Strings.Strings.Header_Deduct, _client.GetLastCommandHeader());

            // Undoing restores the state before Step2: 10 prepared and 0 billed.
            _client.UndoLastCommand(SharedConst.ACTION_DEDUCT);
            Assert.Equal(new[] { 10m, 0m }, new[] { Node(leaf).PreparedHours, Node(leaf).BilledHours });

            // Step1 with Reverse takes the prepared hours back to 0.
            filter.Step1 = filter.Reverse = true;
            filter.Step2 = false;
            Deduct(filter);
            Assert.Equal(0, Node(leaf).PreparedHours);
        }

        [Fact]
        public void ReversePreviewSkipsNodesOutsideTheFilter()
        {
            // The leaf gets 10 prepared hours but is never set to full progress.
            int leaf = AddOffered("Unfinished", 10);
            Deduct(new AccountingFilter { NodeIds = new[] { leaf }, Step1 = true, PerformDeduction = true });
            Assert.Equal(10, Node(leaf).PreparedHours);
            // With OnlyFullProgressNodes set, the leaf is filtered out, so the reverse preview
            // finds 0 hours even though 10 are prepared.
            var amounts = _acc.GetDeductables(new AccountingFilter { NodeIds = new[] { leaf }, Step1 = true, Reverse = true, OnlyFullProgressNodes = true });
            Assert.Equal(0, amounts.HoursDeductable);
        }

        [Fact]
        public void ParentUnitSumsAllSelectedChildren()
        {
            int project = PackageTreeTests.Add(_tree, -1, "Siblings");
            // Two sibling packages with 3 and 4 offered hours are added under the same project.
            int a = _tree.AddPackage(project, new PackageData { Caption = "A", Actual = true, Billtype = BillType.Offered, OfferedHours = 3 }, PackageTreeTests.NewLists());
            int b = _tree.AddPackage(project, new PackageData { Caption = "B", Actual = true, Billtype = BillType.Offered, OfferedHours = 4 }, PackageTreeTests.NewLists());
            var xml = Deduct(new AccountingFilter { NodeIds = new[] { a, b }, Step1 = true, PerformDeduction = false });
            // Single also checks that the export contains exactly one unit for the project.
            var parent = xml.Root.Elements("DeductUnit").Single(u => u.Element("Node").Attribute("ID").Value == "PR" + project);
            // The parent unit sums its selected children: 3 + 4 = 7. Only the integer part is
            // compared.
            Assert.Equal("7", parent.Element("AffectedHours").Value.Split('.', ',')[0]);
        }

        [Fact]
        public void FilterIsSavedAndRestored()
        {
            int leaf = AddOffered("Filter", 5);
            // Starts from the stored filter and changes it, as the window does.
            var filter = _acc.GetFilter();
            filter.NodeIds = new[] { leaf };
            filter.Step2 = filter.Reverse = filter.UseEntriesEndDate = filter.ActionSetToFullProgress = true;
            filter.EntriesEndDate = new System.DateTime(2024, 5, 31);
            _acc.SaveFilter(filter);

            var read = _acc.GetFilter();
            Assert.Equal(new[] { leaf }, read.NodeIds);
            // Step1 is expected to be false after the round trip.
            Assert.True(read.Step2 && read.Reverse && read.ActionSetToFullProgress && !read.Step1);
            Assert.Equal(filter.EntriesEndDate, read.EntriesEndDate);
        }

        [Fact]
        public void FilterOfAUserWithoutStoredSettingsIsSaved()
        {
            // This new user has no stored settings, because the constructor saved only the login
            // user's settings.
            StaffTests.AddEmployee(_client.GetEmployeeMethods(), "newcomer");
            // A separate accounting client, bound to the newcomer's own session.
            var acc = new AccountingCoreClient();
            acc.SetApplication(_core.Login("newcomer").GetApplication());
            var filter = acc.GetFilter();
            // Uses an empty array rather than null.
            filter.NodeIds = new int[0];
            filter.Step2 = true;
            acc.SaveFilter(filter);
            // The first save must create the settings, so that Step2 reads back as true.
            Assert.True(acc.GetFilter().Step2);
        }

        [Fact]
        public void DeductLockIsHeldAndReleased()
        {
            // Releases the lock first so the test starts with no holder, whatever earlier tests
            // did.
            _acc.ReleaseDeductLock();
            Assert.Equal(0, _acc.CheckDeductLock());
            _acc.SetDeductLock();
            // While the lock is held, CheckDeductLock returns the holder's AutoID. When the lock
            // is free it returns 0.
            Assert.Equal(((XTCore.XTApplication)_client.GetApplication()).LoginUser.AutoID, _acc.CheckDeductLock());
            _acc.ReleaseDeductLock();
            Assert.Equal(0, _acc.CheckDeductLock());
        }
    }
}
