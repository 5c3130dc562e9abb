/*
 * Checks that the controls on a paired mower's card reach the simulated mower, and that the
 * mower's state and requests come back to the app. CloudWithMower reuses the garden-shed setup to
 * give the user one mower, and returns the host with that mower's device. Each test disposes the
 * host. Some tests tap the card. Others call the device service directly and poll the mower's
 * datapoint 32 until its JSON reflects the command.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Enums;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>Operating a paired mower from its garden-shed card, against the simulated mowers.</summary>
    public class MowerOperationTests
    {
        /// <summary>
        /// The caller owns the host and disposes it. Single throws if the serial number is not
        /// among the cloud's devices.
        /// </summary>
        private static async Task<(CloudHost Cloud, CloudDevice Mower)> CloudWithMower(string serialNumber)
        {
            var cloud = await GardenShedTests.CloudWithUser(serialNumber);
            return (cloud, cloud.State.Devices.Single(d => d.Sn == serialNumber));
        }

        /// <summary>
        /// Button 3 changes its label with the state. Park leads to "Parked by user" and Resume,
        /// Resume leads to Mowing and Pause, and Pause leads to Paused.
        /// </summary>
        [Fact]
        public async Task StartPauseAndParkTheMower()
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000001");
            await using (cloud)
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                app.WaitFor("[3] Button: Park");
                app.Send("tap 3");
                app.WaitFor("Parked by user", 15);
                app.WaitFor("[3] Button: Resume");
                app.Send("tap 3");
                app.WaitFor("Mowing", 15);
                app.WaitFor("[3] Button: Pause");
                app.Send("tap 3");
                app.WaitFor("Paused", 15);
            }
        }

        /// <summary>
        /// This mower asks for its PIN when resumed. 9999 is refused, and after OK the request is
        /// made again and 1234 starts it.
        /// </summary>
        [Fact]
        public async Task StartAMowerThatAsksForItsPin()
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000002");
            await using (cloud)
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                app.WaitFor("[3] Button: Pause");
                app.Send("tap 3");
                app.WaitFor("[3] Button: Resume", 15);
                app.Send("tap 3");
                app.WaitFor("Start: Back garden", 15);
                app.Send("type 2 9999");
                app.Send("tap 3");
                app.WaitFor("Wrong PIN code.", 15);
                app.Send("tap \"OK\"");
                app.Send("tap 3");
                app.WaitFor("Start: Back garden", 15);
                app.Send("type 2 1234");
                app.Send("tap 3");
                app.WaitFor("Mowing", 15);
            }
        }

        /// <summary>
        /// The test clears the simulated mower, then sends one of its notifications. The first row
        /// is answered at once. The second row is first answered with characters the mower does not
        /// accept, so it is asked again.
        /// </summary>
        [Theory]
        [InlineData("1", "Start: Back garden", null)]
        [InlineData("4", "Ack alarm: Back garden", "\u0661\u0662\u0663\u0664")]
        public async Task AnswerTheMowersPinRequest(string notification, string request, string unreadablePin)
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000002");
            await using (cloud)
            using (var app = new AppSession())
            {
                mower.Mower.Simulate("clear", null);
                app.SignIn("anna@example.com", "Secret12");
                mower.Mower.Simulate("notify", notification);
                app.WaitFor(request, 30);
                if (unreadablePin != null)
                {
                    // digits of an Arabic keyboard fill the PIN field; the mower reads only 0-9, so the PIN is wrong and asked for again
                    app.Send("type 2 " + unreadablePin);
                    app.Send("tap 3");
                    app.WaitFor("Wrong PIN code.", 15);
                    app.Send("tap \"OK\"");
                    app.WaitFor(request, 30);
                }
                app.Send("type 2 1234");
                app.Send("tap 3");
                // Polls up to 50 times, 100 ms apart, while the datapoint still holds the sent
                // notification. The assert then requires it to have been reset to 0 by the answer.
                for (var i = 0; i < 50 && mower.Mower.Datapoints()["32"].Value.Contains("\"notification_to_backend\":" + notification); i++)
                {
                    await Task.Delay(100);
                }
                Assert.Contains("\"notification_to_backend\":0", mower.Mower.Datapoints()["32"].Value);
            }
        }

        [Fact]
        public async Task ReadTheMowersError()
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000002");
            await using (cloud)
            using (var app = new AppSession())
            {
                // The error is set before sign-in. It must appear both on the card and as the
                // repository's last error event.
                mower.Mower.Simulate("error", "12");
                app.SignIn("anna@example.com", "Secret12");
                app.WaitFor("[3] Button: Error", 15);
                app.Send("tap 3");
                app.WaitFor("Mower error 12. Clock:");
                Assert.Equal(12, app.Resolve<IMowerStateRepository>().GetCurrentStateForMower(mower.Id).LastErrorEventId);
            }
        }

        [Fact]
        public async Task AMowerThatStopsAnsweringIsShownOfflineUntilARefreshFindsItAgain()
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000001");
            await using (cloud)
            using (var app = new AppSession())
            {
                mower.Mower.Simulate("offline", null);
                app.SignIn("anna@example.com", "Secret12");
                app.WaitFor("Offline", 15);
                Assert.Contains("Last online:", app.Screen);
                mower.Mower.Simulate("online", null);
                // Taps button 2 on the offline card, after which the battery reading returns.
                app.Send("tap 2");
                app.WaitFor("Battery: 87%", 15);
            }
        }

        [Fact]
        public async Task StartPauseAndParkPacketsChangeTheMowersState()
        {
            var (cloud, mower) = await CloudWithMower("TLV2024000002");
            await using (cloud)
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                var devices = app.Resolve<IDeviceService>();
                // Status parses datapoint 32 and takes its request object back to JSON text.
                // Becomes polls that text up to 50 times, 100 ms apart, then asserts on it.
                string Status() => JsonNode.Parse(mower.Mower.Datapoints()["32"].Value)["request"].ToJsonString();
                async Task Becomes(string state)
                {
                    for (var i = 0; i < 50 && !Status().Contains(state); i++)
                    {
                        await Task.Delay(100);
                    }
                    Assert.Contains(state, Status());
                }

                await devices.StopMowerAsync(mower.Id);
                await Becomes("\"mower_main_state\":3");
                // A wrong PIN leaves the state value where the stop left it. Only the right PIN
                // changes it.
                await devices.StartMowerAsync(mower.Id, 0, 9999);
                await Becomes("\"mower_main_state\":3");
                await devices.StartMowerAsync(mower.Id, 0, 1234);
                await Becomes("\"mower_main_state\":4");
                await devices.ParkMowerAsync(mower.Id);
                // For park, the whole run of fields in the request is compared, not just the
                // state.
                await Becomes("\"mower_main_state\":2,\"next_start\":0,\"battery_status\":64,\"source_for_next_start\":4");

                // a mower that stopped answering takes no command: pause and park say so
                mower.Mower.Simulate("offline", null);
                // Once the mower is offline, both commands come back with ServerError in Data.
                Assert.Equal(ReturnCode.ServerError, (await devices.StopMowerAsync(mower.Id)).Data);
                Assert.Equal(ReturnCode.ServerError, (await devices.ParkMowerAsync(mower.Id)).Data);
            }
        }
    }
}
