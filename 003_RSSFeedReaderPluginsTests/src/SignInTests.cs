using System;
using System.Threading;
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

            var lines = ClientLoginServer.Reply("reader.user@mail.example").Split('\n');
            Assert.AreEqual(lines[0], "SID=" + api.SID);
            Assert.AreEqual(lines[1], "LSID=" + api.LSID);
            Assert.AreEqual(lines[2], "Auth=" + api.Auth);
        }

        [TestMethod]
        public void RefusedSignInLeavesTokensUnset()
        {
            var api = new GoogleReaderAPI("reader.user@mail.example", string.Empty);
            Assert.IsInstanceOfType(ConnectAndWait(api), typeof(System.Net.WebException));
            Assert.IsNull(api.SID);
            Assert.IsNull(api.LSID);
            Assert.IsNull(api.Auth);
        }

        /// <summary>Runs the async void Connect and waits for it, answering what it threw.</summary>
        private static Exception ConnectAndWait(GoogleReaderAPI api)
        {
            var context = new WaitingContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                api.Connect();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            Assert.IsTrue(context.Done.Wait(TimeSpan.FromSeconds(10)));
            return context.Error;
        }

        private sealed class WaitingContext : SynchronizationContext
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public Exception Error;

            public override void OperationCompleted()
            {
                Done.Set();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Error = e;
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}
