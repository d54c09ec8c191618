/*
 * Shows one level of a "Live Archive" tree as a grid of circular image tiles, reading the level
 * and its parent from the Intent extras. OnCreate sets up the custom action bar and layout, loads
 * the list synchronously through FillGrid, shows the header logo and builds the unsubscribed-user
 * dialog. Clicking a tile either opens another ArchiveSub one level deeper, opens
 * ArchiveSubDetails for tiles that hold songs, or shows the dialog when the user is not subscribed
 * and the tile is not offered to such users. The nested adapter sizes two tiles per row from the
 * screen width, caches each tile view by item ID and greys out tiles that unsubscribed users
 * cannot open.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using Tether;
using Android.Graphics;
using Android.Graphics.Drawables;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Process;
using UniversalImageLoader.Utils;

namespace me.lanrovia.tether.LiveArchive
{
    /// <summary>
    /// Activity that lists the children of one archive node; it starts itself again for deeper
    /// levels, so several instances can be stacked.
    /// </summary>
    [Activity(Label = "ArchiveSub")]
    public class ArchiveSub : Activity
    {
        GridView gridArchiveSub;


        /// <summary>
        /// Built once in InitUnSubscribeDialog and shown from GridArchiveSub_ItemClick when an
        /// unsubscribed user taps a locked tile.
        /// </summary>
        Dialog dialogUnSubscripe;
        /// <summary>
        /// Archive main ID read from the Intent; FillGrid sends it with every request, so it must
        /// be set before FillGrid runs.
        /// </summary>
        int iArchiveMain;
        private ImageLoader imageLoader;
        private DisplayImageOptions options;
        /// <summary>
        /// Sets up the action bar, reads the node to show from the Intent, fills the grid, loads
        /// the header logo and prepares the dialog. Any exception is reported and logged, and setup
        /// stops at the failing step.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Setting Top Bar For ArchiveSubList
            try
            {
                // The stock home icon and title are hidden so only the custom MyActionBar view is
                // shown.
                this.ActionBar.SetDisplayShowHomeEnabled(false);
                this.ActionBar.SetDisplayShowTitleEnabled(false);
                this.ActionBar.SetCustomView(Resource.Layout.MyActionBar);
                this.ActionBar.SetDisplayShowCustomEnabled(true);
                TextView tvTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.bar_title);
                tvTitle.Text = "Live Archive";

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.home);
                btnBack.Click += (b, e) =>
                {

                    // Back only closes this instance, returning to the previous level or screen.
                    this.Finish();
                };
                ImageButton btnHome = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnHome);
                btnHome.Click += (b, e) =>
                {
                    // Home starts a new Home activity on top of the stack; this one is not
                    // finished.
                    Intent intentHome = new Intent(this.ApplicationContext, typeof(Home.Home));
                    this.StartActivity(intentHome);
                };
                // The content view is set after the action bar views are wired, and before the
                // FindViewById calls below that need it.
                SetContentView(Resource.Layout.ArchiveSub);
                RequestedOrientation = ScreenOrientation.Portrait;
                TextView tvArchiveMainDisplayName = FindViewById<TextView>(Resource.Id.tvArchiveMainDisplayName);
                TextView tvArchiveMainDescription = FindViewById<TextView>(Resource.Id.tvArchiveMainDescription);
                ImageView imgArchiveMainLogo = FindViewById<ImageView>(Resource.Id.imgArchiveMainLogo);

                // A missing ParentID extra reads as 0, which is treated as the top level and
                // passed to FillGrid as null.
                int iParentID = this.Intent.GetIntExtra("ParentID", 0);
                // Must be read before FillGrid, which sends it with the request.
                iArchiveMain = this.Intent.GetIntExtra("ArchiveMainID", 0);
                string sMainDisplayName = this.Intent.GetStringExtra("ArchiveMainDisplayName");
                string sMainLogo = this.Intent.GetStringExtra("ArchiveMainLogo");
                gridArchiveSub = FindViewById<GridView>(Resource.Id.grdArchiveSub);
                // Runs the network call on the UI thread; FillGrid blocks until the response is
                // read.
                if (iParentID == 0)
                    this.FillGrid(null);
                else
                    this.FillGrid(iParentID);


                tvArchiveMainDisplayName.Text = sMainDisplayName;
                imageLoader = ImageLoader.Instance;
                // Radius 180 on the rounded displayer gives the header logo round corners; the
                // stub is shown while loading and the image is cached in memory and on disk.
                options = new DisplayImageOptions.Builder().ShowImageOnLoading(Resource.Drawable.ic_stub).CacheInMemory(true).CacheOnDisk(true).Displayer(new RoundedBitmapDisplayer(180))
             
                .Build();
                imageLoader.DisplayImage(sMainLogo, imgArchiveMainLogo, options, new ImageLoadingListener(
                    (imageUri, view, loadedImage) =>


                    {

                    }, (imageUri, view) =>
                    {
                        // In the second callback, which the adapter uses to show its progress bar
                        // when a load starts, the logo is replaced with the live_thm drawable.
                        imgArchiveMainLogo.SetImageResource(Resource.Drawable.live_thm);
                    }, (imageUri, view, failReason) =>
                    {

                    }, (imageUri, view) =>
                    {

                    }),
                   new ImageLoadingProgressListener((imageUri, view, current, total) =>
                   {
                   })
                   );

                // Clicks are wired after FillGrid; the handler casts the grid adapter, which
                // FillGrid sets only when it received at least one item.
                this.gridArchiveSub.ItemClick += GridArchiveSub_ItemClick;

                this.InitUnSubscribeDialog();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ArchiveSub", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }


        /// <summary>
        /// Builds the popup shown to unsubscribed users and picks its text from the subscription
        /// status at the time it is built. Later status changes do not update the text.
        /// </summary>
        private void InitUnSubscribeDialog()
        {
            try
            {
                DisplayMetrics displayscreen = this.Resources.DisplayMetrics;
                // Full screen width in pixels; the dialog uses 90 % of it, e.g. 1080 px gives 972
                // px.
                int iDialogWidth = displayscreen.WidthPixels;

               
                LayoutInflater li = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
                View popupView = li.Inflate(Resource.Layout.UnSubscribePopup, null);
                dialogUnSubscripe = new Dialog(this, Resource.Style.FriendsDialog);
                dialogUnSubscripe.SetContentView(popupView);
                dialogUnSubscripe.SetCanceledOnTouchOutside(true);
                dialogUnSubscripe.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
                dialogUnSubscripe.Window.Attributes.Width = (int)(iDialogWidth * 0.9);

                TextView btnUnSubScriptionBuy = popupView.FindViewById<TextView>(Resource.Id.btnUnSubScriptionBuy);
                btnUnSubScriptionBuy.Click += delegate
                {
                    Intent intentSubScribe = new Intent(this, typeof(Billing.Billing));
                    intentSubScribe.PutExtra("Type", "FirstBillingTetherSub");
                    // Opens Billing with request code 5 and the "FirstBillingTetherSub" type, then
                    // closes the popup.
                    this.StartActivityForResult(intentSubScribe, 5);
                    dialogUnSubscripe.Dismiss();
                };
                TextView btnUnSubScriptionOk = popupView.FindViewById<TextView>(Resource.Id.btnUnSubScriptionOk);
                btnUnSubScriptionOk.Click += delegate
                {
                    dialogUnSubscripe.Dismiss();               
                };

                TextView tvUnSubScriptionMessage = popupView.FindViewById<TextView>(Resource.Id.tvUnSubScriptionMessage);
                TextView tvUnSubScriptionMessage1 = popupView.FindViewById<TextView>(Resource.Id.tvUnSubScriptionMessage1);


                // Message text is only changed for unsubscribed users; otherwise the layout's own
                // text stays.
                if (Tether.clsUserMetaData.IsSubscriped == false)
                {
                    // Statuses "3", "10" and "20" get the verify-email message, and the buy button
                    // is hidden, leaving only OK.
                    if (clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" || clsStaticFunctions.UserSubscriptionStatus == "20")
                    {
                        tvUnSubScriptionMessage.Text = "PLEASE VERIFY YOUR EMAIL TO";
                        tvUnSubScriptionMessage1.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
                        btnUnSubScriptionBuy.Visibility = ViewStates.Invisible;
                        btnUnSubScriptionOk.Text = "OK";
                    }
                    else if (clsStaticFunctions.UserSubscriptionStatus == "2")
                    {
                        tvUnSubScriptionMessage.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
                        tvUnSubScriptionMessage1.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ArchiveSub", "InitUnSubscribeDialog", ex.Message + "---" + ex.InnerException);
            }

        }

        /// <summary>
        /// Routes a tile tap: subscribed users can open every tile, while unsubscribed users can
        /// open only tiles flagged ArchiveSubList_ShowForUnsubscribe and get the dialog for the
        /// rest.
        /// </summary>
        private void GridArchiveSub_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The item is read from the adapter that FillGrid attached, by the tapped
                // position.
                TetherWebAPI_GetArchiveSubList_Result result = (gridArchiveSub.Adapter as ArchiveSubListSource).GetItemAtPosition(e.Position);
                if (Tether.clsUserMetaData.IsSubscriped == true)
                {
                    // A tile without songs is an inner node, so another ArchiveSub is opened with
                    // this tile's ID as ParentID and its name and image as the new header.
                    if (result.ArchiveSubList_containsongs == false)
                    {
                        Intent intentStream = new Intent(this, typeof(ArchiveSub));
                        intentStream.PutExtra("ParentID", result.ArchiveSubList_ID);
                        // Fk_CMS_ArchiveMainList is nullable and read with .Value; an item without
                        // it throws here and the exception is logged by the catch below.
                        intentStream.PutExtra("ArchiveMainID", result.Fk_CMS_ArchiveMainList.Value);
                        intentStream.PutExtra("ArchiveMainDisplayName", result.ArchiveSubList_DisplayName);
                        intentStream.PutExtra("ArchiveMainLogo", result.ArchiveSubList_ImageURL);
                        this.StartActivity(intentStream);
                    }
                    else
                    {
                        // A tile with songs opens ArchiveSubDetails, which gets only the tile ID
                        // and display name.
                        Intent intentStream = new Intent(this, typeof(ArchiveSubDetails));
                        intentStream.PutExtra("ArchiveSubID", result.ArchiveSubList_ID);
                        intentStream.PutExtra("ArchiveSubDetailsName", result.ArchiveSubList_DisplayName);
                        this.StartActivity(intentStream);
                    }
                }
                else
                {
                    // This branch repeats the subscribed navigation above, gated by the per-tile
                    // unsubscribed flag.
                    if (result.ArchiveSubList_ShowForUnsubscribe==true)
                    {
                        if (result.ArchiveSubList_containsongs == false)
                        {
                            Intent intentStream = new Intent(this, typeof(ArchiveSub));
                            intentStream.PutExtra("ParentID", result.ArchiveSubList_ID);
                            intentStream.PutExtra("ArchiveMainID", result.Fk_CMS_ArchiveMainList.Value);
                            intentStream.PutExtra("ArchiveMainDisplayName", result.ArchiveSubList_DisplayName);
                            intentStream.PutExtra("ArchiveMainLogo", result.ArchiveSubList_ImageURL);
                            this.StartActivity(intentStream);
                        }
                        else
                        {
                            Intent intentStream = new Intent(this, typeof(ArchiveSubDetails));
                            intentStream.PutExtra("ArchiveSubID", result.ArchiveSubList_ID);
                            intentStream.PutExtra("ArchiveSubDetailsName", result.ArchiveSubList_DisplayName);
                            this.StartActivity(intentStream);
                        }

                    }
                    else
                    {
                        // Locked tiles show the dialog built in InitUnSubscribeDialog; these are
                        // the same tiles the adapter greys out.
                        dialogUnSubscripe.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ArchiveSub", "GridArchiveSub_ItemClick", ex.Message + "---" + ex.InnerException);
            }

        }

        
       
        
        /// <summary>
        /// Requests the children of parentID (null for the top level) under iArchiveMain and binds
        /// them to the grid. The call blocks on .Result, so it runs synchronously on the calling
        /// thread.
        /// </summary>
        public void FillGrid(int? parentID)
        {
            try
            {
                List<TetherWebAPI_GetArchiveSubList_Result> lstArchiveSubList = null;
                // Uses iArchiveMain, which OnCreate reads from the Intent before calling this
                // method.
                var httpPostResult = DataLogic.GetArchiveSubList(iArchiveMain, parentID);
                switch (httpPostResult.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        var jsonResult = httpPostResult.Content.ReadAsStringAsync().Result;
                        lstArchiveSubList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TetherWebAPI_GetArchiveSubList_Result>>(jsonResult);
                        // A null or empty list leaves the grid without an adapter, so nothing is
                        // shown and no message is given.
                        if (lstArchiveSubList != null && lstArchiveSubList.Count > 0)
                        {
                            this.gridArchiveSub.Adapter = new ArchiveSubListSource(this, lstArchiveSubList);
                        }
                        break;
                    // Server errors, expired logins and outdated app versions each show an alert;
                    // the grid is left as it was.
                    case System.Net.HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break; 
                    // NotFound and any status not listed here are ignored with no message.
                    case System.Net.HttpStatusCode.NotFound:
                        break;


                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ArchiveSub", "FillGrid", ex.Message + "---" + ex.InnerException);
            }
        }
      
     
        /// <summary>
        /// Calls base first, then Finish and a forced garbage collection, with any exception
        /// reported and logged.
        /// </summary>
        protected override void OnDestroy()
        {
            try {
                base.OnDestroy();
                this.Finish();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ArchiveSub", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }

        #region Inner Class "ArchiveSubListSource"
        /// <summary>
        /// Grid adapter that shows one circular tile per archive item, two tiles per row, with a
        /// progress bar while each image downloads.
        /// </summary>
        public class ArchiveSubListSource : BaseAdapter<TetherWebAPI_GetArchiveSubList_Result>
        {
            private ArchiveSub main;
            private List<TetherWebAPI_GetArchiveSubList_Result> lst;
            /// <summary>
            /// Tile edge in pixels, computed once in the constructor and shared by every tile's
            /// layout, mask and rounding.
            /// </summary>
            private int iItemSize;
            private int ScreenWidth;
            /// <summary>
            /// Screen width in density-independent units, less 24 for margins, before it is turned
            /// back into pixels.
            /// </summary>
            private float ScreenWidthByDB;
            private ImageLoader imageLoader;
            private DisplayImageOptions options;
            FrameLayout.LayoutParams fl;
            AbsListView.LayoutParams abl;
            /// <summary>
            /// One drawable instance used as the background of every tile.
            /// </summary>
            GradientDrawable style;
            ClipDrawable drawable;
            /// <summary>
            /// Tile views keyed by item ID; each item's view is inflated once and returned again on
            /// later GetView calls, in place of convertView.
            /// </summary>
            Dictionary<int, View> dicArchive;

            /// <summary>
            /// Derives the tile size from the screen width and builds the shared layout params,
            /// image options and background. Example at density 3 and 1080 px width: 1080 / 3 =
            /// 360, minus 24 is 336, times 3 is 1008, halved gives 504 px per tile.
            /// </summary>
            public ArchiveSubListSource(ArchiveSub main, List<TetherWebAPI_GetArchiveSubList_Result> lstArchiveSubList)
            {
                try
                {
                    this.main = main;

                    DisplayMetrics metrics = main.Resources.DisplayMetrics;

                    ScreenWidth = metrics.WidthPixels;
                    ScreenWidthByDB = ((float)ScreenWidth) / clsStaticFunctions.fWindowDensity;
                    ScreenWidthByDB -= 24;

                    iItemSize = (int)(ScreenWidthByDB * clsStaticFunctions.fWindowDensity / 2);
                    lst = lstArchiveSubList;

                    imageLoader = ImageLoader.Instance;

                    // Corner radius of half the tile edge makes each image a circle, e.g. 252 for
                    // a 504 px tile.
                    options = new DisplayImageOptions.Builder().ShowImageOnLoading(Resource.Drawable.ic_stub).CacheInMemory(true).CacheOnDisk(true).Displayer(new RoundedBitmapDisplayer(iItemSize / 2))
            
                               .Build();

                    fl = new FrameLayout.LayoutParams(iItemSize, iItemSize);
                    fl.Gravity = Android.Views.GravityFlags.CenterHorizontal;
                    abl = new AbsListView.LayoutParams(iItemSize, iItemSize);

                    // A circle of the tile size filled with black at alpha 80 out of 255, behind
                    // each tile.
                    style = new GradientDrawable();
                    style.SetCornerRadius(iItemSize / 2);
                    style.SetColor(Color.Argb(80, 0, 0, 0));
                    dicArchive = new Dictionary<int, View>();
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSubListSource", "ArchiveSubListSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }
            #region implemented abstract members of BaseAdapter

            /// <summary>
            /// Counts the list passed in the constructor.
            /// </summary>
            public override int Count
            {
                get { return lst.Count; }
            }

            public override TetherWebAPI_GetArchiveSubList_Result this[int position]
            {
                get { return lst[position]; }
            }
            /// <summary>
            /// The position doubles as the item ID.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Used by the click handler to read the tapped item.
            /// </summary>
            public TetherWebAPI_GetArchiveSubList_Result GetItemAtPosition(int position) { return lst[position]; }

            #endregion
            /// <summary>
            /// Returns the cached view for the item's ID, or builds one, starts its image load and
            /// caches it. On an exception it logs and returns null.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    TetherWebAPI_GetArchiveSubList_Result result = lst[position];

                    View rowView = convertView;
                 
                    // Cache lookup is by item ID, not position, so convertView from the grid is
                    // never reused.
                    if (dicArchive.ContainsKey(result.ArchiveSubList_ID))
                    {
                        rowView = dicArchive[result.ArchiveSubList_ID];
                    }
                    else
                    {
                        rowView = LayoutInflater.From(main).Inflate(Resource.Layout.ArchiveSubItem, null, false);

                        FrameLayout flItem = rowView.FindViewById<FrameLayout>(Resource.Id.flArchiveSub);
                        flItem.LayoutParameters = new AbsListView.LayoutParams(iItemSize, iItemSize);
                        flItem.Background = style;

                        RelativeLayout rlPb = rowView.FindViewById<RelativeLayout>(Resource.Id.rlArchiveSub);
                        // The inner layout shares the single FrameLayout params with the tile
                        // size, centred horizontally.
                        rlPb.LayoutParameters = fl;

                        drawable = (ClipDrawable)rlPb.Background;
                        // ClipDrawable levels run from 0 to 10000, so 2800 shows 28 % of the
                        // progress overlay's background.
                        drawable.SetLevel(2800);

                        TextView textView = rowView.FindViewById<TextView>(Resource.Id.tvArchiveSubName);
                        ImageView imageView = rowView.FindViewById<ImageView>(Resource.Id.imgArchiveSub);

                        textView.Text = result.ArchiveSubList_DisplayName;
                        var progressBar = rowView.FindViewById<ProgressBar>(Resource.Id.pbArchiveSub);
                        // The image is removed from the disk cache before loading, so the first
                        // display of each tile downloads it again; the memory cache is still used.
                        DiskCacheUtils.RemoveFromCache(result.ArchiveSubList_ImageURL, imageLoader.DiskCache);

                        // Unsubscribed users see tiles they cannot open in greyscale; the click
                        // handler shows the dialog for the same tiles.
                        if (Tether.clsUserMetaData.IsSubscriped == false)
                        {
                            if (result.ArchiveSubList_ShowForUnsubscribe == false)
                            {
                                GrayStyle(imageView);
                            }
                        }
                       
                        imageLoader.DisplayImage(result.ArchiveSubList_ImageURL, imageView, options, new ImageLoadingListener(
                        (imageUri, view, loadedImage) =>
                        {
                            progressBar.Visibility = ViewStates.Gone;
                        }, (imageUri, view) =>
                        {
                            // When a load starts the bar resets to 0 and is shown; it is hidden
                            // again on completion or failure.
                            progressBar.Progress = 0;
                            progressBar.Visibility = ViewStates.Visible;
                        }, (imageUri, view, failReason) =>
                        {
                            progressBar.Visibility = ViewStates.Gone;
                        }, (imageUri, view) =>
                        {
                        }),
                       new ImageLoadingProgressListener((imageUri, view, current, total) =>
                       {
                           // Percent of bytes received, e.g. 512 of 2048 gives 25.
                           progressBar.Progress = (int)Math.Round(100.0f * current / total);
                       })
                       );


                        // Stored only after the view is fully set up, so later calls for this ID
                        // skip inflation and the image request.
                        dicArchive.Add(result.ArchiveSubList_ID, rowView);

                    }
                    return rowView;
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSubListSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
             
            }

            /// <summary>
            /// Sets the image's saturation to 0 with a color filter, so it draws in greyscale; the
            /// bitmap itself is not changed.
            /// </summary>
            public static void GrayStyle(ImageView img)
            {
                try
                {

                    ColorMatrix matrix = new ColorMatrix();
                    matrix.SetSaturation(0);
                    ColorMatrixColorFilter filter = new ColorMatrixColorFilter(matrix);
                    img.SetColorFilter(filter);
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("ArchiveSubListSource", "GrayStyle", ex.Message + "---" + ex.InnerException);
                }
            }
        }

        #endregion
    }
}
