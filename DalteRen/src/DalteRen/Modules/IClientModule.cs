namespace DalteRen.Modules
{
    using System.Collections.Generic;

    /// <summary>
    /// A client module: its commands and UIs, and the calls of the client's lifecycle
    /// </summary>
    public interface IClientModule : IModule
    {
        void Init();

        string DenyClose();

        IEnumerable<IModuleCommand> GetCommands();

        /// <summary>
        /// May return null when the module has no UI
        /// </summary>
        IEnumerable<IModuleUI> GetUIs();

        string GetModuleTitle();

        void HandleLogout();

        void HandleSessions();

        void LoadPersist();

        void SavePersist();

        void MainWindowLoaded();

        void SetSessionData(object sessionData);
    }
}
