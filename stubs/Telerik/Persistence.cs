// Compile-only stand-in for Telerik UI for WPF, written from the project's callers; it does nothing at run time.
using System;
using System.IO;
using Telerik.Windows.Persistence.Events;

namespace Telerik.Windows.Persistence
{
    public class PersistenceManager
    {
        public event EventHandler<PersistenceEventArgs> PropertyRestored;
        public Stream Save(object obj) => new MemoryStream();
        public void Load(object obj, Stream stream) { }
    }
}

namespace Telerik.Windows.Persistence.Events
{
    public class PersistenceEventArgs : EventArgs { }
}

namespace Telerik.Windows.Persistence.Services
{
    public interface ICustomPropertyProvider { }
    public static class ServiceProvider
    {
        public static void RegisterPersistenceProvider<T>(Type type, object provider) { }
    }
}

namespace Telerik.Windows.Persistence.Legacy
{
    internal class Placeholder { }
}
