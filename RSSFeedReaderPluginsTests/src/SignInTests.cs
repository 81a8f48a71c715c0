/*
 * Tests GoogleReaderAPI sign-in against a ClientLoginServer. The server starts once for the whole
 * test assembly, and its address is published through an environment variable. Each test runs
 * Connect to completion, then checks the tokens the API kept.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Stubs;

namespace RSSFeedReader.Plugins.Tests
{
    [TestClass]
    public class SignInTests
    {
        private static ClientLoginServer _server;

        [AssemblyInitialize]
        public static void StartSignInServer(TestContext context)
        {
            _server = new ClientLoginServer();
            Environment.SetEnvironmentVariable("READER_CLIENTLOGIN_URL", _server.Url);
        }

        [AssemblyCleanup]
        public static void StopSignInServer()
        {
            _server.Dispose();
        }

        [TestMethod]
        public void ConnectReadsTheTokensOfTheReply()
        {
            var api = new GoogleReaderAPI("reader.user@mail.example", "p&ss+word");
            Assert.IsNull(ConnectAndWait(api));

            // The expected reply has three lines: SID, LSID and Auth, in that order. Each must
            // equal the matching token held by the API.
            var lines = ClientLoginServer.Reply("reader.user@mail.example").Split('\n');
            Assert.AreEqual(lines[0], "SID=" + api.SID);
            Assert.AreEqual(lines[1], "LSID=" + api.LSID);
            Assert.AreEqual(lines[2], "Auth=" + api.Auth);
        }

        [TestMethod]
        public void RefusedSignInLeavesTokensUnset()
        {
            // With an empty password the sign-in is refused. The error must be a WebException, and
            // no token may be set.
            var api = new GoogleReaderAPI("reader.user@mail.example", string.Empty);
            Assert.IsInstanceOfType(ConnectAndWait(api), typeof(System.Net.WebException));
            Assert.IsNull(api.SID);
            Assert.IsNull(api.LSID);
            Assert.IsNull(api.Auth);
        }

        /// <summary>Awaits Connect, answering what it threw.</summary>
        private static Exception ConnectAndWait(GoogleReaderAPI api)
        {
            try
            {
                // Wait throws AggregateException when the task faults, and the catch unwraps it. A
                // false return after ten seconds fails the test instead.
                Assert.IsTrue(api.Connect().Wait(TimeSpan.FromSeconds(10)));
                return null;
            }
            catch (AggregateException e)
            {
                return e.InnerException;
            }
        }
    }
}
