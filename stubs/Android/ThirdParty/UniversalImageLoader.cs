// Stands in for the Universal Image Loader binding (Xamarin.Android.UniversalImageLoader), only the members the app calls.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidStub;
using UniversalImageLoader.Cache.Disc;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;

namespace UniversalImageLoader.Core
{
    public class ImageLoaderConfiguration : Java.Lang.Object
    {
        public static ImageLoaderConfiguration CreateDefault(Context context) => new ImageLoaderConfiguration();
    }

    public class DisplayImageOptions : Java.Lang.Object
    {
        internal int ImageOnLoading, ImageForEmptyUri;

        public class Builder : Java.Lang.Object
        {
            readonly DisplayImageOptions options = new DisplayImageOptions();
            /// <summary>
            /// These four setters are ignored: images are neither cached nor drawn through the
            /// displayer, and only the loading and empty-URI images are kept.
            /// </summary>
            public Builder CacheInMemory(bool cacheInMemory) => this;
            public Builder CacheOnDisk(bool cacheOnDisk) => this;
            public Builder Displayer(IBitmapDisplayer displayer) => this;
            public Builder ImageScaleType(ImageScaleType imageScaleType) => this;
            public Builder ShowImageOnLoading(int imageRes) { options.ImageOnLoading = imageRes; return this; }
            public Builder ShowImageForEmptyUri(int imageRes) { options.ImageForEmptyUri = imageRes; return this; }
            public DisplayImageOptions Build() => options;
        }
    }

    // Loads file://, plain paths, drawable:// and http:// (loopback only) off the UI thread and shows the result on it.
    public class ImageLoader : Java.Lang.Object
    {
        public static ImageLoader Instance { get; } = new ImageLoader();

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly ConditionalWeakTable<ImageView, string> shownUri = new ConditionalWeakTable<ImageView, string>();
        ImageLoaderConfiguration configuration;

        public void Init(ImageLoaderConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentException("ImageLoader configuration can not be initialized with null");
            this.configuration ??= configuration;
        }

        /// <summary>
        /// There is no disk cache here: Remove always returns false.
        /// </summary>
        public IDiskCache DiskCache { get { CheckConfiguration(); return NoDiskCache.Instance; } }

        public void DisplayImage(string uri, ImageView imageView, DisplayImageOptions options,
            IImageLoadingListener listener, IImageLoadingProgressListener progressListener)
        {
            CheckConfiguration();
            if (imageView == null) throw new ArgumentException("Wrong arguments were passed to displayImage() method (ImageView reference must not be null)");
            options ??= new DisplayImageOptions();
            shownUri.AddOrUpdate(imageView, uri ?? "");
            listener?.OnLoadingStarted(uri, imageView);

            if (string.IsNullOrEmpty(uri))
            {
                if (options.ImageForEmptyUri != 0) imageView.SetImageResource(options.ImageForEmptyUri);
                else imageView.SetImageDrawable(null);
                listener?.OnLoadingComplete(uri, imageView, null);
                return;
            }
            if (uri.StartsWith("drawable://"))
            {
                // Shown at once here and completed with a null bitmap, whereas UIL decodes the
                // resource off the UI thread and passes that bitmap on.
                imageView.SetImageResource(int.Parse(uri.Substring("drawable://".Length)));
                listener?.OnLoadingComplete(uri, imageView, null);
                return;
            }
            if (options.ImageOnLoading != 0) imageView.SetImageResource(options.ImageOnLoading);

            Device.Track(Task.Run(() =>
            {
                byte[] bytes = null;
                FailReason failure = null;
                try { bytes = Read(uri); }
                catch (Exception ex) { failure = new FailReason(ex is UnauthorizedAccessException ? FailReason.FailType.NetworkDenied : FailReason.FailType.IoError, ex); }
                Device.RunOnUi(() => Deliver(uri, imageView, bytes, failure, listener, progressListener));
            }));
        }

        void Deliver(string uri, ImageView imageView, byte[] bytes, FailReason failure, IImageLoadingListener listener, IImageLoadingProgressListener progressListener)
        {
            if (!shownUri.TryGetValue(imageView, out var latest) || latest != uri)
            {
                listener?.OnLoadingCancelled(uri, imageView);
                return;
            }
            Bitmap bitmap = null;
            if (failure == null)
            {
                // Progress is reported once, after the whole download, unlike UIL, which reports
                // it during the download.
                progressListener?.OnProgressUpdate(uri, imageView, bytes.Length, bytes.Length);
                bitmap = bytes.Length == 0 ? null : BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                if (bitmap == null) failure = new FailReason(FailReason.FailType.DecodingError, null);
            }
            if (failure != null)
            {
                Device.AddLog("imageloader: failed " + uri + " (" + failure.Type + ")");
                listener?.OnLoadingFailed(uri, imageView, failure);
                return;
            }
            imageView.SetImageBitmap(bitmap);
            listener?.OnLoadingComplete(uri, imageView, bitmap);
        }

