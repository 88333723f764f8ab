using Telerik.Windows.Persistence.Services;

namespace XtUi.Common.Persistence
{
    /// <summary>
    /// Persistence provider registered for RadGridView at start (App.Application_Startup); the grid layouts
    /// themselves go through PersistenceManager and PersistenceHelper.
    /// </summary>
    public class GridViewCustomPropertyProvider : ICustomPropertyProvider
    {
    }
}
