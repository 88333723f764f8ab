/*
 * Classifies JSON text for the Telerik syntax editor: JsonTypes holds four classification types,
 * and JsonTagger runs one combined regex over each requested span, turning each successful named
 * group into a tag of the matching type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace LorvoDor
{
  public static class JsonTypes
  {
    static JsonTypes()
    {
      Key = new ClassificationType("Key");
      Number = new ClassificationType("Number");
      TrueFalseNull = new ClassificationType("TrueFalseNull");
      StringLiteral = new ClassificationType("StringLiteral");
    }

    public static ClassificationType Key { get; private set; }
    public static ClassificationType Number { get; private set; }
    public static ClassificationType TrueFalseNull { get; private set; }
    public static ClassificationType StringLiteral { get; private set; }

  }
  public class JsonTagger : TaggerBase<ClassificationTag>
  {
    public JsonTagger(ITextDocumentEditor editor)
        : base(editor)
    { }

    public override IEnumerable<TagSpan<ClassificationTag>> GetTags(NormalizedSnapshotSpanCollection spans)
    {
      // These names must match the named groups built in PrepareRegexString and the checks in
      // GetJsonClassificationType.
      string[] regexGroups = new[] { "key", "stringLiteral", "number", "TFN" };

      foreach (TextSnapshotSpan span in spans)
      {
        string totalSpanString = span.GetText();
        Regex regex = new Regex(PrepareRegexString(), RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        var mc = regex.Matches(totalSpanString);

        foreach (Match match in mc)
        {
          foreach (string groupName in regexGroups)
          {
            if (match.Groups[groupName].Success)
            {
              // match.Index is relative to the span's text, so adding span.Start gives the
              // document offset: a match at index 3 in a span starting at 100 is tagged from 103.
              // The length is the whole match, including any whitespace the pattern consumed.
              int offset = span.Start + match.Index;
              var tagspan = CreateTagSpan(this.Document.CurrentSnapshot, offset, match.Length, groupName);
              yield return tagspan;
            }
          }
        }
      }
    }

    private static string PrepareRegexString()
    {
      // A key is a quoted run on one line, possibly missing its closing quote, that counts only
      // when a colon follows; the literal pattern has the same shape but must come right after a
      // colon.
      string keyString = "(?<key>\\s*\"([^\\\"\\n]|\\.)*\"?\\s*)(?=:)";
      string stringLiteralString = "(?<stringLiteral>(?<=:)\\s*\"([^\\\"\\n]|\\.)*\"?\\s*)";
      string numberString = "(?<number>(-?)(0|([1-9][0-9]*))(\\.[0-9]+)?)";
      string trueFalseNullString = "(?<TFN>(true|false|null))";
      // Alternatives are tried in this order at each position, so a number or true/false/null is
      // chosen before either string form.
      string[] groupStringArray = { numberString, trueFalseNullString, stringLiteralString , keyString };
      StringBuilder sbJsonRegex = new StringBuilder();
      sbJsonRegex.Append("\\s*");
      // Every pattern but the last gets a trailing "|", and the whole alternation is wrapped in
      // optional whitespace.
      for (int i = 0; i < groupStringArray.Count() - 1; i++)
        sbJsonRegex.AppendFormat("{0}|", groupStringArray[i]);
      sbJsonRegex.AppendFormat("{0}", groupStringArray[groupStringArray.Count() - 1]);
      sbJsonRegex.Append("\\s*");
      return sbJsonRegex.ToString();
    }

    private static TagSpan<ClassificationTag> CreateTagSpan(TextSnapshot snapshot, int start, int len, string groupName)
    {
      TextSnapshotSpan span = new TextSnapshotSpan(snapshot, new Span(start, len));
      ClassificationTag tag = new ClassificationTag(GetJsonClassificationType(groupName));

      return new TagSpan<ClassificationTag>(span, tag);
    }

    private static ClassificationType GetJsonClassificationType(string typestring)
    {
      if (typestring == "key")
        return JsonTypes.Key;
      if (typestring == "stringLiteral")
        return JsonTypes.StringLiteral;
      if (typestring == "number")
        return JsonTypes.Number;
      if (typestring == "TFN")
        return JsonTypes.TrueFalseNull;

      return null;
    }
  }
}
