/*
 * Shows archived events as a grid and opens a chosen event in LiveArchiveDetails, with some items
 * locked behind clsUserMetaData.IsSubscriped. OnCreate sets up a custom action bar and the layout,
 * then fills the grid by a blocking call to DataLogic.GetArchivedEvents. It next either loads a
 * banner ad or collapses the ad container, and finally builds the dialog shown for locked items.
 * ArchiveSource adapts the deserialized list to the grid and grays out locked images, and the
 * click handler checks the same flag to open details or show that dialog. Most methods catch all
 * exceptions and report them to Insights and DataLogic.InsertError instead of rethrowing.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Net;
using me.lanrovia.tether.FlyoutMenu;
using Android.Gms.Ads;
using me.lanrovia.tether.Billing;
using Android.Content.PM;
using Xamarin;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using Android.Graphics;
using UniversalImageLoader.Core.Listener;
using Tether;
namespace me.lanrovia.tether.LiveArchive
{
    [Activity(Label = "LiveArchive")]
    class LiveArchive : Activity
    {
        /// <summary>
        /// Its Adapter is set only by FillGrid, and only for a non-empty list; the click handler
        /// casts that Adapter to ArchiveSource.
        /// </summary>
        GridView gridArchiveItems;
        /// <summary>
        /// Stays null until InitUnSubscribeDialog runs near the end of OnCreate; the click handler
        /// calls Show on it for locked items.
        /// </summary>
        Dialog dialogUnSubscripe=null;
       
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // The default icon and title are hidden and the ActionBarMenu layout is enabled as
                // the custom view, so the FindViewById calls on ActionBar.CustomView below find
                // its title and buttons.
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.ActionBarMenu);
                ActionBar.SetDisplayShowCustomEnabled(true);
                TextView txtTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtTitle);
                txtTitle.Text = "Live Archive";
                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnBack);
                // Back just finishes this activity, returning to whatever started it.
                btnBack.Click += delegate
                {
                    Finish();
                };
                ImageButton imgSliderMenu = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.imgSliderMenu);
                imgSliderMenu.Click += delegate
                {
                    // The menu button starts Home using the application context rather than this
                    // activity.
                    Intent intent = new Intent(this.ApplicationContext, typeof(Home.Home));

                    this.StartActivity(intent);
                };
                // The layout must be set before the FindViewById calls below, which search this
                // content view.
                this.SetContentView(Resource.Layout.LiveArchive);
                RequestedOrientation = ScreenOrientation.Portrait;
                FlyOutContainer root = FindViewById<FlyOutContainer>(Resource.Id.FlyOutContainer);
                ManageFlyoutMenu manageFlyoutMenu = new ManageFlyoutMenu(this, root);
                gridArchiveItems = (GridView)FindViewById(Resource.Id.gridArchiveItems);
                // Runs the network fetch synchronously, so the grid is filled (or an alert shown)
                // before the click handler is attached.
                FillGrid();
                gridArchiveItems.ItemClick += GridArchiveItems_ItemClick;
                // Non-subscribers get a banner ad request. Subscribers keep the ad container, but
                // it gets 0x0 layout params anchored to the parent bottom, so it takes no space.
                if (clsUserMetaData.IsSubscriped == false)
                {
                    AdView mAdView = (AdView)FindViewById(Resource.Id.adView);
                    AdRequest adRequest = new AdRequest.Builder().Build();
                    mAdView.LoadAd(adRequest);
                }
                else
                {
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(0, 0);
                    layoutParams.AddRule(LayoutRules.AlignParentBottom);
                    LinearLayout layoutBottomAd = FindViewById<LinearLayout>(Resource.Id.layoutBottomAd);
                    layoutBottomAd.LayoutParameters = layoutParams;
                }
                // Built after the ad setup; its texts depend on the subscription status read
                // inside.
                InitUnSubscribeDialog();
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LiveArchive", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }
        void GridArchiveItems_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The item comes from the adapter's list by grid position.
                TetherWebAPI_GetArchivedEvents_Result lstArchive = ((ArchiveSource)gridArchiveItems.Adapter).GetItemAtPosition(e.Position);
                // Subscribers can open every item. Non-subscribers can open only items whose
                // Album_ShowForUnsubscribe is true; for example, an item with that flag false
                // shows the dialog instead.
                if (clsUserMetaData.IsSubscriped)
                {
                    if (lstArchive != null)
                    {
                        var intent = new Intent(this, typeof(LiveArchiveDetails));
                        // The album id travels under the extra key "EventID".
                        intent.PutExtra("EventID", lstArchive.Album_ID);
                        this.StartActivity(intent);
                    }
                }
                else
                {
                    if (lstArchive.Album_ShowForUnsubscribe == true)
                    {
                        if (lstArchive != null)
                        {
                            var intent = new Intent(this, typeof(LiveArchiveDetails));
                            intent.PutExtra("EventID", lstArchive.Album_ID);
                            this.StartActivity(intent);
                        }
                    }
                    else
                    {
                        dialogUnSubscripe.Show();
                    }

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LiveArchive", "GridArchiveItems_ItemClick", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Supplies one row per archived event, inflated from LiveArchiveListItem, with its title
        /// and image loaded through the shared ImageLoader.
        /// </summary>
        public class ArchiveSource : BaseAdapter<TetherWebAPI_GetArchivedEvents_Result>
        {
            LiveArchive main;
            List<TetherWebAPI_GetArchivedEvents_Result> lst;
            ImageLoader imageLoader;
            DisplayImageOptions options;
            /// <summary>
            /// Keyed by Album_ID; GetView returns a view found here instead of inflating a new row.
            /// </summary>
            Dictionary<int, View> dicArchive;

            public ArchiveSource(LiveArchive main, List<TetherWebAPI_GetArchivedEvents_Result> lstArchivedEvents)
            {
                try
                {
                    this.main = main;
                    lst = lstArchivedEvents;
                    imageLoader = ImageLoader.Instance;
                    // Images are cached in memory and on disk and show ic_hp_placeholder while
                    // loading. RoundedBitmapDisplayer with radius 0 leaves the corners square.
                    options = new DisplayImageOptions.Builder()
                            .CacheInMemory(true)
                        .CacheOnDisk(true)
                        .ShowImageOnLoading(Resource.Drawable.ic_hp_placeholder)
                        .Displayer(new RoundedBitmapDisplayer(0))
                            .Build();
                    dicArchive = new Dictionary<int, View>();
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSource", "ArchiveSource Const.", ex.Message + "---" + ex.InnerException);
                }

            }

            public override int Count
            {
                get
                {
                    return lst.Count;
                }
            }

            public override TetherWebAPI_GetArchivedEvents_Result this[int position]
            {
                get
                {
                    return lst[position];
                }
            }

            /// <summary>
            /// The id is the position itself, not the album id.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Same lookup as the indexer; an out-of-range position throws from the List indexer.
            /// </summary>
            public TetherWebAPI_GetArchivedEvents_Result GetItemAtPosition(int position)
            {
                return lst[position];
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    TetherWebAPI_GetArchivedEvents_Result c = lst[position];
                    View view = convertView;
                    // A row already held for this album id is returned as is; otherwise a fresh
                    // row is built below.
                    if (dicArchive.ContainsKey(c.Album_ID))
                    {
                        view = dicArchive[c.Album_ID];
                    }
                    else
                    {
                        // Inflated with a null parent and attachToRoot false, so the grid attaches
                        // the returned view itself.
                        view = LayoutInflater.From(main).Inflate(Resource.Layout.LiveArchiveListItem, null, false);
                        TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                        TextView txtdesc = view.FindViewById<TextView>(Resource.Id.txtdesc);
                        ImageView imgArchived = view.FindViewById<ImageView>(Resource.Id.imgArchive);
                        txtTitle.Text = c.Album_EName;
                        // The description is always left empty; only the title comes from the
                        // data.
                        txtdesc.Text ="";
                        imgArchived.SetScaleType(ImageView.ScaleType.Matrix);
                        // Same rule as the click handler: for a non-subscriber, an item with
                        // Album_ShowForUnsubscribe false is drawn gray to mark it locked.
                        if (clsUserMetaData.IsSubscriped == false)
                        {
                            if (c.Album_ShowForUnsubscribe == false)
                                GrayStyle(imgArchived);
                        }
                        // The placeholder shows until the image arrives; the loading, failure,
                        // cancel and progress callbacks take no action.
                        imageLoader.DisplayImage(c.Album_Image, imgArchived, options, new ImageLoadingListener((imageUri, view1, loadedImage) =>
                        {
                           
                        }, (imageUri, view1) =>
                        {
                           
                        }, (imageUri, view1, failReason) =>
                        {

                        }, (imageUri, view1) =>
                        {

                        }), new ImageLoadingProgressListener((imageUri, view1, current, total) =>
                        {


                        }));
                    }
                    return view;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSource", "GetView", ex.Message + "---" + ex.InnerException);
                    // On failure the error is logged and null is returned to the grid.
                    return null;
                }
            }
            /// <summary>
            /// Static, so it needs no adapter instance; it only sets a color filter on the given
            /// view.
            /// </summary>
            public static void GrayStyle(ImageView img)
            {
                try
                {
                    ColorMatrix colorMatrix = new ColorMatrix();
                    // A saturation of 0 removes all color, so the filter renders the image in
                    // grayscale.
                    colorMatrix.SetSaturation(0);
                    ColorMatrixColorFilter filter = new ColorMatrixColorFilter(colorMatrix);
                    img.SetColorFilter(filter);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSource", "GrayStyle", ex.Message + "---" + ex.InnerException);
                }
            }
        }
        public void FillGrid()
        {
            try
            {

                List<TetherWebAPI_GetArchivedEvents_Result> lstArchivedEvents = null;
                // Blocks the calling (UI) thread until the response and, below, its body via
                // .Result are read.
                var response = DataLogic.GetArchivedEvents();
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK://200
                        string content = response.Content.ReadAsStringAsync().Result;
                        lstArchivedEvents = JsonConvert.DeserializeObject<List<TetherWebAPI_GetArchivedEvents_Result>>(content);
                        // An empty or null list leaves the grid without an adapter, so it shows
                        // nothing.
                        if ((lstArchivedEvents != null) && (lstArchivedEvents.Count > 0))
                        {
                            gridArchiveItems.Adapter = new ArchiveSource(this, lstArchivedEvents);
                        }
                        break;
                    // Error codes show a fixed alert. NotFound is silent, and any status not
                    // listed falls out of the switch with no action.
                    case HttpStatusCode.InternalServerError://500
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.Unauthorized://401 - - login again
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired://Upgrade
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    case HttpStatusCode.NotFound://404
                        break;
                }

            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LiveArchive", "FillGrid", ex.Message + "---" + ex.InnerException);
            }
        }
        void InitUnSubscribeDialog()
        {
            try
            {
                // The screen width sizes the dialog to 90% of it; for example 1080 pixels gives
                // (int)(1080 * 0.90) = 972.
                DisplayMetrics metrics = this.Resources.DisplayMetrics;
                int width = metrics.WidthPixels;
                LayoutInflater factory = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
                var view = factory.Inflate(Resource.Layout.DialogUnSubscribe, null);
                dialogUnSubscripe = new Dialog(this, Resource.Style.MIOSStyle_ActivityDialog_NoOutSideTouch);
                dialogUnSubscripe.SetContentView(view);
                // Tapping outside the dialog dismisses it.
                dialogUnSubscripe.SetCanceledOnTouchOutside(true);
                dialogUnSubscripe.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
                dialogUnSubscripe.Window.Attributes.Width = (int)(width * 0.90);
       

                TextView txtUnlock = view.FindViewById<TextView>(Resource.Id.btnUnLockNow);
                txtUnlock.Click += delegate
                {
                    
                    // Billing is started for a result with request code 5 and the "Type" extra
                    // "FirstBillingTetherSub"; the dialog is dismissed right after starting it.
                    Intent intent = new Intent(this, typeof(Billing.Billing));
                    intent.PutExtra("Type", "FirstBillingTetherSub");
                    this.StartActivityForResult(intent, 5);
                    dialogUnSubscripe.Dismiss();

                };

                TextView txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                txtCancel.Click += delegate
                {
                    dialogUnSubscripe.Dismiss();
                };
                //Verify email address Label

                TextView lblVerifyEmailAddress = view.FindViewById<TextView>(Resource.Id.lblVerifyEmailAddress);
                TextView lblVerifyEmailAddress1 = view.FindViewById<TextView>(Resource.Id.lblVerifyEmailAddress1);
                // Texts change only for non-subscribers. For status strings "3", "10" or "20", the
                // email-verification message is shown, the unlock button is hidden but still takes
                // its space, and Cancel reads "OK". For "2", an upgrade message replaces both
                // labels. Any other status keeps the layout's default texts.
                if (!Tether.clsUserMetaData.IsSubscriped)
                {
                    if (clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" || clsStaticFunctions.UserSubscriptionStatus == "20")
                    {
                        lblVerifyEmailAddress.Text = "PLEASE VERIFY YOUR EMAIL TO";
                        lblVerifyEmailAddress1.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
                        txtUnlock.Visibility= ViewStates.Invisible;
                        txtCancel.Text = "OK";
                    }
                    else if (clsStaticFunctions.UserSubscriptionStatus == "2")
                    {
                        lblVerifyEmailAddress.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
                        lblVerifyEmailAddress1.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LiveArchive", "InitUnSubscribeDialog", ex.Message + "---" + ex.InnerException);
            }
        }
        protected override void OnDestroy()
        {
            try
            {
                // The base call runs first; Finish and a forced GC.Collect follow, inside the same
                // try.
                base.OnDestroy();
                this.Finish();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LiveArchive", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
