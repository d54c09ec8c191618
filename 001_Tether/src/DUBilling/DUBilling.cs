/*
 * Lets the user enter a mobile number and request billing for it. Pressing pay sends the number,
 * tagged "Android", through DataLogic.GetDUBilling. On OK it shows the server's reply text; for
 * other statuses it shows a fixed message. It then rechecks the user's status using the locally
 * stored registration type. OnCreate sets up the custom action bar and wires the button. Each
 * method catches its own exceptions, reporting them and logging them through
 * DataLogic.InsertError.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Provider;
using Android.Runtime;
using Android.Net;
using Android.Graphics.Drawables;
using System.Net;
using Tether;
using System.Net.Http;
using me.lanrovia.tether.SignUp;

namespace me.lanrovia.tether.DUBilling
{
    [Activity(Label = "DUBilling")]
    public class DUBilling : Activity
    {
        Button btnPay;
        EditText txtMobileNo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // Hides the default home icon and title so the custom ActionBar layout is the only
                // header; its title is set to "DU Billing" and its back button just finishes this
                // screen.
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.ActionBar);
                ActionBar.SetDisplayShowCustomEnabled(true);

                var textView = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtActionBarTitle);
                textView.Text = "DU Billing";

                var imgBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.ibActionBarBack);
                imgBack.Click += delegate 
                { 
                    this.Finish(); 
                };

                // txtMobileNo and btnPay live in this layout, so their lookups must come after
                // SetContentView or they return null.
                SetContentView(Resource.Layout.DUBilling);
                this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

                txtMobileNo = FindViewById<EditText>(Resource.Id.txtDUMobileNo);
                btnPay = FindViewById<Button>(Resource.Id.btnPayDUBilling);
                btnPay.Click += BtnPay_Click;
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DUBilling", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        void BtnPay_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Trimmed so a number made only of spaces counts as empty and gets the alert
                // instead of a request.
                string _MobileNo = txtMobileNo.Text.Trim();

                if (_MobileNo == "")
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "Insert Mobile Number!!");
                    return;
                }

                // Blocking request that returns the raw HTTP response; the switch maps each status
                // to what the user sees.
                var _Billing = DataLogic.GetDUBilling(_MobileNo, "Android");

                switch (_Billing.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:

                        // On OK the response body is shown verbatim; .Result blocks the UI thread
                        // until the body has been read.
                        string _result = _Billing.Content.ReadAsStringAsync().Result;
                        clsStaticFunctions.DisplayAlertDialog(this, _result);
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    default:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                }

                // The status check runs whatever status code came back, using the registration
                // type of the local user row matching clsUserMetaData.iLocalUserID.
                int userID = clsUserMetaData.iLocalUserID;
                var user = new UserInfo();
                user = clsStaticFunctions.db._UserInfoDB.GetUserInfoByLocalUserID(userID);

                clsStaticFunctions.CheckUserStatusV1(this, "Android", user.RegistrationType);

            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DUBilling", "BtnPay_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                this.Finish();
                System.GC.Collect();
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DUBilling", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }

        }
    }
}
