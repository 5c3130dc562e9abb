using System;
using System.Globalization;
using System.IO;
using System.Threading;
using ApplicationInterfaces.DependencyServices;
using nexus.protocols.ble;
using ObreNex.Views.ReusableControls;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform;

[assembly: Dependency(typeof(ObreNex.Host.Localize))]
[assembly: Dependency(typeof(ObreNex.Host.BluetoothAdapter))]

namespace ObreNex.Host
{
    /// <summary>
    /// Does what the Android head's MainActivity does: obtains the Bluetooth adapter, creates the App with the
    /// platform initializer and runs it, here on the console platform.
    /// </summary>
    public static class MainActivity
    {
        public static IBluetoothLowEnergyAdapter Adapter { get; } = new SimulatedBluetoothLowEnergyAdapter();

        public static void Main(string[] args)
        {
            var dataFolder = Environment.GetEnvironmentVariable("OBRENEX_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObreNex");
            // what the map renderer does: a tap on the map at a place ("latitude,longitude") goes to the map
            ConsolePlatform.RegisterTap<CustomMap>((map, place) =>
            {
                var parts = place.Split(',');
                map.OnTap(new Position(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
            });
            new ConsolePlatform(Console.Out).Run(() => new App(new AndroidInitializer(), Adapter), dataFolder, Console.In);
        }
    }

    /// <summary>Registers the platform's own types in the container.</summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }

    /// <summary>The phone's language: this machine's culture.</summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentUICulture;
        }
    }

    /// <summary>The phone's Bluetooth adapter, for the code that asks the platform for it.</summary>
    public class BluetoothAdapter : IBluetoothAdapter
    {
        public object GetAdapter() => MainActivity.Adapter;
    }
}
