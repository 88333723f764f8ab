/*
 * States of a stopwatch view model. StopwatchApp stops every watch that is not Preliminary.
 */
namespace StopWatchClient.ViewModel
{
    public enum StopwatchState
    {
        Running, Paused, Preliminary
    }
}
