/*
 * Defines a serializable settings object for a node export: a named filter with a node id, an
 * output path, date-range options, employee and group lists, a customer restriction, HTML output
 * flags and node-state restrictions. Every public property is a data member, so the whole object
 * crosses data contract serialization. Only GenerateHTMLFile carries logic: clearing it also
 * clears OpenHTMLFile, while setting OpenHTMLFile never touches GenerateHTMLFile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NodeExportInterface.DataContracts
{
    [DataContract]
    public class ExportFilter
    {
        [DataMember]
        public string SettingsName { get; set; }

        [DataMember]
        public int NodeId { get; set; }

        [DataMember] 
        public bool Active { get; set; }
        
        /// <summary>
        /// Virtual, with a protected backing field, so a derived class can replace the accessors or
        /// set the field directly.
        /// </summary>
        [DataMember]
        public virtual string OutputFilePath
        {
            get { return _outputFilePath; }
            set { _outputFilePath = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null when the object is built with new.
        /// </summary>
        protected string _outputFilePath = string.Empty;
        
        [DataMember] 
        public DateTime ExportDate { get; set; }
        
        [DataMember]
        public bool UsePeriod { get; set; }
        
        [DataMember]
        public bool LastMonth { get; set; }

        [DataMember] 
        public bool LastWeek { get; set; } 

        [DataMember] 
        public bool LastNDays { get; set; } 

        [DataMember] 
        public int LastNDaysVal { get; set; } 

        [DataMember]
        public bool ThisMonth { get; set; }

        /// <summary>
        /// Nullable, so either bound of the session range can be left unset.
        /// </summary>
        [DataMember]
        public DateTime? SessionsFrom { get; set; }

        [DataMember]
        public DateTime? SessionsUntil { get; set; }
        
        [DataMember]
        public bool UseEmployeeFilterList { get; set; }
        
        /// <summary>
        /// No initializer, so this list and GroupIDs stay null until assigned.
        /// </summary>
        [DataMember]
        public List<int> EmployeeIDs { get; set; }
        
        [DataMember]
        public List<int> GroupIDs { get; set; }

        [DataMember] 
        public bool OnlyForCustomer { get; set; }

        [DataMember]
        public int CustomerID { get; set; }
        
        /// <summary>
        /// Both HTML flags start false.
        /// </summary>
        private bool _generateHTMLFile = false;
        private bool _openHTMLFile = false;
        
        [DataMember] 
        public bool GenerateHTMLFile
        {
            get { return _generateHTMLFile; }
            set
            {
                _generateHTMLFile = value;
                // Switching generation off forces opening off too, so after this setter runs with
                // false, OpenHTMLFile reads false until it is set again.
                if (!value)
                {
                    _openHTMLFile = false;
                }
            }
        }
        
        [DataMember] 
        public bool OpenHTMLFile
        {
            get { return _openHTMLFile; }
            set { _openHTMLFile = value; }
        }
        
        [DataMember]
        public string XSLFilePath { get; set; }
        
        [DataMember] 
        public bool BilledNodesOnly { get; set; }

        [DataMember]
        public bool PreparedNodesOnly { get; set; }
    }
}
