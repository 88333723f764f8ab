// Compile-only stand-in for Telerik UI for WPF, written from the project's callers; it does nothing at run time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.DragDrop")]

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs { }
}

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }
    public class RadToggleButton : ToggleButton { }
    public class RadMenu : Menu { }
    public class RadMenuItem : MenuItem { }
    public class RadToolBar : ToolBar { }
    public class RadComboBox : ComboBox { }
    public class RadListBox : ListBox { }
    public class RadTabControl : TabControl { }
    public class RadTabItem : TabItem { }
    public class RadMaskedCurrencyInput : Control { }
    public class RadBusyIndicator : ContentControl { public bool IsBusy { get; set; } }

    public class RadContextMenu : ContextMenu
    {
        public static new readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu));
        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);
        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
        /// <summary>
        /// Always returns default(T) in this stub, which is null for reference types; Telerik
        /// returns the element of type T that was clicked to open the menu.
        /// </summary>
        public T GetClickedElement<T>() => default(T);
    }

    public class RadDatePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDatePicker));
        public DateTime? SelectedValue { get => (DateTime?)GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public bool IsReadOnly { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;
    }

    public class RadCalendar : System.Windows.Controls.Calendar
    {
        public DataTemplateSelector DayTemplateSelector { get; set; }
        public new Calendar.DisplayMode DisplayMode { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;
    }

    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown));
        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        /// <summary>
        /// Minimum and Maximum are plain properties here and do not limit Value, unlike Telerik's
        /// control, which keeps Value inside that range.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool IsInteger { get; set; }
        public bool IsEditable { get; set; }
        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;
    }

    public class RadRangeBaseValueChangedEventArgs : EventArgs { public double? NewValue { get; set; } }

    public class RadGridView : ItemsControl
    {
        public object SelectedItem { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public object CurrentItem { get; set; }
        public GridViewColumnList Columns { get; } = new GridViewColumnList();
        public SelectionMode SelectionMode { get; set; }
        public bool IsBusy { get; set; }
        public bool IsReadOnly { get; set; }
        public bool AutoGenerateColumns { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowSearchPanel { get; set; }
        public bool CanUserInsertRows { get; set; }
        public bool CanUserDeleteRows { get; set; }
        /// <summary>
        /// The stub never raises any of the grid's events, whereas Telerik raises them when the
        /// user changes the selection, activates a row or deletes rows.
        /// </summary>
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;
        public event EventHandler<RowEventArgs> RowActivated;
        public event EventHandler<GridViewDeletingEventArgs> Deleting;
        /// <summary>
        /// Rebind, ScrollIntoViewAsync and Export have empty bodies, so the stub never reloads
        /// rows, never calls scrollFinished and writes nothing to the stream; Telerik's grid does
        /// each of these.
        /// </summary>
        public void Rebind() { }
        public void ScrollIntoViewAsync(object item, Action<FrameworkElement> scrollFinished) { }
        public void Export(Stream stream, GridViewExportOptions options) { }
    }

    public class SelectionChangeEventArgs : EventArgs { }

    public class GridViewColumn : DependencyObject
    {
        public string UniqueName { get; set; }
        public object Header { get; set; }
        public bool IsVisible { get; set; }
        public bool IsReadOnly { get; set; }
        public GridLength Width { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }
        public string DataFormatString { get; set; }
    }

    public class GridViewCheckBoxColumn : GridViewDataColumn { }

    public class GridViewColumnList : ObservableCollection<GridViewColumn>
    {
        public GridViewColumn this[string uniqueName] => this.FirstOrDefault(c => c.UniqueName == uniqueName);
        public void AddRange(IEnumerable<GridViewColumn> columns) { foreach (var c in columns) Add(c); }
    }

    public enum ExportFormat { ExcelML }
    public class GridViewExportOptions { public ExportFormat Format { get; set; } public bool ShowColumnHeaders { get; set; } }

    public class RadDocking : ItemsControl
    {
        public static readonly DependencyProperty SerializationTagProperty =
            DependencyProperty.RegisterAttached("SerializationTag", typeof(string), typeof(RadDocking));
        public static string GetSerializationTag(DependencyObject element) => (string)element.GetValue(SerializationTagProperty);
        public static void SetSerializationTag(DependencyObject element, string value) => element.SetValue(SerializationTagProperty, value);
        public bool HasDocumentHost { get; set; }
        /// <summary>
        /// LoadLayout and SaveLayout ignore their streams here, whereas Telerik reads and writes
        /// the docking layout as XML.
        /// </summary>
        public void LoadLayout(Stream source) { }
        public void SaveLayout(Stream destination) { }
    }

    public enum DockState { DockedRight }
    public class RadSplitContainer : ItemsControl
    {
        public DockState InitialPosition { get; set; }
        public Orientation Orientation { get; set; }
    }
    public class RadPaneGroup : ItemsControl { }
    public class RadPane : HeaderedContentControl
    {
        public object Title { get; set; }
        public bool CanUserClose { get; set; }
        public bool IsHidden { get; set; }
        public void RemoveFromParent() { }
    }

    public static class TextSearch { public static TimeSpan AutoCompleteTimeout { get; set; } }

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// Always returns null in this stub; Telerik walks up the visual tree to the nearest
        /// ancestor of type T.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject => null;
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewRow : Control { public object Item { get; set; } public bool IsSelected { get; set; } public bool IsCurrent { get; set; } }
    public class GridViewCell : Control { public bool IsCurrent { get; set; } }
    public class RowEventArgs : EventArgs { public GridViewRow Row { get; set; } }
    public class GridViewDeletingEventArgs : CancelEventArgs { public bool Handled { get; set; } }
}

namespace Telerik.Windows.Controls.Calendar
{
    public enum DisplayMode { MonthView }
    public enum CalendarButtonType { Date, TodayDate, WeekNumber }
    public class CalendarButtonContent { public DateTime Date { get; set; } public CalendarButtonType ButtonType { get; set; } public string Text { get; set; } }
}

namespace Telerik.Windows.Controls.VirtualGrid
{
    public enum VirtualGridOrientation { Horizontal }
    public class HeaderValueEventArgs : EventArgs
    {
        public VirtualGridOrientation HeaderOrientation { get; set; }
        public int Index { get; set; }
        public object Value { get; set; }
    }
    public class DataProvider
    {
        public DataProvider(System.Collections.IEnumerable source) { }
        public virtual IList<ItemPropertyInfo> ItemProperties => new List<ItemPropertyInfo>();
        protected virtual void OnHeaderValueNeeded(HeaderValueEventArgs e) { }
    }
}
