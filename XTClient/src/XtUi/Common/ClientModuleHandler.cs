/*
 * Adapts a client module for the UI by grouping its commands, each wrapped in a
 * ClientCommandHandler, by command type, and by indexing its UIs by UI type. Init must run once
 * before GetCommands or GetModuleUI: before it the dictionary has no keys, and a second call fails
 * when it adds a key that is already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.Modules;

namespace XtUi.Common
{
    public class ClientModuleHandler
    {
        protected IClientModule _module;
        public IClientModule Mod
        {
            get
            {
                return _module;
            }
        }
        protected Dictionary<CommandType, List<ClientCommandHandler>> _commands =
                                           new Dictionary<CommandType, List<ClientCommandHandler>>();
        protected ILookup<UIType, IModuleUI> _moduleUIs;
        protected string ID
        {
            get;
            set;
        }

        public ClientModuleHandler(IClientModule module)

        {
            _module = module;
        }

        public void Init()
        {
            ID = _module.GetModuleID();

            // Every CommandType value gets a list first, so GetCommands returns an empty list
            // instead of throwing for types the module does not use.
            foreach (CommandType cmdType in Enum.GetValues(typeof(CommandType)).Cast<CommandType>())
            {
                _commands.Add(cmdType, new List<ClientCommandHandler>());
            }

            _module.Init();

            foreach (IModuleCommand command in _module.GetCommands())
            {
                _commands[command.GetType()].Add(new ClientCommandHandler(command));
            }

            if (_module.GetUIs() != null)
            {
                // An ILookup returns an empty sequence for a missing key, so GetModuleUI does not
                // throw for an unused UI type; the empty lookup below keeps that true when the
                // module has no UIs.
                _moduleUIs = _module.GetUIs().ToLookup(ui => ui.GetType(), ui => ui);
            }
            else
            {
                _moduleUIs = Enumerable.Empty<IModuleUI>().ToLookup(x => UIType.None);
            }
        }

        public IEnumerable<ClientCommandHandler> GetCommands(CommandType cmdType)
        {
            return _commands[cmdType];
        }

        public IEnumerable<IModuleUI> GetModuleUI(UIType uiType)
        {
            return _moduleUIs[uiType];
        }
    }
}
