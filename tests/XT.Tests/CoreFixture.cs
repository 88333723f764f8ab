using System.Reflection;
using XTCore;
using XTCore.Access;
using XTCore.Costs;
using XTCore.Employees;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// A fresh database, initialised and upgraded as XTApplication.BasicInit does it. The licence load of BasicInit
    /// stays in force: the tests begin behind it by marking the init as done.
    /// </summary>
    public class CoreFixture
    {
        public string Db { get; }

        public CoreFixture()
        {
            Db = TestDatabase.Create(GetType().Name, "XTModel/sql/XTModel.sql");
            XTDatabase.XTDatabase.ProviderConnStr = Db;
            XTDatabase.XTDatabase.Init(TestDatabase.EntityString("XTModel", Db));
            SetStatic(typeof(XTApplication), "_initDone", true);
            // the core keeps static caches of the database it last read
            SetStatic(typeof(Employee), "employeesCache", null);
            SetStatic(typeof(Group), "groupsCache", null);
            SetStatic(typeof(CostCategory), "categoriesCache", null);
            SetStatic(typeof(Customer), "_customerCache", null);
            SetStatic(typeof(AccessCache), "_instance", System.Activator.CreateInstance(typeof(AccessCache), true));
        }

        public static void SetStatic(System.Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>
        /// A backend as the clients create it, logged in; the first login sets the password
        /// </summary>
        public CoreClient Login(string login = "admin", string password = "secret")
        {
            var client = new CoreClient();
            if (!client.HasPassword(login))
            {
                client.SetPassword(login, password);
            }
            Assert.True(client.Login(login, password) > 0);
            return client;
        }
    }
}
