/*
 * Checks that RequestValues keeps per-request logging values on the thread that set them. It also
 * checks that new LogRecords take up those values, that push and pop save and restore them as a
 * stack, that an HttpContext carries them across threads once it is current, and that serialize
 * and deserialize move them between threads. Each test body runs through OnOwnThread so that
 * values in thread storage are not shared with other tests. Where the thread might still hold
 * values, clearRequestValues comes first.
 */
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using Cobalt.Infrastructure.Logging;
using Xunit;

namespace Backend.Tests.Logging
{
    public class RequestValuesTests
    {
        // Each test runs on a thread of its own: without an HttpContext the values live in thread storage.
        private static void OnOwnThread(System.Action action) => Task.Factory.StartNew(action, TaskCreationOptions.LongRunning).Wait();

        [Fact]
        public void ValuesAreKeptPerThreadAndReachNewRecords()
        {
            OnOwnThread(() =>
            {
                RequestValues.clearRequestValues();
                RequestValues.setSessionID("s-1");
                RequestValues.setUserGUID("u-1");
                Assert.Equal("s-1", RequestValues.getSessionID());
                // The nested action runs on another dedicated thread, which has no HttpContext and
                // no values of its own, so the session set above is null there.
                OnOwnThread(() => Assert.Null(RequestValues.getSessionID()));
                // A LogRecord built after the setters takes up this thread's session and user,
                // which appear as elements of its XML output.
                var xml = new LogRecord("Key").getString(LogRecord.OUTPUT_TYPE.XML, true, false, null);
                Assert.Contains("<sessionID>s-1</sessionID>", xml);
                Assert.Contains("<userGUID>u-1</userGUID>", xml);
            });
        }

        [Fact]
        public void PushPopAndFlattenRestoreTheTransaction()
        {
            OnOwnThread(() =>
            {
                RequestValues.clearRequestValues();
                RequestValues.setTransactionGUID("t1");
                RequestValues.setParentGUID("p1");
                // Stack trace: this push saves (t1, p1), and the current values become (t2, t1).
                // The next push saves those, t3 is set, and the pop drops t3 and restores t2.
                RequestValues.push();
                RequestValues.setTransactionGUID("t2");
                RequestValues.setParentGUID("t1");
                RequestValues.push();
                RequestValues.setTransactionGUID("t3");
                RequestValues.pop();
                Assert.Equal("t2", RequestValues.getTransactionGUID());
                RequestValues.push();
                // After a third push, the asserts expect flatten to bring back the bottom entry,
                // t1 with parent p1, and the pop that follows to leave t1 current.
                RequestValues.flatten();
                Assert.Equal("t1", RequestValues.getTransactionGUID());
                Assert.Equal("p1", RequestValues.getParentGUID());
                RequestValues.pop();
                Assert.Equal("t1", RequestValues.getTransactionGUID());
            });
        }

        /// <summary>
        /// A worker request whose only extra header is HEADER_REQUEST_ID, so the HttpContext built
        /// on it arrives with a caller-given request id.
        /// </summary>
        private class ServiceCall : SimpleWorkerRequest
        {
            public ServiceCall() : base("", "", TextWriter.Null) { }
            public override string[][] GetUnknownRequestHeaders() => new[] { new[] { RequestValues.HEADER_REQUEST_ID, "i-caller" } };
        }

        [Fact]
        public void ARequestArrivingWithItsIdKeepsItsOwnValuesOnEveryThread()
        {
            // Both threads share this one context. Once it is current, values are read from it
            // rather than from thread storage: the earlier thread-storage session is not seen, and
            // s-2 set on the first thread is read on the second.
            var context = new HttpContext(new ServiceCall());
            OnOwnThread(() =>
            {
                RequestValues.setSessionID("earlier work");   // thread storage: no context yet
                HttpContext.Current = context;
                Assert.Null(RequestValues.getSessionID());
                RequestValues.setSessionID("s-2");
            });
            OnOwnThread(() =>
            {
                HttpContext.Current = context;
                Assert.Equal("s-2", RequestValues.getSessionID());
            });
        }

        [Fact]
        public void SerializedValuesComeBackOnAnotherThread()
        {
            string serialized = null;
            OnOwnThread(() =>
            {
                RequestValues.clearRequestValues();
                RequestValues.setRootGUID("r-9");
                RequestValues.setProduct("payroll");
                RequestValues.setHeader("x-one", "1");
                // The string carries the values to a thread that never set them, where deserialize
                // restores them.
                serialized = RequestValues.serialize();
            });
            OnOwnThread(() =>
            {
                RequestValues.deserialize(serialized);
                Assert.Equal("r-9", RequestValues.getRootGUID());
                Assert.Equal("payroll", RequestValues.getProduct());
            });
        }
    }
}
