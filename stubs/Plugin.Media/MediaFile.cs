// Stand-in for Xam.Plugin.Media's abstractions: the media service, the options of a photo and the
// file it gives.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options);
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public abstract class MediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        /// <summary>The longest side in pixels when PhotoSize is MaxWidthHeight.</summary>
        public int? MaxWidthHeight { get; set; }

        /// <summary>JPEG quality, 0 to 100.</summary>
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions : MediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }
    }

    public class PickMediaOptions : MediaOptions
    {
    }

    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }
}
