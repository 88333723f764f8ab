/*
 * Dialog for entering or changing one cost category. ShowAdd and ShowEdit differ only in their
 * title. Both bind the given UICostCategory and return ShowDialog's result, which is true only
 * after OK passes data-annotation validation.
 */
namespace XTDesktop.Windows {
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using XTViewModel;

    public partial class CostCategoryWindow : Window {
        private UICostCategory _data;

        public CostCategoryWindow() {
            InitializeComponent();
        }

        public bool? ShowEdit(UICostCategory category) {
            // The caller keeps the same object, so whatever the dialog binds into it is what the
            // caller's command then receives.
            DataContext = _data = category;
            Title = CommonStrings.Strings.Caption_CostCategory + " " + CommonStrings.Strings.Caption_Edit;
            return ShowDialog();
        }

        public bool? ShowAdd(UICostCategory category) {
            DataContext = _data = category;
            Title = CommonStrings.Strings.Caption_CostCategory + " " + CommonStrings.Strings.Caption_Add;
            return ShowDialog();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e) {
            var results = new List<ValidationResult>();
            var category = ((UICostCategory)DataContext).CostCategory;
            // Validates every annotated property of the wrapped CostCategoryData, not only
            // Required ones; on failure each message appears on its own line and the dialog stays
            // open.
            if (!Validator.TryValidateObject(category, new ValidationContext(category), results, true)) {
                MessageBox.Show(string.Join("\n", results), CommonStrings.Strings.Caption_ValidationError);
                e.Handled = true;
                return;
            }
            DialogResult = true;
        }
    }
}
