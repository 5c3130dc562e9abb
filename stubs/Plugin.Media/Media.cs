// Stand-in for Plugin.Media: the camera. A taken photo is the file the console's `photo <file>` command named
// last, else a blank placeholder file made at run time.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Platform;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool AllowCropping { get; set; }

        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public class MediaPermissionException : Exception
    {
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        private class Camera : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// This stub ignores PhotoSize and AllowCropping, opens no camera and so never returns
            /// null; Plugin.Media returns null when the user cancels the camera, and it does not
            /// store under the temp folder.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var folder = Path.Combine(Path.GetTempPath(), options.Directory ?? "Pictures");
                Directory.CreateDirectory(folder);
                var name = options.Name ?? $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg";
                var path = Path.Combine(folder, name);
                // each photo gets its own file: a taken name is numbered
                for (var i = 1; File.Exists(path); i++)
                {
                    path = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(name)}_{i}{Path.GetExtension(name)}");
                }
                if (File.Exists(ConsolePlatform.PhotoFile))
                {
                    File.Copy(ConsolePlatform.PhotoFile, path);
                }
                else
                {
                    File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                }
                return Task.FromResult(new MediaFile(path));
            }
        }
    }
}
