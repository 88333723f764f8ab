using System.Collections.Generic;
using AttachmentsClient.Commands;
using AttachmentsClient.Controls;
using AttachmentsViewModel;
using DalteRen.Modules;

namespace AttachmentsClient
{
    /// <summary>
    /// The attachments module: the node's attachments tab, the attachment types window with its command, and the
    /// employee and session attachment commands.
    /// </summary>
    public class AttachmentsClientModule : IClientModule
    {
        /// <summary>
        /// _typesModule is both a UI and the target of ShowAttachmentTypesCommand, so the command
        /// and the UI share one types window.
        /// </summary>
        private readonly AttachmentsNodeModule _nodeModule = new AttachmentsNodeModule();
        private readonly AttachmentTypesModule _typesModule = new AttachmentTypesModule();
        private readonly List<IModuleUI> _uis = new List<IModuleUI>();
        private readonly List<IModuleCommand> _commands = new List<IModuleCommand>();

        public string GetModuleID()
        {
            return "Attachments";
        }

        public string GetModuleTitle()
        {
            return "Attachments";
        }

        /// <summary>
        /// Registers the two UIs and the three commands that GetUIs and GetCommands return.
        /// </summary>
        public void Init()
        {
            _uis.Add(_nodeModule);
            _uis.Add(_typesModule);
            _commands.Add(new ShowAttachmentTypesCommand(_typesModule));
            _commands.Add(new EmployeeAttachmentsCommand());
            _commands.Add(new SessionAttachmentsCommand());
        }

        /// <summary>
        /// Of the held modules only the types module gets DeInit and HandleLogout calls.
        /// </summary>
        public void DeInit()
        {
            _typesModule.DeInit();
        }

        public IEnumerable<IModuleCommand> GetCommands()
        {
            return _commands;
        }

        public IEnumerable<IModuleUI> GetUIs()
        {
            return _uis;
        }

        /// <summary>
        /// The attachments connector is shared by all its users, so the session goes to it directly.
        /// </summary>
        public void SetSessionData(object sessionData)
        {
            // Does nothing while no connector server is set.
            AttachmentsCurrentServer.Instance().Server?.SetSessionData(sessionData);
        }

        public void HandleLogout()
        {
            _typesModule.HandleLogout();
        }

        /// <summary>
        /// Only the node attachments tab keeps persisted settings.
        /// </summary>
        public void LoadPersist()
        {
            _nodeModule.LoadPersist();
        }

        public void SavePersist()
        {
            _nodeModule.SavePersist();
        }

        public string DenyClose()
        {
            return string.Empty;
        }

        public void HandleSessions()
        {
        }

        public void MainWindowLoaded()
        {
        }
    }
}
