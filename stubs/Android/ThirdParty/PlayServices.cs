// Stands in for the Google Play services bindings (Ads, GCM, InstanceID, Base), only the members the app calls.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidStub;

namespace Android.Gms.Ads
{
    // Shows no ads.
    public class AdView : global::Android.Views.View
    {
        public AdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void LoadAd(AdRequest adRequest) { }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Always Success here, and IsUserResolvableError always false, whereas Google Play
        /// services checks the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
    }
}

namespace Android.Gms.Gcm
{
    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }

    // The host delivers the device's "push KEY=VALUE ..." command to the app's subclass.
    public abstract class GcmListenerService : global::Android.App.Service
    {
        public virtual void OnMessageReceived(string from, Bundle data) { }
    }

    // Logs topic subscriptions.
    public class GcmPubSub : Java.Lang.Object
    {
        static readonly GcmPubSub instance = new GcmPubSub();

        public static GcmPubSub GetInstance(Context context) => instance;

        public void Subscribe(string registrationToken, string topic, Bundle extras)
        {
            Device.AddLog("gcm: subscribed " + topic);
        }

        public void Unsubscribe(string registrationToken, string topic)
        {
            Device.AddLog("gcm: unsubscribed " + topic);
        }
    }
}

namespace Android.Gms.Gcm.Iid
{
    // Hands out one stable fake registration token per sender, a new one after the device's "token" command.
    public class InstanceID : Java.Lang.Object
    {
        public static readonly List<string> Tokens = new List<string>();
        static readonly InstanceID instance = new InstanceID();
        internal static int Generation;

        public static InstanceID GetInstance(Context context) => instance;

        public string GetToken(string authorizedEntity, string scope, Bundle extras)
        {
            // Never blocks or throws here, unlike the real GetToken, which asks the network and
            // may throw an IOException.
            string token = "device-token-" + authorizedEntity + "-" + scope + (Generation == 0 ? "" : "-" + Generation);
            lock (Tokens) { if (!Tokens.Contains(token)) { Tokens.Add(token); Device.AddLog("gcm: token " + token); } }
            return token;
        }
    }

    public class InstanceIDListenerService : global::Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}
