/*
 * Wraps a module command as a WPF ICommand so menus and buttons can bind to it. CanExecute is
 * passed straight through, and Execute raises CanExecuteChanged only when the module command
 * reports through its out flag that its availability changed.
 */
using System;
using System.Windows.Input;
using DalteRen.Modules;

namespace XtUi.Common
{
    public class ClientCommandHandler : ICommand
    {
        protected IModuleCommand _command;
        public IModuleCommand Cmd
        {
            get
            {
                return _command;
            }
        }

        public ClientCommandHandler(IModuleCommand command)
        {
            _command = command;
        }

        public bool CanExecute(object parameter)
        {
            return _command.CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            bool callUpdate;
            _command.Execute(parameter, out callUpdate);
            if (callUpdate)
            {
                CanExecuteChanged?.Invoke(this, new EventArgs());
            }
        }
    }
}
