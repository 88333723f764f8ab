using DalteRen.Enums;

namespace WorkCalendarClient.Controls
{
    /// <summary>
    /// Column ids of the session access schema (AccessEntityData.GetColumnByID) under the names the session grids use
    /// </summary>
    internal static class Columns
    {
        internal static class SessionColumns
        {
            internal const int Date = (int)ColumnsSession.DATE, Start = (int)ColumnsSession.STARTTIME, End = (int)ColumnsSession.ENDTIME,
                Hours = (int)ColumnsSession.HOURS, Pause = (int)ColumnsSession.PAUSE, Description = (int)ColumnsSession.DESCRIPTION;
        }
    }
}
