/*
 * Opens app screens by their route names rather than by tapping, and drives the developer page
 * that sends a raw payload to a linked mower. Open builds a Prism navigation service over the
 * app's own container and navigates on the main thread without awaiting it, so each test then
 * waits for the expected screen text to appear.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Prism.Navigation;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>The developer command page, from the main menu, and the screens nothing in the app navigates to, opened by their names.</summary>
    public class RemainingScreensTests
    {
        /// <summary>
        /// A path starting with / resets the navigation stack to a NavigationPage holding the named
        /// page. The returned task is not awaited.
        /// </summary>
        private static void Open(AppSession app, string name)
        {
            var application = app.Platform.Application;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                new PageNavigationService(((App)application).Container, application, null).NavigateAsync("/NavigationPage/" + name));
        }

        [Fact]
        public async Task SendARawCommandToAMower()
        {
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                var user = cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                // The device is looked up among the cloud's existing devices by serial number, not
                // created, and it is the only one linked.
                user.DeviceIds.Add(cloud.State.Devices.Single(d => d.Sn == "TLV2024000001").Id);
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"Developer\"");
                app.WaitFor("Picker \"Device\":  (Front lawn)");
                app.Send("tap \"Send\"");
                // Send with no device chosen is refused in the app before anything is sent.
                app.WaitFor("You must choose a device!");
                app.Send("tap \"OK\"");
                app.Send("pick \"Device\" Front lawn");
                app.Send("type \"Payload\" E4000400000000");
                app.Send("tap \"Send\"");
                app.WaitFor("Response: 200");
                app.Send("toggle \"Show state\"");
                app.WaitFor("\"mower_main_state\":4");
                app.Send("tap \"Clear\"");
                // Clear removes the shown mower state from the screen.
                Assert.DoesNotContain("mower_main_state", app.Screen);
            }
        }

        [Theory]
        [InlineData("TellavioBatteryPage", "Battery & charge history")]
        [InlineData("TellavioMowingCyclePage", "01/3 - 8h")]
        [InlineData("RegistrationSummaryPage", "Create account (disabled)")]
        [InlineData("TellavioPinCodePage", "Launch Popup")]
        [InlineData("TellavioEnterPinCodePage", "Set PIN code (disabled)")]
        [InlineData("PopupView", "Navigate Back")]
        public void EachScreenOpensFromItsName(string name, string shown)
        {
            using (var app = new AppSession())
            {
                // Waiting for the start page lets the app finish starting before the navigation
                // replaces it.
                app.WaitFor("== StartupPage ==");
                Open(app, name);
                app.WaitFor(shown);
                Assert.StartsWith($"== {name} ==", app.Screen);
                Assert.DoesNotContain("navigation:", app.Output.ToString());
            }
        }
    }
}
