using System;
using System.IO;
using nexus.protocols.ble;
using ObreNex.Host;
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
            Platform = new ConsolePlatform(Output);
            Platform.Start(() => new App(new AndroidInitializer(), new SimulatedBluetoothLowEnergyAdapter()), _dataFolder);
        }

        public StringWriter Output { get; }

        public ConsolePlatform Platform { get; }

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
            Platform.Stop();
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }
    }
}
