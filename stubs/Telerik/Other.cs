// Compile-only stand-in for Telerik UI for WPF, written from the project's callers; it does nothing at run time.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public class DragInitializeEventArgs : RoutedEventArgs { public object Data { get; set; } }
    public class DragDropCompletedEventArgs : RoutedEventArgs { }
    public class GiveFeedbackEventArgs : RoutedEventArgs { public void SetCursor(Cursor cursor) { } }
    public class DragEventArgs : RoutedEventArgs { public object Data { get; set; } public DragDropEffects Effects { get; set; } }

    public static class DragDropManager
    {
        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragDropManager));
        public static bool GetAllowDrag(DependencyObject element) => (bool)element.GetValue(AllowDragProperty);
        public static void SetAllowDrag(DependencyObject element, bool value) => element.SetValue(AllowDragProperty, value);
        /// <summary>
        /// Every Add and Remove handler method here ignores its arguments, so no drag or drop
        /// handler ever runs, unlike Telerik, which attaches them to the element.
        /// </summary>
        public static void AddDragInitializeHandler(DependencyObject element, EventHandler<DragInitializeEventArgs> handler) { }
        public static void RemoveDragInitializeHandler(DependencyObject element, EventHandler<DragInitializeEventArgs> handler) { }
        public static void AddGiveFeedbackHandler(DependencyObject element, EventHandler<GiveFeedbackEventArgs> handler) { }
        public static void RemoveGiveFeedbackHandler(DependencyObject element, EventHandler<GiveFeedbackEventArgs> handler) { }
        public static void AddDragDropCompletedHandler(DependencyObject element, EventHandler<DragDropCompletedEventArgs> handler) { }
        public static void RemoveDragDropCompletedHandler(DependencyObject element, EventHandler<DragDropCompletedEventArgs> handler) { }
        public static void AddDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { }
        public static void RemoveDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { }
        public static void AddDragOverHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { }
        public static void RemoveDragOverHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { }
    }

    public static class DragDropPayloadManager
    {
        /// <summary>
        /// Always returns null; Telerik returns the payload's data for the given format.
        /// </summary>
        public static object GetDataFromObject(object data, string format) => null;
    }
}

namespace Telerik.Windows.Automation.Peers
{
    public enum AutomationMode { Disabled }
    public static class AutomationManager { public static AutomationMode AutomationMode { get; set; } }
}

namespace Telerik.Windows.Input.Touch
{
    public static class TouchManager { public static bool IsTouchEnabled { get; set; } }
}

namespace Telerik.Windows.Data
{
    internal class Placeholder { }
}

namespace Telerik.Windows.Controls.Navigation
{
    internal class Placeholder { }
}
