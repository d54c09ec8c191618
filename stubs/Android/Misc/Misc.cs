// Stands in for small Mono.Android namespaces the app uses or only imports: Webkit, InputMethods, Telephony, Provider, Telecom, Annotation.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["mp3"] = "audio/mpeg", ["m4a"] = "audio/mp4", ["aac"] = "audio/aac", ["wav"] = "audio/x-wav", ["ogg"] = "audio/ogg",
            ["flac"] = "audio/flac", ["wma"] = "audio/x-ms-wma", ["amr"] = "audio/amr", ["mid"] = "audio/midi",
            ["mp4"] = "video/mp4", ["3gp"] = "video/3gpp", ["mkv"] = "video/x-matroska", ["webm"] = "video/webm", ["avi"] = "video/avi",
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif",
            ["txt"] = "text/plain", ["html"] = "text/html", ["pdf"] = "application/pdf",
        };
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
        // The extension after the last dot of the URL's last segment (query and fragment left out).
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            string name = url.Split('#')[0].Split('?')[0];
            name = name.Substring(name.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }
        /// <summary>
        /// Only the listed extensions are known here; Android's table is far larger.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var t) ? t : null;
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// A fixed value here; Android returns the phone's own identifier and requires a
        /// phone-state permission.
        /// </summary>
        public string DeviceId => "358240051111110";
    }
}

namespace Android.Provider
{
    public static class Settings
    {
    }
}

namespace Android.Telecom { internal static class ImportedOnly { } }

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
    }
}
