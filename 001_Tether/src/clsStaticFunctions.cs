using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Widget;
using Com.Google.Android.Youtube.Player;
using Newtonsoft.Json;
using Tether;

namespace me.lanrovia.tether
{
    /// <summary>
    /// App-wide state shared by the screens, plus small helpers. These are plain static fields with
    /// no locking.
    /// </summary>
    internal static class clsStaticFunctions
    {
        public static DB.DB db;

        //Display
        public static float fWindowDensity;
        public static int iActionBarHeight;

        //Subscription state, filled by CheckUserStatusV1
        public static string UserSubscriptionStatus;
        public static int SubStatus;
        public static string UserSubscriptionType = "";
        public static string UserPaymentFiredFlag;
        public static bool bBillingflag;

        //Search (Home -> SlidingPager)
        public static Activity sliding;
        public static int iSlidingStrip;
        public static int iSlidingStripScreen;
        public static string strSearch;
        public static List<MetadataIntegrity.YouTubeSearchResult> youTubeSearchResult;
        public static List<MetadataIntegrity.OnRadioSearchResult> OnRadioSearchResult;
        public static List<Tether.DozzanSearchResult> DozzanSearchResult;

        //Archive / Live archive
        public static List<TetherWebAPI_GetArchiveSubDetailsList_Result> ArchiveSubDetailsResult;
        public static List<TetherWebAPI_GetEventDetails_Result> LiveArchieveDetails;
        public static TetherWebAPI_GetEventDetails_Result mContent;

        //My library
        public static List<string> Storage_Paths;
        public static List<Java.IO.File> AudioFolders;
        public static List<Java.IO.File> AudioFiles;
        public static List<SDCardStorage.FileListItem> _FileListItems;

        //Player / Song ID
        public static IYouTubePlayer YouTubePlayer;
        public static long iPlayListID;
        public static ValueAnimator animSongID;
        public static string strGracenoteResultClassName;

        /// <summary>
        /// The JSON body of a 200 answer from UserStatusV2. Json.NET matches these names without
        /// regard to case.
        /// </summary>
        class UserStatusResult
        {
            public string Status { get; set; }
            public int SubStatus { get; set; }
            public string SubscriptionType { get; set; }
            public string PaymentFiredFlag { get; set; }
        }

        public static void DisplayAlertDialog(Context context, string strMessage)
        {
            try
            {
                Activity activity = context as Activity;
                if (activity == null)
                {
                    //No window to hold a dialog (e.g. Application.Context from a background task): a toast, made on the UI thread.
                    Application.SynchronizationContext.Post(_ => Toast.MakeText(context, strMessage, ToastLength.Long).Show(), null);
                    return;
                }
                // Callers may be on a worker thread, and a dialog must be built on the UI thread.
                activity.RunOnUiThread(() =>
                {
                    AlertDialog alert = new AlertDialog.Builder(activity).Create();
                    // Back and taps outside the dialog do not close it; only OK does.
                    alert.SetCancelable(false);
                    alert.SetMessage(strMessage);
                    alert.SetButton("OK", (s, e) => { alert.Dismiss(); });
                    alert.Show();
                });
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("clsStaticFunctions", "DisplayAlertDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// The two strings are joined with no separator, so strDays must carry its own trailing
        /// space.
        /// </summary>
        public static void DisplayAlertDialogV2(Context context, string strDays, string strMessage)
        {
            DisplayAlertDialog(context, strDays + strMessage);
        }

        //Asks the server for the user's status and subscription. False: the user may not go on (the reason is shown).
        public static bool CheckUserStatusV1(Activity activity, string platform, int regType)
        {
            try
            {
                // The answer comes back already complete, so the calling thread waits for the
                // network.
                HttpResponseMessage response = DataLogic.CheckUserStatusV2(platform, regType);
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        UserStatusResult result = JsonConvert.DeserializeObject<UserStatusResult>(response.Content.ReadAsStringAsync().Result);
                        UserSubscriptionStatus = result.Status;
                        SubStatus = result.SubStatus;
                        // A null from the server becomes "", so callers can compare without a null
                        // check.
                        UserSubscriptionType = result.SubscriptionType ?? "";
                        UserPaymentFiredFlag = result.PaymentFiredFlag;
                        //"1" subscribed (trial or paid). Not subscribed: "2" may upgrade, "3"/"10"/"20" email not verified yet.
                        clsUserMetaData.IsSubscriped = result.Status == "1";
                        // Only a 200 answer returns true. Every other status and every exception
                        // returns false.
                        return true;
                    case HttpStatusCode.Unauthorized:
                        DisplayAlertDialog(activity, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired:
                        DisplayAlertDialog(activity, "Please update your application to most recent version.");
                        break;
                    default:
                        DisplayAlertDialog(activity, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("clsStaticFunctions", "CheckUserStatusV1", ex.Message + "---" + ex.InnerException);
            }
            return false;
        }

        //Back from the started activity must not return to the sign-in screens.
        public static void DisableBackToLoginActivity(Intent intent)
        {
            // ClearTask only works together with NewTask. Together they finish every activity in
            // the task before the new one starts.
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
        }

        public static void GetPhoneInfo(Context context)
        {
            try
            {
                // Reading DeviceId needs the phone-state permission. Without it the exception is
                // caught and logged, and the fields after it stay unset.
                TelephonyManager tm = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                clsUserMetaData.strIEMI = tm.DeviceId;
                clsUserMetaData.strOS = Build.VERSION.Release;
                clsUserMetaData.strPhoneModel = Build.Manufacturer + " " + Build.Model;
                clsUserMetaData.strArchitecture = Build.CpuAbi;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("clsStaticFunctions", "GetPhoneInfo", ex.Message + "---" + ex.InnerException);
            }
        }

        //Local file name for an image URL: the URL without its scheme, every character not allowed in a file name replaced.
        public static string RemoveBetween(string strUrl)
        {
            string strName = strUrl.Substring(strUrl.IndexOf("://") + 1).TrimStart('/');
            // The result is "a.com_img_x.png_s_1". Different URLs can give the same name, e.g.
            // "a/b" and "a?b" both become "a_b".
            foreach (char c in "/\\?&=:*\"<>|#%")
            {
                strName = strName.Replace(c, '_');
            }
            return strName;
        }

        /// <summary>
        /// Adding 0.5 before the cast rounds to the nearest pixel, e.g. density 1.5 and 3 dp: 4.5 +
        /// 0.5 = 5 px. fWindowDensity must be set first; at 0 this always returns 0.
        /// </summary>
        public static int dpToPx(int dp)
        {
            return (int)(dp * fWindowDensity + 0.5f);
        }

        public static int pxToDp(int px)
        {
            // At density 0 the division gives infinity, so fWindowDensity must be set before this
            // is called.
            return (int)(px / fWindowDensity + 0.5f);
        }
    }
}
