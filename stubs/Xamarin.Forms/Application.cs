// Stand-in for Xamarin.Forms: the application, the device, the dependency service and the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        private static Application _current;
        private Page _mainPage;
        private ResourceDictionary _resources;
        private Dictionary<string, object> _properties;
        private readonly List<Page> _modalPages = new List<Page>();

        public Application()
        {
            _current = this;
        }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        /// <summary>The folder the application's properties are kept in; the platform chooses it.</summary>
        public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "xamarin-forms-app");

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                // Popups sit above whatever main page is shown; modal pages go with the old main page.
                _modalPages.RemoveAll(p => !p.IsPopup);
                _mainPage = value;
                Adopt(value);
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set => _resources = value;
        }

        internal ResourceDictionary ResourcesOrNull => _resources;

        public event EventHandler<ModalPoppedEventArgs> ModalPopped;

        internal IReadOnlyList<Page> ModalPages => _modalPages;

        internal override IEnumerable<Element> LogicalChildren =>
            (_mainPage == null ? Enumerable.Empty<Element>() : new Element[] { _mainPage }).Concat(_modalPages);

        internal void PushModal(Page page)
        {
            _modalPages.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(MainPage));
        }

        internal Page PopModal()
        {
            if (_modalPages.Count == 0)
            {
                return null;
            }
            var page = _modalPages[_modalPages.Count - 1];
            _modalPages.RemoveAt(_modalPages.Count - 1);
            OnPropertyChanged(nameof(MainPage));
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            return page;
        }

        private static string PropertiesFile => Path.Combine(DataFolder, "properties.json");

        public IDictionary<string, object> Properties => _properties ?? (_properties = LoadProperties());

        private static Dictionary<string, object> LoadProperties()
        {
            var properties = new Dictionary<string, object>();
            if (!File.Exists(PropertiesFile))
            {
                return properties;
            }
            foreach (var entry in JObject.Parse(File.ReadAllText(PropertiesFile)).Properties())
            {
                var typeName = (string)entry.Value["type"];
                var type = typeName == null ? null : Type.GetType(typeName);
                properties[entry.Name] = type == null ? null : entry.Value["value"].ToObject(type);
            }
            return properties;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which writes through the platform's storage, this stub writes JSON
        /// to DataFolder synchronously, so the file is complete before the returned task is handed
        /// back.
        /// </summary>
        public Task SavePropertiesAsync()
        {
            var json = new JObject();
            lock (Properties)
            {
                foreach (var pair in Properties)
                {
                    json[pair.Key] = new JObject
                    {
                        ["type"] = pair.Value?.GetType().AssemblyQualifiedName,
                        ["value"] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value)
                    };
                }
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(PropertiesFile, json.ToString(Formatting.Indented));
            }
            return Task.CompletedTask;
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        public void SendStart() => OnStart();

        /// <summary>The app goes to sleep: the properties are saved, as the platform does.</summary>
        public void SendSleep()
        {
            OnSleep();
            SavePropertiesAsync();
        }
    }

    public class ModalPoppedEventArgs : EventArgs
    {
        public ModalPoppedEventArgs(Page modal)
        {
            Modal = modal;
        }

        public Page Modal { get; }
    }

    /// <summary>The main thread of the platform that runs the application.</summary>
    public static class PlatformServices
    {
        public static SynchronizationContext MainThread { get; set; }

        public static bool IsMainThread => MainThread == null || SynchronizationContext.Current == MainThread;

        public static void OnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                MainThread.Post(_ => action(), null);
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        /// <summary>The console platform plays the Android head.</summary>
        public static string RuntimePlatform { get; set; } = Android;

        /// <summary>
        /// With no main thread set, the action runs at once on the calling thread before this
        /// returns, unlike Xamarin.Forms, which always queues it to the platform's UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (PlatformServices.MainThread == null)
            {
                action();
                return;
            }
            PlatformServices.MainThread.Post(_ => action(), null);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }
    }

    internal static class NamedSizes
    {
        /// <summary>
        /// Fixed sizes: Xamarin.Forms asks the platform, so its named sizes differ by platform and
        /// by element type.
        /// </summary>
        public static double Of(NamedSize size)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor)
        {
            Implementor = implementor;
        }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        private static readonly List<Type> Types = new List<Type>();
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static bool _scanned;

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Types)
            {
                if (!_scanned)
                {
                    _scanned = true;
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Types.AddRange(assembly.GetCustomAttributes<DependencyAttribute>().Select(a => a.Implementor));
                    }
                }
                var type = Types.LastOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type == null)
                {
                    return null;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                {
                    return (T)Activator.CreateInstance(type);
                }
                if (!Instances.TryGetValue(type, out var instance))
                {
                    instance = Activator.CreateInstance(type);
                    Instances[type] = instance;
                }
                return (T)instance;
            }
        }
    }
}
