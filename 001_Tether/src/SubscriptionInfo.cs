/*
 * Shows the SubscriptionInfo layout under the custom action bar, locked to portrait, with a
 * subscribe button that opens the Billing activity. The button is hidden when
 * Tether.clsUserMetaData.IsSubscriped is true at creation. Each method reports exceptions to
 * Xamarin.Insights and logs them through DataLogic.InsertError.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;

namespace me.lanrovia.tether
{
    [Activity(Label = "SubscriptionInfo")]
    public class SubscriptionInfo : Activity
    {
        TextView btnSubscripeNow;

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
                txtTitle.Text = "Subscription Info";
                ImageButton BtnLeft = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnLeft);
                // The custom bar's left button closes this screen.
                BtnLeft.Click += (sender, e) =>
                {
                    Finish();
                };
                //********************* End Code **********************

                SetContentView(Resource.Layout.SubscriptionInfo);

                RequestedOrientation = ScreenOrientation.Portrait;

                btnSubscripeNow = FindViewById<TextView>(Resource.Id.btnSubscripeNow);
                btnSubscripeNow.Click += btnSubscripeNow_Click;

                // Checked only once, in OnCreate, so a change while the screen is open does not
                // hide the button. Invisible keeps the button's layout space.
                if (Tether.clsUserMetaData.IsSubscriped)
                    btnSubscripeNow.Visibility = ViewStates.Invisible;

            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SubscriptionInfo", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnSubscripeNow_Click(object sender, EventArgs e)
        {
            try
            {
                var billingIntent = new Intent(this, typeof(me.lanrovia.tether.Billing.Billing));
                billingIntent.PutExtra("Type", "FirstBillingTetherSub");
                // Opens Billing with Type "FirstBillingTetherSub" and request code 5, so a result
                // can be matched to this call.
                StartActivityForResult(billingIntent, 5);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SubscriptionInfo", "btnSubscripeNow_Click", ex.Message + "---" + ex.InnerException);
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
                DataLogic.InsertError("SubscriptionInfo", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }



    }
}
