/*
 * Checks that SubscribeDataPointService keeps reading a device's datapoints through DeviceService
 * from a cloud that Cloud (from DeviceServiceTests) serves, with a handler answering every request
 * with a status code and body. Each test subscribes device 7, waits for callbacks, unsubscribes
 * some or all datapoints, and checks what is heard afterwards. Every test ends with
 * UnSubscribeAllDataPointsForDevice so no timer keeps polling once the cloud is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ApplicationModels.Enums;
using Newtonsoft.Json;
using Services;
using Xunit;
using static ObreNex.Tests.Services.DeviceServiceTests;

namespace ObreNex.Tests.Services
{
    // the mower's status (32) and error (33) datapoints are read from the device status at once and every 5 s after;
    // a subscriber hears of each new value (a new report time)
    public class SubscribeDataPointServiceTests
    {
        /// <summary>
        /// The first report every test starts from; both datapoints carry the 10:00 report time.
        /// </summary>
        private static readonly string Status = Reported("10:00");

        /// <summary>
        /// Builds the device status body; datapoints 32 and 33 share one report time, so
        /// Reported("10:05") makes both look new at once.
        /// </summary>
        private static string Reported(string time) => JsonConvert.SerializeObject(new
        {
            datapoints = new Dictionary<string, object>
            {
                ["32"] = new { value = "status", report_time = $"2026-01-01T{time}:00Z" },
                ["33"] = new { value = "error", report_time = $"2026-01-01T{time}:00Z" }
            }
        });

        /// <summary>
        /// Fails the test instead of hanging when the condition is not met within the limit (10 s
        /// unless given).
        /// </summary>
        private static void Until(Func<bool> condition, int seconds = 10) => Assert.True(SpinWait.SpinUntil(condition, seconds * 1000));

        [Fact]
        public void UnsubscribingSomeDatapoints_KeepsPollingTheOthers()
        {
            // A local the handler captures, so reassigning it later changes what every following
            // request returns.
            var status = Status;
            using (Cloud(request => (200, status), out var address))
            {
                var service = new SubscribeDataPointService(new DeviceService(new LoggedOutUser(), new OneEnvironment(address)));
                var heard = new ConcurrentQueue<int>();

                service.SubscribeDataPoints(7, new List<XlinkParameter> { XlinkParameter.BackendApi1, XlinkParameter.BackendApi5 }, (sender, e) => heard.Enqueue(e.DataPointIndex));
                // Both indices come from the read made at subscription, before any timer poll.
                Until(() => heard.Contains(32) && heard.Contains(33));
                service.UnSubscribeDataPoints(7, new List<int> { 33 });
                // A later report time lets the next poll count datapoint 32 as a new value.
                status = Reported("10:05");

                // A second 32 can only come from a timer poll, proving polling went on after 33
                // was dropped; 15 s covers the 5 s interval.
                Until(() => heard.Count(index => index == 32) == 2, 15);
                service.UnSubscribeAllDataPointsForDevice(7);
            }
        }

        [Fact]
        public void AnUnsubscribedCallback_IsNotCalledAfterALaterSubscribe()
        {
            using (Cloud(request => (200, Status), out var address))
            {
                var service = new SubscribeDataPointService(new DeviceService(new LoggedOutUser(), new OneEnvironment(address)));
                int first = 0, second = 0;
                var points = new List<XlinkParameter> { XlinkParameter.BackendApi1 };

                service.SubscribeDataPoints(7, points, (sender, e) => Interlocked.Increment(ref first));
                Until(() => first == 1);
                service.UnSubscribeAllDataPointsForDevice(7);
                service.SubscribeDataPoints(7, points, (sender, e) => Interlocked.Increment(ref second));

                Until(() => second == 1);
                // The first callback was heard once and was not called by the later subscription.
                Assert.Equal(1, first);
                service.UnSubscribeAllDataPointsForDevice(7);
            }
        }

        // the timer polls 5 s after the subscription: unsubscribing while its status read is under way ends it quietly
        [Fact]
        public void UnsubscribingDuringAPoll_EndsThePoll()
        {
            int reads = 0;
            using (var polling = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            using (Cloud(request =>
            {
                // The first request is the read at subscription, so the second is the first timer
                // poll; it is held open until released.
                if (Interlocked.Increment(ref reads) == 2)
                {
                    polling.Set();
                    // Bounded, so the handler cannot block the cloud forever if the test fails
                    // early.
                    release.Wait(20000);
                }
                return (200, Status);
            }, out var address))
            {
                var service = new SubscribeDataPointService(new DeviceService(new LoggedOutUser(), new OneEnvironment(address)));
                var heard = 0;
                var points = new List<XlinkParameter> { XlinkParameter.BackendApi1 };

                service.SubscribeDataPoints(7, points, (sender, e) => { });
                Assert.True(polling.Wait(15000));
                // Unsubscribes while the poll's status read is still waiting on the cloud.
                service.UnSubscribeAllDataPointsForDevice(7);
                release.Set();
                // Gives the released poll time to finish before the new subscription starts.
                Thread.Sleep(500);

                service.SubscribeDataPoints(7, points, (sender, e) => Interlocked.Increment(ref heard));
                // The new subscription must still be heard.
                Until(() => heard == 1);
                service.UnSubscribeAllDataPointsForDevice(7);
            }
        }
    }
}
