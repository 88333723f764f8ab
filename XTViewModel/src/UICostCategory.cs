/*
 * Wraps a cost category for display and editing, with Offset stored as a fraction and shown as a
 * percentage.
 */
using DalteRen.DataContracts;

namespace XTViewModel
{
    public class UICostCategory
    {
        public CostCategoryData CostCategory { get; set; }
        public UICostCategory(CostCategoryData data)
        {
            CostCategory = data;
        }

        public string OffsetText
        {
            get
            {
                // An Offset of 0.15 is shown as 0.15 × 100 followed by " %".
                return (CostCategory.Offset*100).ToString() + " %";
            }
        }

        public decimal? OffsetEdit
        {
            get
            {
                return CostCategory.Offset * 100;
            }
            set
            {

                // Entering 15 stores 0.15; a cleared field stores 0.
                CostCategory.Offset = value.HasValue ? value.Value/100 : 0;
            }
        }
    }
}
