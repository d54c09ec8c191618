/*
 * Shows the SubscriptionInfoApplied layout under the custom action bar, locked to portrait, where
 * both the bar's left button and btnOk close the screen. Each method reports exceptions to
 * Xamarin.Insights and logs them through DataLogic.InsertError.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System;

namespace me.lanrovia.tether
{
    [Activity(Label = "SubscriptionInfoApplied")]
    public class SubscriptionInfoApplied : Activity
    {

        TextView btnOk;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                //********************* The New ActionBar Code ***************
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.CustomActionbarLayout);
                ActionBar.SetDisplayShowCustomEnabled(true);
                //here you can control the visibility of the items which you added.
                TextView txtTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.TxtTitle);
                // Uses the same title as SubscriptionInfo.
                txtTitle.Text = "Subscription Info";
                ImageButton BtnLeft = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnLeft);
                BtnLeft.Click += (sender, e) =>
                {
                    Finish();
                };
                //********************* End Code **********************

                SetContentView(Resource.Layout.SubscriptionInfoApplied);

                RequestedOrientation = ScreenOrientation.Portrait;

                btnOk = FindViewById<TextView>(Resource.Id.btnOk);
                // OK only finishes the activity and sets no result.
                btnOk.Click += BtnOk_Click;

            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SubscriptionInfoApplied", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                Finish();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SubscriptionInfoApplied", "BtnOk_Click", ex.Message + "---" + ex.InnerException);

            }
        }

        protected override void OnDestroy()
        {
            try
            {
                // Calls Finish after base.OnDestroy, then forces a garbage collection.
                base.OnDestroy();
                Finish();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SubscriptionInfoApplied", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }






    }
}
