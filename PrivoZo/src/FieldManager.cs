/*
 * Reads and writes two free-text fields of a node's user package, with UserText1 mapped to
 * AdditionalInfo and UserText2 to ArticleNr in a NodeFields object.
 */
using BelriLio.DataContracts;
using XTCore;
using XTDatabase;
using XTModel;

namespace PrivoZo
{
    public class FieldManager
    {
        public static NodeFields GetNodeFields(XTApplication app, int nodeID)
        {
            // kolla om noden har onkod
            if (!app.HasUserPackage(nodeID)) 
            {
                // A node without a user package gets an empty NodeFields instead of an error.
                return new NodeFields();
            }
            UserPackage p = app.GetUserPackage(nodeID, null);
            p.LoadDetails(null);
            return new NodeFields { AdditionalInfo = p.UserText1, ArticleNr = p.UserText2 };
        }

        public static void SaveNodeFields(XTApplication app, int nodeId, NodeFields data)
        {
            UserPackage p = app.GetUserPackage(nodeId, null);
            p.UserText1 = data.AdditionalInfo;
            p.UserText2 = data.ArticleNr;
            Entities context = XTDatabase.XTDatabase.GetContext();
            // The package hands its changes to this context, and the next line commits them.
            p.SaveChanges(context, false, false);
            context.SaveChanges();
        }
    }
}
