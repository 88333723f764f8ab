/*
 * A reversible command deletes a cost category on the server chosen by the context handle and then
 * reloads the shared lists of the default VMTools instance. Undo asks the server to undo the last
 * delete-category action and reloads those lists again. Both report true unless the server call
 * throws.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class CostCategoryDeleteCommandUI : UICommand
    {
        private UICostCategory category;

        public CostCategoryDeleteCommandUI(UICostCategory data)
        {
            this.category = data;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.DeleteCostCategory(this.category.CostCategory);
            XTViewModel.VMTools.Default.RefreshLists();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_DELETECOSTCATEGORY;
        }
        public string GetHeader()
        {
            return CommonStrings.Strings.Caption_DeleteCostCategory;
        }
        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            XTViewModel.VMTools.Default.RefreshLists();
            return true;
        }
    }
}
