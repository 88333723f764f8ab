using System;
using XTBackend2.Classes;
using Xunit;
using XTRoot = XTBackend2.Classes.XT;

namespace XT.Tests
{
    /// <summary>
    /// The COM backend as a client starts it: XT.Init with the address of the server stand-in (hosted in-process over
    /// a fresh database and attachments file database) and Logon; the view models' state is started afresh first
    /// </summary>
    public class ComBackendFixture : WcfFixture, IDisposable
    {
        public static readonly string Address = WcfShared.WcfShared.Setting("HostHttpAddress");

        public XTRoot Xt { get; } = new XTRoot();

        public ComBackendFixture()
        {
            AttachmentsDB.AttachmentsDatabase.Init(TestDatabase.EntityString("AttachmentsContext", TestDatabase.Create("files", "AttachmentsDB/sql/XTFiles.sql")));
            // the reset of the view models logs in through the connector XT.Init selects, setting the first password
            WcfShared.WcfShared.Settings["BackendConnector"] = "WCF";
            ViewModelFixture.Start();
            Ok(Xt.Init(Address));
            Ok(Xt.Logon("admin", "secret"));
        }

        /// <summary>
        /// Creates a node as a client does: CreateNode, then AddProject (parentID -1) or AddChild
        /// </summary>
        public int Add(int parentID, string caption)
        {
            Node node = Xt.CreateNode(caption);
            Ok(parentID == -1 ? new XTRoot().Nodes.AddProject(node) : Xt.GetNodeForID(parentID).AddChild(node));
            return node.AutoID;
        }

        /// <summary>
        /// Asserts a COM call's success, showing its error text otherwise
        /// </summary>
        public static void Ok(ErrInfo result) => Assert.True(result.ErrNo == 0, result.ErrDescr + " " + result.InternalErrDescr);

        public void Dispose()
        {
            Xt.Logoff();
            // the run-time settings of XT.Init would select the WCF connector for the test classes that follow
            WcfShared.WcfShared.Settings.Clear();
        }
    }
}
