// Stands in for Android.Net (Mono.Android): Uri, and connectivity that follows the device's "network on|off".
using AndroidStub;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString ?? "");
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        // Null while the device's network is off, as on a phone with no connection.
        public NetworkInfo ActiveNetworkInfo => Device.NetworkOn ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal bool connected = true;
        public bool IsConnected => connected;
    }
}

namespace Android.Net.Http { internal static class ImportedOnly { } }

namespace Org.Apache.Http { internal static class ImportedOnly { } }
