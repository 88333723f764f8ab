using BelreRia;
using XTCoreConnector;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The user fields of a node, through PrivoZoClient as the node's property tab calls it
    /// </summary>
    public class UserFieldsTests : IClassFixture<CoreFixture>
    {
        private readonly CoreFixture _core;
        private readonly CoreClient _client;
        private readonly PrivoZoClient _fields = new PrivoZoClient();

        public UserFieldsTests(CoreFixture core)
        {
            _core = core;
            _client = core.Login();
            _fields.SetSessionData(_client.GetApplication());
        }

        [Fact]
        public void NodeFieldsAreReadAndSaved()
        {
            var tree = _client.GetPackageMethods();
            int node = PackageTreeTests.Add(tree, PackageTreeTests.Add(tree, -1, "Fields"), "Article");
            var fields = _fields.GetNodeFields(node);
            Assert.True(string.IsNullOrEmpty(fields.ArticleNr) && string.IsNullOrEmpty(fields.AdditionalInfo));

            fields.ArticleNr = "A-4711";
            fields.AdditionalInfo = "delivered in parts";
            _fields.SaveNodeFields(node, fields);

            // read back in a new session, on the node the user selects in the tree
            var session = _core.Login();
            Assert.Equal("Article", session.GetPackageMethods().GetPackageLists(node).Node.Caption);
            var read = new PrivoZoClient();
            read.SetSessionData(session.GetApplication());
            Assert.Equal("A-4711", read.GetNodeFields(node).ArticleNr);
            Assert.Equal("delivered in parts", read.GetNodeFields(node).AdditionalInfo);
        }
    }
}
