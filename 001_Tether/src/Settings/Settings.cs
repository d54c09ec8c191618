/*
 * Settings screen whose rows each start another activity. OnCreate attaches all click handlers; if
 * a lookup or attachment throws, the error is reported and logged, and the rows after it get no
 * handler. The feedback row asks the server for a ticket before choosing its screen. The logout
 * row unsubscribes every stored notification topic, sets the local user's status to 0, and goes to
 * MainActivity through clsStaticFunctions.DisableBackToLoginActivity. None of the handlers
 * finishes this activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.Net;
using System.Net.Http;
using me.lanrovia.tether.Notifications;
using Tether;

namespace me.lanrovia.tether.Settings
{
    //Opened from the flyout menu: the way to the account screens nothing else opens.
    [Activity(Label = "Settings")]
    public class Settings : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                SetContentView(Resource.Layout.Settings);
                this.RequestedOrientation = ScreenOrientation.Portrait;

                FindViewById<TextView>(Resource.Id.settings_profile).Click += delegate
                {
                    Intent intent = new Intent(this, typeof(EditProfile.EditProfile));
                    intent.PutExtra("Type", "Normal");
                    StartActivity(intent);
                };
                FindViewById<TextView>(Resource.Id.settings_change_password).Click += delegate
                {
                    StartActivity(new Intent(this, typeof(ChangePassword.ChangePassword)));
                };
                FindViewById<TextView>(Resource.Id.settings_subscription).Click += delegate
                {
                    StartActivity(new Intent(this, typeof(SubscriptionInfo)));
                };
                FindViewById<TextView>(Resource.Id.settings_du_billing).Click += delegate
                {
                    StartActivity(new Intent(this, typeof(DUBilling.DUBilling)));
                };
                FindViewById<TextView>(Resource.Id.settings_feedback).Click += delegate
                {
                    //An open ticket goes on in FeedbackReply, which loads it itself; otherwise a new one is written.
                    HttpResponseMessage response = DataLogic.GetTicket();
                    // GetTicket runs on the UI thread inside the click handler, and the handler
                    // waits for its response. A null response or any status other than 200 OK,
                    // such as not found or a server error, leads to the new-feedback screen.
                    bool bOpenTicket = response != null && response.StatusCode == HttpStatusCode.OK;
                    StartActivity(new Intent(this, bOpenTicket ? typeof(Feedback.FeedbackReply) : typeof(Feedback.Feedback)));
                };
                FindViewById<TextView>(Resource.Id.settings_logout).Click += delegate
                {
                    //The user's topics are unsubscribed, the local user is signed out, and the app goes back to sign-in.
                    foreach (Topics topic in clsStaticFunctions.db._NotificationDB.SelectTopics())
                    {
                        Intent intentUnRegistration = new Intent(this, typeof(UnRegistrationIntentService));
                        // The topic name is put into the intent before the topic's row is deleted,
                        // so the deletion does not take away what the service is handed.
                        intentUnRegistration.PutExtra("topicname", topic.Name);
                        StartService(intentUnRegistration);
                        clsStaticFunctions.db._NotificationDB.DeleteTopic(topic.Id);
                    }
                    // This runs after the loop, so the user gets status 0 only once every topic
                    // has been handed to the unregister service and removed locally.
                    clsStaticFunctions.db._UserInfoDB.UpdateUserStatus(clsUserMetaData.iLocalUserID, 0);
                    Intent intentSignIn = new Intent(this, typeof(MainActivity));
                    clsStaticFunctions.DisableBackToLoginActivity(intentSignIn);
                    StartActivity(intentSignIn);
                };
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Settings", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
