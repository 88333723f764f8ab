/*
 * Supplies the small property tab for a node: it loads the node's fields from the shared server
 * client by the package's AutoID, shows them in one of two reused NodeFieldTab controls, and saves
 * the editable one's data back under that ID.
 */
using LorvoDor.Controls;
using BelriLio.DataContracts;
using DalteRen.Modules;
using XTViewModel;
using BelriLio.Strings;

namespace LorvoDor
{
  public class PropertyTabUI : IModuleUI
  {
    private NodeFieldTab controlRead = new NodeFieldTab();
    private NodeFieldTab controlEdit = new NodeFieldTab();

    public object GetUIControl(object reference, UIMode mode)
    {
      UINode vmd = reference as UINode;
      NodeFields nodeFieldsData = null;
      if (reference != null)
      {
        nodeFieldsData = FufCurrentServer.Server.GetNodeFields(vmd.Package.AutoID);
      }
      else
        return null;

      // Any mode other than Read gets the editable control, which also keeps the node.
      if (mode == UIMode.Read)
      {
        controlRead.SetDataContext(nodeFieldsData);
        controlRead.SetEditMode(false);

        return controlRead;
      }
      else
      {
        controlEdit.SetDataContext(nodeFieldsData);
        controlEdit.SetEditMode(true);
        controlEdit.Node = vmd;
        return controlEdit;
      }
    }

    public string GetUIHeader(object reference)
    {
      return Strings.Header_SmallTab;
    }

    public string GetUIID()
    {
      return "TALDATECUserFieldsSmallTab";
    }

    public void SaveChanges(object reference)
    {
      // Only the edit control's data is saved, so changes must come through the control returned
      // for a non-Read mode.
      NodeFields nodeFieldsData = controlEdit.DataContext as NodeFields;
      UINode vmd = reference as UINode;

      if (nodeFieldsData != null && vmd != null)
      {        
        FufCurrentServer.Server.SaveNodeFields(vmd.Package.AutoID, nodeFieldsData);        
      }
    }

    UIType IModuleUI.GetType()
    {
      return UIType.SmallTab;
    }
  }
}
