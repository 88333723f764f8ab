using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace XTViewModel.JsonComparer
{
  /// <summary>
  /// Class RecursiveComparer is a working and wrapped class for the recursive comparison algorithm. Here we do all the comparison work to create a summary of all the changes
  /// </summary>
  public class RecursiveComparer
  {
    private static readonly IReadOnlyList<JsonValueKind> atomKind = new List<JsonValueKind> {
                JsonValueKind.True,
                JsonValueKind.False,
                JsonValueKind.Number,
                JsonValueKind.String, JsonValueKind.Null
            };
    private static readonly IReadOnlyList<JsonValueKind> booleanKind = new List<JsonValueKind> {
                JsonValueKind.True,
                JsonValueKind.False
            };


    /// <summary>
    /// Enum CompareDirection is used to infer the mode of the comparer. In Forward Mode e.g the set B - A is computed, wherein in backward mode the set (A - B) is computed.
    /// The goal is to return a list containing all differences. Retrieving all changes works by checking all added, deleted or modified nodes reachable from the comparers root nodes.
    /// Forward Mode will check the right json including every node reachable from the root node and will examine newly added or modified nodes (B - A).
    /// Backward mode only needs to check the left json to fetch all deleted or modified nodes (A - B)
    /// </summary>
    public enum CompareDirection
    {
      Forward,
      Backward
    };

    /// <summary>
    /// Constructor
    /// </summary>
    public RecursiveComparer()
    { }

    /// <summary>
    /// Method compareJsons is a wrapped version of the recursive algorithm. It takes the two JSON datasets and computes the difference in both directions
    /// </summary>
    /// <param name="jsRootBefore"></param>
    /// <param name="jsRootAfter"></param>
    /// <returns></returns>
    public List<ComparisonResult> compareJsons(JsonElement jsRootBefore, JsonElement jsRootAfter)
    {
      // The forward pass walks the before tree and reports modified atoms and deleted list
      // objects; the backward pass is fed the roots swapped so it walks the after tree for added
      // list objects.
      var forwardModeResults = Compare(CompareDirection.Forward, jsRootBefore, jsRootAfter, new List<ComparisonResult>(), new List<string>());

      Compare(CompareDirection.Backward, jsRootAfter, jsRootBefore, new List<ComparisonResult>(), new List<string>()).ForEach(res => forwardModeResults.Add(res));
      // The grouped result is not assigned, so duplicates by autoID stay in the returned list.
      forwardModeResults.GroupBy(x => x.autoID).Select(x => x.First());

      return forwardModeResults;
    }

    /// <summary>
    /// Method Compare is the recursive comparison algorithm. It inspects differences between 2 jsons based on a mode (forward/backward)
    /// </summary>
    /// <param name="mode">- the compare mode</param>
    /// <param name="jsRootBefore"> - left json</param>
    /// <param name="jsRootAfter">- right json</param>
    /// <param name="compRes">- list where the results are written to</param>
    /// <param name="ancestors">- recursion depth list</param>
    /// <returns>list containing comparison results</returns>
    public List<ComparisonResult> Compare(CompareDirection mode, JsonElement jsRootBefore, JsonElement jsRootAfter, List<ComparisonResult> compRes, List<string> ancestors)
    {
      // if compRes.length increases by 1 - trivialCases was handled and we can return the result
      var count = compRes.Count;
      List<ComparisonResult> trivialCompRes;
      if (mode == CompareDirection.Forward)
      {
        trivialCompRes = trivialCasesHandler(jsRootBefore, jsRootAfter, ancestors, compRes);
      }
      else
      {
        // Backward mode receives the roots already swapped, so swapping them back keeps "New
        // created object" and "Deleted object" labels pointing the same way in both passes.
        trivialCompRes = trivialCasesHandler(jsRootAfter, jsRootBefore, ancestors, compRes);
      }
      // Only one of the three trivial cases adds exactly one result, so a count growth of one
      // means an empty object was met and its children must not be walked.
      if (compRes.Count == count + 1) { return trivialCompRes; }

      // else call standard comparison algorithm
      compRes = fieldHandler(mode, jsRootBefore, jsRootAfter, ancestors, compRes);
      return compRes;
    }

    /// <summary>
    /// Method trivialCasesHandler handles all special cases like empty jsons etc
    /// </summary>
    /// <param name="jsRootBefore"> - left json </param>
    /// <param name="jsRootAfter"> - right json</param>
    /// <param name="ancestors"><- recursion depth list</param>
    /// <param name="compRes"> - list where the results are written to</param>
    /// <returns></returns>
    public List<ComparisonResult> trivialCasesHandler(JsonElement jsRootBefore, JsonElement jsRootAfter, List<string> ancestors, List<ComparisonResult> compRes)
    {
      // Emptiness is tested on the raw text, so only the exact text "{}" counts; an object with
      // whitespace inside is walked normally.
      if (jsRootBefore.ToString() == "{}" & jsRootAfter.ToString() == "{}")
      {
        var noChanges = new ComparisonResult(0, ancestors, $"No changes", $"{{}}", $"{{}}");
        compRes.Add(noChanges);
        return compRes;
      }
      if (jsRootBefore.ToString() == "{}" & jsRootAfter.ToString() != "{}")
      {
        // An unmatched list object arrives here as the parsed "{}" placeholder, which is how new
        // and deleted list entries are reported.
        ComparisonResult newlyCreated = new ComparisonResult(fetchAutoID(jsRootAfter), ancestors, $"New created object", String.Empty, $"{jsRootAfter}");
        compRes.Add(newlyCreated);
        return compRes;
      }
      if (jsRootBefore.ToString() != "{}" & jsRootAfter.ToString() == "{}")
      {
        ComparisonResult deletedObject = new ComparisonResult(fetchAutoID(jsRootBefore), ancestors, $"Deleted object", $"{jsRootBefore}", String.Empty);
        compRes.Add(deletedObject);
        return compRes;
      }

      return compRes;
    }

    /// <summary>
    /// Method fieldHandler inspects deleted, newly created and modified nodes
    /// </summary>
    /// <param name="mode"> - the compare mode</param>
    /// <param name="jsRootBefore"> - left json </param>
    /// <param name="jsRootAfter"> - right json </param>
    /// <param name="ancestors"><- recursion depth list</param>
    /// <param name="compRes"> - list where the results are written to</param>
    /// <returns></returns>
    public List<ComparisonResult> fieldHandler(CompareDirection mode, JsonElement jsRootBefore, JsonElement jsRootAfter, List<string> ancestors, List<ComparisonResult> compRes)
    {



      if (mode == CompareDirection.Forward)
      { // check modified nodes

        foreach (JsonProperty prop in jsRootBefore.EnumerateObject())
        {
          if (!jsRootAfter.TryGetProperty(prop.Name, out JsonElement afterProp))
          {
            var removed = new List<string>(ancestors);
            removed.Add(prop.Name);
            compRes.Add(new ComparisonResult(fetchAutoID(jsRootBefore), removed, $"Deleted entry", $"{prop.Value}", String.Empty));
            continue;
          }
          if (prop.Value.ValueKind == JsonValueKind.Array)
          {
            var childs = new List<string>(ancestors);
            childs.Add(prop.Name);
            JsonElement elemA = prop.Value;
            // The after object holds this name here; names it lacks were reported as deleted above.
            JsonElement elemB = jsRootAfter.GetProperty(prop.Name);
            // Arguments are passed as (after, before) so arrayHandler iterates the before list,
            // reporting entries no longer present.
            arrayHandler(mode, elemB, elemA, childs, compRes, "Deleted list object");
          }
          else if (prop.Value.ValueKind == JsonValueKind.Object)
          {
            var childs = new List<string>(ancestors);
            childs.Add(prop.Name);
            JsonElement rightProp = jsRootAfter.GetProperty(prop.Name);
            compRes = Compare(mode, prop.Value, rightProp, compRes, childs);
          }
          else
          {
            JsonElement rightProp = jsRootAfter.GetProperty(prop.Name);
            var childs = new List<string>(ancestors);
            childs.Add(prop.Name);

            if (!compAtom(prop.Value, rightProp))
            {
              // The wage test is made on the containing after object, so every changed field of a
              // wage record is labelled with its ValidFrom.
              if (IsWage(jsRootAfter))
              {
                ComparisonResult changedWage = new ComparisonResult(fetchAutoID(jsRootAfter), childs, $"Modified WageData with ValidFrom: {jsRootAfter.GetProperty("ValidFrom").GetString()}", $"{prop.Value}", $"{rightProp}");
                compRes.Add(changedWage);
              }
              else
              {
                ComparisonResult changedEntry = new ComparisonResult(fetchAutoID(jsRootAfter), childs, $"Modified entry", $"{prop.Value}", $"{rightProp}");
                compRes.Add(changedEntry);
              }

            }
          }
        }
      }
      else
      { // check for newly created nodes
        // Only arrays are inspected here; modified atoms and empty nested objects were already
        // reported by the forward pass, so nested objects are only walked to reach their arrays.
        foreach (JsonProperty prop in jsRootAfter.EnumerateObject())
        {
          if (!jsRootBefore.TryGetProperty(prop.Name, out JsonElement otherProp)) { continue; }
          if (prop.Value.ValueKind == JsonValueKind.Array)
          {
            var childs = new List<string>(ancestors);
            childs.Add(prop.Name);
            JsonElement elemA = prop.Value;
            JsonElement elemB = jsRootBefore.GetProperty(prop.Name);
            // Iterating the after list against the before list surfaces entries present only after
            // the change.
            arrayHandler(mode, elemA, elemB, childs, compRes, "Newly added list object");
          }
          else if (prop.Value.ValueKind == JsonValueKind.Object && prop.Value.ToString() != "{}" && otherProp.ToString() != "{}")
          {
            var childs = new List<string>(ancestors);
            childs.Add(prop.Name);
            compRes = Compare(mode, otherProp, prop.Value, compRes, childs);
          }
        }

      }

      return compRes;
    }

    /// <summary>
    /// Method arrayHandler handles special cases of json array elements
    /// </summary>
    /// <param name="mode"> - the compare mode</param>
    /// <param name="arrayA">- Json element array</param>
    /// <param name="arrayB"> - Json element array </param>
    /// <param name="ancestors"><- recursion depth list</param>
    /// <param name="compRes"> - list where the results are written to</param>
    /// <param name="message"> - string for differentiating cases for logging</param>
    public void arrayHandler(CompareDirection mode, JsonElement arrayA, JsonElement arrayB, List<string> ancestors, List<ComparisonResult> compRes, string message)
    {
      foreach (var elem in arrayB.EnumerateArray())
      {
        if (elem.ValueKind == JsonValueKind.Object)
        {
          if (mode == CompareDirection.Forward)
          {
            var match = fetchMatchingListObjects(elem, arrayA);
            // Both branches are identical; direction is carried by which array the caller passed
            // as arrayB.
            compRes = Compare(mode, elem, match, compRes, ancestors);
          }
          else
          {
            var match = fetchMatchingListObjects(elem, arrayA);
            compRes = Compare(mode, elem, match, compRes, ancestors);
          }
        }
        else if (atomKind.Contains(elem.ValueKind) && !IsElemValueInArray(elem, arrayA))
        {
          // The value is always written to the after slot, even for deleted values in the forward
          // pass.
          ComparisonResult delValue = new ComparisonResult(fetchAutoID(arrayB), ancestors, message, String.Empty, $"{elem}");
          compRes.Add(delValue);

        }
      }
    }

    /// <summary>
    /// Method fetchAutoID tries to get the autoID of an json object
    /// </summary>
    /// <param name="elem"> - json element</param>
    /// <returns>an autoID of an json object</returns>
    public int fetchAutoID(JsonElement elem)
    {
      try
      {
        // A missing property, a non-object element or a non-Int32 number all throw, and all map to
        // 0, so several records can share autoID 0.
        var autoID = elem.GetProperty("AutoID");
        return autoID.GetInt32();

      }
      catch (Exception)
      {
        return 0;
      }
    }


    /// <summary>
    /// Method compAtom compares 2 json atoms
    /// </summary>
    /// <param name="left">- left atom</param>
    /// <param name="right">-right atom</param>
    /// <returns>boolean indicating if 2 json atoms are the same by value</returns>
    public bool compAtom(JsonElement left, JsonElement right)
    {
      // Differing kinds are unequal, so the number 1 and the string "1" count as a change.
      if (left.ValueKind != right.ValueKind)
      {
        return false;
      }
      else
      {
        Func<object, object, bool> CompareFunc = (x, y) => x.Equals(y);
        if (left.ValueKind == JsonValueKind.String)
        {
          var left_value = left.GetString();
          var right_value = right.GetString();
          return CompareFunc(left_value, right_value);
        }
        else if (left.ValueKind == JsonValueKind.Number)
        {
          // Numbers are compared as decimal, so 1.0 and 1 are equal; values outside the decimal
          // range throw.
          var left_value = left.GetDecimal();
          var right_value = right.GetDecimal();
          return CompareFunc(left_value, right_value);
        }
        else if (booleanKind.Contains(left.ValueKind))
        {
          var left_value = left.GetBoolean();
          var right_value = right.GetBoolean();
          return CompareFunc(left_value, right_value);
        }
        else if (left.ValueKind == JsonValueKind.Null & right.ValueKind == JsonValueKind.Null)
        {
          return true;
        }
      }
      return false;
    }


    /// <summary>
    /// Method fetchMatchingListObjects fetches the matching list objects (which contain multiple entries).
    /// To check for validation we use intervals like valid from - valid until.
    /// </summary>
    /// <param name="elem">the current elem</param>
    /// <param name="jsonArr"> the comparison json</param>
    /// <returns>matching list objects</returns>
    public JsonElement fetchMatchingListObjects(JsonElement elem, JsonElement jsonArr)
    {
      var arrayEnum = jsonArr.EnumerateArray();
      IEnumerable<JsonElement> matchingJsonObjs = new List<JsonElement>();
      var propEnum = elem.EnumerateObject();

      // Objects carrying both ValidFrom and ValidUntil are matched by validity period, for example
      // two wage records for different periods stay separate; all others are matched by AutoID.
      if (!(propEnum.Any(p => p.Name == "ValidFrom") & propEnum.Any(p => p.Name == "ValidUntil")))
      {

        // Every array entry must have an Int64 AutoID, or GetProperty or GetInt64 throws while
        // matching.
        matchingJsonObjs = from e in arrayEnum
                           where e.GetProperty("AutoID").GetInt64() == elem.GetProperty("AutoID").GetInt64()
                           select e;
      }
      else
      {
        matchingJsonObjs = from e in arrayEnum
                           where e.GetProperty("ValidFrom").GetString() == elem.GetProperty("ValidFrom").GetString() && e.GetProperty("ValidUntil").GetString() == elem.GetProperty("ValidUntil").GetString()
                           select e;
      }
      // Zero or several matches both yield an empty object, so duplicates are reported as wholly
      // new or deleted.
      if (matchingJsonObjs.Count() == 1) { return matchingJsonObjs.First(); }
      else
      {
        // The parsed document is never disposed; its root element is returned for the trivial
        // empty check.
        return JsonDocument.Parse("{}").RootElement;
      }
    }

    /// <summary>
    /// Method IsElemValueInArray checks wether the json elem contains a atom value
    /// </summary>
    /// <param name="elem"> - json elem</param>
    /// <param name="jsonArr">- comparison json array</param>
    /// <returns>boolean indicating whether the elem value is or is not contained in a json element array</returns>
    public bool IsElemValueInArray(JsonElement elem, JsonElement jsonArr)
    {
      var arrayEnum = jsonArr.EnumerateArray();
      if (elem.ValueKind == JsonValueKind.Number)
      { // DEC
        // Every array entry is converted to the searched kind, so a mixed-type array throws here.
        var l = arrayEnum.Select(e => e.GetDecimal()).ToList();
        return l.Contains(elem.GetDecimal());
      }
      else if (booleanKind.Contains(elem.ValueKind))
      { // BOOL
        var l = arrayEnum.Select(e => e.GetBoolean()).ToList();
        return l.Contains(elem.GetBoolean());
      }
      else if (elem.ValueKind == JsonValueKind.String)  // STRING
      {
        var l = arrayEnum.Select(e => e.GetString()).ToList();
        return l.Contains(elem.GetString());
      }
      // Null values are never found, so a null atom in a list is reported on every pass.
      return false;
    }

    /// <summary>
    /// IsWage - helper method for checking if a json object contains the properties for a wage 
    /// </summary>
    /// <param name="elem"></param>
    /// <returns> boolean indicating if a json object is a wage record</returns>
    public bool IsWage(JsonElement elem)
    {
      var propEnum = elem.EnumerateObject();
      var intRate = propEnum.Where(p => p.Name == "WageIntern");
      var validFrom = propEnum.Where(p => p.Name == "ValidFrom");
      // A wage record is recognised only by having both WageIntern and ValidFrom; ValidFrom is
      // then read as a string by the caller.
      if (intRate.Any() & validFrom.Any())
      {
        return true;
      }
      return false;
    }

  }
}
