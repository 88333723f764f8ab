/*
 * A reversible command adds a cost category on the server chosen by the context handle and then
 * reloads the shared lists held by the default VMTools instance. Undo asks the server to undo the
 * last create-category action and reloads the same lists. Both methods report true unless an
 * exception escapes.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostCategoryAddCommandUI : UICommand
    {
        private UICostCategory category;

        public CostCategoryAddCommandUI(UICostCategory data)
        {
            this.category = data;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.AddCostCategory(this.category.CostCategory);
            XTViewModel.VMTools.Default.RefreshLists();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CREATECOSTCATEGORY;
        }
        public string GetHeader()
        {
            return CommonStrings.Strings.Caption_AddCostCategory;
        }
        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            XTViewModel.VMTools.Default.RefreshLists();
            return true;
        }
    }
}
