/*
 * Starts the app with no cloud and no sign-in, then checks the start page's welcome text and its
 * three numbered buttons in order.
 */
using Xunit;

namespace ObreNex.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheStartScreen()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("== StartupPage ==");
                Assert.Contains("Welcome to Lanvovo", app.Screen);
                Assert.Contains("[1] Button: Create account", app.Screen);
                Assert.Contains("[2] Button: Sign in", app.Screen);
                Assert.Contains("[3] Button: Forgot password?", app.Screen);
            }
        }
    }
}
