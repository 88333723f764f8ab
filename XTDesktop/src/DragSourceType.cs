namespace XTDesktop
{
    /// <summary>
    /// Where a drag started, put into the drag data under "DragSourceType" (with the item under "DraggedData").
    /// </summary>
    public enum DragSourceType
    {
        DatabaseTree
    }
}
