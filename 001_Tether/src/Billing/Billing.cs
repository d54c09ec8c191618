/*
 * Runs one Google Play billing step, chosen by the "Type" extra, and reports the outcome without
 * showing a screen of its own. OnCreate connects the billing service and checks or buys the
 * product that matches the type. It then disconnects, writes the outcome into
 * clsStaticFunctions.bBillingflag and the activity result, and finishes. The caller sees Ok or
 * Canceled only if it started this activity for a result.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.InAppBilling;

namespace me.lanrovia.tether.Billing
{
    //Google Play in-app billing. "Type": "CheckBilling" (does the device own the subscription already?),
    //"FirstBillingTetherSub" (buy the subscription; a purchase shows SubscriptionInfoApplied), "FirstBillingArchiveContent" (buy one archive song, clsStaticFunctions.mContent).
    //Result.Ok and clsStaticFunctions.bBillingflag = true only when the product is owned.
    [Activity(Label = "Billing")]
    public class Billing : Activity
    {
        /// <summary>
        /// CheckBilling looks only for the subscription ID, so archive content is never reported as
        /// owned through that type.
        /// </summary>
        const string strTetherSubProductID = "tether_premium_subscription";
        const string strArchiveContentProductID = "tether_archive_content";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Starts false, so a type with no case, or an exception thrown before any check
            // returns, ends as Canceled.
            bool bPurchased = false;
            try
            {
                string type = Intent.GetStringExtra("Type");
                InAppBillingServiceConnection serviceConnection = new InAppBillingServiceConnection(this);
                serviceConnection.Connect();
                switch (type)
                {
                    case "CheckBilling":
                        bPurchased = serviceConnection.GetPurchases().Contains(strTetherSubProductID);
                        break;
                    case "FirstBillingTetherSub":
                        bPurchased = serviceConnection.BuyProduct(strTetherSubProductID);
                        if (bPurchased)
                        {
                            // Opened only after a subscription purchase; it appears while this
                            // activity finishes just below.
                            StartActivity(new Intent(this, typeof(SubscriptionInfoApplied)));
                        }
                        break;
                    case "FirstBillingArchiveContent":
                        bPurchased = serviceConnection.BuyProduct(strArchiveContentProductID);
                        break;
                }
                serviceConnection.Disconnect();

                // A check that finds nothing is not a failed purchase. Any other type warns,
                // including one that matches no case.
                if (!bPurchased && type != "CheckBilling")
                {
                    Toast.MakeText(this, "Sorry!! Your purchase was not completed.", ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Billing", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
            // Placed after the try block, so the flag and the result are set even when billing
            // threw.
            clsStaticFunctions.bBillingflag = bPurchased;
            SetResult(bPurchased ? Result.Ok : Result.Canceled);
            Finish();
        }
    }
}
