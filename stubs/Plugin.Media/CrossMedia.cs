// Stands in for Xam.Plugin.Media (the phone's camera and photo gallery): the device is not here, so a
// photo taken is a copy of the picture that HostSettings.PhotoFile names (VELTEVEX_PHOTO), written to
// the app's data folder as a camera would, and a photo chosen from the gallery is that picture itself.
// With none set there is no camera and choosing is cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();

        class Media : IMedia
        {
            public bool IsCameraAvailable => File.Exists(HostSettings.PhotoFile ?? "");

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                if (!IsCameraAvailable)
                    return Task.FromResult<MediaFile>(null);
                var folder = HostSettings.EnsureFolder(Path.Combine(HostSettings.DataFolder, "Pictures", options?.Directory ?? ""));
                var path = Path.Combine(folder, options?.Name ?? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(HostSettings.PhotoFile));
                File.Copy(HostSettings.PhotoFile, path, true);
                return Task.FromResult(new MediaFile(path));
            }

            public Task<MediaFile> PickPhotoAsync()
            {
                return Task.FromResult(File.Exists(HostSettings.PhotoFile ?? "") ? new MediaFile(HostSettings.PhotoFile) : null);
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose() { }
    }
}
