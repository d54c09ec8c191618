// Stands in for Java.Net.URLConnection (Mono.Android).
using Android.Webkit;

namespace Java.Net
{
    public class URLConnection : Java.Lang.Object
    {
        public static string GuessContentTypeFromName(string fname) =>
            MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(fname ?? ""));
    }
}
