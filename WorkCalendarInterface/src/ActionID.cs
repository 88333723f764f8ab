/*
 * Gives each calendar action an explicit code from 4500 to 4512, so reordering members keeps every
 * code; the remove-holiday and save-hours codes follow save-workplan instead of sitting beside
 * their related actions.
 */
namespace WorkCalendarInterface
{
    public enum ActionID
    {
        ACTION_SETHOLIDAY = 4500,
        ACTION_SETVACATION = 4501,
        ACTION_REMOVEVACATION = 4502,
        ACTION_SETILLNESS = 4503,
        ACTION_REMOVEILLNESS = 4504,
        ACTION_CALCOVERTIME = 4505,
        ACTION_FILLVACATION = 4506,
        ACTION_ADDWORKPLANENTRY = 4507,
        ACTION_EDITWORKPLANENTRY = 4508,
        ACTION_DELETEWORKPLANENTRY = 4509,
        ACTION_SAVEWORKPLAN = 4510,
        ACTION_REMOVEHOLIDAY = 4511,
        ACTION_SAVEHOURS = 4512
    }
}
