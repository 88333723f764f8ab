/*
 * Marks a package as finished, or clears that state according to the finish flag, and only allows
 * this for local admins. The constructor loads the package at creation time. Execute checks
 * access, then saves SetBilled(false) in its own context, then checks CanFinish only when
 * finishing. It then applies SetFinish in a second, fresh context. The two saves are separate, so
 * the billed change stays saved even if the finish step later throws. Undo is unsupported and
 * throws.
 */
using System;
using XTDatabase;
using System.Data.Entity;
using XTModel;
using XTCore.Employees;
using CommonStrings;
using XTCore.ConClasses;
using DalteRen;
using System.Security;

namespace XTCore.Commands
{
    public class PackageFinishCommand : ICommand
    {
        XTApplication _app;
        UserPackage _node;
        /// <summary>
        /// Passed straight to SetFinish. CanFinish is only consulted when this is true.
        /// </summary>
        bool _finish;

        public PackageFinishCommand(XTApplication app, int nodeID, bool finish)
        {
            _app = app;
            _finish = finish;
            _node=app.GetUserPackage(nodeID);
        }

        public static PackageFinishCommand Create(XTApplication app, int nodeID, bool finish)
        {
            return new PackageFinishCommand(app,nodeID, finish);
        }


        public void Execute()
        {
            // Checked before any database work, so a non-admin changes nothing.
            if (!_node.AccDescriptor.HasLocalAdminAccess())
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            

            Entities ctx = XTDatabase.XTDatabase.GetContext();
            try
            {
                _node.SetBilled(ctx, false);
                ctx.SaveChanges();
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_FINISHNODE, "Exception setting billed in finishing node: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");
                throw;
            }

            var nodeController=new ConNode(_node);
            // Runs after the billed state was saved. When _finish is false, this check never
            // blocks the call.
            if (!nodeController.CanFinish() && _finish)
            {
                throw new ApplicationException(Strings.Error_PackageUnfinishable);
            }

            // A new context for the finish step, separate from the one used for the billed save.
            ctx = XTDatabase.XTDatabase.GetContext();
            try
            {
                _node.SetFinish(_finish,ctx, true);
                ctx.SaveChanges();
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_FINISHNODE, "Exception finishing node: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");
                throw;
            }

        }

        public void Undo()
        {
            // Callers receive NotSupportedException, so this command cannot be reversed through
            // the undo path.
            throw new NotSupportedException();
        }

        public string Header
        {
            get { return Strings.Header_FinishNode; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_FINISHNODE;
        }
    }

}
