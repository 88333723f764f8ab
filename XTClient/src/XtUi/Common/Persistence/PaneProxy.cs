/*
 * Holds an arbitrary object as a pane's content.
 */
namespace XtUi.Common.Persistence
{
    public class PaneProxy
    {
        public object Content { get; set; }
    }
}
