/*
 * Shows one shared busy window whose label cycles through one, two and three dots: Start shows it,
 * each ShowAction advances the dots only while it is visible, and Stop hides it so the same
 * instance can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace NodeExportClient
{
    /// <summary>
    /// Interaction logic for BusyWindow.xaml
    /// </summary>
    public partial class BusyWindow : Window
    {
        protected static BusyWindow _instance = new BusyWindow();
        public static BusyWindow Instance
        {
            get
            {
                return _instance;
            }
        }

        protected int state = 1;
        /// <summary>
        /// Writes state dots first, then advances state 1→2→3→1; for example, state 3 shows "..."
        /// and becomes (3 % 3) + 1 = 1.
        /// </summary>
        protected void SetLabel(bool incState = true)
        {
            var dots = String.Empty;
            for (int i = 0; i < state; i++)
                dots += ".";
            lblDots.Content = dots;

            if( incState )
                state = (state % 3) + 1;
        }

        public BusyWindow()
        {
            InitializeComponent();
        }

        public void Start()
        {
            this.Show();
            SetLabel();
        }

        public void ShowAction()
        {
            if (this.IsVisible)
                SetLabel();
        }

        public void Stop()
        {
            this.Hide();
        }
    }
}
