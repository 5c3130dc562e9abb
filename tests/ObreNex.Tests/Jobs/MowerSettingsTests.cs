/*
 * Drives the app's mower settings screens end to end against the fake cloud from CloudServer, and
 * calls the device service directly for the rules beneath them. Run starts the cloud, links the
 * chosen mower to a new user, puts the mower in its simulated state and signs the app in, then
 * hands the session and mower to the test. Open adds the navigation to one settings tab, and
 * WithService skips the UI and uses the resolved IDeviceService instead. UI tests send text
 * commands to the session. They then either wait for screen text or poll the mower's datapoints
 * with Until, because the app's writes reach the cloud asynchronously.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ObreNex.ViewDTO;
using ObreNex.Views.ReusableControls;
using XlinkCloud;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>The mower's settings and security, against "Back garden" (PIN 1234, security level 9), and their rules.</summary>
    public class MowerSettingsTests
    {
        /// <summary>
        /// The mower must be linked and put in its simulated state before SignIn, so the app's
        /// first device load already sees it. The simulate text is split on spaces: the first word
        /// is the mode and the second its argument, or null when there is none. For example, "clock
        /// -30" gives ("clock", "-30") and "online" gives ("online", null).
        /// </summary>
        private static async Task Run(string sn, string simulate, Func<AppSession, CloudDevice, Task> body)
        {
            // The usings unwind from the inside out, so the app session is disposed before the
            // cloud.
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                var mower = cloud.State.Mower(sn);
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject()).DeviceIds.Add(mower.Id);
                mower.Mower.Simulate(simulate.Split(' ')[0], simulate.Split(' ').ElementAtOrDefault(1));
                app.SignIn("anna@example.com", "Secret12");
                await body(app, mower);
            }
        }

        /// <summary>
        /// Waiting for "Save schedule" confirms that the settings page has loaded before a tab is
        /// tapped. The job runs synchronously, so the returned task is already complete. By default
        /// the mower is online and has a known GPS position.
        /// </summary>
        private static Task Open(string tab, Action<AppSession, CloudDevice> job, string sn = "TLV2024000002", string simulate = "online") => Run(sn, simulate, (app, mower) =>
        {
            Send(app, "wait \"Schedule, GPS and settings\"", "tap \"Schedule, GPS and settings\"", "wait \"Save schedule\" 15", $"tap \"{tab}\"");
            job(app, mower);
            return Task.CompletedTask;
        });

        /// <summary>
        /// Passes the mower's cloud id rather than its serial number, because the service methods
        /// take the id.
        /// </summary>
        private static Task WithService(Func<IDeviceService, int, Task> rule) =>
            Run("TLV2024000002", "online", (app, mower) => rule(app.Resolve<IDeviceService>(), mower.Id));

        private static void Send(AppSession app, params string[] commands)
        {
            foreach (var command in commands)
            {
                app.Send(command);
            }
        }

        /// <summary>
        /// Polls for at most 10 seconds and fails the test if the condition is still false by then.
        /// </summary>
        private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 10000));

        /// <summary>
        /// A missing datapoint reads as the empty string, so Contains checks on it stay false and
        /// Until keeps polling instead of throwing.
        /// </summary>
        private static string Answer(CloudDevice mower, string index) => mower.Mower.Datapoints().TryGetValue(index, out var point) ? point.Value : "";

        /// <summary>
        /// Opens the security screen and submits the PIN typed into control 2 with button 3. The
        /// default is the mower's configured PIN.
        /// </summary>
        private static void Unlock(AppSession app, string pin = "1234") => Send(app, "tap \"Security settings\"", $"type 2 {pin}", "tap 3", "show");

        [Fact]
        public Task EditTheWeeklySchedule() => Open("Schedule", (app, mower) =>
        {
            // The existing second timer must be visible first, so the reset below can be seen to
            // remove it.
            app.WaitFor("17:30-19:00");
            Send(app, "tap \"Reset schedule\"", "toggle 9", "set 10 18:00", "set 11 20:15", "tap \"Save schedule\"");
            // 18:00 to 20:15 is 135 minutes, so the saved timer's length shows that the mower
            // received the new times.
            Until(() => Answer(mower, "125").Contains("\"monday_timer_2_length_minutes\":135"));
            // Leaving and reopening the page makes it read the schedule back from the mower rather
            // than show the edited controls.
            Send(app, "back", "tap \"Schedule, GPS and settings\"");
            app.WaitFor("Monday\n00:00-23:59\n[5] Button: v\n18:00-20:15", 15);
            Assert.DoesNotContain("17:30-19:00", app.Screen);
        });

        [Fact]
        public Task CheckAndSyncTheClock() => Open("Schedule", (app, mower) =>
        {
            app.WaitFor("differs from your phone's by more than 10 minutes");
            Send(app, "tap \"OK\"", "tap \"Set clock\"");
            // Datapoint 1 holds the clock answer. Its hex characters 8 to 15 are four bytes that
            // BitConverter turns into a uint, and that value must be within 60 seconds of the
            // current Unix time.
            Until(() => Answer(mower, "1") is var clock && clock.StartsWith("9C")
                && Math.Abs(BitConverter.ToUInt32(Convert.FromHexString(clock.Substring(8, 8))) - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) < 60);
        }, simulate: "clock -30");

        /// <summary>
        /// The first serial number's mower reports a position and the second reports none, so one
        /// case shows the map and the other the fallback text.
        /// </summary>
        [Theory]
        [InlineData("TLV2024000002", "Map (Satellite): Back garden (57.7089, 11.9746)")]
        [InlineData("TLV2024000003", "No GPS data available.")]
        public Task SeeWhereTheMowerIs(string sn, string shown) => Open("GPS", (app, mower) => app.WaitFor(shown), sn);

        [Fact]
        public Task RenameTheMower() => Open("Settings", (app, mower) =>
        {
            Send(app, "type 5 Lawn two", "tap 6", "back");
            app.WaitFor("Lawn two");
            // The cloud-side device name changes as well, which shows the rename was sent to the
            // cloud and not only shown on screen.
            Assert.Equal("Lawn two", mower.Name);
        });

        [Fact]
        public Task TurnTheRainSensorOnAndOff() => Open("Settings", (app, mower) =>
        {
            app.Send("toggle 8");
            // The null-conditional turns a missing property into null, which equals neither true
            // nor false, so Until keeps waiting.
            Until(() => mower.Properties["is_rain_sensor_on"]?.GetValue<bool>() == true);
            app.Send("toggle 8");
            Until(() => mower.Properties["is_rain_sensor_on"]?.GetValue<bool>() == false);
        });

        [Fact]
        public Task TurnTheWireUseOnAndOff() => Open("Settings", (app, mower) =>
        {
            app.Send("toggle 9");
            // The trailing comma pins the whole value, so a longer number such as 50 cannot match
            // 5.
            Until(() => Answer(mower, "66").Contains("\"delay_time_boundary_wire\":5,"));
            app.Send("toggle 9");
            // Turning the wire off again writes 255 in place of 5.
            Until(() => Answer(mower, "66").Contains("\"delay_time_boundary_wire\":255,"));
        });

        [Fact]
        public Task SetTheCorridorWidth() => Open("Settings", (app, mower) =>
        {
            // Waiting for the control's limit text makes sure the settings have loaded before the
            // value is set.
            Send(app, "wait \"Max: 12\"", "set 10 17");
            Until(() => Answer(mower, "122").Contains("\"max_distance_to_guide_wire_1\":17,"));
        });

        // points 1 (60 %) and 2 (40 %) are enabled: the enabled ones together may not go over 100 %
        [Theory]
        [InlineData(80, "on", true)]
        [InlineData(80, "off", false)]
        [InlineData(60, "on", false)]
        public Task ConfigureTheStartPoints(int howOften1, string point2, bool refused) => Open("Settings", (app, mower) =>
        {
            // Point 2 gets distance 250, and "show" stands in for "toggle 12" so that its switch
            // stays on. With 80 and point 2 on, the total is 80 + 40 = 120 and the save is
            // refused. With point 2 off, only 80 counts. 60 + 40 = 100 is allowed.
            Send(app, "pick 11 Starting point 1", $"set 17 {howOften1}", "pick 11 Starting point 2", "set 16 250", point2 == "on" ? "show" : "toggle 12", "tap \"Save starting points\"");
            Until(() => refused ? app.Screen.Contains("can't be used more than 100% of the time")
                : Answer(mower, "123").Contains($"\"start_position_1_how_often\":{howOften1},\"start_position_2_how\":3,\"start_position_2_distance\":250"));
            // Point 2 stays enabled when the save is refused. The text is lowercased because C#
            // formats a bool as True or False, while the JSON holds true or false.
            Until(() => Answer(mower, "80").Contains($"\"enable_start_position_2\":{point2 == "on" || refused}".ToLower()));
            // The distance 250 reaches datapoint 123 only when the save was accepted.
            Assert.Equal(!refused, Answer(mower, "123").Contains("\"start_position_2_distance\":250"));
        });

        [Fact]
        public Task StartPointsThatDoNotReachTheMowerShowAnError() => Open("Settings", (app, mower) =>
        {
            // The mower goes offline after the page has loaded, so it is the save itself that
            // fails.
            mower.Mower.Simulate("offline", "0");
            Send(app, "pick 11 Starting point 1", "set 17 30", "tap \"Save starting points\"");
            app.WaitFor("Could not save the starting points.", 15);
        });

        [Fact]
        public Task GenerateANewLoopCode() => Open("Settings", (app, mower) =>
        {
            Send(app, "tap \"Set new loop code\"", "type 2 9999", "tap 3", "wait \"Could not set the new loop code.\"", "tap \"OK\"");
            // The error dialog appears only after the answer has arrived, so datapoint -1 can be
            // checked at once. Return code 4 is the wrong-PIN answer.
            Assert.Contains("\"return_code\":4", Answer(mower, "-1"));
            Send(app, "tap \"Set new loop code\"", "type 2 1234", "tap 3");
            Until(() => Answer(mower, "-1").Contains("\"return_code\":0,\"loop_code\""));
        });

        [Fact]
        public Task SeeTheMowerInformation() => Open("Info", (app, mower) =>
            app.WaitFor("Serial number : TLV2024000002\nMain application : v2.4.17\nCutting application : v1.3.5"));

        [Fact]
        public Task RemoveTheMowerFromTheAccount() => Open("Info", (app, mower) =>
        {
            app.Send("tap \"Remove mower\"");
            // With its only linked mower removed, the account's device list is empty.
            app.WaitFor("You have no devices yet.", 15);
        });

        [Fact]
        public Task ResetTheUserSettings() => Open("Info", (app, mower) =>
        {
            // Setting the property first gives the reset something to clear, and the attempt with
            // the wrong PIN must leave it in place.
            mower.Properties["is_rain_sensor_on"] = true;
            Send(app, "tap \"Reset user settings\"", "type 2 9999", "tap 3", "wait \"Could not reset the user settings.\"", "tap \"OK\"");
            Assert.True(mower.Properties.ContainsKey("is_rain_sensor_on"));
            Send(app, "tap \"Reset user settings\"", "type 2 1234", "tap 3");
            Until(() => !mower.Properties.ContainsKey("is_rain_sensor_on"));
            app.Send("tap \"Settings\"");
            // After the reset, the boundary wire switch reads on again.
            app.WaitFor("[9] Switch \"Use boundary wire\": on");
        });

        [Fact]
        public Task UnlockWithThePinAndSwitchPinProtection() => Open("Settings", (app, mower) =>
        {
            // A wrong PIN is refused with a dialog, which must be dismissed before the next
            // unlock.
            Unlock(app, "9999");
            app.WaitFor("Wrong PIN code.");
            app.Send("tap \"OK\"");
            Unlock(app);
            // Security level 9 has bits 0 and 3 set (1 + 8), so both protection switches start on.
            app.WaitFor("[1] Switch \"PIN code protection\": on");
            Send(app, "toggle 1", "back");
            Unlock(app);
            // Turning PIN protection off leaves the geofence switch on, and the next unlock still
            // works.
            app.WaitFor("[1] Switch \"PIN code protection\": off\nGeofence\n[2] Switch \"Geofence\": on");
        });

        [Fact]
        public Task SwitchGeofenceProtection() => Open("Settings", (app, mower) =>
        {
            Unlock(app);
            Send(app, "toggle 2", "back");
            Unlock(app);
            app.WaitFor("[1] Switch \"PIN code protection\": on\nGeofence\n[2] Switch \"Geofence\": off");
        });

        [Fact]
        public Task ChangeThePin() => Open("Settings", (app, mower) =>
        {
            Unlock(app);
            // Control 2 and button 3 take the new PIN and then its repeat. 1111 and 2222 differ,
            // so this change is refused.
            Send(app, "tap \"Change PIN code\"", "type 2 1111", "tap 3", "type 2 2222", "tap 3");
            app.WaitFor("do not match");
            Send(app, "type 2 4321", "tap 3", "type 2 4321", "tap 3");
            app.WaitFor("The PIN code has been changed.");
            // The simulated mower now accepts 4321.
            Assert.True(mower.Mower.PinMatches("4321"));
            Send(app, "tap \"OK\"", "toggle 2");
            // The geofence toggle that follows is answered in datapoint 7. It returns code 0 only
            // if the mower accepts the PIN the app sends with it, which is now 4321.
            Until(() => Answer(mower, "7").Contains("\"return_code\":0"));
        });

        [Fact]
        public Task SetTheGeofenceCentreToTheMowersPosition() => Open("Settings", (app, mower) =>
        {
            Unlock(app);
            app.Send("tap \"Set geofence center point\"");
            // The centre screen starts at the mower's own position, the same coordinates its GPS
            // reports.
            app.WaitFor("Map (Satellite): Your position (57.7089, 11.9746)");
            app.Send("tap \"Set geofence position\"");
            Until(() => Answer(mower, "6").Contains("\"return_code\":0,\"latitude\":57.7089"));
            // Walks from the main page through its detail navigation page to the current content
            // page. Each cast throws if the page layout differs.
            var page = (ContentPage)((NavigationPage)((MasterDetailPage)app.Platform.Application.MainPage).Detail).CurrentPage;
            // Xamarin.Forms views are touched on the main thread. Single requires exactly one map
            // on the page, and the tap moves the chosen point.
            Device.BeginInvokeOnMainThread(() => ((StackLayout)page.Content).Children.OfType<CustomMap>().Single().OnTap(new Position(57.71, 11.98)));
            app.WaitFor("Your position (57.71, 11.98)");
        });

        [Fact]
        public Task WeekTimers_AreSentAndReadBackUnchanged() => WithService(async (service, id) =>
        {
            // Each day gets values derived from its position i, so a swapped or dropped day fails
            // the comparison. For example, i = 1 gives start 11:04, length 101 and disabled, while
            // i = 3 gives 13:12, length 301 and enabled.
            var timers = new WeekTimers();
            var days = typeof(WeekTimers).GetProperties();
            for (var i = 0; i < days.Length; i++)
            {
                days[i].SetValue(timers, new WeekTimer { StartHour = (byte)(10 + i), StartMinute = (byte)(4 * i), LengthMinutes = (ushort)(100 * i + 1), IsEnabled = i % 3 == 0 });
            }
            Assert.Equal(ReturnCode.Ok, (await service.SetAllWeekTimersAsync(id, timers)).Data);
            var back = (await service.GetAllWeekTimersAsync(id)).Data;
            // Assert.Equivalent compares each day's values member by member rather than by
            // reference.
            Assert.All(days, day => Assert.Equivalent(day.GetValue(timers), day.GetValue(back)));
        });

        // a stop before the start snaps to the start; a start past the stop drags the stop along
        [Theory]
        [InlineData(null, "11:00", "10:00-11:00")]
        [InlineData(null, "09:00", "10:00-10:00")]
        [InlineData("11:30", null, "11:30-12:00")]
        [InlineData("13:00", null, "13:00-13:00")]
        public void TimerDay_KeepsTheStopAfterTheStart(string start, string stop, string label)
        {
            // Every case starts from 10:00-12:00 and moves only one end, because null leaves that
            // end unchanged. For example, a start of 13:00 passes the 12:00 stop, so the stop
            // follows to 13:00.
            var day = new TellavioTimerDay { Timer1IsEnabled = true, StartTime1 = new TimeSpan(10, 0, 0), StopTime1 = new TimeSpan(12, 0, 0) };
            day.StartTime1 = start == null ? day.StartTime1 : TimeSpan.Parse(start);
            day.StopTime1 = stop == null ? day.StopTime1 : TimeSpan.Parse(stop);
            Assert.Equal(label, day.Timer1Label);
        }

        [Theory]
        [InlineData(-18000)]
        [InlineData(19800)]
        public Task Clock_IsDecodedWithItsTimeZoneOffset(int offset) => WithService(async (service, id) =>
        {
            // -18000 is minus five hours and 19800 is plus five and a half hours, so both a
            // negative offset and one that is not a whole hour are checked.
            await service.SetClockAsync(id, 1700000000, offset);
            var clock = (await service.GetClockAsync(id)).Data;
            // The range allows up to 5 seconds to pass between setting and reading the clock.
            Assert.InRange(clock.UtcTime, 1700000000u, 1700000005u);
            Assert.Equal(offset, clock.TimeZoneOffset);
        });

        // bit 0: PIN protection, bit 3: geofence; a wrong PIN changes nothing
        [Theory]
        [InlineData(1234, 0, ReturnCode.Ok, 8)]
        [InlineData(1234, 3, ReturnCode.Ok, 1)]
        [InlineData(1111, 0, ReturnCode.WrongPin, 9)]
        public Task SecurityLevel_SwitchesOnlyItsBit(int pin, int bit, ReturnCode code, int level) => WithService(async (service, id) =>
        {
            // Turns off only bit 0 or only bit 3 of level 9, giving 9 - 1 = 8 or 9 - 8 = 1. With
            // the wrong PIN 1111, the level stays 9.
            var res = bit == 0 ? await service.SetPinProtectionSetting(id, false, (ushort)pin) : await service.SetGeofenceUseSettingAsync(id, false, (ushort)pin);
            Assert.Equal(code, res.Data);
            Assert.Equal(level, (await service.GetSecurityLevelAsync(id, 1234)).Data);
            // Reading the level with a wrong PIN is refused with its own result type.
            Assert.Equal(ResultType.WrongPinCode, (await service.GetSecurityLevelAsync(id, 1111)).Type);
        });
    }
}
