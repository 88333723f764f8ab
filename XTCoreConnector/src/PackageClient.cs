/*
 * Adapts the IPackageMethods contract to one XTCore.XTApplication that is held for the object's
 * lifetime. Read operations do one of two things: they pass the application and their arguments to
 * CallHelper.CallFunction or CallProcedure, or they call application or core members directly, and
 * they return the data contracts produced. Changes are made by building an XTCore command object
 * and handing it to the application, either explicitly through StoreAndExecute or through
 * XTCallHelper.ExecuteCommand. Results such as new IDs are read from the command only after it has
 * run. The methods written out with try/catch trace a start and finish message, and log any
 * exception before rethrowing it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTIntermediate;

namespace XTCoreConnector
{
    /// <summary>
    /// Declared without an access modifier, so it is internal, and code outside this assembly can
    /// reach it only as IPackageMethods.
    /// </summary>
    class PackageClient : IPackageMethods
    {

        /// <summary>
        /// The application every call runs against; it is set once in the constructor and never
        /// reassigned here, so all operations share its state.
        /// </summary>
        private XTCore.XTApplication _app;

        /// <summary>
        /// No null check is made on app; a null application surfaces only when a method first uses
        /// the field.
        /// </summary>
        public PackageClient(XTCore.XTApplication app)
        {
            _app = app;
        }


        public ICollection<PackageData> GetNodes(PackageData parent, bool forceReload = false)
        {
            // AutoID is read before anything else, so a null parent throws NullReferenceException
            // before any trace is written or any request is made.
            int parentID = parent.AutoID;

            Trace.TraceInformation("Requesting Child Nodes for ParentID " + parentID);

            // The trailing arguments (_app, parentID, forceReload) fill the lambda's parameters in
            // order, and forceReload reaches XTNode.GetNodes unchanged.
            List<PackageData> resultData = CallHelper.CallFunction((XTCore.XTApplication app, int pID, bool reload) => XTIntermediate.XTNode.GetNodes(app, pID, reload), _app, parentID, forceReload);

            Trace.TraceInformation(" Returning " + resultData.Count + " Child Nodes for ParentID " + parentID);
            return resultData;
        }

        public ICollection<PackageData> GetProjects(bool forceReload = false)
        {
            // The arguments after the lambda fill its parameters in order: the application, then
            // the reload flag.
            List<PackageData> projects = CallHelper.CallFunction((XTCore.XTApplication app, bool reload) => XTNode.GetProjects(app, reload), _app, forceReload);

            Trace.TraceInformation("Returning " + projects.Count + " Projects ");
            return projects;
        }

        public PackageLists GetPackageLists(int packageID)
        {
            PackageLists resultData = new PackageLists();
            Trace.TraceInformation("Requesting Package Lists for PackageID " + packageID);

            try
            {
                // The int ID is widened to long for GetUserPackage; widening an int never changes
                // its value.
                XTCore.UserPackage p = _app.GetUserPackage((long)packageID);
                // Replaces the empty instance created above with the lists read from the loaded
                // package.
                resultData = XTCore.PackageExtensions.GetListData(p, true);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // A bare throw rethrows the same exception object with its original stack trace,
                // so callers see the core's error after it has been logged.
                throw;
            }

            Trace.TraceInformation(" Returning Package Lists for PackageID " + packageID);
            return resultData;
        }

        public AccessEntityData GetAccessColums()
        {
            Trace.TraceInformation(" Get Package Columns");
            AccessEntityData access = new AccessEntityData();
            try
            {
                // PackageColumns is cast to AccColumnList to reach GetDataContract; an object of
                // another type makes the cast throw InvalidCastException, which is logged and
                // rethrown like any other error.
                access = ((XTCore.Access.AccColumnList)_app.Access.PackageColumns).GetDataContract();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }

            Trace.TraceInformation("Package Columns delivered");
            return access;
        }

        public int AddSession(PackageData node, SessionData session)
        {
            int newSessionID = 0;
            int nodeID = node.AutoID;
            Trace.TraceInformation(" Add Session for Package " + nodeID);
            try
            {
                var app = _app;
                var package = app.GetUserPackage(nodeID);
                // The new Session wraps the incoming SessionData together with the target package,
                // and the command receives that same package object.
                XTCore.Commands.AddSessionCommand cmd = new XTCore.Commands.AddSessionCommand(package, new XTCore.Session(session, package));
                app.StoreAndExecute(cmd);
                // newSessionID is read only after StoreAndExecute returns. If execution throws,
                // the catch rethrows, so the initial 0 is never returned to a caller.
                newSessionID = cmd.newSessionID;
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation(" Session added");
            return newSessionID;
        }

        public void EditSession(SessionData session)
        {
            Trace.TraceInformation(" Edit Session: " + session);
            try
            {
                var app = _app;
                // The stored session is loaded by ID before the replacement is built, so the
                // command holds both the previous and the new state of the same session.
                XTCore.Session old = app.CreateSessionByID(session.AutoID);
                // Unlike AddSession, this Session is constructed from the SessionData and the
                // application rather than from a package.
                XTCore.Session newS = new XTCore.Session(session, app);
                XTCore.Commands.EditSessionCommand cmd = new XTCore.Commands.EditSessionCommand(old, newS);
                app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation(" Session edited");
        }

        public void DeleteSession(SessionData session)
        {
            int sessionID = session.AutoID;
            Trace.TraceInformation(" Delete Session ID " + sessionID);
            try
            {
                var app = _app;
                // Only AutoID of the passed SessionData is used; the session itself is recreated
                // from the application by that ID.
                XTCore.Commands.DeleteSessionCommand cmd = new XTCore.Commands.DeleteSessionCommand(app.CreateSessionByID(sessionID));
                app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation(" Session deleted");
        }

        public void EditPackage(PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployees, bool bequeathResponsible)
        {
            Trace.TraceInformation(" Edit Package: " + changedPackage);
            try
            {
                // Both bequeath flags are forwarded unchanged to the command, alongside the
                // changed package and its lists.
                XTCore.Commands.PackageEditCommand cmd = new XTCore.Commands.PackageEditCommand(_app, changedPackage, changedLists, bequeathNewEmployees, bequeathResponsible);
                _app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation(" Package edited");
        }


        public int AddPackage(int parentID, PackageData newPackage, PackageLists newLists)
        {
            Trace.TraceInformation(" Add Package: " + newPackage);

            try
            {
                var app = _app;
                XTCore.Commands.PackageAddCommand cmd = new XTCore.Commands.PackageAddCommand(app, parentID, newPackage, newLists);
                app.StoreAndExecute(cmd);
                
                // The success trace and the return sit inside try, so NewPackageID is read only
                // after the command has executed without throwing.
                Trace.TraceInformation(" Package added");
                return cmd.NewPackageID;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        public void MovePackage(int newParentID, PackageData packageToMove, bool moveAccess)
        {
            // AutoID is read for the trace, so a null packageToMove fails here before any command
            // is built.
            Trace.TraceInformation(" Move Package: " + packageToMove.AutoID + " to " + newParentID);

            try
            {
                var app = _app;
                XTCore.Commands.PackageMoveCommand cmd = new XTCore.Commands.PackageMoveCommand(app, newParentID, packageToMove, moveAccess);
                app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("Package moved");
        }

        public void MoveSession(int sessionID, int targetPackageID)
        {
            Trace.TraceInformation(" Move Sesion: " + sessionID + " to " + targetPackageID);
            try
            {
                // The target package is loaded before the session object is built, so a failure to
                // load the target occurs before the session is constructed.
                XTCore.UserPackage targetPack = _app.GetUserPackage(targetPackageID);
                // Here the session is constructed directly from its ID and the application,
                // whereas EditSession and DeleteSession use CreateSessionByID.
                XTCore.Commands.MoveSessionCommand cmd = new XTCore.Commands.MoveSessionCommand(new XTCore.Session(sessionID, _app), targetPack);
                _app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation("SessionID :" + sessionID + " moved");
        }

        public void DeletePackage(int packageID)
        {
            Trace.TraceInformation(" Delete Package: " + packageID);
            try
            {
                XTCore.Commands.PackageDeleteCommand cmd = new XTCore.Commands.PackageDeleteCommand(packageID, _app);
                _app.StoreAndExecute(cmd);
                
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
            Trace.TraceInformation(" Package deleted");
        }

        public int CopyPackage(int newParentID, int packageToCopyID, bool copyAccess)
        {

            // ExecuteCommand takes the executing application first and then the lambda's arguments
            // in order. The application therefore appears twice, once as executor and once as the
            // lambda's first parameter. The created command is returned, which lets CopyOfNodeID
            // be read from it.
            XTCore.Commands.PackageCopyCommand cmd = XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int targetID, int nodeID, bool copyAcc) => XTCore.Commands.PackageCopyCommand.Create(app, targetID, nodeID, copyAcc), _app, _app, newParentID, packageToCopyID, copyAccess);

            return cmd.CopyOfNodeID;
        }

        public TimeStampResult CheckStrucTimeStamp(int packageID)
        {
            // The arguments follow the lambda's parameter order: packageID first, then the
            // application.
            return CallHelper.CallFunction((int nodeID, XTCore.XTApplication app) => XTCore.UserPackage.CheckStrucTimeStamp(nodeID, app), packageID, _app);
        }

        public ICollection<FavouriteNodeData> GetFavouriteProjects()
        {
            return CallHelper.CallFunction((XTCore.XTApplication app) => XTIntermediate.Favourites.GetFavouriteProjects(app), _app);
        }

        public ICollection<FavouriteNodeData> GetFavouriteNodes(FavouriteNodeData parent)
        {
            return CallHelper.CallFunction((XTCore.XTApplication app, FavouriteNodeData p) => XTIntermediate.Favourites.GetFavouriteNodes(app, p), _app, parent);
        }

        public void SetPackageEmployees(PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees)
        {
            // The command returned by ExecuteCommand is discarded, because this operation reports
            // no result.
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, PackageData p, ICollection<EmployeeData> emps, bool beq) => XTCore.Commands.PackageSetEmployeesCommand.Create(app, p, emps, beq), _app, _app, package, employees, bequeathNewEmployees);
        }

        public void AddFavourite(PackageData favToAdd)
        {
            // The static method group is converted to an Action, so CallProcedure receives the
            // application and the favourite as separate arguments.
            CallHelper.CallProcedure(new Action<XTCore.XTApplication, PackageData>(XTIntermediate.Favourites.AddFavourite), _app, favToAdd);
        }

        public void RemoveFavourite(FavouriteNodeData favToRemove)
        {
            CallHelper.CallProcedure(new Action<XTCore.XTApplication, FavouriteNodeData>(XTIntermediate.Favourites.RemoveFavourite), _app, favToRemove);
        }


        public ICollection<PackageLists> SearchNodes(SearchNodesData searchCond)
        {
            // Explicit type arguments select the CallFunction form that takes one argument and
            // returns ICollection<PackageLists>, bound to the application's Search method.
            return CallHelper.CallFunction<ICollection<PackageLists>, SearchNodesData>(_app.Search, searchCond);
        }

        public void BequeathDates(int packageID)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int id) => XTCore.Commands.PackageBequeathDatesCommand.Create(app, id), _app, _app, packageID);
        }

        public void BequeathEmployees(int packageID)
        {
            // This lambda takes the ID first, so after the executing _app come packageID and then
            // _app. Swapping the two would not compile, because int and XTApplication differ.
            XTCore.XTCallHelper.ExecuteCommand((int id, XTCore.XTApplication app) => XTCore.Commands.PackageBequeathEmployeesCommand.Create(id, app), _app, packageID, _app);
        }

        public void BequeathCustomer(int packageID)
        {
            XTCore.XTCallHelper.ExecuteCommand((int nodeID, XTCore.XTApplication app) => XTCore.Commands.PackageBequeathCustomerCommand.Create(nodeID, app), _app, packageID, _app);
        }


        public void BequeathWages(int packageID)
        {
            XTCore.XTCallHelper.ExecuteCommand((int id, XTCore.XTApplication app) => XTCore.Commands.PackageBequeathWagesCommand.Create(id, app), _app, packageID, _app);
        }

        public ICollection<PackageData> GetFavourites()
        {
            // The parameterless form: the application's GetFavourites method group is invoked with
            // no arguments.
            return CallHelper.CallFunction(_app.GetFavourites);
        }

        public void ForceReload(int nodeID)
        {
            CallHelper.CallProcedure((XTCore.XTApplication app, int nID) => XTIntermediate.XTNode.ForceNodeReload(app, nID), _app, nodeID);
        }

        public void SetState(int nodeID, NodeState state)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID, NodeState st) => XTCore.Commands.PackageSetStateCommand.Create(app, nID, st), _app, _app, nodeID, state);
        }

        public AccessEntityData GetSessionColumns()
        {
            return CallHelper.CallFunction<AccessEntityData>(_app.Access.SessionColumns.GetDataContract);
        }


        public void SendExceededReport(int responsibleID, SessionData session, string additionalData, int restrictingNodeID)
        {
            // Returns nothing, unlike SendExceededReport2, which forwards the same four arguments
            // and returns the bool produced by the application.
            CallHelper.CallProcedure<int, SessionData, string, int>(_app.SendExceededReport, responsibleID, session, additionalData, restrictingNodeID);
        }

        public void FinishNode(int nodeID, bool finish)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID, bool fin) => XTCore.Commands.PackageFinishCommand.Create(app, nID, fin), _app, _app, nodeID, finish);
        }

        public bool SendExceededReport2(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID)
        {
            return CallHelper.CallFunction<bool, int, SessionData, string, int>(_app.SendExceededReport2, responsibleID, session, additionalInfo, restrictingNodeID);
        }

        public ICollection<AccessEntityData> GetNodeAccessList(int nodeID)
        {
            // The type arguments name List<AccessEntityData> as the result, which is then returned
            // through the ICollection interface.
            return CallHelper.CallFunction<List<AccessEntityData>, int>(_app.GetNodeAccessList, nodeID);
        }

        public ICollection<PackageLists> GetLastBooked(int count)
        {
            return CallHelper.CallFunction<List<PackageLists>, int>(_app.GetLastBooked, count);
        }

        public AccessEntityData GetCostColumns()
        {
            return CallHelper.CallFunction(_app.Access.CostColumns.GetDataContract);
        }

        public ICollection<CostCategoryData> GetCostCategories()
        {
            // Called directly rather than through CallHelper, so exceptions from the core reach
            // the caller without passing through that helper.
            return XTCore.Costs.CostCategory.GetCategoriesData(_app);
        }

        public void AddCost(PackageData node, CostData cost)
        {
            // The arguments follow the lambda's order: node, cost, then the application last.
            XTCore.XTCallHelper.ExecuteCommand((PackageData nd, CostData cst, XTCore.XTApplication app) => XTCore.Commands.CostAddCommand.Create(nd, cst, app), _app, node, cost, _app);
        }

        public void EditCost(CostData cost)
        {
            XTCore.XTCallHelper.ExecuteCommand((CostData cst, XTCore.XTApplication app) => XTCore.Commands.CostEditCommand.Create(cst, app), _app, cost, _app);
        }

        public void DeleteCost(CostData cost)
        {
            XTCore.XTCallHelper.ExecuteCommand((CostData cst, XTCore.XTApplication app) => XTCore.Commands.CostDeleteCommand.Create(cst, app), _app, cost, _app);
        }

        public void MoveCost(int costID, int targetNodeID)
        {
            // The cost ID comes before the target node ID, matching the lambda; both are ints, so
            // swapping them would still compile but would move the wrong item.
            XTCore.XTCallHelper.ExecuteCommand((int cstID, int tNodeID, XTCore.XTApplication app) => XTCore.Commands.CostMoveCommand.Create(cstID, tNodeID, app), _app, costID, targetNodeID, _app);
        }

        public void SetNodeProgress(int nodeID, int progress)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID, int prog) => XTCore.Commands.PackageSetProgressCommand.Create(app, nID, prog), _app, _app, nodeID, progress);
        }

        public ICollection<PackageLists> GetPackageTree(int nodeID, int maxSessions, bool withEmployees)
        {
            // The arguments follow the lambda, with the application last: nodeID, maxSessions,
            // withEmployees, _app.
            return CallHelper.CallFunction((int nID, int maxSess, bool withEmp, XTCore.XTApplication app) => XTIntermediate.XTNode.GetNodeTree(nID, maxSess, withEmp, app), nodeID, maxSessions, withEmployees, _app);
        }

        public void CalcDebitValues(int nodeID, bool setToZero)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID, bool setZero) => XTCore.Commands.PackageCalcDebitValuesCommand.Create(app, nID, setZero), _app, _app, nodeID, setToZero);
        }

        public void AdjustDates(int nodeID)
        {
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID) => XTCore.Commands.PackageAdjustDatesCommand.Create(app, nID), _app, _app, nodeID);
        }

        public LoadPathResultData LoadPath(string path)
        {
            return DalteRen.CallHelper.CallFunction((XTCore.XTApplication app, string ph) => XTIntermediate.XTNode.LoadPath(app, ph), _app, path);
        }

        public void BequeathEmployeesGroups(int nodeID, IEnumerable<int> employeeIDs, IEnumerable<int> groupIDs)
        {
            // Both ID sequences are forwarded as the same IEnumerable instances the caller
            // supplied.
            XTCore.XTCallHelper.ExecuteCommand((XTCore.XTApplication app, int nID, IEnumerable<int> eIDs, IEnumerable<int> gIDs) => XTCore.Commands.PackageBequeathEditorsCommand.Create(app, nID, eIDs, gIDs), _app, _app, nodeID, employeeIDs, groupIDs);
        }
    }
}
