/*
 * Sets the progress value of a leaf package and recomputes its parent's progress, keeping the
 * previous value so Undo can write it back. Both directions save through a context from GetContext
 * and log the package's data before and after. Any exception is logged and then rethrown.
 */
using System;

using DalteRen.DataContracts;
using XTDatabase;
using DalteRen;


namespace XTCore.Commands
{
    public class PackageSetProgressCommand : ICommand
    {
        protected int _nodeID;
        protected int _progress;
        protected XTApplication _app;
        /// <summary>
        /// Filled only by Execute and written back by Undo, so on an instance that never executed
        /// it still holds 0.
        /// </summary>
        protected int _oldProgress;

        public static PackageSetProgressCommand Create(XTApplication app, int nodeID, int progress)
        {
            return new PackageSetProgressCommand(app, nodeID, progress);
        }

        public PackageSetProgressCommand(XTApplication app, int nodeID, int progress)
        {
            this._app = app;
            this._nodeID = nodeID;
            this._progress = progress;
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_SetNodeProgress; }  
        }

        public void Execute()
        {

            UserPackage pkg = _app.GetUserPackage(_nodeID, null);
            string oldData = InterfaceTools.LogThis(pkg, typeof(PackageData));

            // The access and leaf checks come before the try block, so a refusal throws without
            // writing a log entry. Only a package without children can take progress directly.
            if (!pkg.AccDescriptor.HasAddSessionAccess(null))
            {
                throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
            }

            if (pkg.HasChildren)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_NodeNotLeaf);
            }

            try
            {
                XTModel.Entities ent = XTDatabase.XTDatabase.GetContext();

                _oldProgress = pkg.Progress;

                pkg.Progress = (short)_progress;
                pkg.SaveChanges(ent, false, false);
                // The parent's progress is recalculated after the leaf is saved, and both are
                // stored by the following SaveChanges; a package without a parent skips the
                // recalculation.
                pkg.Parent?.CalculateProgress(ent);
                ent.SaveChanges();
                string data = InterfaceTools.LogThis(pkg, typeof(PackageData));
                _app.GetLog().AddLog(SharedConst.ACTION_SETNODEPROGRESS, null,
                                 Constants.DATATYPE_PACKAGE, pkg.AutoID, oldData,
                                 data);
            }
            catch (Exception exc)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_SETNODEPROGRESS,
                                     "Exception saving node progress: " + exc.ToString(),
                                     Constants.DATATYPE_PACKAGE, _nodeID);
                throw;
            }
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_SETNODEPROGRESS;
        }

        public void Undo()
        {
            // Repeats Execute's save and parent recalculation with _oldProgress, without the
            // access and leaf checks.
            UserPackage pkg = _app.GetUserPackage(_nodeID, null);
            string oldData = InterfaceTools.LogThis(pkg, typeof(PackageData));

            try
            {
                XTModel.Entities ent = XTDatabase.XTDatabase.GetContext();

                pkg.Progress = (short)_oldProgress;
                pkg.SaveChanges(ent, false, false);
                pkg.Parent?.CalculateProgress(ent);
                ent.SaveChanges();
                string data = InterfaceTools.LogThis(pkg, typeof(PackageData));
                _app.GetLog().AddLog(SharedConst.ACTION_SETNODEPROGRESS, null,
                                 Constants.DATATYPE_PACKAGE, pkg.AutoID, oldData,
                                 data);
            }
            catch (Exception exc)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_SETNODEPROGRESS,
                                     "Exception undoing saving node progress: " + exc.ToString(),
                                     Constants.DATATYPE_PACKAGE, _nodeID);
                throw;
            }
        }
    }
}
