using System.Collections.Generic;
using System.Windows;
using AttachmentsClient.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace AttachmentsClient.DragDropBehavior
{
    /// <summary>
    /// Files dropped on the attachments grid are handed to its control (HandleFileDrop); other drags are refused.
    /// </summary>
    public class grdAttachmentsDragDropBehavior
    {
        /// <summary>
        /// One behaviour per grid. Drag handlers are attached only when a grid is first requested,
        /// so repeated calls do not attach them twice.
        /// </summary>
        private static Dictionary<RadGridView, grdAttachmentsDragDropBehavior> instances = new Dictionary<RadGridView, grdAttachmentsDragDropBehavior>();

        public AttachmentsControl AssociatedControl { get; set; }

        public static grdAttachmentsDragDropBehavior GetAttachedBehavior(RadGridView grid)
        {
            if (!instances.ContainsKey(grid))
            {
                instances[grid] = new grdAttachmentsDragDropBehavior();
                grid.AllowDrop = true;
                DragDropManager.AddDragOverHandler(grid, instances[grid].OnDragOver);
                DragDropManager.AddDropHandler(grid, instances[grid].OnDrop);
            }
            return instances[grid];
        }

        /// <summary>
        /// Null when the drag carries no dropped file list.
        /// </summary>
        private static string[] GetFiles(DragEventArgs e) => DragDropPayloadManager.GetDataFromObject(e.Data, DataFormats.FileDrop) as string[];

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Copy is offered only when a control is attached and files are dragged; anything else
            // is refused.
            e.Effects = AssociatedControl != null && GetFiles(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var files = GetFiles(e);
            // The drop checks again, since a control may have been detached during the drag.
            if (e.Effects == DragDropEffects.None || files == null || AssociatedControl == null) return;
            AssociatedControl.HandleFileDrop(files);
            e.Handled = true;
        }
    }
}
