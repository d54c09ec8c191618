// Stands in for the Facebook Android SDK binding (Xamarin.Facebook): sign-in as the device's Facebook account (Device.FacebookAccount).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidStub;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        /// <summary>
        /// Does nothing in this stub, whereas the SDK sets itself up with the application context
        /// here.
        /// </summary>
        public static void SdkInitialize(Context applicationContext) { }
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        // Results are delivered straight to the registered callback, so there is nothing left to hand on here.
        class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            /// <summary>
            /// Always false here, whereas the SDK's manager returns true when the request code
            /// belongs to a Facebook result it handled.
            /// </summary>
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token, string userId) { Token = token; UserId = userId; }
        public string Token { get; }
        public string UserId { get; }
    }

    // The "me" request answers {id, email, name, gender, birthday} of the device's account, as JSON.
    public class GraphRequest : Java.Lang.Object
    {
        readonly AccessToken accessToken;
        readonly IGraphJSONObjectCallback callback;

        GraphRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) { this.accessToken = accessToken; this.callback = callback; }

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(accessToken, callback);

        /// <summary>
        /// The bundle is ignored here, whereas the SDK's request returns only the fields it names.
        /// </summary>
        public Bundle Parameters { get; set; }

        public void ExecuteAsync()
        {
            string[] account = Device.FacebookAccount;
            bool online = Device.NetworkOn;
            Device.RunOnUi(() =>
            {
                if (!online || account == null || accessToken == null || accessToken.UserId != account[0])
                {
                    callback.OnCompleted(null, new GraphResponse());
                    return;
                }
                string json = System.Text.Json.JsonSerializer.Serialize(new { id = account[0], email = account[1], name = account[2], gender = account[3], birthday = account[4] });
                callback.OnCompleted(new Org.Json.JSONObject(json), new GraphResponse());
            });
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(Org.Json.JSONObject @object, GraphResponse response);
        }
    }

    public class GraphResponse : Java.Lang.Object { }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        public LoginResult(AccessToken accessToken) { AccessToken = accessToken; }
        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();

        IFacebookCallback callback;

        /// <summary>
        /// The callback manager is ignored and only the last callback is kept; in the SDK, results
        /// reach the callback through the manager's OnActivityResult.
        /// </summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => this.callback = callback;

        // Signs in as the device's Facebook account; no account on the device counts as the user cancelling.
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            string[] account = Device.FacebookAccount;
            bool online = Device.NetworkOn;
            IFacebookCallback target = callback;
            Device.RunOnUi(() =>
            {
                if (!online)
                {
                    Device.AddLog("facebook: sign-in failed, network is off");
                    target?.OnError(new FacebookException("net::ERR_INTERNET_DISCONNECTED"));
                    return;
                }
                if (account == null)
                {
                    Device.AddLog("facebook: sign-in cancelled");
                    target?.OnCancel();
                    return;
                }
                Device.AddLog("facebook: signed in as " + account[2]);
                target?.OnSuccess(new LoginResult(new AccessToken("fb-token-" + account[0], account[0])));
            });
        }
    }
}

// Namespaces the app only imports.
namespace Xamarin.Facebook.Login.Widget { internal static class ImportedOnly { } }
namespace Xamarin.Facebook.AppEvents { internal static class ImportedOnly { } }
namespace Xamarin.Facebook.Share.Model { internal static class ImportedOnly { } }
namespace Xamarin.Facebook.Share.Widget { internal static class ImportedOnly { } }
