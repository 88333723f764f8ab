/*
 * Holds one difference found between two JSON documents: the property path to it, an ID, a log
 * message, and the old and new values as text. All of these are fixed at construction because the
 * setters are private.
 */
using System.Collections.Generic;

namespace XTViewModel.JsonComparer
{
    public class ComparisonResult
    {
        public int autoID { get; private set; }
        public List<string> propertyPath { get; private set; }
        public string logText { get; private set; }
        public string oldValue { get; private set; }
        public string newValue { get; private set; }


        public ComparisonResult(int autoID, List<string> path, string logText, string oldVal, string newVal)
        {
            this.autoID = autoID;
            propertyPath = path;
            this.logText = logText;
            oldValue = oldVal;
            newValue = newVal;
        }

        public override string ToString()
        {
            // Joins the path with slashes, so a path of Items, 3, Name prints as Items/3/Name.
            return "########################### \n" + logText + "\nPath: " + string.Join("/", propertyPath) +
                "\nAutoID: " + autoID.ToString() +
                "\nOld value: " + oldValue +
                "\nNew value: " + newValue;
        }
    }
}
