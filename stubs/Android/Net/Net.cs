// Stands in for Android.Net (Mono.Android): Uri, and connectivity that follows the device's "network on|off".
using System;
using AndroidStub;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString ?? "");
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? "");
        public static string Decode(string s) => System.Uri.UnescapeDataString(s ?? "");
        System.Uri Parsed => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u : null;
        public string Scheme => Parsed?.Scheme;
        public string Host => Parsed?.Host;
        public string Path => Parsed != null ? System.Uri.UnescapeDataString(Parsed.AbsolutePath) : text;
        public string Query => Parsed?.Query.TrimStart('?');
        public string LastPathSegment => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        public string GetQueryParameter(string key)
        {
            foreach (var part in (Query ?? "").Split('&'))
            {
                var kv = part.Split('=', 2);
                if (kv[0] == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1]) : "";
            }
            return null;
        }
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        // Null while the device's network is off, as on a phone with no connection.
        public NetworkInfo ActiveNetworkInfo => Device.NetworkOn ? new NetworkInfo() : null;
        public NetworkInfo GetNetworkInfo([Android.Runtime.GeneratedEnum] ConnectivityType networkType) =>
            new NetworkInfo { connected = Device.NetworkOn && networkType == ConnectivityType.Wifi };
        public NetworkInfo[] GetAllNetworkInfo() => Device.NetworkOn ? new[] { new NetworkInfo() } : new NetworkInfo[0];
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal bool connected = true;
        public bool IsConnected => connected;
        public bool IsConnectedOrConnecting => connected;
        public bool IsAvailable => connected;
        public ConnectivityType Type => ConnectivityType.Wifi;
        public string TypeName => "WIFI";
        public NetworkInfo.State GetState() => connected ? State.Connected : State.Disconnected;
        public sealed class State : Java.Lang.Object
        {
            State(string n) { name = n; }
            readonly string name;
            public static readonly State Connected = new State("CONNECTED"), Disconnected = new State("DISCONNECTED");
            public override string ToString() => name;
        }
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Wimax = 6, Ethernet = 9 }
}

namespace Android.Net.Http { internal static class ImportedOnly { } }

namespace Org.Apache.Http { internal static class ImportedOnly { } }
