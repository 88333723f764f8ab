using System.Windows;
using System.Windows.Controls;

namespace WorkCalendarClient
{
	/// <summary>
	/// Interaktionslogik für UserControl1.xaml
	/// </summary>
	public partial class UserControl1 : UserControl
	{
		/// <summary>
		/// Builds the control from its XAML, which declares only an empty grid.
		/// </summary>
		public UserControl1()
		{
			InitializeComponent();
		}
	}
}
