// Stand-in for Xam.Plugin.Media's CrossMedia: taking or picking a photo gives the picture the host
// put in the phone's camera (HostDevice.CameraPicturePath; null is a cancel and gives null), made
// no larger than MaxWidthHeight on its longest side and saved as a JPEG of CompressionQuality in
// the app's Pictures folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;
using StandIn.Device;

namespace Plugin.Media
{
    /// <summary>
    /// Both calls read HostDevice.CameraPicturePath, but only TakePhotoAsync checks the camera and
    /// permission. Picked photos go under Pictures/temp with a time-stamped name. Resizing keeps
    /// the aspect ratio: 4000×3000 with MaxWidthHeight 1000 gives 1000×750. A missing .jpg
    /// extension is appended.
    /// </summary>
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new HostMedia();

        private class HostMedia : IMedia
        {
            public bool IsCameraAvailable => HostDevice.HasCamera;

            public bool IsTakePhotoSupported => HostDevice.HasCamera;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                if (!HostDevice.HasCamera)
                    throw new NotSupportedException("The phone has no camera");
                if (!HostDevice.PermissionsGranted)
                    throw new UnauthorizedAccessException("Camera permission denied");
                return Task.FromResult(Save(options, options.Directory, options.Name));
            }

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
            {
                return Task.FromResult(Save(options, "temp", null));
            }

            private static MediaFile Save(MediaOptions options, string directory, string name)
            {
                string source = HostDevice.CameraPicturePath;
                if (source == null)
                    return null;

                using (var original = SKBitmap.Decode(source))
                {
                    var bitmap = original;
                    int longest = Math.Max(original.Width, original.Height);
                    if (options.PhotoSize == PhotoSize.MaxWidthHeight && options.MaxWidthHeight.HasValue && longest > options.MaxWidthHeight.Value)
                    {
                        float scale = (float)options.MaxWidthHeight.Value / longest;
                        var size = new SKImageInfo(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
                        bitmap = original.Resize(size, SKFilterQuality.High);
                    }

                    string folder = Path.Combine(HostDevice.DataFolder, "Pictures", directory ?? string.Empty);
                    Directory.CreateDirectory(folder);
                    string fileName = string.IsNullOrEmpty(name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") : name;
                    if (!fileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                        fileName += ".jpg";
                    string path = Path.Combine(folder, fileName);

                    using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, options.CompressionQuality))
                    using (var file = File.Create(path))
                        data.SaveTo(file);
                    if (bitmap != original)
                        bitmap.Dispose();
                    return new MediaFile(path);
                }
            }
        }
    }
}
