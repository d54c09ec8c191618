using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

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
                    StartActivity(new Intent(this, typeof(Feedback.Feedback)));
                };
                FindViewById<TextView>(Resource.Id.settings_my_feedback).Click += delegate
                {
                    StartActivity(new Intent(this, typeof(Feedback.FeedbackReply)));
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
