/*
 * Registers the NodeExport module with the host: Init fills the command list with an XMLExport
 * command, which GetCommands then hands out, and session data from the host is forwarded to
 * CurrentServer. The remaining hooks do nothing.
 */
using System.Collections.Generic;

using DalteRen.Modules;

namespace NodeExportClient
{
    public class NodeExportClient : IClientModule
    {
        public List<IModuleCommand> _commands = new List<IModuleCommand>();

        public IEnumerable<IModuleCommand> GetCommands()
        {
            return this._commands as IEnumerable<IModuleCommand>;
        }
        public IEnumerable<IModuleUI> GetUIs()
        {
            // Builds a new empty list on each call, since the module supplies no UIs.
            return new List<IModuleUI>();
        }

        public string GetModuleID()
        {
            return "NodeExport";
        }

        public string GetModuleTitle()
        {
            return "NodeExport";
        }

        /// <summary>
        /// Adds without checking, so each further call appends another XMLExport to the list.
        /// </summary>
        public void Init()
        {
            _commands.Add(new XMLExport());
        }

        public void DeInit() { }

        public void SetSessionData(object sessionData)
        {
            CurrentServer.SetSessionData(sessionData);
        }

        public void MainWindowLoaded() { }

        public string DenyClose() { return string.Empty; }

        public void HandleLogout()
        {
        }

        public void HandleSessions()
        {
        }

        public void LoadPersist()
        {
        }

        public void SavePersist()
        {
        }
    }
}
