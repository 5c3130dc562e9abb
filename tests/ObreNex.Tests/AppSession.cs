using System;
using System.IO;
using System.Reflection;
using nexus.protocols.ble;
using ObreNex.Host;
using ObreNex.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObreNex.Tests
{
    /// <summary>The app as the host starts it, on the console platform, with a fresh data folder.</summary>
    public sealed class AppSession : IDisposable
    {
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "obrenex-test-" + Guid.NewGuid().ToString("N"));

        public AppSession()
        {
            Output = new StringWriter();
            Start();
        }

        public StringWriter Output { get; }

        public ConsolePlatform Platform { get; private set; }

        /// <summary>Ends the app and starts it again on the same data folder, as a user reopening it.</summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        private void Start()
        {
            // a new start is a new process: the once-per-process version check runs again
            typeof(ConnectedDevicesViewModel).GetField("_checkedVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Platform = new ConsolePlatform(Output);
            Platform.Start(() => new App(new AndroidInitializer(), MainActivity.Adapter), _dataFolder);
        }

        public T Resolve<T>() => (T)((App)Platform.Application).Container.Resolve(typeof(T));

        /// <summary>Signs in from the start screen as a user would and waits for the screen it lands on.</summary>
        public void SignIn(string email, string password, string landing = "== My garden shed ==")
        {
            WaitFor("== StartupPage ==");
            Send("tap \"Sign in\"");
            WaitFor("== LoginPage ==");
            Send("type 1 " + email);
            Send("type 2 " + password);
            Send("tap 3");
            WaitFor(landing);
        }

        public string Screen => Platform.Screen;

        public string Send(string command)
        {
            Platform.Execute(command);
            return Platform.Screen;
        }

        public void WaitFor(string text, int seconds = 10)
        {
            Assert.True(Platform.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"\"{text}\" is not on the screen:\n{Screen}\n{Output}");
        }

        public void Dispose()
        {
            Stop();
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        private void Stop()
        {
            // the shown page is left, so its background work (the garden shed's scanning and polling) ends with the app
            var page = Platform.Application.MainPage;
            page = (page as MasterDetailPage)?.Detail ?? page;
            page = (page as NavigationPage)?.CurrentPage ?? page;
            (page?.BindingContext as INavigatedAware)?.OnNavigatedFrom(new NavigationParameters());
            Platform.Stop();
        }
    }
}
