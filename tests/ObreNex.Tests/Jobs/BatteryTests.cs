/*
 * Checks the battery jobs end to end by sending the app session text commands (tap, type, toggle,
 * wait) and then reading the screen, the cloud server's state and the simulated batteries. Signed
 * starts a cloud server, adds the test user owning the named batteries and runs a job. InSettings
 * builds on Signed: it signs in, waits until the card has reported a location, then opens one
 * settings tab. Static state is shared across tests: the other phones' connections, the Bluetooth
 * agent, the device manager and the batteries' fields. Dispose resets all of it, and the
 * constructor calls Dispose too, so each test starts and ends from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using BleAgent;
using nexus.protocols.ble;
using ObreNex.Host;
using ObreNex.ViewDTO.BleDeviceItem;
using ObreNex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>The battery jobs, against the cloud stand-in and the simulated batteries of batteries.json.</summary>
    public class BatteryTests : IDisposable
    {
        /// <summary>
        /// Battery finds a simulated battery by this colon-free form: it removes the colons from
        /// each battery's Address before comparing.
        /// </summary>
        private const string Lanvovo = "D43B041A2C01";
        private const string Elvelin = "D43B041A2C02";
        private const string Anna = "anna@example.com";
        /// <summary>
        /// The list is static, but xUnit builds a new instance for each test. Dispose disconnects
        /// and clears these connections, so a battery held in one test is free in the next.
        /// </summary>
        private static readonly List<IBleGattServerConnection> OtherPhones = new List<IBleGattServerConnection>();

        // before and after each test: the batteries as the file has them, free, and the Bluetooth agent afresh
        public BatteryTests() => Dispose();

        /// <summary>
        /// The other phones disconnect first, so the batteries are free before the app's agent
        /// disconnects and releases its resources. The last step sets the fields the tests rely on:
        /// the default battery at version 6 and unlocked, the other one locked. That is why the
        /// identify test expects the lock states false, true and the firmware test starts from
        /// version 6.
        /// </summary>
        public void Dispose()
        {
            OtherPhones.ForEach(p => p.Disconnect());
            OtherPhones.Clear();
            BLEWrapper.GetInstance().DisconnectAllDevice(false);
            BLEWrapper.GetInstance().ReleaseResource();
            DeviceManager.GetInstance().RemoveAllDevice();
            (Battery(Lanvovo).Version, Battery(Lanvovo).Locked, Battery(Elvelin).Locked) = (6, false, true);
        }

        /// <summary>
        /// Single throws unless exactly one simulated battery matches, so a wrong address fails
        /// loudly instead of yielding null.
        /// </summary>
        private static SimulatedBattery Battery(string mac) =>
            ((SimulatedBluetoothLowEnergyAdapter)MainActivity.Adapter).Batteries.Single(b => b.Address.Replace(":", "") == mac);

        /// <summary>
        /// This helper throws unless the cloud holds exactly one device with that MAC.
        /// </summary>
        private static CloudDevice Device(CloudHost cloud, string mac) => cloud.State.Devices.Single(d => d.Mac == mac);

        /// <summary>
        /// This always reads the default battery's properties, even when InSettings was given the
        /// other battery. A null value comes back as null.
        /// </summary>
        private static string Property(CloudHost cloud, string key) => Device(cloud, Lanvovo).Properties[key]?.ToString();

        // another phone connects to the battery: it stops advertising and this phone cannot reach it
        private static async Task TakenByAnotherPhone(string mac) =>
            OtherPhones.Add((await MainActivity.Adapter.ConnectToDevice(Battery(mac), TimeSpan.FromSeconds(1), null)).GattServer);

        /// <summary>
        /// The condition is polled up to 100 times, 100 ms apart, so for about 10 seconds. It is
        /// then checked once more inside the assert, so a condition that turns true on the last
        /// poll still passes, and a timeout fails with the given message.
        /// </summary>
        private static void Until(Func<bool> condition, string what)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition(), what);
        }

        // the dialogs shown one over another, each closed with its OK
        private static void CloseDialogs(AppSession app)
        {
            // At most three dialogs are closed. The loop stops as soon as no popup marker is left
            // on the screen.
            for (var i = 0; i < 3 && app.Screen.Contains("-- popup --"); i++)
            {
                app.Send("tap \"OK\"");
            }
        }

        private static async Task Signed(Action<CloudHost, AppSession> job, params string[] batteries)
        {
            // The app session is the inner using, so it is disposed before the cloud server it
            // talks to.
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                var user = cloud.State.AddUser(Anna, "Secret12", new JsonObject());
                // Device throws for a MAC the cloud does not know. Only the batteries passed in
                // end up on the user's account.
                user.DeviceIds.AddRange(batteries.Select(m => Device(cloud, m).Id));
                job(cloud, app);
            }
        }

        // a battery's settings (the Lanvovo's unless named) at a tab, once its card is live
        private static Task InSettings(string tab, Action<CloudHost, AppSession> job, string battery = Lanvovo) => Signed((cloud, app) =>
        {
            app.SignIn(Anna, "Secret12");
            // A Geography value on the cloud device shows that the card is live. The tabs are
            // opened only after that point.
            Until(() => Device(cloud, battery).Geography != null, "the card tells the cloud where the phone is");
            OpenSettings(app, tab);
            job(cloud, app);
        }, battery);

        private static void OpenSettings(AppSession app, string tab)
        {
            app.WaitFor("Button: Identify");
            app.Send("tap \"Settings\"");
            app.WaitFor("Tab: Settings (selected)");
            app.Send($"tap \"{tab}\"");
            app.WaitFor($"Tab: {tab} (selected)");
            // the Info tab reads its battery in the background
            app.WaitFor(tab == "Info" ? "Times in charger\n52" : "");
        }

        /// <summary>
        /// The second battery is seized after it appears in the list, so tapping it fails with a
        /// dialog. The default battery then pairs. Single also proves that the failed battery was
        /// never added to the account.
        /// </summary>
        [Fact]
        public Task PairABattery() => Signed((cloud, app) =>
        {
            app.SignIn(Anna, "Secret12");
            app.Send("tap \"Add device\"");
            app.WaitFor("[2] Button: Pair");
            app.Send("tap 2");
            app.WaitFor("Elvelin 2C:02");
            // The job delegate is synchronous, so the async helper is blocked on with Wait.
            TakenByAnotherPhone(Elvelin).Wait();
            app.Send("tap \"Elvelin 2C:02\"");
            app.WaitFor("Could not connect to the battery.", 40);
            app.Send("tap \"OK\"");
            // the page searches afresh after the dialog
            app.WaitFor("[1] Button: Lanvovo 2C:01");
            app.Send("tap \"Lanvovo 2C:01\"");
            app.WaitFor("Battery 2C01");
            Assert.Equal(Device(cloud, Lanvovo).Id, cloud.State.FindUser(Anna).DeviceIds.Single());
        });

        /// <summary>
        /// Both batteries are owned, so both cards show their percentages. The lock states false,
        /// true follow the values Dispose sets. The cast chain assumes the main page is a
        /// MasterDetailPage whose detail is a NavigationPage showing the garden shed's view model.
        /// Any other layout throws InvalidCastException.
        /// </summary>
        [Fact]
        public Task SeeTheBatteryCardAndIdentifyTheBattery() => Signed((cloud, app) =>
        {
            app.SignIn(Anna, "Secret12");
            app.WaitFor("76%");
            app.WaitFor("24%");
            app.Send("tap \"Identify\"");
            Until(() => Battery(Lanvovo).Blinks == 1, "the battery blinks");
            var shed = (ConnectedDevicesViewModel)((NavigationPage)((MasterDetailPage)app.Platform.Application.MainPage).Detail).CurrentPage.BindingContext;
            Assert.Equal(new[] { false, true }, shed.DeviceList.Cast<BleDeviceItem>().Select(c => c.BleLockState));
            var points = Device(cloud, Lanvovo).Datapoints;
            Until(() => points.ContainsKey("1") && points.ContainsKey("15"), "the card uploads the battery's data");
            Assert.Equal("37", points["1"].Value);
            // The uploaded value begins with the same coordinates the GPS tab shows.
            Assert.StartsWith("59.3326/18.0649/", points["15"].Value);
        }, Lanvovo, Elvelin);

        /// <summary>
        /// A mower is added to the account, and the second battery is seized before sign-in.
        /// Renaming the mower and going back makes the shed read its devices again. Releasing the
        /// battery afterwards then shows whether the re-read card still connects and displays 24%.
        /// </summary>
        [Fact]
        public Task TheCardsStayLiveAfterTheShedIsReadAgain() => Signed((cloud, app) =>
        {
            cloud.State.FindUser(Anna).DeviceIds.Add(cloud.State.Mower("TLV2024000002").Id);
            TakenByAnotherPhone(Elvelin).Wait();
            app.SignIn(Anna, "Secret12");
            // a renamed mower: back on the garden shed, the devices are read again
            foreach (var command in new[] { "wait \"Schedule, GPS and settings\"", "tap \"Schedule, GPS and settings\"", "wait \"Save schedule\" 15",
                "tap \"Settings\"", "type 5 Lawn two", "tap 6", "back" })
            {
                app.Send(command);
            }
            app.WaitFor("Lawn two");
            // the other phone lets the battery go: the garden shed connects to it and its card shows it
            OtherPhones.ForEach(p => p.Disconnect());
            app.WaitFor("24%", 40);
        }, Elvelin);

        [Fact]
        public Task RenameABattery() => InSettings("Settings", (cloud, app) =>
        {
            app.WaitFor("Entry \"Enter a name\": Battery 2C01");
            app.Send("type 5 Shed battery");
            app.Send("tap 6");
            // This relies on Property reading the default battery, which is also the battery
            // InSettings opened here.
            Until(() => Property(cloud, "device_name") == "Shed battery", "the name is saved");
        });

        [Fact]
        public Task LockAndUnlockABattery() => InSettings("Settings", (cloud, app) =>
        {
            app.Send("toggle 7");
            // The lock has to reach both places: the simulated battery and the cloud's
            // lock_account, which must hold the user's address.
            Until(() => Battery(Lanvovo).Locked && Property(cloud, "lock_account") == Anna, "locked");
            // Removal is refused while the battery is locked, and the switch stays on after the
            // dialog.
            app.Send("tap \"Remove battery\"");
            app.WaitFor("The battery is locked. Unlock it before you remove it.");
            app.Send("tap \"OK\"");
            app.WaitFor("[7] Switch \"Lock battery\": on");
            app.Send("toggle 7");
            // Unlocking clears the battery's flag and empties lock_account in the cloud.
            Until(() => !Battery(Lanvovo).Locked && Property(cloud, "lock_account") == "", "unlocked");
        });

        [Fact]
        public Task ANameOrLockTheCloudRefusesIsNotTaken() => InSettings("Settings", (cloud, app) =>
        {
            // the battery was removed from the account on another phone: the cloud refuses its changes
            cloud.State.FindUser(Anna).DeviceIds.Clear();
            app.Send("type 5 Shed battery");
            app.Send("tap 6");
            app.WaitFor("Could not change the name.");
            CloseDialogs(app);
            Assert.Contains("[6] Button: OK\n", app.Screen);
            app.Send("toggle 7");
            app.WaitFor("-- popup --");
            CloseDialogs(app);
            app.WaitFor("[7] Switch \"Lock battery\": off");
            // The switch falls back to off, and the simulated battery was never locked.
            Assert.False(Battery(Lanvovo).Locked);
        });

        /// <summary>
        /// The second battery starts locked (Dispose sets this) and is seized by another phone. If
        /// the cloud names another account, the lock is refused as foreign. If it names this user,
        /// the lock is refused because the battery is unreachable. Either way the switch stays on
        /// and the battery stays locked.
        /// </summary>
        [Theory]
        [InlineData("bob@example.com", "This battery is locked by another account.")]
        [InlineData(Anna, "The battery is not connected. Connect to it and try again.")]
        public Task AnUnreachableOrForeignLockStays(string lockAccount, string message) => Signed((cloud, app) =>
        {
            // This is set before sign-in, so the card reads it when it loads.
            Device(cloud, Elvelin).Properties["lock_account"] = lockAccount;
            TakenByAnotherPhone(Elvelin).Wait();
            app.SignIn(Anna, "Secret12");
            app.WaitFor("Locked");
            app.Send("tap \"Settings\"");
            app.WaitFor("Switch \"Lock battery\": on");
            app.Send("toggle 7");
            app.WaitFor(message);
            app.Send("tap \"OK\"");
            app.WaitFor("Switch \"Lock battery\": on");
            Assert.True(Battery(Elvelin).Locked);
        }, Elvelin);

        /// <summary>
        /// After confirming, the shed shows its empty state and the account has no devices left.
        /// </summary>
        [Fact]
        public Task RemoveABattery() => InSettings("Settings", (cloud, app) =>
        {
            app.Send("tap \"Remove battery\"");
            app.WaitFor("Do you want to remove this battery from your account?");
            app.Send("tap \"OK\"");
            app.WaitFor("You have no devices yet.");
            Assert.Empty(cloud.State.FindUser(Anna).DeviceIds);
        });

        [Fact]
        public Task SeeBatteryDetails() => InSettings("Info", (cloud, app) =>
        {
            // Version 6 comes from Dispose.
            Assert.Contains("Firmware version\n6\n", app.Screen);
            Assert.Contains("Charge cycles\n37\n", app.Screen);
            Assert.Contains("LB40-4.0", app.Screen);
            Assert.Contains("LV2411171025241112345610", app.Screen);
            // the info page's moving box stops once the page is left
            var box = ((TabbedPage)((NavigationPage)((MasterDetailPage)app.Platform.Application.MainPage).Detail).CurrentPage).CurrentPage.FindByName<View>("translatebox");
            app.Send("back");
            app.WaitFor("== My garden shed ==");
            // The first 2.5 s lets any movement settle. Then eight samples of TranslationX are
            // taken 300 ms apart, and a single distinct value proves that the box no longer moves.
            Thread.Sleep(2500);
            Assert.Single(Enumerable.Range(0, 8).Select(i =>
            {
                Thread.Sleep(300);
                return box.TranslationX;
            }).Distinct());
        });

        [Fact]
        public Task TakeAndViewTheWarrantyReceipt() => InSettings("Info", (cloud, app) =>
        {
            var photo = Path.GetTempFileName();
            // These bytes are the exact content the cloud must end up storing. Single also proves
            // that only one file was uploaded.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
            app.Send("photo " + photo);
            app.Send("tap \"Take a photo of the receipt\"");
            app.WaitFor("Receipt photo saved");
            Assert.Equal(File.ReadAllBytes(photo), cloud.State.Files.Values.Single().Data);
            Assert.Contains("/v2/xfile/", Property(cloud, "receipt_picture"));
            // After the restart, the Info tab is opened directly, without InSettings. This shows
            // the receipt link survives a fresh start.
            app.Restart();
            OpenSettings(app, "Info");
            app.Send("tap \"View receipt\"");
            app.WaitFor("Warranty receipt");
            app.Send("tap \"Back\"");
            app.WaitFor("Take a photo of the receipt");
        });

        /// <summary>
        /// The update moves the battery from 6 to 7. The app's own record is polled separately
        /// because it is read after the update. The null-conditional keeps polling while the device
        /// is not yet registered. Reopening the tab then reports that no newer firmware exists.
        /// </summary>
        [Fact]
        public Task UpdateTheFirmwareOverBluetooth() => InSettings("Info", (cloud, app) =>
        {
            app.Send("tap \"DFU\"");
            app.WaitFor("Current version: 6");
            app.WaitFor("New version: 7");
            app.Send("tap \"Update firmware\"");
            app.WaitFor("The firmware has been updated.", 30);
            app.Send("tap \"OK\"");
            app.WaitFor("== My garden shed ==");
            Assert.Equal(7, Battery(Lanvovo).Version);
            Until(() => DeviceManager.GetInstance().GetDevice(Lanvovo)?.Battery_mcu_version == 7, "the app reads the new version");
            OpenSettings(app, "Info");
            app.Send("tap \"DFU\"");
            app.WaitFor("Current version: 7");
            app.WaitFor("The firmware is up to date.");
        });

        [Fact]
        public Task SeeWhereABatteryWasLastSeen() => InSettings("GPS", (cloud, app) =>
        {
            app.WaitFor("(59.3326, 18.0649)");
            app.WaitFor("Date:");
        });

        /// <summary>
        /// Each row opens the named battery and expects its own tool image. The Tools tab URL then
        /// carries that battery's model and tool, with the same brand parameter for both rows.
        /// </summary>
        [Theory]
        [InlineData(Lanvovo, "LB40-4.0", "LT40-HT")]
        [InlineData(Elvelin, "EB50-2.5", "LT50-LB")]
        public Task FindToolsForTheBattery(string battery, string model, string tool) => InSettings("Settings", (cloud, app) =>
        {
            app.WaitFor(tool + ".png");
            app.Send($"tap \"{tool}.png\"");
            app.WaitFor("Tab: Tools (selected)");
            app.WaitFor($"/v1/Home/ShowToolsList?modelNumber={model}&toolsModelNumber={tool}&brand=Lanvovo");
        }, battery);
    }
}
