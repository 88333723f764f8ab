/*
 * A reversible command sends an edited cost category to the server chosen by the context handle.
 * Execute only sends the category and reloads nothing. Undo asks the server to undo the last
 * edit-category action and then reloads the shared lists of the default VMTools instance.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostCategoryEditCommandUI : UICommand
    {
        private UICostCategory category;

        public CostCategoryEditCommandUI(UICostCategory data)
        {
            category = data;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.EditCostCategory(category.CostCategory);
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EDITCOSTCATEGORY;
        }
        public string GetHeader()
        {
            return CommonStrings.Strings.Caption_EditCostCategory;
        }
        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            XTViewModel.VMTools.Default.RefreshLists();
            return true;
        }
    }
}
