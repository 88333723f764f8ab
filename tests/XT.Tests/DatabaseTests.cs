/*
 * Checks that XTDatabase.Init upgrades a freshly created database and that a second Init on the
 * upgraded database changes nothing. The version is read straight from the active CONFIG row.
 */
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The shipped schema and XTDatabase.Init's upgrade 38 -> 45
    /// </summary>
    public class DatabaseTests
    {
        private static int Version(string providerString)
        {
            using (var con = new FbConnection(providerString))
            {
                con.Open();
                // Reads DBVERSION through the Firebird provider directly, so the check does not
                // depend on the entity mapping that Init uses.
                return (int)new FbCommand("SELECT DBVERSION FROM CONFIG WHERE AKTIV = 'Y'", con).ExecuteScalar();
            }
        }

        [Fact]
        public void InitUpgradesAFreshDatabaseAndLeavesTheUpgradedOneAlone()
        {
            string db = TestDatabase.Create("upgrade", "XTModel/sql/XTModel.sql");
            Assert.Equal(38, Version(db));
            XTDatabase.XTDatabase.Init(TestDatabase.EntityString("XTModel", db));
            Assert.Equal(45, Version(db));
            XTDatabase.XTDatabase.Init(TestDatabase.EntityString("XTModel", db));
            Assert.Equal(45, Version(db));
        }
    }
}
