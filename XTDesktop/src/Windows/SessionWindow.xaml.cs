/*
 * Runs a modal dialog for creating, editing, viewing or completing a stopwatch-timed work session.
 * One of the Show methods prepares the UISession, sets it as DataContext and calls ShowDialog.
 * While the dialog is open, the LostFocus handlers snap the start, end, duration and pause editors
 * to the user's snap interval and derive missing values through FillValues. Changing the date
 * reloads that day's other sessions into a grid and, when creating, proposes a start time. The OK
 * handler checks the booked hours against the node's free credit hours and runs data-annotation
 * validation before setting DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

using Telerik.Windows.Persistence.Services;
using Telerik.Windows.Persistence;
using Telerik.Windows;

using DalteRen;
using XTViewModel;
using System.Windows.Input;
using XtUi.Common;
using Microsoft.VisualBasic;
using System.Windows.Threading;
using XtUi.Common.Persistence;
using XTClient.Common;

namespace XTDesktop.Windows
{
    using CommonStrings = CommonStrings.Strings;

    /// <summary>
    /// Interaktionslogik für SessionWindow.xaml
    /// </summary>
    public partial class SessionWindow : Window
    {
        #region Fields
        /// <summary>
        /// Static, so every SessionWindow instance shares one manager for loading its persisted
        /// layout.
        /// </summary>
        protected static PersistenceManager _persistManager = new PersistenceManager();
        /// <summary>
        /// Hours the session had when ShowEdit opened it, so the credit check on OK only counts the
        /// added hours.
        /// </summary>
        decimal _editOldHours = 0;
        /// <summary>
        /// Set only by ShowStopwatch, so LoadDailySessions keeps the stopwatch's start time instead
        /// of replacing it with the day's last end time.
        /// </summary>
        private bool _isStopwatchMode = false;
        #endregion

        /// <summary>
        /// Names the editor whose LostFocus triggered FillValues; a null argument means the call
        /// came from the OK button.
        /// </summary>
        private enum SourceProperty { Start=0, End, Duration, Pause }

        #region Properties
        /// <summary>
        /// Also true in read-only mode, so LoadDailySessions removes the shown session from the day
        /// list and proposes no start time.
        /// </summary>
        public bool EditMode { get; set; }
        #endregion

        #region Ctor
        public SessionWindow()
        {
            // The date picker starts on the last session date used; the other Show methods may
            // later overwrite the session's own date.
            InitializeComponent();
            EditMode = false;
            this.edtDate.DisplayDate = VMTools.Default.LastSessionDate;
            this.edtStartTime.Focus();
        }
        #endregion

        /// <summary>
        /// Called by each Show method after DataContext is set, so the module commands are built
        /// for the session being shown.
        /// </summary>
        protected void SetUI()
        {
            // Without time booking, start and end are fixed placeholders, so their grid columns
            // are hidden; DefineColumns sets these columns again on every activation.
            if (VMTools.Default.UserSettings.BookingWithoutTime)
            {
                this.grdDailySessions.Columns["colStart"].IsVisible = false;
                this.grdDailySessions.Columns["colEnd"].IsVisible = false;
            }
            else
            {
                this.grdDailySessions.Columns["colStart"].IsVisible = true;
                this.grdDailySessions.Columns["colEnd"].IsVisible = true;
            }
            var session = this.DataContext as UISession;
            if (null != session) AddModuleCommands(session);
        }

        private void AddModuleCommands(UISession session)
        {
            bool visible = false;
            // The menu is shown only if the module manager returns at least one session command;
            // with none, it stays collapsed.
            foreach (var command in ClientModuleManager.Instance.GetCommands(DalteRen.Modules.CommandType.DataControlMenu, DalteRen.Modules.CommandType.Session))
            {
                visible = true;
                UITools.AddModuleCommand(command, this.mnuSessions, session);
            }
            this.mnuSessions.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Visibility
        public void ShowCreate(UISession sessionToCreate)
        {
            _isStopwatchMode = false;
            EditMode = false;

            var snap = VMTools.Default.UserSettings.snapMinutes;

            // snap the end time to now when the last session date is today
            if (VMTools.CurrentDateTime.Date == VMTools.Default.LastSessionDate.Date)
                sessionToCreate.Session.EndTime = VMTools.SnapDateTime(VMTools.CurrentDateTime, snap);

            // Without time booking, every session spans a fixed window from 01:00 to 23:00 on the
            // last session date, and only Hours carries meaning.
            if (VMTools.Default.UserSettings.BookingWithoutTime)
            {
                sessionToCreate.Session.StartTime = VMTools.Default.LastSessionDate.Date.AddHours(1);
                sessionToCreate.Session.EndTime = VMTools.Default.LastSessionDate.Date.AddHours(23);
            }

            sessionToCreate.Session.Date = VMTools.Default.LastSessionDate;
            sessionToCreate.Session.EmployeeID = VMTools.Default.UserID;

            DataContext = sessionToCreate;
            // Input kept from an earlier OK attempt that did not finish overrides the defaults
            // above, so the user gets back what they typed.
            if (null != VMTools.Default.UnstoredSession)
            {
                sessionToCreate.Session.Date = VMTools.Default.UnstoredSession.Session.Date;
                sessionToCreate.Session.StartTime = VMTools.Default.UnstoredSession.Session.StartTime;
                sessionToCreate.Session.EndTime = VMTools.Default.UnstoredSession.Session.EndTime;
                sessionToCreate.Session.Description = VMTools.Default.UnstoredSession.Session.Description;
                sessionToCreate.Session.Memo = VMTools.Default.UnstoredSession.Session.Memo;
                sessionToCreate.Session.Hours = VMTools.Default.UnstoredSession.Session.Hours;
                sessionToCreate.Session.Pause = VMTools.Default.UnstoredSession.Session.Pause;
            }


            Title = CommonStrings.Header_AddSession;
            SetUI();
            ShowDialog();
        }

        /// <summary>
        /// The session is edited in place through the DataContext binding, and its current Hours
        /// are remembered for the credit check.
        /// </summary>
        public void ShowEdit(UISession sessionToEdit)
        {
            _isStopwatchMode = false;
            DataContext = sessionToEdit;
            EditMode = true;
            _editOldHours = sessionToEdit.Session.Hours;

            Title = CommonStrings.Header_EditSession;
            SetUI();
            ShowDialog();
        }

        /// <summary>
        /// Turns a running stopwatch session into a bookable one: the start is rounded, the end is
        /// the current time clamped to the start's day, Hours is capped to the elapsed span and the
        /// remainder becomes Pause. Example with values already on the snap grid: start 09:00, now
        /// 17:30, stopwatch hours 6 gives end 17:30, a span of 8.5 h, Hours 6 and Pause 2.5;
        /// stopwatch hours 9 are capped to 8.5 with Pause 0.
        /// </summary>
        public void ShowStopwatch(UISession uiSession)
        {
            _isStopwatchMode = true;
            var snap = VMTools.Default.UserSettings.snapMinutes;

            var start = VMTools.Round(uiSession.Session.StartTime, snap);
            var end = VMTools.CurrentDateTime;
            // A stopwatch left running past midnight ends at 23:59 on its start day, so the
            // session never spans two dates.
            if (end.Date != start.Date)
                end = start.Date + new TimeSpan(23, 59, 0);

            end = VMTools.Round(end, snap);
            // Rounding can move the end before the start; clamping gives a zero-length session
            // instead of a negative span.
            if (end < start)
                end = start;

            // Gross span including any pause; the booked duration must fit inside it.
            var durationPause = end - start;
            var duration = VMTools.Round(TimeSpan.FromHours((double)uiSession.Session.Hours), snap);
            if (duration > durationPause)
                duration = durationPause;

            TimeSpan pPause = durationPause - duration;

            uiSession.Session.StartTime = start;
            uiSession.Session.EndTime = end;
            uiSession.Session.Hours = (decimal)duration.TotalHours;
            uiSession.Session.Pause = (decimal)pPause.TotalHours;
            uiSession.Session.EmployeeID = VMTools.Default.UserID;

            // make Read-Only
            this.edtStartTime.IsReadOnly = this.edtDate.IsReadOnly = true;

            DataContext = uiSession;
            this.Title = CommonStrings.Header_AddSession;
            SetUI();
            ShowDialog();
        }

        /// <summary>
        /// Every editor is locked and the OK button hidden, so the dialog can only be closed.
        /// EditMode is set so the day list excludes this session.
        /// </summary>
        public void ShowReadOnly(UISession session)
        {
            _isStopwatchMode = false;
            DataContext = session;
            this.Title = CommonStrings.Header_ShowSession;

            this.edtDate.IsReadOnly = this.edtStartTime.IsReadOnly = this.edtEndTime.IsReadOnly = this.edtDuration.IsReadOnly =
                this.edtPause.IsReadOnly =this.edtDescription.IsReadOnly = this.edtMemo.IsReadOnly = this.edtProgress.IsReadOnly = true;
            EditMode = true;
            btnOK.IsEnabled = false;
            btnOK.Visibility = Visibility.Hidden;
            SetUI();
            ShowDialog();
        }
        #endregion

        #region DailySessions
        /// <summary>
        /// Fetches the sessions of the date picker's date from the server and keeps only those
        /// whose Date matches that day. The list then fills the grid beside the editors.
        /// </summary>
        public void LoadDailySessions()
        {
            var list = CurrentBackend.CurrentServer.Instance().Server
                .GetDailySessions(edtDate.DisplayDate).Where(s => s.Date.Date.Equals(edtDate.DisplayDate.Date) ).ToList();

            // The session being edited is already on the server, so it is removed to avoid showing
            // it twice.
            if (EditMode)
            {
                var session = list.FirstOrDefault(s => s.AutoID.Equals((this.DataContext as UISession).Session.AutoID));
                if (null != session) list.Remove(session);
            }
            else
            {
                try
                {
                    // When creating with time booking, the new session is proposed to start where
                    // the latest session of that day ended.
                    if (list.Count() > 0 && !VMTools.Default.UserSettings.BookingWithoutTime)
                    {
                        var lastEnd = list.Max(s => s.EndTime);
                        var uiSession = this.DataContext as UISession;

                        if (!_isStopwatchMode)
                            this.edtStartTime.Value = uiSession.Session.StartTime = lastEnd;

                        // If the proposed start now lies after the current end time, the end is
                        // cleared so FillValues can derive it again from duration and pause.
                        if (edtStartTime.Value.TimeOfDay > edtEndTime.Value.TimeOfDay)
                        {
                            this.edtEndTime.ClearDisplay();
                            uiSession.Session.EndTime = new DateTime();
                        }
                    }
                }
                catch (Exception) { }
            }

             var uis = list.Select(s => new UISession(s));           
            this.grdDailySessions.ItemsSource = uis;
        }
        #endregion

        #region Events
        #region Duration

        /// <summary>
        /// Uses the full DateTime values, which SnapValues puts on the picker's date, so the span
        /// stays within one day; the result is negative if end is before start.
        /// </summary>
        private decimal GetDurationFromStartEnd()
        {
            return System.Convert.ToDecimal((this.edtEndTime.Value - this.edtStartTime.Value).TotalHours);
        }


        #endregion
        //----------------------------------------------------------------------
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Moving focus to the button makes the focused editor lose focus, so its LostFocus
            // handler snaps and recalculates before the values are read.
            FocusManager.SetFocusedElement(this, btnOK);
            SnapValues();
            FillValues();
            var session = this.DataContext as UISession;
            // Stored before any check, so a dialog closed because credit was exceeded can restore
            // this input through ShowCreate.
            VMTools.Default.UnstoredSession = session;


            var errors = new List<ValidationResult>();
            // In edit mode, only the increase counts against the credit: old 3 h and new 5 h
            // checks 2 h; a reduction gives a negative value, which does not exceed the free
            // credit.
            decimal hours = EditMode ? session.Session.Hours - _editOldHours : session.Session.Hours;
            if (VMTools.Default.UserSettings.BookingWithoutTime)
            {
                session.Session.StartTime = session.Session.Date.Date.AddHours(1);
                session.Session.EndTime = session.Session.Date.Date.AddHours(23);
                // The fixed window from 01:00 to 23:00 spans 22 h, so whatever is not booked as
                // Hours becomes Pause, for example 6 h booked gives 16 h pause.
                session.Session.Pause = 22 - session.Session.Hours;
            }

            // The requested hours are snapped the same way as the editors before comparison;
            // exceeding the free credit closes the dialog without saving.
            if (InterfaceTools.SnapDuration(hours, VMTools.Default.UserSettings.snapMinutes) > session.XTNode.ListData.FreeCreditHours)
            {
                // Setting DialogResult on a window shown with ShowDialog closes it, with false
                // signalling that nothing was stored.
                this.DialogResult = false;

                var node = VMTools.GetRestrictingNode(session.XTNode, session.XTNode.ListData.FreeCreditHoursPackageID);

                var pNode = VMTools.GetResponsibleNode(session.XTNode);
                // A responsible employee ID above zero, together with the global setting, enables
                // the offer to send an exceeded report to that employee.
                var respID = pNode != null ? pNode.Package.ResponsibleID.Value : 0;
                if (respID > 0 && VMTools.Default.GlobalSettings.EnableExceededReport)
                {

                    var empData = CurrentBackend.CurrentServer.Instance().EmployeeMethods.GetEmployee(respID);
                    if (empData != null)
                    {
                        var str = string.Format(CommonStrings.Phrase_CreditHourExceeded_Part1, node.PathText) + Environment.NewLine;
                        str += string.Format(CommonStrings.Phrase_CreditHourExceeded_Part2, session.XTNode.ListData.FreeCreditHours.DurationToStr()) + Environment.NewLine;
                        var to = empData.SurName + ", " + empData.FirstName + " (" + empData.ContactBusiness.MailAdr + ")";
                        str += string.Format(CommonStrings.Phrase_CreditHourExceeded_Part3, to);
                        // The user may send the report; its text comes from a free input box and
                        // the package ID of the restricting node.
                        if (System.Windows.MessageBox.Show(str, CommonStrings.Error_CreditHoursExceeded, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            var text = Microsoft.VisualBasic.Interaction.InputBox(CommonStrings.Phrase_ExceededInfo, CommonStrings.Header_Request);
                            if( CurrentBackend.CurrentServer.Instance().PackageMethods.SendExceededReport2(empData.AutoID, session.Session, text, node.Package.AutoID))
                                System.Windows.MessageBox.Show(CommonStrings.Phrase_ProblemReportSent, CommonStrings.Caption_Info, MessageBoxButton.OK, MessageBoxImage.Information);
                            else
                                System.Windows.MessageBox.Show(CommonStrings.Error_ProblemReportFailure, CommonStrings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                        System.Windows.MessageBox.Show(string.Format(CommonStrings.Phrase_CreditHourExceeded_Part1, node.PathText) + Environment.NewLine
                            + string.Format(CommonStrings.Phrase_CreditHourExceeded_Part2, session.XTNode.ListData.FreeCreditHours.DurationToStr()) + Environment.NewLine,
                            CommonStrings.Error_CreditHoursExceeded, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                    System.Windows.MessageBox.Show(string.Format(CommonStrings.Phrase_CreditHourExceeded_Part1, node.PathText) + Environment.NewLine
                        + string.Format(CommonStrings.Phrase_CreditHourExceeded_Part2, session.XTNode.ListData.FreeCreditHours.DurationToStr()) + Environment.NewLine, 
                        CommonStrings.Error_CreditHoursExceeded, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

                // The last argument makes TryValidateObject check every property attribute, not
                // only Required.
                if (!Validator.TryValidateObject(((UISession)this.DataContext).Session,
                                                new ValidationContext(((UISession)this.DataContext).Session),
                                                errors,
                                                true))
            {
                // The dialog stays open because DialogResult is not set, so the user can correct
                // the listed errors.
                MessageBox.Show(string.Join("\n", errors), CommonStrings.Caption_ValidationError);
                e.Handled = true;
                return;
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// Each date change reloads the day list and, when creating, the proposed start time.
        /// </summary>
        private void edtDate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            LoadDailySessions();
        }


        private void edtStartTime_LostFocus(object sender, RoutedEventArgs e)
        {
            SnapValues();
            if (this.edtStartTime.IsValid && this.edtEndTime.IsValid)
            {
                // An end before the start is moved up to the start, giving a zero span instead of
                // a negative one.
                if (this.edtEndTime.Value.TimeOfDay < this.edtStartTime.Value.TimeOfDay)
                {
                    this.edtEndTime.Value = this.edtStartTime.Value;
                }
            }
            FillValues(SourceProperty.Start);
        }

        private void edtEndTime_LostFocus(object sender, RoutedEventArgs e)
        {
            SnapValues();
            if (this.edtStartTime.IsValid && this.edtEndTime.IsValid)
            {
                if (this.edtEndTime.Value.TimeOfDay < this.edtStartTime.Value.TimeOfDay)
                {
                    this.edtEndTime.Value = this.edtStartTime.Value;
                }
                var sessionDuration = GetDurationFromStartEnd();
                // Without overlap, pause and duration must fill the span exactly, so duration is
                // recomputed; with overlap, duration is only capped to the span and pause reset.
                if (!VMTools.Default.UserSettings.AllowSessionOverlap)
                {
                    var pause = this.edtPause.IsValid ? this.edtPause.Value : 0;
                    this.edtDuration.Value = sessionDuration - pause;
                }
                else
                {
                    if (this.edtDuration.Value > sessionDuration)
                    {
                        this.edtDuration.Value = sessionDuration;
                        this.edtPause.Value = 0;
                    }
                }
            }
            FillValues(SourceProperty.End);
        }

        private void edtDuration_LostFocus(object sender, RoutedEventArgs e)
        {
            SnapValues();
            if (this.edtStartTime.IsValid && this.edtEndTime.IsValid && this.edtDuration.IsValid)
            {
                // Without time booking, start and end are fixed, so the duration entered is kept
                // as is.
                if (!VMTools.Default.UserSettings.BookingWithoutTime)
                {
                    var sessionDuration = GetDurationFromStartEnd();
                    if (this.edtDuration.Value > sessionDuration)
                    {
                        this.edtDuration.Value = sessionDuration;
                    }
                    // The pause takes whatever part of the span the duration leaves; 09:00 to
                    // 12:00 with 2.5 h gives 0.5 h pause.
                    this.edtPause.Value = sessionDuration - this.edtDuration.Value;
                }
            }
            FillValues(SourceProperty.Duration);
        }

        private void edtPause_LostFocus(object sender, RoutedEventArgs e)
        {
            SnapValues();
            // FillValues with Pause recomputes the duration from the span when overlap is not
            // allowed.
            FillValues(SourceProperty.Pause);
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the persisted layout stored under the same key that Window_Closing saves
            // the position under, then keeps the window on a visible screen.
            _persistManager.Load(this, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream("EditEnterSessionWindow"));
            XtUi.Common.UITools.EnsureWindowVisible(this);
        }

        #region Helper
        /// <summary>
        /// Derives the empty one of start, end and duration from the other two plus pause, then
        /// keeps pause and duration consistent with the span. It stops early if the editor that
        /// triggered the call holds no valid value.
        /// </summary>
        private void FillValues(SourceProperty? property = null)
        {
            // check is current property is valid
            if (property.Equals(SourceProperty.Start)
                    && !this.edtStartTime.IsValid)
                return;
            if (property.Equals(SourceProperty.End)
                && !this.edtEndTime.IsValid)
                return;
            if (property.Equals(SourceProperty.Duration)
                && !this.edtDuration.IsValid)
                return;
            if (property.Equals(SourceProperty.Pause)
                && !this.edtPause.IsValid)
                return;

            if (!VMTools.Default.UserSettings.BookingWithoutTime)
            {
                decimal fillDuration = 0;

                if (this.edtStartTime.IsValid && this.edtEndTime.IsValid && !this.edtDuration.IsValid)
                {
                    // Example: start 09:00, end 12:00, pause 0.5 gives duration 2.5; a negative
                    // result is shown as 0.
                    fillDuration = (decimal)(this.edtEndTime.Value.TimeOfDay - this.edtStartTime.Value.TimeOfDay).TotalHours;
                    if (this.edtPause.IsValid)
                        fillDuration -= this.edtPause.Value;
                    this.edtDuration.Value = fillDuration > 0 ? fillDuration : 0;
                }

                if (this.edtStartTime.IsValid && !this.edtEndTime.IsValid && this.edtDuration.IsValid)
                {
                    double duration = (double)this.edtDuration.Value;
                    if (this.edtPause.IsValid) duration += (double)this.edtPause.Value;

                    // The end is filled only when start plus duration and pause stays on the same
                    // day; otherwise it stays empty.
                    if (this.edtStartTime.Value.AddHours(duration).Date == this.edtStartTime.Value.Date)
                        this.edtEndTime.Value = this.edtStartTime.Value.AddHours(duration);
                }

                if (!this.edtStartTime.IsValid && this.edtEndTime.IsValid && this.edtDuration.IsValid)
                {
                    double duration = (double)this.edtDuration.Value;
                    if (this.edtPause.IsValid) duration += (double)this.edtPause.Value;

                    // Likewise the start is filled only when going back from the end does not
                    // cross into the previous day.
                    if (this.edtEndTime.Value.AddHours(-duration).Date == this.edtEndTime.Value.Date)
                        this.edtStartTime.Value = this.edtEndTime.Value.AddHours(-duration);
                }

                // Without overlap, pause is the span minus duration when empty; when the pause
                // editor triggered the call, duration becomes the span minus pause instead.
                if (!VMTools.Default.UserSettings.AllowSessionOverlap)
                {
                    if (this.edtStartTime.IsValid && this.edtEndTime.IsValid && this.edtDuration.IsValid)
                    {
                        fillDuration = (decimal)(this.edtEndTime.Value.TimeOfDay - this.edtStartTime.Value.TimeOfDay).TotalHours;
                        if (!this.edtPause.IsValid)
                            this.edtPause.Value = fillDuration - this.edtDuration.Value;
                        if (this.edtPause.IsValid)
                        {
                            if (property.Equals(SourceProperty.Pause))
                                this.edtDuration.Value = fillDuration - this.edtPause.Value;
                        }
                    }
                }
                else
                {

                    // With overlap allowed, pauses are not booked, so pause is always zero.
                    this.edtPause.Value = 0;
                }
                SnapValues();
                // fillDuration holds the last span or duration computed above, or 0 when no branch
                // computed it; a negative value is cleared and the other field takes that amount.
                if (this.edtDuration.Value < 0)
                {
                    this.edtDuration.Value = 0;
                    this.edtPause.Value = fillDuration;
                }
                if (this.edtPause.Value < 0)
                {
                    this.edtPause.Value = 0;
                    this.edtDuration.Value = fillDuration;
                }
            }
            else
                SnapValues();
        }
            

        /// <summary>
        /// Without overlap, duration plus pause must equal the start-to-end span within 0.001 h; on
        /// mismatch a message goes into results if a collection is given.
        /// </summary>
        private bool CheckValues(ICollection<ValidationResult> results = null)
        {
            var valid = true;
            var sessionDuration = GetDurationFromStartEnd();
            var pause = this.edtPause.IsValid ? this.edtPause.Value : 0;
            if (!XTViewModel.VMTools.Default.UserSettings.AllowSessionOverlap
                && InterfaceTools.CompareFloat(sessionDuration, this.edtDuration.Value + pause, (decimal)0.001) != 0)
            {
                if (results != null)
                    results.Add(new ValidationResult(CommonStrings.Error_SessionInvalidDuration));
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Start and end are first moved onto the date picker's date, keeping only their time of
        /// day, and then snapped; duration and pause are snapped only when valid.
        /// </summary>
        private void SnapValues()
        {
            var snap = XTViewModel.VMTools.Default.UserSettings.snapMinutes;

            if (this.edtStartTime.IsValid)
            {
                this.edtStartTime.Value = this.edtDate.DisplayDate.Date.Add(this.edtStartTime.Value.TimeOfDay);
                this.edtStartTime.Value = VMTools.SnapDateTime(edtStartTime.Value, snap);
            }
            if (this.edtEndTime.IsValid)
            {
                this.edtEndTime.Value = this.edtDate.DisplayDate.Date.Add(this.edtEndTime.Value.TimeOfDay);
                this.edtEndTime.Value = VMTools.SnapDateTime(edtEndTime.Value, snap);
            }
            if (edtDuration.IsValid) this.edtDuration.Value = InterfaceTools.SnapDuration(this.edtDuration.Value, snap);
            if (edtPause.IsValid) this.edtPause.Value = InterfaceTools.SnapDuration(this.edtPause.Value, snap);
        }
        #endregion

        #region Window State Events

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The owner's visibility is read before saving and written back afterwards, undoing
            // any change the save makes to it.
            var vis = this.Owner?.Visibility;
            PersistenceHelper.Instance.SaveWindowPosition("EditEnterSessionWindow", this);
            if (vis != null) this.Owner.Visibility = vis.Value;
        }

        /// <summary>
        /// Shows or hides each editor with its label, and the grid columns, from the session column
        /// settings looked up by ID. Time booking settings override start, end and pause.
        /// </summary>
        private void DefineColumns()
        {
            var sc = VMTools.Default.Columns.SessionColumns;
            this.edtDate.Visibility = lblDate.Visibility = ((bool)sc.GetColumnByID(1).Enabled ? Visibility.Visible : Visibility.Hidden);
            this.edtStartTime.Visibility = lblStartTime.Visibility = ((bool)sc.GetColumnByID(2).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime ? Visibility.Visible : Visibility.Hidden);
            this.edtEndTime.Visibility = lblEndTime.Visibility = ((bool)sc.GetColumnByID(3).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime ? Visibility.Visible : Visibility.Hidden);
            this.edtDuration.Visibility = lblDuration.Visibility = ((bool)sc.GetColumnByID(4).Enabled ? Visibility.Visible : Visibility.Hidden);
            // The pause editor is shown only when overlap is not allowed, as FillValues forces
            // pause to zero otherwise.
            this.edtPause.Visibility = lblPause.Visibility = ((bool)sc.GetColumnByID(5).Enabled && !VMTools.Default.UserSettings.AllowSessionOverlap ? Visibility.Visible : Visibility.Hidden);
            this.edtDescription.Visibility = lblDesciption.Visibility = ((bool)sc.GetColumnByID(7).Enabled ? Visibility.Visible : Visibility.Hidden);
            this.edtMemo.Visibility = lblMemo.Visibility = ((bool)sc.GetColumnByID(8).Enabled ? Visibility.Visible : Visibility.Hidden);
            if (VMTools.Default.UserSettings.BookingWithoutTime)
            {
                this.grdStartEnd.Visibility = Visibility.Collapsed;
                this.edtPause.Visibility = lblPause.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.grdStartEnd.Visibility = Visibility.Visible;
            }


            this.grdDailySessions.Columns["colDate"].IsVisible = ((bool)sc.GetColumnByID(1).Enabled ? true : false);
            this.grdDailySessions.Columns["colStart"].IsVisible = ((bool)sc.GetColumnByID(2).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime ? true : false);
            this.grdDailySessions.Columns["colEnd"].IsVisible = ((bool)sc.GetColumnByID(3).Enabled && !VMTools.Default.UserSettings.BookingWithoutTime ? true : false);
            this.grdDailySessions.Columns["colHours"].IsVisible = ((bool)sc.GetColumnByID(4).Enabled ? true : false);
            this.grdDailySessions.Columns["colDescription"].IsVisible = ((bool)sc.GetColumnByID(7).Enabled ? true : false);
        }

        /// <summary>
        /// Runs on every activation, so settings changed while the dialog was inactive take effect
        /// when it regains focus.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            DefineColumns();
        }
        #endregion
    }
}
