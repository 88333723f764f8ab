/*
 * Shows the change history of a node's package in a grid and, for the selected entry, its before
 * and after JSON, a list of differences and the log text. SetReference stores the node and loads
 * its entries from the current server. Selecting a row fills the two editors through FillJson and
 * the difference list through JsonComparer. The grid layout is restored and stored through a
 * static persistence manager under a single key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HistoryClient;
using DalteRen;
using XTViewModel;
using XTViewModel.UIClasses;
using System.Xml;
using XTBaseData;
using XTBaseData.DataContracts;
using XTDesktop;
using XTViewModel.JsonComparer;
using Newtonsoft.Json.Linq;
using Telerik.Windows.SyntaxEditor.Core.Text;
using Formatting = Newtonsoft.Json.Formatting;

namespace HistoryClient.Controls
    {
    /// <summary>
    /// Interaction logic for HistoryControl.xaml
    /// </summary>
    public partial class HistoryControl : UserControl
    {
        
        
        private UINode _node;
        private System.Collections.Generic.ICollection<LogData> _logs;

        /// <summary>
        /// Static, so every instance of the control uses this same manager.
        /// </summary>
        protected static Telerik.Windows.Persistence.PersistenceManager _persistManager = new Telerik.Windows.Persistence.PersistenceManager();

        public HistoryControl()
            {

           
            this.InitializeComponent();
            }

        public bool IsReadOnly { get; set; }

        public void SetReference(object reference)
            {
            // Any other reference type is ignored, and _node keeps its previous value.
            if (reference is UINode)
            {
                try
                {
                    _node = reference as UINode;
                    LoadNodeData();
                }
                catch (Exception e)
                {
                    App.HandleException(e);
                }
            }
            

            }

        /// <summary>
        /// All log entries of the node (as package or project), newest first.
        /// </summary>
        private void LoadNodeData()
            {
            // The time range spans the whole SqlDateTime range, so no date limit applies. Entries
            // match when their data ID is the package's AutoID and their data type is either
            // package or project.
            var filter = new FilterData
                {
                StartTime = SqlDateTime.MinValue.Value,
                EndTime = SqlDateTime.MaxValue.Value,
                DataIDs = new List<int> { _node.Package.AutoID },
                DataTypeIDs = new List<int> { (int)DalteRen.Enums.DataTypeID.DATATYPE_PACKAGE, (int)DalteRen.Enums.DataTypeID.DATATYPE_PROJECT }
                };
            _logs = CurrentBackend.CurrentServer.Instance().Server.GetLogEntries(filter);
            // Entries are sorted by LogDate descending and wrapped in UILog for display. The raw
            // collection stays in _logs.
            grdLogEntries.ItemsSource = _logs.OrderByDescending(l => l.LogDate).Select(l => new UILog(l)).ToList();
            }

        public void LoadPersist()
            {
            // Uses the same "HistoryLogGrid" key that SavePersist writes.
            _persistManager.Load(grdLogEntries, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream("HistoryLogGrid"));
            }

        public void SavePersist()
            {
            XtUi.Common.Persistence.PersistenceHelper.Instance.SaveStream("HistoryLogGrid", _persistManager.Save(grdLogEntries));
            }

        private TextDocument FillJson(string logData)
            {
            TextDocument jsonDataDocument;
            if (!string.IsNullOrWhiteSpace(logData))
                {
                try
                    {
                    // Valid JSON is re-serialized with indentation. If parsing throws, the raw
                    // text is shown along with the exception text, so the content is not lost.
                    jsonDataDocument = new TextDocument(JToken.Parse(logData).ToString(Formatting.Indented));
                    }
                catch (Exception ex)
                    {
                    App.HandleException(ex);
                    jsonDataDocument = new TextDocument(logData + Environment.NewLine + Environment.NewLine + "raises: "+ex.ToString()); //safety net so we do not loose the original content
                    }
                }
            else
                {
                // Empty or whitespace input shows an empty object instead of a blank editor.
                jsonDataDocument = new TextDocument("{}");
                }
            return jsonDataDocument;
            }

        private void grdLogEntries_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
            {
            try
                {
                UILog uiLog = ((sender as Telerik.Windows.Controls.RadGridView)?.SelectedItem as UILog); 
                LogData log = uiLog?.logData;
                // With no selection, or a cleared one, the method returns and the panes keep
                // showing the previous entry.
                if (log == null) return;

                jsonDataBefore.Document =  FillJson(log.DataBefore);
                jsonDataAfter.Document  =  FillJson(log.DataAfter);

                // The comparer gets the raw strings, not the indented documents. Each result
                // becomes one line of logDiff.
                IEnumerable<string> results = new  JsonComparer(log.DataBefore, log.DataAfter).resultsList.Select(c => c.ToString());
                string changes = string.Join("\n", results);
                logDiff.Text = changes;
                logText.Text = log.LogText;
                }
            catch (Exception ex)
                {
                App.HandleException(ex);
                // Errors are reported both through App.HandleException and in a warning box
                // showing the full exception.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                }
            }


            }
        }
