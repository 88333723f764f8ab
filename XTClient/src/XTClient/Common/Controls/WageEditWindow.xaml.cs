using System.Windows;
using XTViewModel;
using XtUi.Common;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Edits the WageData set as DataContext; the caller restores or drops it on cancel.
    /// </summary>
    public partial class WageEditWindow : Window
    {
        public WageEditWindow(bool showInternal, bool showExternal, bool isNew)
        {
            InitializeComponent();
            lblWageIntern.Visibility = edtWageIntern.Visibility = showInternal ? Visibility.Visible : Visibility.Collapsed;
            lblWageExtern.Visibility = edtWageExtern.Visibility = showExternal ? Visibility.Visible : Visibility.Collapsed;
            Title = isNew ? CommonStrings.Strings.Caption_Add : CommonStrings.Strings.Caption_Edit;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Moves the focus so the amount box still being edited writes its value first.
            btnOK.Focus();
            if (!VMTools.TryValidate(DataContext, out var errors))
            {
                UITools.DisplayValidationResults(errors, DataContext.GetType());
                return;
            }
            DialogResult = true;
        }
    }
}
