using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Jobs
{
    /// <summary>The account jobs, driven on the console as a user would, against the cloud stand-in.</summary>
    public class AccountTests
    {
        public const string CloudUrl = "http://127.0.0.1:5080";

        [Fact]
        public async Task CreateAnAccount()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                app.WaitFor("== StartupPage ==");
                app.Send("tap \"Create account\"");
                app.WaitFor("[7] Button: Next");
                app.Send("tap 7");
                app.WaitFor("Please enter a valid email address.");
                app.Send("tap \"OK\"");
                foreach (var command in new[] { "type 1 anna@example.com", "type 2 Secret12", "type 3 Secret12", "type 4 Anna", "type 6 701234567", "tap 7" })
                {
                    app.Send(command);
                }
                app.WaitFor("== Your rights ==");
                app.Send("toggle 1");
                app.Send("tap 2");
                app.WaitFor("== Your consent ==");
                app.Send("toggle 3");
                app.Send("tap 4");
                app.WaitFor("== License agreement ==");
                app.Send("toggle 2");
                app.Send("tap 3");
                app.WaitFor("Continue");
                Assert.NotNull(cloud.State.FindUser("anna@example.com"));
                app.Send("tap \"Continue\"");
                app.WaitFor("== StartupPage ==");

                app.SignIn("anna@example.com", "Secret12");
                // what the user entered while registering, password included, is kept in the secure storage
                Assert.DoesNotContain("Secret12", File.ReadAllText(Path.Combine(Xamarin.Forms.Application.DataFolder, "properties.json")));
                var user = cloud.State.FindUser("anna@example.com");
                Assert.Contains("mobilenumber|701234567", user.Profile.ToJsonString());
                // the consent's answers (marketing, device improvement, agreement) as the user's privacy settings
                Assert.Equal(new[] { false, false, true }, user.Privacy[1001].AsArray().Select(item => (bool)item["can_used"]));
                app.Send("tap \"Menu\"");
                app.WaitFor("Anna");
            }
        }

        [Fact]
        public async Task LogInAndStayLoggedIn()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject { ["nickname"] = "Anna" });
                app.WaitFor("== StartupPage ==");
                app.Send("tap \"Sign in\"");
                app.WaitFor("== LoginPage ==");
                app.Send("tap 3");
                app.WaitFor("Please enter your email address.");
                app.Send("tap \"OK\"");
                app.Send("type 1 Anna@Example.com");
                app.Send("type 2 Wrong1234");
                app.Send("tap 3");
                app.WaitFor("Wrong password");
                app.Send("tap \"OK\"");
                app.Send("type 2 Secret12");
                app.Send("tap 3");
                app.WaitFor("== My garden shed ==");
                app.WaitFor("You have no devices yet.");
                // the password that signs the user in again is kept in the secure storage, not in the app's properties
                Assert.DoesNotContain("Secret12", File.ReadAllText(Path.Combine(Xamarin.Forms.Application.DataFolder, "properties.json")));

                app.Restart();
                app.WaitFor("== My garden shed ==");
                app.Send("tap \"Menu\"");
                app.WaitFor("Anna");
            }
        }

        [Fact]
        public async Task ResetAForgottenPassword()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                app.WaitFor("== StartupPage ==");
                app.Send("tap \"Forgot password?\"");
                app.WaitFor("[2] Button: Send");
                app.Send("type 1 anna@example.com");
                app.Send("tap 2");
                app.WaitFor("We have sent you an email");
                Assert.Contains("anna@example.com", cloud.State.PasswordMails);
                app.Send("tap 1");
                app.WaitFor("== LoginPage ==");
            }
        }

        [Fact]
        public async Task ChangeMyPasswordAndStayAbleToLogIn()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"Account\"");
                app.WaitFor("Change password");
                app.Send("tap \"Change password\"");
                app.WaitFor("[4] Button: Change");
                app.Send("type 1 Secret12");
                app.Send("type 2 Better34");
                app.Send("type 3 Better34");
                app.Send("tap 4");
                app.WaitFor("Your password has been changed.");
                Assert.Equal("Better34", cloud.State.FindUser("anna@example.com").Password);

                app.Restart();
                app.WaitFor("== My garden shed ==");
            }
        }

        [Fact]
        public async Task EditMyProfile()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject { ["nickname"] = "Anna" });
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"Account\"");
                app.WaitFor("Entry \"\": anna@example.com");
                app.Send("type 7 Storgatan 1");
                app.Send("pick \"Select country\" Sweden");
                app.WaitFor("Stockholm");
                app.Send("tap \"Save changes\"");
                app.WaitFor("Your account information has been saved.");
                var profile = cloud.State.FindUser("anna@example.com").Profile.ToJsonString();
                Assert.Contains("street1|Storgatan 1", profile);
                Assert.Contains("\"country\":\"SE\"", profile);
            }
        }

        [Fact]
        public async Task LogOut()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"Log out\"");
                app.WaitFor("== StartupPage ==");

                app.Restart();
                app.Platform.Settle();
                Assert.Contains("== StartupPage ==", app.Screen);
            }
        }

        [Fact]
        public async Task SeeTheAppVersion()
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                app.SignIn("anna@example.com", "Secret12");
                app.Send("tap \"Menu\"");
                app.Send("tap \"About\"");
                app.WaitFor("Version: " + typeof(App).Assembly.GetName().Version);
            }
        }

        [Theory]
        [InlineData("1.5.0", "A new version of the app (1.5.0) is available.", "== My garden shed ==")]
        [InlineData("2.0.0", "Please update the app to version 2.0.0 to continue.", "== StartupPage ==")]
        public async Task TheAppAsksForAnUpdate(string latest, string message, string after)
        {
            await using (var cloud = await CloudServer.StartAsync(CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AppVersion["version"] = latest;
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                app.SignIn("anna@example.com", "Secret12", message);
                app.WaitFor(after, 15);
            }
        }
    }
}
