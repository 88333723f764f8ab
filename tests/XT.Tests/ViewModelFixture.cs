using System.Collections;
using System.Linq;
using System.Reflection;
using AttachmentsViewModel;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using WorkCalendarCore;
using WorkCalendarViewModel;
using XTViewModel;
using XTViewModel.VMCommand;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// A fresh database, and the view models' backend (BackendConnector=Core), tree, lists and undo stack started
    /// afresh: they are per process, so each test class gets its own. Logged in through the backend as the desktop does.
    /// </summary>
    public class ViewModelFixture : CoreFixture
    {
        public ViewModelFixture()
        {
            Start();
        }

        public static void Start()
        {
            SetStatic(typeof(CurrentServer), "_defaultInstance", new CurrentServer());
            SetStatic(typeof(LocalContext), "_defaultInstance", new LocalContext(0));
            SetStatic(typeof(RootNode), "_defaultInstance", new RootNode());
            ClearUndoStack();
            SetStatic(typeof(AttachmentsCurrentServer), "_server", null);
            VMAttTools._defaultInstance = new VMAttTools();
            SetStatic(typeof(WorkCalCurrentServer), "_defaultInstance", null);
            SetStatic(typeof(WorkCalendarApp), "staticInitDone", false);

            IXT server = CurrentServer.Instance().Server;
            if (!server.HasPassword("admin"))
            {
                server.SetPassword("admin", "secret");
            }
            VMTools.Default.UserID = server.Login("admin", "secret");
            Assert.True(VMTools.Default.UserID > 0);
        }

        public static PackageLists NewLists()
        {
            return PackageTreeTests.NewLists();
        }

        /// <summary>
        /// Creates a package as the node editor does: a new node below parent (null: a project), run as command
        /// </summary>
        public static UINode Create(UINode parent, string caption)
        {
            var node = new UINode(new PackageData { AutoID = -1, Caption = caption, Actual = true }, NewLists(), 0) { Parent = parent };
            UIApplication.ExecuteCommand(new PackageCreateCommandUI(node));
            return (parent == null ? RootNode.GetInstance().Childs : parent.Childs).Single(n => n.Package.AutoID == node.Package.AutoID);
        }

        public static void ClearUndoStack()
        {
            ((IList)typeof(UIApplication).GetField("_commandStack", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        public static short Undo()
        {
            return UIApplication.UndoLastCommand().Result;
        }
    }

    /// <summary>
    /// The view-model fixture with a fresh attachments file database
    /// </summary>
    public class ViewModelAttachmentsFixture : AttachmentsFixture
    {
        public ViewModelAttachmentsFixture()
        {
            ViewModelFixture.Start();
        }
    }
}
