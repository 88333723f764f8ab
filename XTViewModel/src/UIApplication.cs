/*
 * Keeps one application-wide command history in a static list shared by every caller, executing
 * and undoing each command against handle 0. The rules match the per-session history in
 * LocalContext: only commands whose Execute returns true are kept, the list is cut back to 30 by
 * dropping the oldest, and undo returns -1 when empty, -2 when the undo fails (leaving the command
 * on the list), otherwise the undone command's action ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XTViewModel.VMCommand;

namespace XTViewModel
{
    public class UIApplication
    {
        protected static List<UICommandKeeper> _commandStack = new List<UICommandKeeper>();

        #region UICommand and UNDO

        public static void ExecuteCommand(UICommand cmd)
        {
            if (cmd.Execute(0))
            {
                _commandStack.Add(new UICommandKeeper(cmd));
            }
            if (_commandStack.Count > 30)
            {
                _commandStack.RemoveAt(0);
            }

        }

        public static async Task<short> UndoLastCommand()
        {
            if (_commandStack.Any())
            {
                UICommandKeeper lastCommand = _commandStack.Last();
                // Await first and remove only on success, so a failed undo can be retried.
                if (!await (lastCommand.Undo(0)))
                {
                    return -2;
                }

                _commandStack.Remove(lastCommand);
                return lastCommand.GetActionID();   //return ID of last Undone command
            }

            return -1;//return no Commands on stack
        }

        public static string GetLastCommandHeader()
        {
            if (!_commandStack.Any())
            {
                return string.Empty;
            }
            return _commandStack.Last().GetHeader();
        }
        #endregion
    }
}
