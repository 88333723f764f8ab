/*
 * A folder-path field that keeps a text box and a Windows Forms folder browser in step with a
 * string Value dependency property, which binds two-way by default. OnValueChanged copies every
 * change to Value into the text box, whether it comes from a binding or from the browser. Typed
 * text goes back into Value only when the box loses focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace XTClient.Common.Controls
{
    /// <summary>
    /// Interaction logic for FolderEdit.xaml
    /// </summary>
    public partial class FolderEdit : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(FolderEdit), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FolderEdit.OnValueChanged));

        public FolderEdit()
        {
            InitializeComponent();
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static void OnValueChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            FolderEdit owner = (FolderEdit)sender;

            if (sender == null) return;

            owner.edtFolder.Text = (string)eventArgs.NewValue;
        }

        private void btnChooseFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                this.Value = dlg.SelectedPath;
        }

        private void edtFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            // Writing the typed text back raises OnValueChanged, which puts the same text into the
            // box again.
            SetValue(ValueProperty, edtFolder.Text);
        }
    }
}
