/*
 * Exposes an accounting export filter to a data-bound view, raising PropertyChanged for values the
 * view shows side by side. Hours and costs each have an absolute amount and a whole-number
 * percentage of a total, and setting one notifies the other so both stay in step. Turning HTML
 * generation on or off controls whether the open-HTML option is enabled, and Invalidate re-syncs
 * that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using XTViewModel;
using AccountingInterface;
using AccountingInterface.DataContracts;
using AccountingInterface.Strings;

namespace AccountingUI.ViewModel
{
    public class vmAccounting : AccountingFilter, INotifyPropertyChanged
    {
        protected List<UINode> _nodes;
        public List<UINode> Nodes
        {
            set
            {
                _nodes = value;
                // NodeIds mirrors the package ids of the assigned nodes and becomes null when the
                // list is null. Changing the list in place does not refresh NodeIds, so assign a
                // new list instead.
                this.NodeIds = _nodes?.Select(n => n.Package.AutoID).ToArray();
            }
            get
            {
                return _nodes;
            }
        }

        public new string OutputFilePath
        {
            get { return _outputFilePath; }
            set { _outputFilePath = value; }
        }

        public void SetOutPutFilePath()
        {
            // Only a file name is built, with no folder, dated in UTC, in the form
            // caption_YYYYMMDD.xml.
            string fileName = Strings.Caption_ExportFilename + "_" + DateTime.UtcNow.ToString("yyyyMMdd") + ".xml";

            OutputFilePath = fileName;
            NotifyPropertyChanged("OutputFilePath");
        }

        private bool _openHtmlFileEnabled;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public short Percentage
        {
            get
            {
                // A zero total gives 0 instead of dividing by zero.
                if (_totalHours == 0M)
                    return 0;

                // For example, 30 of 120 hours gives 25. Math.Round on decimal rounds midpoints to
                // even, and Convert.ToInt16 throws if the result is outside short's range.
                return Convert.ToInt16(Math.Round(_hoursAmount / _totalHours * 100));
            }
            set
            {
                // The percentage is not stored. It is turned back into an hour amount and passed
                // through SnapDuration, so reading Percentage afterwards may not return the exact
                // value set.
                _hoursAmount = DalteRen.InterfaceTools.SnapDuration(TotalHours * (Convert.ToDecimal(value) / 100M), 15);
                NotifyPropertyChanged("HoursAmount");
            }
        }

        public override decimal HoursAmount
        {
            get
            {
                return _hoursAmount;
            }
            set
            {
                _hoursAmount = value;
                // Only the paired percentage is announced here, not HoursAmount itself.
                NotifyPropertyChanged("Percentage");
            }
        }

        public short PercentageCosts
        {
            get
            {
                if (_totalCosts == 0M)
                    return 0;

                return Convert.ToInt16(Math.Round(_costsAmount / _totalCosts * 100));
            }
            set
            {
                // Costs go through the same SnapDuration step as hours.
                _costsAmount = DalteRen.InterfaceTools.SnapDuration(TotalCosts * (Convert.ToDecimal(value) / 100M), 15);
                NotifyPropertyChanged("CostsAmount");
            }
        }


        public override decimal CostsAmount
        {
            get
            {
                return _costsAmount;
            }
            set
            {
                _costsAmount = value;
                NotifyPropertyChanged("PercentageCosts");
            }
        }
        

        public bool TotalHoursValid
        {
            get
            {
                return true;
            }
        }

        public bool OpenHtmlFile { get; set; }

        public override bool GenerateHtmlFile
        {
            get 
            { 
                return _generateHtmlFile; 
            }
            set 
            { 
                _generateHtmlFile = value;
                // Turning generation off also clears OpenHtmlFile, while turning it on leaves
                // OpenHtmlFile unchanged.
                if (!value)
                {
                    OpenHtmlFile = false;
                    NotifyPropertyChanged("OpenHtmlFile");
                }
                _openHtmlFileEnabled = value; 
                NotifyPropertyChanged("OpenHtmlFileEnabled"); 
            }
        }

        internal void Invalidate()
        {
            // Recomputes the enabled flag from _generateHtmlFile, which is needed whenever that
            // field changed without going through the GenerateHtmlFile setter.
            _openHtmlFileEnabled = _generateHtmlFile;
            NotifyPropertyChanged("OpenHtmlFileEnabled");
        }
        public bool OpenHtmlFileEnabled
        {
            get { return _openHtmlFileEnabled; }
        }
        protected string _outputFilePath = string.Empty;
    }
}
