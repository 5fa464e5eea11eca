/*
 * Exercises the queue side of the logging library: the JMS appender, the queue producers and
 * consumers, message expiry, and ConnectionManager pools. Connection and pool names come from the
 * test configuration. Drain empties a queue both before a test and to collect what the test sent.
 * Some tests reach private ConnectionManager fields by reflection to set up expiry and backlog
 * cases, then put that state back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cobalt.Infrastructure.Logging.Jms;
using Cobalt.Infrastructure.Logging.Jms.QueueMiddleware;
using MelvaBex.Bcl.Core.Diagnostics;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Logging
{
    /// <summary>
    /// The queue side of 004 on stubs/IBM.XMS: factories, queues and pools come from the test App.config.
    /// One collection with the log4net tests, since all share the ConnectionManager and log4net.
    /// </summary>
    [Collection("log4net")]
    public class QueueTests
    {
        /// <summary>
        /// The method passed to every logging call as the origin of the record.
        /// </summary>
        private static readonly MethodBase Caller = MethodBase.GetCurrentMethod();

        /// <summary>
        /// Reads until a 300 ms receive returns null, so it returns every message already on the
        /// queue, in arrival order.
        /// </summary>
        private static List<string> Drain(string connectionName, string queueName)
        {
            var consumer = JMSManager.getQueueConsumer(connectionName, queueName);
            var messages = new List<string>();
            string message;
            while ((message = consumer.receiveMessage(300)) != null)
                messages.Add(message);
            return messages;
        }

        [Fact]
        public void AppenderShipsEachRecordToTheQueue()
        {
            // Empties the queue first, so messages left by earlier tests do not reach the
            // assertions.
            Drain("tests", "logQueue");
            Log4NetConfig.Configure(@"<appender name=""queue"" type=""Cobalt.Infrastructure.Logging.JMSQueueAppender, Cobalt.Infrastructure.Logging"">
                    <QueueConnectionName value=""tests"" /><QueueName value=""logQueue"" />
                    <layout type=""Cobalt.Infrastructure.Logging.LogRecordJSONLayout, Cobalt.Infrastructure.Logging""><AddLocalValues value=""true"" /></layout></appender>
                <logger name=""App""><level value=""ALL"" /><appender-ref ref=""queue"" /></logger>");
            ApplicationLogger.LogInfo(Caller, "Queue.First", "one");
            // Named arguments pass the exception and error key. The stack trace of the exception
            // ends up in the record's stacktrace field.
            ApplicationLogger.LogError("two", Caller, exception: new InvalidOperationException("broken"), errorKey: "Queue.Second");

            var records = Drain("tests", "logQueue").Select(JObject.Parse).ToList();
            Assert.Equal(new[] { "Queue.First", "Queue.Second" }, records.Select(r => (string)r["key"]));
            // The appName value comes from the test configuration, not from this call.
            Assert.Equal("backendtests", (string)records[0]["appName"]);
            Assert.Contains("broken", (string)records[1]["stacktrace"]);
        }

        [Fact]
        public void ManagerSendsTextAndBytesThroughAPoolAndReceivesThem()
        {
            Drain("tests", "logQueue");
            // The producer sends through a connection taken from the named pool, and the test
            // reads it back through the direct "tests" connection.
            var producer = JMSManager.getQueueProducerFromPool("poolPriority", "logQueue");
            producer.sendTextMessage("text message");
            // The bytes message carries a non-ASCII character, so the test also checks that text
            // encoding survives the round trip.
            producer.sendBytesMessage("bytes message ñ");
            Assert.Equal(new[] { "text message", "bytes message ñ" }, Drain("tests", "logQueue"));
            // An unknown pool throws exactly System.Exception, since Assert.Throws does not accept
            // subclasses.
            Assert.Throws<Exception>(() => JMSManager.getQueueProducerFromPool("noSuchPool", "logQueue"));
        }

        [Fact]
        public void MessagesOutlivingTheirTimeToLiveAreDropped()
        {
            Drain("tests", "ttlQueue");
            var connection = ConnectionManager.Manager.GetConnection("tests");
            // One message with a 100 ms time to live and one with six hours, both on the same
            // queue.
            connection.Submit("ttlQueue", "short", null, 100);
            connection.Submit("ttlQueue", "long", null, 6L * 60 * 60 * 1000);
            // This message has no time to live of its own; the queue's 100 ms expiry applies.
            JMSManager.getQueueProducer("tests", "expQueue").sendTextMessage("queue expiry of 100 ms");
            // A 300 ms wait is longer than both 100 ms limits and much shorter than six hours.
            Thread.Sleep(300);
            Assert.Equal(new[] { "long" }, Drain("tests", "ttlQueue"));
            Assert.Empty(Drain("tests", "expQueue"));
        }

        /// <summary>
        /// Each pool's factories are listed in its configured order. After an error on each of
        /// three factories, the pool wraps back to the first one.
        /// </summary>
        [Theory]
        [InlineData("poolPriority", "p1a,p1b,p1c,p1a")]
        [InlineData("poolRoundRobin", "r1a,r1b,r1c,r1a")]
        public void PoolsMoveToTheNextFactoryInTheirOrderAfterAFailure(string pool, string expected)
        {
            var used = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                var connection = ConnectionManager.Manager.GetConnection(pool);
                // The same connection comes back until an error is reported for it.
                Assert.Same(connection, ConnectionManager.Manager.GetConnection(pool));
                used.Add(connection.ConnectionFactoryName);
                // Reporting the error retires the current connection, so the next GetConnection
                // moves to the next factory.
                ConnectionManager.NotifyOnError(connection, new MiddlewareException("queue manager went away"));
            }
            Assert.Equal(expected, string.Join(",", used));
        }

        [Fact]
        public void ABacklogWithAnExpiredConnectionWaitsForTheCleanupWhenTheLastCheckIsOverdue()
        {
            var manager = ConnectionManager.Manager;
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            // The backlog of inactive connections is a private list, locked here because the
            // manager locks it too.
            var inactive = (List<Connection>)typeof(ConnectionManager).GetField("mInactiveConnections", Private).GetValue(manager);
            Connection[] others;
            lock (inactive) { others = inactive.ToArray(); inactive.Clear(); }   // the backlog is this test's own
            try
            {
                // Ten failed connections fill the backlog.
                for (int i = 0; i < 10; i++)
                    ConnectionManager.NotifyOnError(manager.GetConnection("poolRandom"), new MiddlewareException("queue manager went away"));
                // Backdating the oldest inactive connection by three minutes makes it count as
                // expired.
                typeof(Connection).GetField("mLastAccessed", Private).SetValue(inactive[0], DateTime.Now.AddMinutes(-3).Ticks);
                // Backdating the last expiry check by 45 seconds makes the cleanup overdue, so the
                // next GetConnection waits for it.
                typeof(ConnectionManager).GetField("mLastExpiryCheck", Private).SetValue(manager, DateTime.Now.AddSeconds(-45).Ticks);

                var waiting = Task.Run(() => manager.GetConnection("poolRandom"));
                // Up to a second for the caller to block; the result is not checked at this point.
                waiting.Wait(1000);
                // The cleanup pass closes the expired connection and wakes the waiting caller.
                typeof(ConnectionManager).GetMethod("CheckInactiveConnections", Private).Invoke(manager, null);
                // Result blocks until the woken caller returns a connection.
                Assert.NotNull(waiting.Result);
            }
            finally
            {
                // Closes the connections this test created and restores the backlog it moved
                // aside.
                lock (inactive) { inactive.ForEach(c => c.Close()); inactive.Clear(); inactive.AddRange(others); }
            }
        }

        [Fact]
        public void RandomPoolsShuffleTheirFactories()
        {
            var firsts = new HashSet<string>();
            // RefreshAll reshuffles the random pool, so up to 60 refreshes are tried until two
            // different first factories appear.
            for (int i = 0; i < 60 && firsts.Count < 2; i++)
            {
                ConnectionManager.Manager.RefreshAll();
                firsts.Add(ConnectionManager.Manager.GetConnection("poolRandom").ConnectionFactoryName);
            }
            Assert.Subset(new HashSet<string> { "x1a", "x1b", "x1c" }, firsts);
            Assert.True(firsts.Count > 1);
        }

        [Fact]
        public void AppenderPausesAfterMaxConnectionFailures()
        {
            // After two failed connections in a row, the appender drops records for 1000 ms
            // without trying to connect.
            Log4NetConfig.Configure(@"<appender name=""unreachable"" type=""Cobalt.Infrastructure.Logging.JMSQueueAppender, Cobalt.Infrastructure.Logging"">
                    <QueueConnectionName value=""noHostFactory"" /><QueueName value=""logQueue"" /><MaxConnectionFailures value=""2"" /><ThrowAwayTimeAfterConnFailures value=""1000"" />
                    <layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" /></appender>
                <logger name=""App""><level value=""ALL"" /><appender-ref ref=""unreachable"" /></logger>");
            // Counts append failures in the Application event log, which LocalEventLog keeps in
            // per-process files.
            Func<int> failures = () => new EventLog("Application").Entries.Cast<EventLogEntry>().Count(e => e.Message.Contains("Cound not append to appender named [unreachable]"));
            // Earlier tests may have logged failures already, so only the difference from this
            // count is checked.
            int before = failures();
            for (int i = 0; i < 3; i++)
                ApplicationLogger.LogInfo(Caller, "Queue.Lost", "x");
            Assert.Equal(2, failures() - before);   // the third is dropped without trying
            // 1200 ms outlasts the 1000 ms pause.
            Thread.Sleep(1200);
            ApplicationLogger.LogInfo(Caller, "Queue.Lost", "x");
            ApplicationLogger.LogInfo(Caller, "Queue.Lost", "x");
            Assert.Equal(3, failures() - before);   // one try after the pause, which starts a new one
        }
    }
}
