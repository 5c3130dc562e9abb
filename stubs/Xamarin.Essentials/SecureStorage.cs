// Stand-in for Xamarin.Essentials' secure storage (the phone's keystore): the values are kept in a file of their
// own in the console phone's app data folder, which only this user may read, apart from the app's properties.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static string StorageFile => Path.Combine(Xamarin.Forms.Application.DataFolder, "secure-storage.json");

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Xamarin.Forms.Application.DataFolder);
            using (var stream = new FileStream(StorageFile, new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
            {
                // Stored as plain JSON, not encrypted as Xamarin.Essentials does.
                JsonSerializer.Serialize(stream, values);
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(StorageFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StorageFile)) : new Dictionary<string, string>();
        }
    }
}
