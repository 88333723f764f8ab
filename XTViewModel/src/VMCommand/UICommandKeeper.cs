/*
 * Wraps a synchronous UICommand so callers can await its undo; the undo runs on the calling thread
 * and returns an already completed task.
 */
using System.Threading.Tasks;

namespace XTViewModel.VMCommand
{
    public class UICommandKeeper
    {
        private UICommand _syncCmd;

        public UICommandKeeper(UICommand syncCmd)
        {
            this._syncCmd = syncCmd;
        }

        internal short GetActionID()
        {
            return _syncCmd.GetActionID();
        }

        internal string GetHeader()
        {
            return _syncCmd.GetHeader();
        }

        public Task<bool> Undo(int contextHandle)
        {
            if (this._syncCmd != null) 
                return Task.FromResult(this._syncCmd.Undo(contextHandle));
            // With no wrapped command, the undo reports false.
            return Task.FromResult(false);


        }
    }
}
