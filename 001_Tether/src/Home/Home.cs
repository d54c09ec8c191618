/*
 * Builds the home screen: a central circle that starts song identification, four smaller circles
 * that open the media, charts, archive and music wall screens, and a search box whose keyword goes
 * to three search sources before SlidingPager opens. OnCreate sets up the layout through UI, then
 * wires the flyout menu, search and a connectivity receiver, and may open Billing with request
 * code 5. OnActivityResult then reports the billing outcome to the server. OnStart asks the server
 * for the current app version and can force an update. Search results, subscription state and the
 * sound-bar animator are shared through static fields on clsStaticFunctions and clsUserMetaData,
 * so OnDestroy must detach this activity from the animator and unregister the receiver.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MetadataIntegrity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using me.lanrovia.tether;
using me.lanrovia.tether.CheckNetwork;
using me.lanrovia.tether.FlyoutMenu;
using me.lanrovia.tether.LiveArchive;
using me.lanrovia.tether.MusicWall;
using me.lanrovia.tether.Charts;
using me.lanrovia.tether.Media;
using Tether;
using me.lanrovia.tether.Billing;
using me.lanrovia.tether.SignUp;
using PullToRefresharp;

namespace me.lanrovia.tether.Home
{
    /// <summary>
    /// Activity shown with the label Home. Everything it builds is rebuilt on each OnCreate, and
    /// nothing is saved to or restored from the bundle beyond what the base class does.
    /// </summary>
    [Activity(Label = "Home")]			
    public class Home : Activity
    {
        /// <summary>
        /// Sound-bar views drawn over the song identification button. vwSongIDAnimation shares the
        /// button's layout params, so it covers the same box. The five lines are resized at random
        /// on each animator repeat.
        /// </summary>
        View vwSongIDAnimation, vwSongIdLine1, vwSongIdLine2, vwSongIdLine3, vwSongIdLine4, vwSongIdLine5;
        RelativeLayout.LayoutParams lp1, lp2, lp3, lp4, lp5;
        /// <summary>
        /// Source of the random bar heights. It is created in UI before the animator starts, so it
        /// exists by the first repeat.
        /// </summary>
        Random rand;
        /// <summary>
        /// Intrinsic pixel height of the song identification icon, set in UI. It is the exclusive
        /// upper bound for the random bar heights.
        /// </summary>
        int SongIdHeight;
        /// <summary>
        /// Connectivity receiver registered in OnCreate and unregistered in OnDestroy; the two
        /// calls must stay paired.
        /// </summary>
        BroadcastReceiver _broadcastReceiver = null;
        /// <summary>
        /// Upgrade dialog built in ShowUpgradeDialog and kept in a field so the OK handler can
        /// dismiss it.
        /// </summary>
        AlertDialog alertDialog;
        /// <summary>
        /// Download address copied from the server's version reply. It starts empty, and
        /// AlertDialog_DismissClick opens it only when it is not empty.
        /// </summary>
        String urllink = "";
        /// <summary>
        /// Search box read by Search. It is found in OnCreate, so Search must not run before then.
        /// </summary>
        TextView txtSearch;
        /// <summary>
        /// Spinner shown while Search runs. It is built once in OnCreate and cannot be cancelled,
        /// so it stays up until the search task's finally block dismisses it.
        /// </summary>
        ProgressDialog progressDialog;
        ISharedPreferences prefs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // base.OnCreate sits outside the try, so only the screen setup below is caught and
            // logged.
            base.OnCreate(savedInstanceState);
            try
            {
                // The bar is hidden, but its height is still read from the theme below and stored
                // in a shared static.
                ActionBar.Hide();

                //Get ActionBar Height.
                TypedValue tv = new TypedValue();
                // ResolveAttribute returns false when the theme does not define the size;
                // iActionBarHeight then keeps whatever value it already had.
                // ComplexToDimensionPixelSize turns the theme's dimension into pixels for this
                // screen's density.
                if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true))
                {
                    clsStaticFunctions.iActionBarHeight = TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics);
                }

                // The layout must be set before any FindViewById call here or in UI, since those
                // look up views inside it.
                SetContentView(Resource.Layout.Home);

                this.RequestedOrientation = ScreenOrientation.Portrait;

                FlyOutContainer menu = FindViewById<FlyOutContainer>(Resource.Id.menucontainer);
                ImageButton btnMenu = FindViewById<ImageButton>(Resource.Id.btnmenu);
                // Each tap flips AnimatedOpened, so one tap opens the flyout and the next tap
                // closes it.
                btnMenu.Click += delegate { menu.AnimatedOpened = !menu.AnimatedOpened; };
                ManageFlyoutMenu mfm = new ManageFlyoutMenu(this, menu);

                prefs = PreferenceManager.GetDefaultSharedPreferences(this); 

                // UI sizes every circle from the screen width, starts the bar animator and may
                // show a membership dialog. It runs before the search and receiver setup below.
                UI();

                ImageButton btnSearch = FindViewById<ImageButton>(Resource.Id.btnSearch);
                btnSearch.Click += BtnSearch_Click;

                txtSearch = FindViewById<TextView>(Resource.Id.txtsearch);

                // The keyboard's search action and the search button both end in Search, so either
                // path runs the same query.
                txtSearch.SetOnEditorActionListener(new SearchOnEditorActionListener(this));

                // Connectivity changes reach ConnectionChangeReceiver while this activity is
                // alive; OnDestroy unregisters it.
                _broadcastReceiver = new ConnectionChangeReceiver(this);
                var filter = new IntentFilter(Android.Net.ConnectivityManager.ConnectivityAction);
                RegisterReceiver(_broadcastReceiver, filter);

                // The visit is logged on a background task so the call does not hold up screen
                // setup. Nothing waits on the task or checks its result.
                Task LogHomeLoading = new Task(() =>
                                               {
                                                   DataLogic.InsertUserTrack("Check Home Loading...");
                                               });
                LogHomeLoading.Start();

                progressDialog = new ProgressDialog(this);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage("Searching. Please wait...");
                progressDialog.SetCancelable(false);

                this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                this.Window.SetSoftInputMode(SoftInput.AdjustResize);
                this.Window.SetSoftInputMode(SoftInput.AdjustPan);

                // Runs before the billing check below, which reads the shared subscription fields.
                clsStaticFunctions.GetPhoneInfo(this);

                // Billing is opened only when all three conditions hold: SubStatus is zero or
                // less, the subscribed flag is false, and the payment-fired flag is "0". Request
                // code 5 routes the result back to OnActivityResult.
                if (clsStaticFunctions.SubStatus <= 0 &&
                   Tether.clsUserMetaData.IsSubscriped == false &&
                   clsStaticFunctions.UserPaymentFiredFlag == "0")
                {
                    Intent intentBilling = new Intent(this, typeof(Billing.Billing));
                    // The "Type" extra tells Billing which flow to run; here it is "CheckBilling",
                    // while the expire dialog passes "FirstBillingTetherSub".
                    intentBilling.PutExtra("Type", "CheckBilling");
                    StartActivityForResult(intentBilling, 5);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to Xamarin.Insights and also written through
                // DataLogic.InsertError with a screen name, a method name and the message joined
                // to the inner exception by "---". The same pair appears in the catch blocks
                // throughout this class.
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Handles the return from Billing, which is started with request code 5 from OnCreate or
        /// from the expire dialog. The server call that runs depends on
        /// clsStaticFunctions.bBillingflag, not on resultCode or data. A null response skips all
        /// handling, and status codes outside the four listed cases are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == 5)
            {
                // With the flag set, the server is told that this Android device has already paid.
                // A reply body of exactly "0" marks the user as subscribed in the shared metadata.
                if (clsStaticFunctions.bBillingflag)
                {
                    string tetherBillingStatus = "Android";
                    System.Net.Http.HttpResponseMessage response = DataLogic.InsertSubscriptionBilling(tetherBillingStatus, "Already Paid");
                    if (response != null)
                    {
                        System.Net.HttpStatusCode code = response.StatusCode;
                        switch (code)
                        {
                            case HttpStatusCode.OK:
                                // .Result blocks until the body has been read.
                                string content = response.Content.ReadAsStringAsync().Result;
                                if (content == "0")
                                {
                                    clsUserMetaData.IsSubscriped = true;
                                }
                                break;

                            case HttpStatusCode.NotFound:
                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                break;

                            case HttpStatusCode.InternalServerError:
                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                break;

                            // UpgradeRequired gets its own message asking for an app update;
                            // NotFound and InternalServerError share the generic one.
                            case HttpStatusCode.UpgradeRequired:
                                clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                                break;
                        }
                    }
                }
                else if (!clsStaticFunctions.bBillingflag)
                {
                    string tetherBillingStatus = "Android";

                    System.Net.Http.HttpResponseMessage resSubStatus = DataLogic.UpdateDeviceSubscription(tetherBillingStatus, 1);
                    if (resSubStatus != null)
                    {
                        System.Net.HttpStatusCode code = resSubStatus.StatusCode;
                        switch (code)
                        {
                            case HttpStatusCode.OK:
                                break;

                            case HttpStatusCode.NotFound:
                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                break;

                            case HttpStatusCode.InternalServerError:
                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                break;

                            case HttpStatusCode.UpgradeRequired:
                                clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the subscription info dialog: a custom-styled dialog 95% of the screen width and
        /// as tall as its content, closed by its OK text or by a touch outside. UI calls it for a
        /// trial user whose IsFirstSub is 2. For example, on a 1080 px wide screen the dialog is
        /// (int)(1080 * 0.95) = 1026 px wide.
        /// </summary>
        private void InitFirstDialog()
        {
            try
            {
                DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;
                int width = displaymetrics.WidthPixels;

                LayoutInflater inflater = (LayoutInflater)this.GetSystemService(Context.LayoutInflaterService);
                // Inflated with no parent, so the dialog window's attributes set below decide its
                // size.
                View layout = inflater.Inflate(Resource.Layout.dialogSubscriptionInfo, null);
                Dialog dialogSubscriptionInfo = new Dialog(this, Resource.Style.CustomDialog);

                dialogSubscriptionInfo.SetContentView(layout);
                dialogSubscriptionInfo.SetCanceledOnTouchOutside(true);
                dialogSubscriptionInfo.Window.Attributes.Height = WindowManagerLayoutParams.WrapContent;
                dialogSubscriptionInfo.Window.Attributes.Width = (int)(width * 0.95);

                TextView vwDialogOk = layout.FindViewById<TextView>(Resource.Id.txtDialogOKBtn);
                vwDialogOk.Click += (object sender, EventArgs e) =>
                                    {
                                        dialogSubscriptionInfo.Dismiss();
                                    };
                dialogSubscriptionInfo.Show();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("LoginOrSignUp", "InitUnSubScriptionDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Shows the expire dialog, 95% of the screen width, with a billing button and a cancel
        /// button; touching outside also closes it. UI calls it when IsFirstSub is 3 and SubStatus
        /// is exactly 0.
        /// </summary>
        private void InitExpireDialog()
        {
            try
            {
                DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;
                int width = displaymetrics.WidthPixels;

                LayoutInflater inflater = (LayoutInflater)this.GetSystemService(Context.LayoutInflaterService);
                View layout = inflater.Inflate(Resource.Layout.dialogExpireOrInactive, null);
                Dialog dialogExpire = new Dialog(this, Resource.Style.CustomDialog);

                dialogExpire.SetContentView(layout);
                dialogExpire.SetCanceledOnTouchOutside(true);
                dialogExpire.Window.Attributes.Height = WindowManagerLayoutParams.WrapContent;
                dialogExpire.Window.Attributes.Width = (int)(width * 0.95);

                // Views are found through the dialog, which holds the inflated layout after
                // SetContentView.
                TextView vwDialogBilling = dialogExpire.FindViewById<TextView>(Resource.Id.txtDialogBillingBtn);
                vwDialogBilling.Click += (object sender, EventArgs e) =>
                                         {
                                             // Billing starts with type FirstBillingTetherSub and
                                             // request code 5, so its result arrives in
                                             // OnActivityResult the same way as the check from
                                             // OnCreate. The dialog is dismissed after the
                                             // activity has been launched.
                                             Intent intentBilling = new Intent(this, typeof(Billing.Billing));
                                             intentBilling.PutExtra("Type", "FirstBillingTetherSub");
                                             StartActivityForResult(intentBilling, 5);

                                             dialogExpire.Dismiss();
                                         };
                dialogExpire.Show();
                // The cancel handler is attached right after Show, before the user can tap it.
                TextView vwDialogCancel = dialogExpire.FindViewById<TextView>(Resource.Id.txtDialogCancelBtn);
                vwDialogCancel.Click += (object sender, EventArgs e) =>
                                        {
                                            dialogExpire.Dismiss();
                                        };   
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("LoginOrSignUp", "InitUnSubScriptionDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        private void BtnSearch_Click(object sender, EventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Runs a search for the trimmed text of txtSearch on a background task. For a non-empty
        /// keyword, it stores the results of three sources in static fields and opens SlidingPager
        /// to show them. The spinner is shown first and dismissed in the task's finally block,
        /// whatever the outcome.
        /// </summary>
        public void Search()
        {
            try
            {
                progressDialog.Show();

                Task searchTask = new Task(() =>
                                           {
                                               try
                                               {
                                               // Earlier results are cleared first, so an empty
                                               // keyword or a failure partway through leaves nulls
                                               // rather than the previous search's lists.
                                               clsStaticFunctions.youTubeSearchResult = null;
                                               clsStaticFunctions.OnRadioSearchResult = null;
                                               clsStaticFunctions.DozzanSearchResult = null;

                                               // Because the text is trimmed, a box holding only
                                               // spaces counts as empty; then nothing is searched
                                               // and no screen opens.
                                               string keyword = txtSearch.Text.ToString().Trim();

                                               if (keyword != "")
                                               {
                                                   clsStaticFunctions.strSearch = keyword;
                                                   Youtube youtube = new Youtube();
                                                   // The Youtube search appends " official video" to
                                                   // the keyword and asks for 50 results. For example,
                                                   // "adele hello" is sent as "adele hello official
                                                   // video".
                                                   clsStaticFunctions.youTubeSearchResult = youtube.Search(keyword + " official video", 50);

                                                   OnRadio onRadio = new OnRadio();
                                                   clsStaticFunctions.OnRadioSearchResult = onRadio.Search(keyword);

                                                   // The Dozzan list is filled only from an OK reply
                                                   // whose JSON body deserializes to a list. NotFound,
                                                   // UpgradeRequired, InternalServerError and any other
                                                   // code leave it null.
                                                   List<DozzanSearchResult> dozzanSearchResult = null;
                                                   HttpResponseMessage response = DataLogic.GetDozzanData(keyword);
                                                   HttpStatusCode code = response.StatusCode;
                                                   switch (code)
                                                   {
                                                       case HttpStatusCode.OK:
                                                           string content = response.Content.ReadAsStringAsync().Result;
                                                           dozzanSearchResult = JsonConvert.DeserializeObject<List<DozzanSearchResult>>(content);
                                                           break;

                                                       case HttpStatusCode.NotFound:
                                                           break;

                                                       case HttpStatusCode.UpgradeRequired:
                                                           break;

                                                       case HttpStatusCode.InternalServerError:
                                                           break;
                                                   }
                                                   clsStaticFunctions.DozzanSearchResult = dozzanSearchResult;

                                                   // The search is logged with the keyword and the
                                                   // Youtube and OnRadio result counts.
                                                   DataLogic.InsertUserSearchTrack("Search with Keyword: " + keyword + " And result is Youtube Count: " + clsStaticFunctions.youTubeSearchResult.Count + " And OnRadio Count: " + clsStaticFunctions.OnRadioSearchResult.Count);

                                                   // The two shared strip indexes are set to 0 in one
                                                   // chained assignment before SlidingPager starts.
                                                   clsStaticFunctions.iSlidingStripScreen = clsStaticFunctions.iSlidingStrip = 0;
                                                   StartActivity(new Intent(this, typeof(SlidingPager)));
                                               }
                                               }
                                               catch (Exception ex)
                                               {
                                                   Xamarin.Insights.Report(ex);
                                                   DataLogic.InsertError("Home", "Search", ex.Message + "---" + ex.InnerException);
                                               }
                                               finally
                                               {
                                                   // Runs after success, after empty input and after a
                                                   // caught error, so the spinner comes down once the
                                                   // task ends.
                                                   progressDialog.Dismiss();
                                               }
                                           });
                // Start queues the task and returns at once, so Search returns while the spinner
                // is still showing.
                searchTask.Start();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "BtnSearch_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Lays out the home screen from the screen width and the icon sizes, wires every tap
        /// target to its screen, and starts the sound-bar animator. Last, it decides which
        /// membership message to show. All sizes are in pixels.
        /// </summary>
        private void UI()
        {
            try
            {
                DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;

                int width = displaymetrics.WidthPixels;
                int height = displaymetrics.HeightPixels;

                // The central circle is a square half the screen width, centred horizontally, with
                // a top margin of a quarter of the width minus 10. For example, a width of 1080
                // gives 540 × 540 at a top margin of 260.
                FrameLayout.LayoutParams lp = new FrameLayout.LayoutParams(displaymetrics.WidthPixels / 2, displaymetrics.WidthPixels / 2);
                lp.TopMargin = displaymetrics.WidthPixels / 4 - 10;
                lp.Width = lp.Height = displaymetrics.WidthPixels / 2;
                lp.Gravity = GravityFlags.CenterHorizontal;

                // A corner radius of half the width rounds the square into a circle. It has a
                // white 3 px stroke and a black fill with alpha 30 of 255.
                GradientDrawable shape1 = new GradientDrawable();
                shape1.SetCornerRadius(displaymetrics.WidthPixels / 2);
                shape1.SetStroke(3, Color.ParseColor("#ffffff"));
                shape1.SetColor(Color.Argb(30, 0, 0, 0));

                RelativeLayout layoutMiddle = FindViewById<RelativeLayout>(Resource.Id.layoutMiddle);
                layoutMiddle.LayoutParameters = lp;
                layoutMiddle.SetBackgroundDrawable(shape1);

                Drawable Music = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.Song_Id_Icon, null);

                //btnSongId Image
                ImageButton imageBtnSongId = FindViewById<ImageButton>(Resource.Id.btnSongIdYellow);
                // The song ID icon button takes the icon's intrinsic size and sits half its height
                // plus 15 px from the top; a 100 px tall icon gets a 65 px margin. Its height is
                // saved in SongIdHeight for the bars. The icon, its text and the animation view
                // all lead to btnSongId_Click.
                Button btnSongID = FindViewById<Button>(Resource.Id.btnSongIdText);
                RelativeLayout.LayoutParams lpSongId = new RelativeLayout.LayoutParams(Music.IntrinsicWidth, Music.IntrinsicHeight);
                lpSongId.TopMargin = Music.IntrinsicHeight / 2 + 15;
                lpSongId.Width = Music.IntrinsicWidth;
                lpSongId.Height = SongIdHeight = Music.IntrinsicHeight;
                lpSongId.AddRule(LayoutRules.CenterHorizontal);
                imageBtnSongId.LayoutParameters = lpSongId;
                imageBtnSongId.Click += btnSongId_Click;
                btnSongID.Click += btnSongId_Click;

                // The animation view shares lpSongId with the icon button, so both occupy the same
                // box.
                vwSongIDAnimation = FindViewById<View>(Resource.Id.anim);
                vwSongIDAnimation.LayoutParameters = lpSongId;
                vwSongIDAnimation.Click += btnSongId_Click;

                vwSongIdLine1 = FindViewById<View>(Resource.Id.vwSongIdLine1);
                vwSongIdLine2 = FindViewById<View>(Resource.Id.vwSongIdLine2);
                vwSongIdLine3 = FindViewById<View>(Resource.Id.vwSongIdLine3);
                vwSongIdLine4 = FindViewById<View>(Resource.Id.vwSongIdLine4);
                vwSongIdLine5 = FindViewById<View>(Resource.Id.vwSongIdLine5);

                // Each bar is 10 px wide and as tall as the icon. These params are only built
                // here; Anim_AnimationRepeat applies them to the views on every repeat.
                lp1 = new RelativeLayout.LayoutParams(10, Music.IntrinsicHeight);
                lp2 = new RelativeLayout.LayoutParams(10, Music.IntrinsicHeight);
                lp3 = new RelativeLayout.LayoutParams(10, Music.IntrinsicHeight);
                lp4 = new RelativeLayout.LayoutParams(10, Music.IntrinsicHeight);
                lp5 = new RelativeLayout.LayoutParams(10, Music.IntrinsicHeight);

                lp1.AddRule(LayoutRules.CenterInParent);

                // LeftOf and RightOf anchor to the neighbouring bars' ids, chaining 3, 2, 1, 4, 5
                // from left to right around the centred bar 1. The margins set below leave 10 px
                // between the bars.
                lp2.AddRule(LayoutRules.LeftOf, vwSongIdLine1.Id);
                lp2.AddRule(LayoutRules.CenterVertical);

                lp3.AddRule(LayoutRules.LeftOf, vwSongIdLine2.Id);
                lp3.AddRule(LayoutRules.CenterVertical);

                lp4.AddRule(LayoutRules.RightOf, vwSongIdLine1.Id);
                lp4.AddRule(LayoutRules.CenterVertical);

                lp5.AddRule(LayoutRules.RightOf, vwSongIdLine4.Id);
                lp5.AddRule(LayoutRules.CenterVertical);

                lp2.RightMargin = 10;
                lp3.RightMargin = 10;
                lp4.LeftMargin = 10;
                lp5.LeftMargin = 10;

                // The animator runs from 100 to 100, so its value never changes. It serves as a
                // 100 ms timer that repeats without end (RepeatCount -1), and each repeat fires
                // Anim_AnimationRepeat. Because it lives in a static field, OnDestroy must cancel
                // it and remove both handlers.
                rand = new Random();
                clsStaticFunctions.animSongID = ValueAnimator.OfInt(new int[] { 100, 100 });
                clsStaticFunctions.animSongID.SetDuration(100);
                clsStaticFunctions.animSongID.RepeatCount = -1;

                clsStaticFunctions.animSongID.Update += Anim_Update;
                clsStaticFunctions.animSongID.AnimationRepeat += Anim_AnimationRepeat;

                clsStaticFunctions.animSongID.Start();
                // A hidden blue view, placed at the icon's top margin and routed to the same click
                // handler as the icon. Each of the four smaller circles below gets a matching one.
                View backView = new View(this);
                layoutMiddle.AddView(backView);
                // Convert.ToInt32 rounds 1.5 times the icon size to the nearest integer, with
                // halves going to the even number. For example, a 75 px icon gives 112.5, which
                // becomes 112.
                RelativeLayout.LayoutParams backLayout = new RelativeLayout.LayoutParams(System.Convert.ToInt32(Music.IntrinsicWidth * 1.5), System.Convert.ToInt32(Music.IntrinsicHeight * 1.5));
                backView.SetBackgroundColor(Color.Blue);
                backLayout.AddRule(LayoutRules.CenterHorizontal);
                backLayout.TopMargin = Music.IntrinsicHeight / 2 + 15;
                backView.LayoutParameters = backLayout;
                backView.Visibility = ViewStates.Gone;
                backView.Click += btnSongId_Click;

                // Image size shared by all four small circles: a third of the width less 6 px,
                // centred. For example, 1080 gives 360 − 6 = 354 px, which leaves room inside the
                // 3 px border.
                RelativeLayout.LayoutParams lpHomeCircle = new RelativeLayout.LayoutParams(displaymetrics.WidthPixels / 3, displaymetrics.WidthPixels / 3);
                lpHomeCircle.Width = lpHomeCircle.Height = displaymetrics.WidthPixels / 3 - 6;
                lpHomeCircle.AddRule(LayoutRules.CenterInParent);

                // The top-left circle is a third of the width, pushed left by a right margin of a
                // quarter of the width. Its top is tied to the song ID button's Y position plus a
                // third of the icon height. For example, a width of 1080 gives a 360 px circle
                // with a 270 px right margin.
                FrameLayout.LayoutParams lpCircle = new FrameLayout.LayoutParams(displaymetrics.WidthPixels / 3, displaymetrics.WidthPixels / 3);
                lpCircle.Gravity = GravityFlags.CenterHorizontal;
                lpCircle.RightMargin = displaymetrics.WidthPixels / 4;
                lpCircle.TopMargin = (int)imageBtnSongId.GetY() + Music.IntrinsicHeight / 3;
                lpCircle.Width = lpCircle.Height = displaymetrics.WidthPixels / 3;
                GradientDrawable shapeCircle = new GradientDrawable();
                shapeCircle.SetCornerRadius(displaymetrics.WidthPixels / 3);
                shapeCircle.SetStroke(3, Color.ParseColor("#ffffff"));

                RelativeLayout layoutCircleLeftTop = FindViewById<RelativeLayout>(Resource.Id.layoutCircleLeftTop);
                layoutCircleLeftTop.LayoutParameters = lpCircle;
                layoutCircleLeftTop.SetBackgroundDrawable(shapeCircle);

                ImageView imgLeftTopCircle = FindViewById<ImageView>(Resource.Id.imageViewLeftTopCircle);
                imgLeftTopCircle.LayoutParameters = lpHomeCircle;

                // This icon and its text both open the media screen through btnMedia_Click.
                Drawable LiveAndArchive = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.Live_And_Archive_Icon, null);
                ImageButton imageBtnLeftTopCircle = FindViewById<ImageButton>(Resource.Id.btnLeftTopCircle);
                RelativeLayout.LayoutParams lpLiveAndArchive = new RelativeLayout.LayoutParams(LiveAndArchive.IntrinsicWidth, LiveAndArchive.IntrinsicHeight);
                lpLiveAndArchive.TopMargin = LiveAndArchive.IntrinsicHeight / 2 + 15;
                lpLiveAndArchive.Width = LiveAndArchive.IntrinsicWidth;
                lpLiveAndArchive.Height = LiveAndArchive.IntrinsicHeight;
                lpLiveAndArchive.AddRule(LayoutRules.CenterHorizontal);
                imageBtnLeftTopCircle.LayoutParameters = lpLiveAndArchive;
                imageBtnLeftTopCircle.Click += btnMedia_Click;

                TextView leftTopTxt = FindViewById<TextView>(Resource.Id.btnMediaText);
                leftTopTxt.Click += btnMedia_Click;

                View backViewMedia = new View(this);
                layoutCircleLeftTop.AddView(backViewMedia);
                RelativeLayout.LayoutParams backMediaLayout = new RelativeLayout.LayoutParams(System.Convert.ToInt32(LiveAndArchive.IntrinsicWidth * 1.5), System.Convert.ToInt32(LiveAndArchive.IntrinsicHeight * 1.5));
                backViewMedia.SetBackgroundColor(Color.Blue);
                backMediaLayout.AddRule(LayoutRules.CenterHorizontal);
                backMediaLayout.TopMargin = LiveAndArchive.IntrinsicHeight / 2 + 15;
                backViewMedia.LayoutParameters = backMediaLayout;
                backViewMedia.Visibility = ViewStates.Gone;
                backViewMedia.Click += btnMedia_Click;

                // The top-right circle mirrors the top-left one, using a left margin of a quarter
                // of the width instead of a right margin.
                FrameLayout.LayoutParams lpRightTopCircle = new FrameLayout.LayoutParams(displaymetrics.WidthPixels / 3, displaymetrics.WidthPixels / 3);
                lpRightTopCircle.TopMargin = (int)imageBtnSongId.GetY() + Music.IntrinsicHeight / 3;

                lpRightTopCircle.Gravity = GravityFlags.CenterHorizontal;
                lpRightTopCircle.LeftMargin = displaymetrics.WidthPixels / 4;
                lpRightTopCircle.Width = lpRightTopCircle.Height = displaymetrics.WidthPixels / 3;

                GradientDrawable shape2 = new GradientDrawable();
                shape2.SetCornerRadius(displaymetrics.WidthPixels / 3);
                shape2.SetStroke(3, Color.ParseColor("#ffffff"));

                RelativeLayout layoutCircleRightTop = FindViewById<RelativeLayout>(Resource.Id.layoutCircleRightTop);
                layoutCircleRightTop.LayoutParameters = lpRightTopCircle;
                layoutCircleRightTop.SetBackgroundDrawable(shape2);

                ImageView myImageView = FindViewById<ImageView>(Resource.Id.imageViewRightTopCircle);
                myImageView.LayoutParameters = lpHomeCircle;

                // This icon and its text both open the charts screen through btnCharts_Click.
                Drawable Chart = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.Chart, null);
                ImageButton btnMyImage = FindViewById<ImageButton>(Resource.Id.btnMyIamgeView);
                RelativeLayout.LayoutParams lpChart = new RelativeLayout.LayoutParams(Chart.IntrinsicWidth, Chart.IntrinsicHeight);
                lpChart.TopMargin = Chart.IntrinsicHeight / 2 + 15;
                lpChart.Width = Chart.IntrinsicWidth;
                lpChart.Height = Chart.IntrinsicHeight;
                lpChart.AddRule(LayoutRules.CenterHorizontal);
                btnMyImage.LayoutParameters = lpChart;
                btnMyImage.Click += btnCharts_Click;

                TextView btnRightTopTxt = FindViewById<TextView>(Resource.Id.btnChartText);
                btnRightTopTxt.Click += btnCharts_Click;

                View backView2 = new View(this);
                layoutCircleRightTop.AddView(backView2);
                RelativeLayout.LayoutParams backView2Layout = new RelativeLayout.LayoutParams(System.Convert.ToInt32(Chart.IntrinsicWidth * 1.5), System.Convert.ToInt32(Chart.IntrinsicHeight * 1.5));
                backView2.SetBackgroundColor(Color.Blue);
                backView2Layout.AddRule(LayoutRules.CenterHorizontal);
                backView2Layout.TopMargin = Chart.IntrinsicHeight / 2 + 15;
                backView2.LayoutParameters = backView2Layout;
                backView2.Visibility = ViewStates.Gone;
                backView2.Click += btnCharts_Click;

                // The bottom circles sit a quarter plus a third of the width from the top; for a
                // width of 1080 that is 270 + 360 = 630 px. This left one uses a right margin of a
                // quarter of the width.
                FrameLayout.LayoutParams lpBottomCircle = new FrameLayout.LayoutParams(displaymetrics.WidthPixels / 3, displaymetrics.WidthPixels / 3);
                lpBottomCircle.Gravity = GravityFlags.CenterHorizontal;
                lpBottomCircle.TopMargin = displaymetrics.WidthPixels / 4 + displaymetrics.WidthPixels / 3;
                lpBottomCircle.RightMargin = displaymetrics.WidthPixels / 4;
                lpBottomCircle.Width = lpBottomCircle.Height = displaymetrics.WidthPixels / 3;

                GradientDrawable shapeLeftBottomCircle = new GradientDrawable();
                shapeLeftBottomCircle.SetCornerRadius(displaymetrics.WidthPixels / 3);
                shapeLeftBottomCircle.SetStroke(3, Color.ParseColor("#ffffff"));

                RelativeLayout layoutCircleLeftBottom = FindViewById<RelativeLayout>(Resource.Id.layoutCircleLeftBottom);
                layoutCircleLeftBottom.LayoutParameters = lpBottomCircle;
                layoutCircleLeftBottom.SetBackgroundDrawable(shapeLeftBottomCircle);

                ImageView imgLeftBottomCircle = FindViewById<ImageView>(Resource.Id.imageViewLeftBottomCircle);
                imgLeftBottomCircle.LayoutParameters = lpHomeCircle;

                // This button is sized from the Chart drawable and, together with its text, opens
                // the archive screen.
                Drawable Archive = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.Chart, null);
                ImageButton imageBtnLeftBottomCircle = FindViewById<ImageButton>(Resource.Id.btnLeftBottomCircle);
                RelativeLayout.LayoutParams lpArchive = new RelativeLayout.LayoutParams(Archive.IntrinsicWidth, Archive.IntrinsicHeight);
                lpArchive.TopMargin = Archive.IntrinsicHeight / 2 + 15;
                lpArchive.Width = Archive.IntrinsicWidth;
                lpArchive.Height = Archive.IntrinsicHeight;
                lpArchive.AddRule(LayoutRules.CenterHorizontal);
                imageBtnLeftBottomCircle.LayoutParameters = lpArchive;
                imageBtnLeftBottomCircle.Click += BtnArchives_Click;

                TextView leftBottomTxt = FindViewById<TextView>(Resource.Id.btnArchiveText);
                leftBottomTxt.Click += BtnArchives_Click;

                View backView3 = new View(this);
                layoutCircleLeftBottom.AddView(backView3);
                RelativeLayout.LayoutParams backView3Layout = new RelativeLayout.LayoutParams(System.Convert.ToInt32(Archive.IntrinsicWidth * 1.5), System.Convert.ToInt32(Archive.IntrinsicHeight * 1.5));
                backView3.SetBackgroundColor(Color.Blue);
                backView3Layout.AddRule(LayoutRules.CenterHorizontal);
                backView3Layout.TopMargin = Archive.IntrinsicHeight / 2 + 15;
                backView3.LayoutParameters = backView3Layout;
                backView3.Visibility = ViewStates.Gone;
                backView3.Click += BtnArchives_Click;

                // The bottom-right circle is pushed right by a left margin of a quarter of the
                // width.
                FrameLayout.LayoutParams lpBottomCircle2 = new FrameLayout.LayoutParams(displaymetrics.WidthPixels / 3, displaymetrics.WidthPixels / 3);
                lpBottomCircle2.Gravity = GravityFlags.CenterHorizontal;
                lpBottomCircle2.TopMargin = displaymetrics.WidthPixels / 4 + displaymetrics.WidthPixels / 3;
                lpBottomCircle2.LeftMargin = displaymetrics.WidthPixels / 4;
                lpBottomCircle2.Width = lpBottomCircle2.Height = displaymetrics.WidthPixels / 3;

                GradientDrawable shapeRightBottomCircle = new GradientDrawable();
                shapeRightBottomCircle.SetCornerRadius(displaymetrics.WidthPixels / 3);
                shapeRightBottomCircle.SetStroke(3, Color.ParseColor("#ffffff"));

                RelativeLayout layoutCircleRightBottom = FindViewById<RelativeLayout>(Resource.Id.layoutCircleRightBottom);
                layoutCircleRightBottom.LayoutParameters = lpBottomCircle2;
                layoutCircleRightBottom.SetBackgroundDrawable(shapeRightBottomCircle);

                ImageView imgBottom = FindViewById<ImageView>(Resource.Id.imageViewRightBottomCircle);
                imgBottom.LayoutParameters = lpHomeCircle;

                // This button is also sized from the Chart drawable; its icon and its text open
                // the music wall.
                Drawable Meta = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.Chart, null);
                ImageButton btnImgBottom = FindViewById<ImageButton>(Resource.Id.btnImgBottom);
                RelativeLayout.LayoutParams lpMeta = new RelativeLayout.LayoutParams(Meta.IntrinsicWidth, Meta.IntrinsicHeight);
                lpMeta.TopMargin = Meta.IntrinsicHeight / 2 + 15;
                lpMeta.Width = Meta.IntrinsicWidth;
                lpMeta.Height = Meta.IntrinsicHeight;
                lpMeta.AddRule(LayoutRules.CenterHorizontal);
                btnImgBottom.LayoutParameters = lpMeta;
                btnImgBottom.Click += BtnMusicWall_Click;

                TextView btnTxtBottom = FindViewById<TextView>(Resource.Id.btnTxtBottom);
                btnTxtBottom.Click += BtnMusicWall_Click;

                View backViewBottom = new View(this);
                layoutCircleRightBottom.AddView(backViewBottom);
                RelativeLayout.LayoutParams backBottomLayout = new RelativeLayout.LayoutParams(System.Convert.ToInt32(Meta.IntrinsicWidth * 1.5), System.Convert.ToInt32(Meta.IntrinsicHeight * 1.5));
                backViewBottom.SetBackgroundColor(Color.Blue);
                backBottomLayout.AddRule(LayoutRules.CenterHorizontal);
                backBottomLayout.TopMargin = Meta.IntrinsicHeight / 2 + 15;
                backViewBottom.LayoutParameters = backBottomLayout;
                backViewBottom.Visibility = ViewStates.Gone;
                backViewBottom.Click += BtnMusicWall_Click;

                #region Membership Dialog

                // Membership messages are shown only to a subscribed user. The choice depends on
                // the IsFirstSub value stored in the local user's database record.
                if (Tether.clsUserMetaData.IsSubscriped == true)
                {
                    int localUserID = Tether.clsUserMetaData.iLocalUserID;
                    UserInfo ui = new UserInfo();
                    ui = clsStaticFunctions.db._UserInfoDB.GetUserInfoByLocalUserID(localUserID);
                    // IsFirstSub 2, together with a subscription type of "trial" in any letter
                    // case, shows the info dialog. The record is then set to 3, so later visits
                    // take the next branch instead and the dialog is shown once.
                    if (ui.IsFirstSub == 2 && clsStaticFunctions.UserSubscriptionType.ToLower() == "trial")
                    {
                        InitFirstDialog();
                        clsStaticFunctions.db._UserInfoDB.UpdateUserFirstSub(localUserID, 3);
                    }
                    else if (ui.IsFirstSub == 3)
                    {
                        // With IsFirstSub 3, a positive SubStatus is shown as the number of free
                        // days remaining, exactly 0 shows the expire dialog with its billing
                        // button, and a negative value shows nothing.
                        if ((clsStaticFunctions.SubStatus) > 0)
                        {
                            clsStaticFunctions.DisplayAlertDialogV2(this, clsStaticFunctions.SubStatus.ToString(), "\n days remaining in your free subscription to the premium version of TETHER with unlimited usage of features.");
                        }
                        else if (clsStaticFunctions.SubStatus == 0)
                        {
                            InitExpireDialog();
                        }
                    }
                }

                #endregion Membership Dialog
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "UI", ex.Message + "---" + ex.InnerException);
            }
        }//end UI

        /// <summary>
        /// Each time the screen becomes visible, asks the server for the current Android version
        /// and shows a forced upgrade dialog when the installed version is older. Only an OK reply
        /// yields a configuration. The listed error codes show an alert, and the comparison is then
        /// skipped because the configuration stays null.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            try
            {
                TetherWebApi_GetAppVersion_DownloadLink_Result globalConfiguration = null;
                HttpResponseMessage response = DataLogic.getVersion("android");
                HttpStatusCode code = response.StatusCode;
                switch (code)
                {
                    case HttpStatusCode.OK:
                        string content = response.Content.ReadAsStringAsync().Result;
                        globalConfiguration = JsonConvert.DeserializeObject<TetherWebApi_GetAppVersion_DownloadLink_Result>(content);
                        break;

                    case HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;

                    case HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;

                    case HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                }

                // VersionName is the installed app's version string; it is compared with the
                // server's part by part below.
                PackageInfo pi = PackageManager.GetPackageInfo(PackageName, 0);
                string AppVersion = pi.VersionName;

                if (globalConfiguration != null)
                {
                    // Dot-separated parts are compared as integers: major first, then minor, then
                    // the third part. For example, installed 2.3.1 against server 2.4.0 gives 2 =
                    // 2, then 3 < 4, so the dialog appears. 2.4.0 against 2.4.0 shows nothing.
                    string[] currInstalledVersion = AppVersion.Split('.');
                    string[] currServerVersion = globalConfiguration.version.Split('.');

                    int currentInstalledVersion = 0;
                    int currentServerVersion = 0;

                    try
                    {
                        // int.Parse throws on a non-numeric major part; the empty catch below then
                        // drops the whole check and no dialog appears.
                        currentInstalledVersion = int.Parse(currInstalledVersion[0]);
                        currentServerVersion = int.Parse(currServerVersion[0]);
                        if (currentInstalledVersion < currentServerVersion)
                        {
                            ShowUpgradeDialog(globalConfiguration);
                        }
                        else if (currentInstalledVersion == currentServerVersion)
                        {
                            currentInstalledVersion = currentServerVersion = 0;

                            // TryParse leaves 0 when a minor part is not numeric, so "2.x" is read
                            // as minor 0.
                            int.TryParse(currInstalledVersion[1], out currentInstalledVersion);
                            int.TryParse(currServerVersion[1], out currentServerVersion);
                            if (currentInstalledVersion < currentServerVersion)
                            {
                                ShowUpgradeDialog(globalConfiguration);
                            }
                            else if (currentInstalledVersion == currentServerVersion)
                            {
                                // Third parts are compared only when both strings have the same
                                // number of parts. If the server's string has more parts, for
                                // example installed 2.3 and server 2.3.1, the upgrade dialog
                                // shows; if the installed one has more, nothing does.
                                if (currServerVersion.Length == currInstalledVersion.Length)
                                {
                                    currentInstalledVersion = currentServerVersion = 0;

                                    // When both strings have equal length but fewer than three
                                    // parts, index 2 does not exist. The exception lands in the
                                    // empty catch, and no dialog is shown.
                                    int.TryParse(currInstalledVersion[2], out currentInstalledVersion);
                                    int.TryParse(currServerVersion[2], out currentServerVersion);
                                    if (currentInstalledVersion < currentServerVersion)
                                    {
                                        ShowUpgradeDialog(globalConfiguration);
                                    }
                                }
                                else if (currServerVersion.Length > currInstalledVersion.Length)
                                {
                                    ShowUpgradeDialog(globalConfiguration);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //no need to do anything if problem occur in any case
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "OnStart", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Stores the server's download address in urllink and shows a dialog that cannot be
        /// cancelled, so OK is its only way out.
        /// </summary>
        private void ShowUpgradeDialog(TetherWebApi_GetAppVersion_DownloadLink_Result globalConfiguration)
        {
            try
            {
                urllink = globalConfiguration.urllink;
                alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetCancelable(false);
                alertDialog.SetMessage("Please update your application to most recent version.");

                alertDialog.SetButton("OK", AlertDialog_DismissClick);

                alertDialog.Show();
            }
            catch (Exception ex)
            {
                DataLogic.InsertError("Home", "ShowUpgradeDialog", ex.Message + "---" + ex.InnerException);
                Xamarin.Insights.Report(ex);
            }
        }

        /// <summary>
        /// Handles OK on the upgrade dialog. It dismisses the dialog and, when a download address
        /// was given, opens it with an ACTION_VIEW intent and then kills this app's process, so the
        /// outdated app cannot be used further. With an empty address the dialog just closes.
        /// </summary>
        public void AlertDialog_DismissClick(Object sender, DialogClickEventArgs arg)
        {
            try
            {
                alertDialog.Dismiss();
                // Parse runs before the empty check; with an empty address the Uri is built but
                // not used.
                Android.Net.Uri uri = Android.Net.Uri.Parse(urllink);

                if (urllink != "")
                {
                    Intent myIntent = new Intent(Intent.ActionView, uri);
                    this.StartActivity(myIntent);
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "AlertDialog_DismissClick", ex.Message + "---" + ex.InnerException);
            }
        }//END AlertDialog_DismissClick

        /// <summary>
        /// Opens the song identification activity by its Java class name. The shared result class
        /// name and the current subscription flag are passed as extras. ForName looks the class up
        /// at run time; if the lookup throws, the catch logs it and no screen opens.
        /// </summary>
        private void StartSongIdActivity()
        {
            try
            {
                if (Tether.clsUserMetaData.IsSubscriped == true)
                {
                    Intent intentSongId = new Intent(this, Java.Lang.Class.ForName("me.lanrovia.tether.SongIdSearch"));
                    intentSongId.PutExtra("GracenoteResultClassName", clsStaticFunctions.strGracenoteResultClassName);
                    intentSongId.PutExtra("UserSubscription", clsUserMetaData.IsSubscriped);
                    this.StartActivity(intentSongId);
                }
                else
                {
                    Intent intentSongId = new Intent(this, Java.Lang.Class.ForName("me.lanrovia.tether.SongIdSearch"));
                    intentSongId.PutExtra("GracenoteResultClassName", clsStaticFunctions.strGracenoteResultClassName);
                    intentSongId.PutExtra("UserSubscription", clsUserMetaData.IsSubscriped);
                    this.StartActivity(intentSongId);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "StartSongIdActivity", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnSongId_Click(object sender, EventArgs e)
        {
            StartSongIdActivity();
        }

        private void BtnArchives_Click(object sender, EventArgs e)
        {
            try
            {
                ArchiveUI();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "BtnArchivesImage_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// The archive, music wall, charts and media screens are each started from the application
        /// context rather than from the activity.
        /// </summary>
        private void ArchiveUI()
        {
            try
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.LiveArchive.ArchiveMain));
                this.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "ArchiveUI", ex.Message + "---" + ex.InnerException);
            }
        }

        private void BtnMusicWall_Click(object sender, EventArgs e)
        {
            try
            {
                MusicWallUI();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "BtnMusicWallImage_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void MusicWallUI()
        {
            try
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.MusicWall.MusicWall));
                this.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "MusicWallUI", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnCharts_Click(object sender, EventArgs e)
        {
            try
            {
                ChartsUI();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "btnChartsImage_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void ChartsUI()
        {
            try
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.Charts.Charts));
                this.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "ChartsUI", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnMedia_Click(object sender, EventArgs e)
        {
            try
            {
                MediaUI();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "btnChartsImage_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void MediaUI()
        {
            try
            {
                Intent intent = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.Media.Media));
                this.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "MediaUI", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Routes the keyboard action key in the search box to Home.Search. Returning true for
        /// ImeAction.Search marks the event as handled; any other action returns false and gets the
        /// default handling.
        /// </summary>
        public class SearchOnEditorActionListener : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            /// <summary>
            /// The owning activity, whose Search method is called.
            /// </summary>
            Home main;

            public SearchOnEditorActionListener(Home main)
            {
                this.main = main;
            }

            public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                if (actionId == ImeAction.Search)
                {
                    main.Search();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Converts a pixel value to dp by dividing by the screen density and truncating toward
        /// zero. For example, 301 px at density 2.0 gives 150.5, returned as 150.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            var dp = (int)((pixelValue) / Resources.DisplayMetrics.Density);
            return dp;
        }

        /// <summary>
        /// Runs at each repeat of the shared animator, about every 100 ms. It gives each of the
        /// five bars a new random height and reapplies its params so the layout picks up the
        /// change. Random.Next excludes its upper bound, so heights run from 50 to SongIdHeight −
        /// 1. An icon shorter than 50 px makes Next throw, and the catch logs it.
        /// </summary>
        void Anim_AnimationRepeat(object sender, EventArgs e)
        {
            try
            {
                lp1.Height = rand.Next(50, SongIdHeight);
                vwSongIdLine1.LayoutParameters = lp1;
                lp2.Height = rand.Next(50, SongIdHeight);
                vwSongIdLine2.LayoutParameters = lp2;
                lp3.Height = rand.Next(50, SongIdHeight);
                vwSongIdLine3.LayoutParameters = lp3;
                lp4.Height = rand.Next(50, SongIdHeight);
                vwSongIdLine4.LayoutParameters = lp4;
                lp5.Height = rand.Next(50, SongIdHeight);
                vwSongIdLine5.LayoutParameters = lp5;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "Anim_AnimationRepeat", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Sets a 500 ms start delay on the shared animator at every frame update. The delay
        /// applies the next time Start is called on it, not between repeats.
        /// </summary>
        void Anim_Update(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            try
            {
                clsStaticFunctions.animSongID.StartDelay = 500;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "Anim_Update", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Tears down in this order: finishes the activity, runs a garbage collection, cancels the
        /// shared animator and removes both of its handlers, then unregisters the connectivity
        /// receiver registered in OnCreate. base.OnDestroy runs inside the try here, so its errors
        /// are logged like the rest.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                this.Finish();
                System.GC.Collect();
                // animSongID is static and outlives this activity. Cancelling it and detaching the
                // handlers stops callbacks into a destroyed screen and drops the static field's
                // references to this activity.
                clsStaticFunctions.animSongID.Cancel();
                clsStaticFunctions.animSongID.Update -= Anim_Update;
                clsStaticFunctions.animSongID.AnimationRepeat -= Anim_AnimationRepeat;
                UnregisterReceiver(_broadcastReceiver);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Home", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
