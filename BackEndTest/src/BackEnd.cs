/*
 * Before each test, connects to a backend over net.tcp and logs on, failing on any nonzero error
 * number; the test then edits one employee's remark and posts it.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using XTBackend2.Classes;

namespace BackEndTest
{
    [TestClass]
    public class BackEnd
    {
        private XT _xt;
        
        [TestInitialize()]
        public void InitTest()
        {
            _xt = new XT();

            var r = _xt.InitExt("net.tcp://localhost:4711/");
            // A failure here stops the test method from running, so it never reaches a backend
            // that is not connected.
            if (r.ErrNo != 0)
            {
                Assert.Fail("InitExt failed: {0}", r.ErrDescr);
            }

            r = _xt.Logon("VbaKalkulation", "PASSWORD_PLACEHOLDER");
            if (r.ErrNo != 0)
            {
                Assert.Fail("Logon failed: {0}", r.ErrDescr);
            }
        }

        [TestMethod]
        public void BackEndTest()
        {
            var employee = _xt.Employees["TestUser1"];

            employee.Edit();
            employee.Remark = "Test remark";
            employee.Post();
        }
    }
}
