/*
 * Runs an MSTest check that connects a GoogleReaderAPI client before each test, then expects the
 * fetched feed list to differ from an empty string.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace RSSFeedReader.Plugins.Tests
{
    [TestClass]
    public class GoogleReaderAPITests
    {
        [TestInitialize]
        public void Init()
        {
            // Wait blocks until the connection task finishes, so each test starts connected.
            _grAPI.Connect().Wait();
        }

        [TestMethod]
        public void ListAllFeeds()
        {
            Assert.AreNotEqual(string.Empty, _grAPI.GetFeedsList().Result);
        }

        private GoogleReaderAPI _grAPI = new GoogleReaderAPI("reader.user@mail.example", "<password>");
    }
}
