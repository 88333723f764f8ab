/*
 * Declares a command contract whose Execute and Undo both act on an integer context handle.
 */
namespace XTViewModel.VMCommand
{
    public interface UICommand
    {
        bool Execute(int contextHandle);
        bool Undo(int contextHandle);

        string GetHeader();

        short GetActionID();
    }
}
