/*
 * Tests the garden shed's device list, mower pairing and PIN setup against a cloud server with
 * simulated mowers. CloudWithUser starts the server and gives the test user the mowers named by
 * serial number. The caller owns the returned host and disposes it. Some tests drive the app
 * through screen commands. Others resolve the pairing service from the session and check its
 * results against the cloud's user and mower state.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>The garden shed and mower pairing, against the cloud stand-in and its simulated mowers.</summary>
    public class GardenShedTests
    {
        /// <summary>
        /// The returned host is not disposed here, so each caller wraps it in await using. With no
        /// serial numbers the user owns nothing, and a serial number with no matching device adds
        /// nothing.
        /// </summary>
        internal static async Task<CloudHost> CloudWithUser(params string[] subscribedMowers)
        {
            var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl);
            var user = cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
            // Devices are matched by Sn, so only devices whose serial number is listed are
            // attached.
            user.DeviceIds.AddRange(cloud.State.Devices.Where(d => subscribedMowers.Contains(d.Sn)).Select(d => d.Id));
            return cloud;
        }

        /// <summary>
        /// Signs in and walks from Add device to the page with three pairing buttons. The tests
        /// then pick button 1, 2 or 3.
        /// </summary>
        private static void OpenPairingMethods(AppSession app)
        {
            app.SignIn("anna@example.com", "Secret12");
            app.Send("tap \"Add device\"");
            app.WaitFor("Batteries");
            app.Send("tap 1");
            app.WaitFor("[1] Button: Pair mower");
            app.Send("tap 1");
            app.WaitFor("Switch on the mower");
            app.Send("tap \"OK\"");
            app.WaitFor("[3] Button: Pair with PIN code");
        }

        [Fact]
        public async Task SeeMyDevicesAndTheirLiveStatus()
        {
            await using (var cloud = await CloudWithUser("TLV2024000001"))
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                app.WaitFor("Front lawn");
                app.WaitFor("Battery: 87%");
                var mower = cloud.State.Devices.Single(d => d.Sn == "TLV2024000001").Mower;
                // The mower's battery value is changed after sign-in, so the card must pick up a
                // live update, not just the first reading.
                mower.Simulate("battery", "50");
                app.WaitFor("Battery: 50%", 15);

                // back on a new garden shed (menu Home), the status is read again
                app.Send("tap \"Menu\"");
                app.Send("tap \"Home\"");
                // The second change is made after the new shed is built, so it proves the new shed
                // also receives updates.
                mower.Simulate("battery", "30");
                app.WaitFor("Battery: 30%", 15);
            }
        }

        [Fact]
        public async Task PairAMowerByItsCodeAndProtectItWithAPin()
        {
            await using (var cloud = await CloudWithUser())
            using (var app = new AppSession())
            {
                OpenPairingMethods(app);
                // Code pairing. The wrong code fails first. Then the same code that the pairing
                // theory shows succeeding pairs the mower.
                app.Send("tap 2");
                app.WaitFor("-- popup --");
                app.Send("tap \"OK\"");
                app.Send("type 1 TLV2024000001");
                app.Send("type 2 000000");
                app.Send("tap 3");
                app.WaitFor("The pairing code is wrong.");
                app.Send("tap \"OK\"");
                // The second OK follows the first; the code entry is then typed again.
                app.Send("tap \"OK\"");
                app.Send("type 2 483920");
                app.Send("tap 3");
                app.WaitFor("[1] Button: Set PIN code");
                app.Send("tap 1");
                app.WaitFor("[2] Entry");
                // The PIN is entered twice. A differing second entry is rejected, and the pair is
                // entered again before it is accepted.
                app.Send("type 2 1234");
                app.Send("tap 3");
                app.Send("type 2 4321");
                app.Send("tap 3");
                app.WaitFor("do not match");
                app.Send("type 2 1234");
                app.Send("tap 3");
                app.Send("type 2 1234");
                app.Send("tap 3");
                app.WaitFor("Your mower is paired!");
                var mower = cloud.State.Devices.Single(d => d.Sn == "TLV2024000001");
                // The PIN has to reach the simulated mower, and the mower has to reach the user's
                // account.
                Assert.True(mower.Mower.PinMatches("1234"));
                Assert.Contains(mower.Id, cloud.State.FindUser("anna@example.com").DeviceIds);
                app.Send("tap \"Go to my garden shed\"");
                app.WaitFor("Front lawn");
            }
        }

        [Fact]
        public async Task PairAMowerByScanningItsQrCode()
        {
            await using (var cloud = await CloudWithUser())
            using (var app = new AppSession())
            {
                OpenPairingMethods(app);
                app.Send("tap 1");
                app.WaitFor("-- popup --");
                app.Send("tap \"OK\"");
                app.WaitFor("Scanner: scanning");
                // The scanned text carries the serial number and pairing code separated by a bar.
                // They are the same pair used by the code test.
                app.Send("scan \"Scanner\" TLV2024000001|483920");
                app.WaitFor("TLV2024000001");
                app.Send("tap \"Continue\"");
                app.WaitFor("[1] Button: Set PIN code");
                Assert.Contains(cloud.State.Devices.Single(d => d.Sn == "TLV2024000001").Id, cloud.State.FindUser("anna@example.com").DeviceIds);
            }
        }

        [Fact]
        public async Task PairAMowerByItsPin()
        {
            await using (var cloud = await CloudWithUser())
            using (var app = new AppSession())
            {
                OpenPairingMethods(app);
                app.Send("tap 3");
                app.WaitFor("[2] Entry \"PIN code\"");
                // The second mower pairs by its PIN. The three-digit entry is refused, then 1234
                // succeeds, the same PIN the mower tests later use to start it.
                app.Send("type 1 TLV2024000002");
                app.Send("type 2 123");
                app.Send("tap 3");
                app.WaitFor("4 digits");
                app.Send("tap \"OK\"");
                app.Send("type 2 1234");
                app.Send("tap 3");
                app.WaitFor("Your mower is paired!");
                app.Send("tap \"Go to my garden shed\"");
                app.WaitFor("Back garden");
            }
        }

        [Fact]
        public async Task FollowTheInstallationGuide()
        {
            await using (var cloud = await CloudWithUser())
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"Installation guide\"");
                app.WaitFor("quickguide/page1");
                app.Send("tap \"Next\"");
                app.Send("tap \"Next\"");
                app.WaitFor("quickguide/page3");
                app.Send("tap \"Previous\"");
                app.WaitFor("quickguide/page2");
                // This returns to the shed from the guide.
                app.Send("tap 2");
                app.WaitFor("== My garden shed ==");
            }
        }

        /// <summary>
        /// Calls the pairing service directly, with no screen in between. The rows cover a good
        /// code, a wrong code, an unknown serial number and a mower that is not ready. Only a
        /// successful pairing adds any device to the account.
        /// </summary>
        [Theory]
        [InlineData("TLV2024000001", "483920", PairResult.Success)]
        [InlineData("TLV2024000001", "000000", PairResult.UserCodeValidationFailed)]
        [InlineData("TLV2099999999", "483920", PairResult.InvalidSerialNumber)]
        [InlineData("TLV2024000003", "902117", PairResult.DeviceNotReady)]
        public async Task PairingAnswersReachTheirResult(string serialNumber, string code, PairResult expected)
        {
            await using (var cloud = await CloudWithUser())
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                // The user id comes from the repository filled in by the sign-in just before.
                var res = await app.Resolve<IPairDeviceService>().HandlePairingAsync(serialNumber, code, app.Resolve<IUserRepository>().Uid);
                Assert.Equal(expected, res.Result);
                Assert.Equal(expected == PairResult.Success, cloud.State.FindUser("anna@example.com").DeviceIds.Any());
            }
        }

        /// <summary>
        /// The one-digit PIN is refused, and the mower does not end up with 0000 either. A
        /// four-digit PIN is then accepted and stored on the mower.
        /// </summary>
        [Fact]
        public async Task TheMowerTakesANewPinButTheAppRefusesPinZero()
        {
            await using (var cloud = await CloudWithUser("TLV2024000001"))
            using (var app = new AppSession())
            {
                app.SignIn("anna@example.com", "Secret12");
                var mower = cloud.State.Devices.Single(d => d.Sn == "TLV2024000001");
                var pairing = app.Resolve<IPairDeviceService>();
                Assert.False(await pairing.HandleSetPinCodeAsync(mower.Id, "0"));
                Assert.False(mower.Mower.PinMatches("0000"));
                Assert.True(await pairing.HandleSetPinCodeAsync(mower.Id, "2468"));
                Assert.True(mower.Mower.PinMatches("2468"));
            }
        }
    }
}
