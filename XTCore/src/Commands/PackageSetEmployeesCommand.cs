/*
 * Replaces the employee list of a package. It loads the package's current list data, puts the
 * given employees in place and hands the result to PackageEditCommand, which makes the change.
 * Undo is not supported.
 */
using System;
using System.Collections.Generic;

using DalteRen.DataContracts;
using XTDatabase;
using DalteRen;


namespace XTCore.Commands
{
    public class PackageSetEmployeesCommand : ICommand
    {
        protected XTApplication _app;
        protected ICollection<EmployeeData> _employees;
        protected PackageData _package;
        protected bool _bequeathNewEmployees;

        public static PackageSetEmployeesCommand Create(XTApplication app, PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees)
        {
            return new PackageSetEmployeesCommand(app, package, employees, bequeathNewEmployees);
        }

        public PackageSetEmployeesCommand(XTApplication app, PackageData package, ICollection<EmployeeData> employees, bool bequeathNewEmployees)
        {
            this._package = package;
            this._employees = employees;
            this._app = app;
            this._bequeathNewEmployees = bequeathNewEmployees;
        }

        /// <summary>
        /// The other lists in PackageLists come from the package as it was loaded, so only the
        /// employees differ from the current state. _bequeathNewEmployees is passed through to the
        /// edit command, together with false as its last argument.
        /// </summary>
        public void Execute()
        {
            PackageLists packageLists = _app.GetUserPackage(_package.AutoID, null).GetListData();
            packageLists.Employees = this._employees;

            PackageEditCommand command = new PackageEditCommand(_app, _package, packageLists, _bequeathNewEmployees, false);
            command.Execute();
       
        }

        public void Undo()
        {
            // Callers get a NotSupportedException, so this command cannot be reversed through
            // Undo.
            throw new NotSupportedException();
        }
        public string Header
        {
            get 
            {
                return CommonStrings.Strings.Header_PackageSetEmployees;
            }
        }

        public short GetActionID()
        { 
            return SharedConst.ACTION_CHANGENODEEMPLOYEES;
        }
    }
}
