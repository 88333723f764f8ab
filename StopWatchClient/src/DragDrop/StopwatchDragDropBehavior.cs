/*
 * Lets a SessionStopwatch accept nodes dragged from the database tree, using the Telerik
 * DragDropManager. Setting the attached IsEnabled flag on any element inside a stopwatch finds the
 * enclosing SessionStopwatch and gets the one behavior kept for it in a static map, creating it if
 * needed. It then adds or removes that behavior's drag handlers. During a drag, the drag-over
 * handler allows a drop only when the payload's source type is the database tree. The drop handler
 * takes the dragged UINode and switches the stopwatch to that node if the same start conditions as
 * the start command hold.
 */
using StopWatchClient.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using XTDesktop;
using XTViewModel;

namespace StopWatchClient.DragDrop
{
    public class StopwatchDragDropBehavior
    {
        /// <summary>
        /// Holds one behavior per stopwatch control. An entry is created on first lookup and
        /// dropped when IsEnabled is set to false, so a later true builds a fresh instance.
        /// </summary>
        private static Dictionary<SessionStopwatch, StopwatchDragDropBehavior> instances = new Dictionary<SessionStopwatch, StopwatchDragDropBehavior>();

        /// <summary>
        /// The change callback passes the new value to SetIsEnabled, which does the actual handler
        /// wiring.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(StopwatchDragDropBehavior), new PropertyMetadata(OnIsEnabledPropertyChanged));

        private SessionStopwatch _associatedObject;

        public SessionStopwatch AssociatedObject
        {
            get { return _associatedObject; }
            set { _associatedObject = value; }
        }

        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SetIsEnabled(dependencyObject, (bool)e.NewValue);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            // The flag may sit on a child element, so the map key is the enclosing
            // SessionStopwatch, not the element that carries the flag.
            var stopwatch = (obj as FrameworkElement).ParentOfType<SessionStopwatch>();
            var behavior = StopwatchDragDropBehavior.GetAttachedBehavior(stopwatch);
            behavior.AssociatedObject = stopwatch;
            if (value)
                behavior.Initialize();
            else
            {
                behavior.CleanUp();
                // Removed only after CleanUp, so the handlers are detached by the same instance
                // that attached them.
                instances.Remove(stopwatch);
            }

            obj.SetValue(IsEnabledProperty, value);
        }

        private static StopwatchDragDropBehavior GetAttachedBehavior(SessionStopwatch userControl)
        {
            if (!instances.ContainsKey(userControl))
            {
                instances[userControl] = new StopwatchDragDropBehavior();
                instances[userControl].AssociatedObject = userControl;
            }
            return instances[userControl];
        }

        /// <summary>
        /// Registers five handlers on the stopwatch control. CleanUp removes the same delegates of
        /// this same instance, which is what lets the removal match.
        /// </summary>
        protected virtual void Initialize()
        {
            DragDropManager.AddDragInitializeHandler(this.AssociatedObject, this.OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(this.AssociatedObject, this.OnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(this.AssociatedObject, this.OnDragDropCompleted);
            DragDropManager.AddDropHandler(this.AssociatedObject, this.OnDrop);
            DragDropManager.AddDragOverHandler(this.AssociatedObject, this.OnItemDragOver);
        }

        protected virtual void CleanUp()
        {
            DragDropManager.RemoveDragInitializeHandler(this.AssociatedObject, this.OnDragInitialize);
            DragDropManager.RemoveGiveFeedbackHandler(this.AssociatedObject, this.OnGiveFeedback);
            DragDropManager.RemoveDragDropCompletedHandler(this.AssociatedObject, this.OnDragDropCompleted);
            DragDropManager.RemoveDropHandler(this.AssociatedObject, this.OnDrop);
            DragDropManager.RemoveDragOverHandler(this.AssociatedObject, this.OnItemDragOver);
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            // Keeps the plain arrow cursor for the whole drag, and marks the event handled.
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            
        }

        private void HandleNodeDropOnControl(SessionStopwatch destinationItem, UINode draggedNode)
        {
            try
            {
                // Uses the same test as StartWatchCommand.CanExecute. The node's list must allow
                // sessions and have more than zero free credit hours, the node must have a parent
                // and no children, and no open pane may already hold its package.
                if ( draggedNode.ListData.CanAddSession && draggedNode.ListData.FreeCreditHours > 0 && draggedNode.Parent != null && draggedNode.Childs.Count == 0 && StopwatchApp.Instance.CanStart(draggedNode))
                    destinationItem.ChangeNode(draggedNode);
                
            }
            catch (Exception ex)
            {
                // Any exception here, including one from a null node when the payload is not a
                // UINode, goes to the application handler instead of leaving the drop event.
                App.HandleException(ex);
            }
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Acts only when the drop was allowed (effects not None) and the payload names the
            // database tree as its source.
            if (e.Effects != DragDropEffects.None && DragDropPayloadManager.GetDataFromObject(e.Data, "DragSourceType") is DragSourceType dragSourceType && dragSourceType == DragSourceType.DatabaseTree)
            {
                var draggedNode = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as UINode;
                // The target stopwatch is found from the element that was actually hit, not from
                // sender.
                var destinationItem = (e.OriginalSource as FrameworkElement).ParentOfType<SessionStopwatch>();
                HandleNodeDropOnControl(destinationItem, draggedNode);
            }
        }

        private void OnItemDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if ((DragDropPayloadManager.GetDataFromObject(e.Data, "DragSourceType")) is DragSourceType dragSourceType && dragSourceType == DragSourceType.DatabaseTree)
            {
                // Allows every effect for database-tree drags and None for anything else. OnDrop
                // checks the same payload key.
                e.Effects = DragDropEffects.All;
            }
            else
                e.Effects = DragDropEffects.None;

            e.Handled = true;
        }
    }
}
