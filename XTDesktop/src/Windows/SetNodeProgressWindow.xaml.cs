/*
 * Modal dialog that binds a UINode as its data context and reports whether the user closed it with
 * OK (true) or Cancel (false).
 */
using System.Windows;
using System.Windows.Controls;

using XTClient.Common;

using XTViewModel;

namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaction logic for SetNodeProgressWindow.xaml
    /// </summary>
    public partial class SetNodeProgressWindow : Window
    {
        private UINode _node;

        public SetNodeProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the field and the binding context before showing the window, so the bindings see
        /// the node from the start, then returns the WPF dialog result.
        /// </summary>
        public bool? ShowDialog(UINode node)
        {
            DataContext = _node = node;
            return ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
