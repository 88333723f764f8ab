/*
 * Gives the history diff two JSON texts, before and after, and checks the single entry it reports:
 * once for a removed property and once for an object added to a nested list.
 */
using XTViewModel.JsonComparer;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The history window's diff of a log entry's before and after data, on plain JSON
    /// </summary>
    public class JsonComparerTests
    {
        [Fact]
        public void RemovedPropertyIsReportedAsDeleted()
        {
            // Only Memo differs, so exactly one result is expected. Its path is joined with
            // slashes, and it keeps the removed value.
            var deleted = Assert.Single(new JsonComparer("{\"AutoID\":1,\"Name\":\"a\",\"Memo\":\"m\"}", "{\"AutoID\":1,\"Name\":\"a\"}").resultsList);
            Assert.Equal("Memo", string.Join("/", deleted.propertyPath));
            Assert.Equal("m", deleted.oldValue);
        }

        [Fact]
        public void EntryAddedToNestedListIsReported()
        {
            // The new list entry is reported with its own AutoID, 5, not the root's.
            var added = Assert.Single(new JsonComparer("{\"AutoID\":1,\"Lists\":{\"Wages\":[]}}", "{\"AutoID\":1,\"Lists\":{\"Wages\":[{\"AutoID\":5,\"X\":1}]}}").resultsList);
            Assert.Equal("New created object", added.logText);
            Assert.Equal(5, added.autoID);
        }
    }
}
