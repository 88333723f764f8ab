/*
 * Undoable command contract: run, undo, header text and action ID.
 */
using DalteRen;
using XTCore;
using XTCore.Employees;
using DalteRen.Enums;

namespace XTCore.Commands
{
    public interface ICommand
    {
        void Execute();
        void Undo();
        string Header { get; }
        short GetActionID();
    }
}
