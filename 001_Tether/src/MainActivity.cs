/*
 * Launcher activity that prepares shared app state, then opens either Home or the Facebook login.
 * OnCreate creates the profile-image folder, builds the DB object into clsStaticFunctions.db,
 * reads both server URLs from resources, starts the image loader and fetches the country ID. It
 * then looks for a user with Status 1. If the server status check passes, it starts channel
 * loading and Home, and finishes. Otherwise InitFacebookLogin shows the login button. A successful
 * login passes through FacebookCallback, a Graph "me" request and MeCallback into Register, which
 * starts EditProfile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Newtonsoft.Json;
using Org.Json;
using Tether;
using UniversalImageLoader.Core;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using me.lanrovia.tether.Media;
using me.lanrovia.tether.SignUp;

namespace me.lanrovia.tether
{
    //The start: sets up the app, then opens Home for the signed-in user, else signs in with Facebook and hands over to EditProfile (Register).
    [Activity(Label = "Tether", MainLauncher = true)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Created only in InitFacebookLogin, so it stays null on the path to Home;
        /// OnActivityResult checks for that.
        /// </summary>
        ICallbackManager callbackManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // CreateDirectory has no effect when the folder exists, so it can run on every
                // start.
                Directory.CreateDirectory(Path.Combine(documentsPath, "ProfileImages"));
                DB.DB.DbPath = Path.Combine(documentsPath, "Tether.db");
                clsStaticFunctions.db = new DB.DB();

                // Both URLs come from string resources; until this line runs, Config.ServiceUrl
                // keeps its built-in default.
                clsUserMetaData.strUrlPath = Resources.GetString(Resource.String.server_url);
                MetadataIntegrity.Config.ServiceUrl = Resources.GetString(Resource.String.metadata_url);

                ImageLoader.Instance.Init(ImageLoaderConfiguration.CreateDefault(ApplicationContext));
                clsStaticFunctions.fWindowDensity = Resources.DisplayMetrics.Density;
                clsStaticFunctions.GetPhoneInfo(this);
                GetCountry();

                //GracenoteResult records its Java class name for SongIdSearch, then finishes; once a process.
                if (clsStaticFunctions.strGracenoteResultClassName == null)
                {
                    Intent intentGracenoteResult = new Intent(this, typeof(GracenoteResult));
                    intentGracenoteResult.PutExtra("StartedFromSplash", true);
                    StartActivity(intentGracenoteResult);
                }

                //The signed-in user (Status 1); one who logged out signs in again.
                UserInfo user = clsStaticFunctions.db.con.Table<UserInfo>().Where(u => u.Status == 1).OrderByDescending(u => u.idLocalUser).FirstOrDefault();
                // user is null when no row has Status 1, and the login path below runs; when
                // several rows match, the one with the highest idLocalUser wins.
                if (user != null)
                {
                    // These shared values stay set even when the status check below fails.
                    clsUserMetaData.iLocalUserID = user.idLocalUser;
                    clsUserMetaData.iServerUserID = user.ServerUserID;
                    clsUserMetaData.strAccessToken = user.AccessToken;

                    //A refused token ("Please login again") leads to the sign-in below.
                    if (clsStaticFunctions.CheckUserStatusV1(this, "Android", user.RegistrationType))
                    {
                        // Execute returns at once, so Home opens without waiting for the channels
                        // to load.
                        new LoadMediaChannelTask().Execute();
                        StartActivity(new Intent(this, typeof(Home.Home)));
                        // Finishing removes this screen from the back stack, so Back from Home
                        // does not return here; return skips the login setup.
                        Finish();
                        return;
                    }
                }

                // Reached when there is no signed-in user or when the status check fails.
                InitFacebookLogin();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MainActivity", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        void GetCountry()
        {
            try
            {
                // Any status other than 200 leaves clsUserMetaData.iCountryID unchanged; a body
                // that is not an integer throws into the catch.
                HttpResponseMessage response = DataLogic.getCountry();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    clsUserMetaData.iCountryID = Convert.ToInt32(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MainActivity", "GetCountry", ex.Message + "---" + ex.InnerException);
            }
        }

        void InitFacebookLogin()
        {
            SetContentView(Resource.Layout.MainActivity);
            FacebookSdk.SdkInitialize(ApplicationContext);
            callbackManager = CallbackManagerFactory.Create();
            // Login results reach this callback only through the forwarding in OnActivityResult.
            LoginManager.Instance.RegisterCallback(callbackManager, new FacebookCallback(this));

            Button btnFacebookLogin = FindViewById<Button>(Resource.Id.btnFacebookLogin);
            btnFacebookLogin.Click += delegate
            {
                LoginManager.Instance.LogInWithReadPermissions(this, new List<string> { "public_profile", "email", "user_birthday" });
            };
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (callbackManager != null)
            {
                // This forwarding completes a Facebook login; without it no FacebookCallback
                // method runs.
                callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }

        //Hands the Facebook user to EditProfile, which registers and signs in.
        void Register(JSONObject me)
        {
            try
            {
                // "male" and "female" map to "M" and "F"; any other value, or a missing field
                // (OptString gives ""), becomes "".
                string gender = me.OptString("gender");
                DateTime birthday;
                // Birthday must match month/day/year exactly, or it becomes null instead of
                // throwing: "07/14/1990" parses, "1990" gives null.
                EditProfile.EditProfile.FBUser fbUser = new EditProfile.EditProfile.FBUser
                {
                    SocialID = me.OptString("id"),
                    Email = me.OptString("email"),
                    Name = me.OptString("name"),
                    Gender = gender == "male" ? "M" : gender == "female" ? "F" : "",
                    Birthday = DateTime.TryParseExact(me.OptString("birthday"), "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday) ? birthday : (DateTime?)null
                };

                Intent intent = new Intent(this, typeof(EditProfile.EditProfile));
                intent.PutExtra("Type", "Register");
                // The user travels as a JSON string, because an intent extra cannot carry this
                // object directly.
                intent.PutExtra("FBUser", JsonConvert.SerializeObject(fbUser));
                StartActivity(intent);
                // Finished so that Back from EditProfile does not return to the login screen.
                Finish();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MainActivity", "Register", ex.Message + "---" + ex.InnerException);
            }
        }

        class FacebookCallback : Java.Lang.Object, IFacebookCallback
        {
            MainActivity main;

            public FacebookCallback(MainActivity main)
            {
                this.main = main;
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                // Requests the user's own Graph profile with the token from the login result; the
                // answer arrives asynchronously in MeCallback.
                GraphRequest request = GraphRequest.NewMeRequest(((LoginResult)result).AccessToken, new MeCallback(main));
                Bundle parameters = new Bundle();
                parameters.PutString("fields", "id,name,email,gender,birthday");
                request.Parameters = parameters;
                request.ExecuteAsync();
            }

            public void OnCancel()
            {
            }

            public void OnError(FacebookException error)
            {
                clsStaticFunctions.DisplayAlertDialog(main, "Sorry!! Facebook login failed. Please try again.");
            }
        }

        class MeCallback : Java.Lang.Object, GraphRequest.IGraphJSONObjectCallback
        {
            MainActivity main;

            public MeCallback(MainActivity main)
            {
                this.main = main;
            }

            public void OnCompleted(JSONObject me, GraphResponse response)
            {
                // A null object means the profile request failed, so no registration starts.
                if (me == null)
                {
                    clsStaticFunctions.DisplayAlertDialog(main, "Sorry!! Facebook login failed. Please try again.");
                    return;
                }
                main.Register(me);
            }
        }
    }
}