        static byte[] Read(string uri)
        {
            if (uri.StartsWith("http://") || uri.StartsWith("https://"))
            {
                var target = new Uri(uri);
                if (!target.IsLoopback) throw new UnauthorizedAccessException("only 127.0.0.1 is reachable from this device: " + target.Host);
                if (!Device.NetworkOn) throw new UnauthorizedAccessException("network is off");
                return http.GetByteArrayAsync(target).GetAwaiter().GetResult();
            }
            if (uri.StartsWith("file://")) return File.ReadAllBytes(new Uri(uri).LocalPath);
            if (uri.StartsWith("/")) return File.ReadAllBytes(uri);
            throw new NotSupportedException("UIL doesn't support scheme(protocol) by default [" + uri + "]");
        }

        void CheckConfiguration()
        {
            if (configuration == null) throw new Java.Lang.IllegalStateException("ImageLoader must be init with configuration before using");
        }

        class NoDiskCache : IDiskCache
        {
            public static readonly NoDiskCache Instance = new NoDiskCache();
            public bool Remove(string imageUri) => false;
        }
    }
}

namespace UniversalImageLoader.Core.Assist
{
    public enum ImageScaleType { Exactly }

    public class FailReason : Java.Lang.Object
    {
        /// <summary>
        /// UIL's OutOfMemory and Unknown fail types are missing here.
        /// </summary>
        public enum FailType { IoError, DecodingError, NetworkDenied }

        public FailReason(FailType type, Exception cause) { Type = type; Cause = cause; }
        public FailType Type { get; }
        public Exception Cause { get; }
    }
}

namespace UniversalImageLoader.Core.Display
{
    public interface IBitmapDisplayer { }

    // Corners are not rounded here: the device shows no pixels.
    public class RoundedBitmapDisplayer : Java.Lang.Object, IBitmapDisplayer
    {
        public RoundedBitmapDisplayer(int cornerRadiusPixels) { }
    }
}

namespace UniversalImageLoader.Core.Listener
{
    public interface IImageLoadingListener
    {
        void OnLoadingStarted(string imageUri, View view);
        void OnLoadingFailed(string imageUri, View view, FailReason failReason);
        void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage);
        void OnLoadingCancelled(string imageUri, View view);
    }

    public interface IImageLoadingProgressListener
    {
        void OnProgressUpdate(string imageUri, View view, int current, int total);
    }

    // The binding's helper classes built from delegates.
    public class ImageLoadingListener : Java.Lang.Object, IImageLoadingListener
    {
        readonly Action<string, View, Bitmap> loadingComplete;
        readonly Action<string, View> loadingStarted, loadingCancelled;
        readonly Action<string, View, FailReason> loadingFailed;

        public ImageLoadingListener(Action<string, View, Bitmap> loadingComplete = null, Action<string, View> loadingStarted = null,
            Action<string, View, FailReason> loadingFailed = null, Action<string, View> loadingCancelled = null)
        {
            this.loadingComplete = loadingComplete;
            this.loadingStarted = loadingStarted;
            this.loadingFailed = loadingFailed;
            this.loadingCancelled = loadingCancelled;
        }

        public void OnLoadingStarted(string imageUri, View view) => loadingStarted?.Invoke(imageUri, view);
        public void OnLoadingFailed(string imageUri, View view, FailReason failReason) => loadingFailed?.Invoke(imageUri, view, failReason);
        public void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage) => loadingComplete?.Invoke(imageUri, view, loadedImage);
        public void OnLoadingCancelled(string imageUri, View view) => loadingCancelled?.Invoke(imageUri, view);
    }

    public class ImageLoadingProgressListener : Java.Lang.Object, IImageLoadingProgressListener
    {
        readonly Action<string, View, int, int> progressUpdate;
        public ImageLoadingProgressListener(Action<string, View, int, int> progressUpdate) { this.progressUpdate = progressUpdate; }
        public void OnProgressUpdate(string imageUri, View view, int current, int total) => progressUpdate?.Invoke(imageUri, view, current, total);
    }
}

namespace UniversalImageLoader.Cache.Disc
{
    public interface IDiskCache
    {
        bool Remove(string imageUri);
    }
}

namespace UniversalImageLoader.Utils
{
    public static class DiskCacheUtils
    {
        public static bool RemoveFromCache(string imageUri, IDiskCache diskCache) => diskCache.Remove(imageUri);
    }
}

// Namespaces the app only imports.
namespace UniversalImageLoader.Core.Process { internal static class ImportedOnly { } }
namespace UniversalImageLoader.Core.Download { internal static class ImportedOnly { } }
namespace UniversalImageLoader.Core.Decode { internal static class ImportedOnly { } }
namespace UniversalImageLoader.Cache.Disc.Naming { internal static class ImportedOnly { } }
namespace UniversalImageLoader.Cache.Disc.Impl { internal static class ImportedOnly { } }
namespace UniversalImageLoader.Cache.Memory.Impl { internal static class ImportedOnly { } }
