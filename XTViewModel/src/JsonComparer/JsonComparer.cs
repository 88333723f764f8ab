/*
 * Turns a before and an after JSON text into JsonElement roots and hands them to a
 * RecursiveComparer, which produces the list of differences. Parsing happens once in the
 * constructor, and each read of resultsList compares the stored roots again. Input made of objects
 * separated by newlines is wrapped into one array so it parses. A parse failure becomes a small
 * JSON object carrying the exception text instead of being thrown.
 */
using System;
using System.Text.Json;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;


namespace XTViewModel.JsonComparer
{
    public class JsonComparer
    {
        public JsonElement rootBefore { get; private set; }
        public JsonElement rootAfter { get; private set; }
        public RecursiveComparer recursiveComparer;

        public JsonComparer(string dataBefore, string dataAfter)
        {
            // Trailing commas must be allowed because the newline rewrite below leaves a comma
            // after the last object when the text ends in a newline.
            var options = new JsonDocumentOptions { AllowTrailingCommas = true };
            parseJsons(options, dataBefore, dataAfter);

            recursiveComparer = new RecursiveComparer();

        }


        // method tries to parse jsons with newlines seperating the objects -> transforms this kind of json into valid json
        public void parseJsons(JsonDocumentOptions options, string dataBefore, string dataAfter)
        {
            //with newlines seperating objects such as in logbookitems,eventitems and personalfacilitiesitems
            Regex matchRegexTimeSeries = new Regex("\\A\\{\"AutoID\":[^}]*\"ValidFrom\":[^}]*\"ValidUntil\":[^}]*\\}(\\n)?");

            //with the illhours logic
            Regex matchRegexIllHours = new Regex("\\A\\{\"AutoID\":[^}]*\"IllHours\":[^}]*\\}(\\n)?");
         

            try
            {
                //for event/logbook/player log and ILL Hours
                if (string.IsNullOrEmpty(dataBefore))
                    dataBefore = "{}";

                JsonDocument tempDoc;
                // Text is treated as newline-separated records only if its first object holds
                // AutoID and either ValidFrom with ValidUntil or IllHours; later objects are not
                // checked.
                if (matchRegexTimeSeries.IsMatch(dataBefore) || matchRegexIllHours.IsMatch(dataBefore))
                {
                    // For example {A}\n{B}\n becomes {A}\n,{B}\n, and the wrapping below yields an
                    // object whose DummyAttribute array holds both records.
                    string modifiedData = Regex.Replace(dataBefore, "\n", "\n,");
                    modifiedData = "{\n \"DummyAttribute\" : [" + modifiedData + "]\n }";
                    tempDoc = JsonDocument.Parse(modifiedData, options);
                }
                else
                {
                    // Other text is first read by Newtonsoft and written back out, so anything it
                    // accepts is re-emitted as standard JSON for System.Text.Json.
                    tempDoc = JsonDocument.Parse(JToken.Parse(dataBefore).ToString(), options);
                }
                rootBefore = tempDoc.RootElement;
            }
            catch (Exception ex) // if it fails, load an error message into it
            {
                // The root then becomes an object with one Exception property, so the comparison
                // reports the error text as data instead of the constructor throwing.
                string result = JsonSerializer.Serialize(new { Exception = ex.ToString() });
                rootBefore = JsonDocument.Parse(JToken.Parse(result).ToString(), options).RootElement;
            }
            try
            {
                //for event/logbook/player log and ILL Hours
                if (string.IsNullOrEmpty(dataAfter))
                    dataAfter = "{}";

                JsonDocument tempDoc;
                if (matchRegexTimeSeries.IsMatch(dataAfter) || matchRegexIllHours.IsMatch(dataAfter))
                {
                    string modifiedData = Regex.Replace(dataAfter, "\n", "\n,");
                    modifiedData = "{\n \"DummyAttribute\" : [" + modifiedData + "]\n }";
                    tempDoc = JsonDocument.Parse(modifiedData, options);
                }
                else
                {
                    tempDoc = JsonDocument.Parse(JToken.Parse(dataAfter).ToString(), options);
                }

                rootAfter = tempDoc.RootElement;
            }
            catch (Exception ex) // if it fails, load an error message into it
            {
                string result = JsonSerializer.Serialize(new { Exception = ex.ToString() });
                rootAfter = JsonDocument.Parse(JToken.Parse(result).ToString(), options).RootElement;
            }
        }

        public System.Collections.Generic.List<ComparisonResult> resultsList
        {
            get
            {
                // Not cached: every read compares the roots again and returns a new list.
                return recursiveComparer.compareJsons(rootBefore, rootAfter);
            }
            set
            {
                // The assigned value is ignored; setting only reruns the comparison and discards
                // its result.
                recursiveComparer.compareJsons(rootBefore, rootAfter);
            }
        }
    }
}
