/*
 * Applies ConNode's BequeathCustomer operation to one package and saves the context, with no
 * explicit transaction. The action is logged before the work starts. The command cannot be undone:
 * Undo always throws NotSupportedException.
 */
using System;
using DalteRen;
using XTCore;
using XTCore.ConClasses;
using XTModel;
using System.Data.Entity;

namespace XTCore.Commands
{
    public class PackageBequeathCustomerCommand : ICommand
    {
        private int _packageID;
        /// <summary>
        /// Set by Execute; it stays null until Execute has run.
        /// </summary>
        private UserPackage _node;
        private XTApplication _app;

        /// <summary>
        /// Takes the package ID before the application, the reverse of the constructor's parameter
        /// order.
        /// </summary>
        public static PackageBequeathCustomerCommand Create(int packageID, XTApplication app)
        {
            return new PackageBequeathCustomerCommand(app, packageID);
        }

        public PackageBequeathCustomerCommand (XTApplication app, int packageID)
        {
            _packageID = packageID;
            _app = app;
        }
       
        #region ICommand Member
       
        public void  Execute()
        {
            _node = _app.GetUserPackage(_packageID, null);
            _app.GetLog().AddLog(GetActionID(), "Bequeath customer for Package: " + _node.Path.ToString(),
                                    Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");

            ConNode cancelNode = new ConNode(_node);
            Entities ent = XTDatabase.XTDatabase.GetContext(); 
            // Exceptions from here or from SaveChanges are not caught or logged by this command;
            // they reach the caller directly.
            cancelNode.BequeathCustomer(ent);
            ((DbContext)ent).SaveChanges(); 
        }

        public void Undo()
        {
            throw new NotSupportedException();
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_BequeathCustomer; }
        }

        public short GetActionID() 
        {
            return SharedConst.ACTION_BEQUEATHCUSTOMER;
        }
	    #endregion
    }
}
