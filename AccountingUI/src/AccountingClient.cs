/*
 * Plugs accounting into the host as a client module: Init fills the command list that the host
 * reads through GetCommands, logout closes any open accounting window, and session data is passed
 * on to the backend client in CurrentServer. It offers no module UIs and never blocks closing.
 */
using System.Collections.Generic;
using DalteRen;
using DalteRen.Modules;
using System.Windows;

namespace AccountingUI
{
    public class AccountingClient : IClientModule
    {
        #region Definitions
        #endregion Definitions
        #region Methodes

        public void DeInit()
        {
        }

        public string DenyClose()
        {
            return string.Empty;
        }

        public IEnumerable<IModuleCommand> GetCommands()
        {
            return _commands;
        }

        public string GetModuleID()
        {
            return "Accounting";
        }

        public string GetModuleTitle()
        {
            return "Accouting";
        }

        public IEnumerable<IModuleUI> GetUIs()
        {
            return new List<IModuleUI>();
        }

        public void HandleLogout()
        {
            // HasInstance is checked first, so logout only closes a window that already exists.
            if (AccountingWindow.HasInstance())
            {
                AccountingWindow.Instance.Close();
            }
        }

        public void HandleSessions()
        {
        }

        public void Init()
        {
            // Each call appends, so calling Init twice would list both deduct commands twice.
            _commands.Add(new DeductNodeCommand());
            _commands.Add(new DeductMultiNodeCommand());
        }

        public void LoadPersist()
        {
        }

        public void MainWindowLoaded()
        {
        }

        public void SavePersist()
        {
        }

        public void SetSessionData(object sessionData)
        {
            CurrentServer.SetSessionData(sessionData);
        }
        #endregion Methodes

        #region Properties
        public List<IModuleCommand> _commands = new List<IModuleCommand>();
        #endregion Properties
    }
}
