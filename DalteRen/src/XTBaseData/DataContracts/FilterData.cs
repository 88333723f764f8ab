/*
 * Holds filter criteria: a start and end time plus lists of user, action, data and data-type IDs;
 * the lists are null until assigned.
 */
using System;
using System.Collections.Generic;

namespace XTBaseData.DataContracts
{
    public class FilterData
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<int> UserIDs { get; set; }
        public List<int> ActionIDs { get; set; }
        public List<int> DataIDs { get; set; }
        public List<int> DataTypeIDs { get; set; }



    }
}
