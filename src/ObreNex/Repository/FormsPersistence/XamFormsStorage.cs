using System;
using System.Diagnostics;

namespace ObreNex.Repository.FormsPersistence
{
    /// <summary>
    /// Xam forms storage.
    /// </summary>
    public class XamFormsStorage
    {
        /// <summary>
        /// Gets the persistent value.
        /// </summary>
        /// <returns>The persistent value.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static dynamic GetPersistentValue(string key, object defaultValue)
        {
            // The stored object comes back as dynamic, so the conversion to the caller's bool, int
            // or string type happens at run time and throws if a different type was stored. The
            // default is not written back when the key is absent.
            if (Xamarin.Forms.Application.Current.Properties.TryGetValue(key, out var result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Sets the persistent value.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static async void SetPersistentValue(string key, dynamic value)
        {
            // Existing keys go through the indexer because Add on a key already present throws.
            if (Xamarin.Forms.Application.Current.Properties.TryGetValue(key, out var oldVal))
            {
                UpdatePersistentValue(key, value);
            }
            else
            {
                Xamarin.Forms.Application.Current.Properties.Add(key, value);
            }

            // Every set saves all properties. Callers get control back before the save finishes
            // and cannot see whether it succeeded.
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Updates the persistent value.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void UpdatePersistentValue(string key, object value)
        {
            // The indexer inserts or replaces. This method does not save by itself; only
            // SetPersistentValue saves afterwards.
            Xamarin.Forms.Application.Current.Properties[key] = value;

            if (Xamarin.Forms.Application.Current.Properties.TryGetValue(key, out var oldVal))
            {
                Debug.WriteLine(oldVal);
            }
        }

        /// <summary>
        /// Clears the persistence storage.
        /// </summary>
        public static async void ClearPersistenceStorage()
        {
            Xamarin.Forms.Application.Current.Properties.Clear();
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Clears the persistence storage.  Takes an array of exception strings as parameter to keep an item
        /// between clears.
        /// </summary>
        public static async void ClearPersistenceStorage(string[] exceptions)
        {
            // Kept values are copied out before Clear so they can be put back. Names in exceptions
            // that are not stored are skipped, and a name listed twice makes Add throw.
            var items =new System.Collections.Generic.Dictionary<string, object>();
            foreach (var excp in exceptions)
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(excp))
                    items.Add(excp, Xamarin.Forms.Application.Current.Properties[excp]);
            }
            Xamarin.Forms.Application.Current.Properties.Clear();
            foreach (var item in items)
                Xamarin.Forms.Application.Current.Properties.Add(item);

            // One save covers both the clear and the restored entries.
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }
    }
}
