/*
 * Shows the cached media channels as a grid of round tiles and sends each tap either to the player
 * or to a subscription prompt. OnCreate builds a custom action bar, binds MediaChannelsSource to
 * the grid, and then either loads an ad or collapses the ad area, depending on subscription. The
 * adapter reads the channel rows from the local database when it is constructed and builds each
 * tile only once, keeping it in a dictionary keyed by row id. Logos are decoded from the same
 * ProfileImages folder and file names that LoadMediaChannelTask downloads into. OnRestart replaces
 * the adapter so that rows changed while the activity was stopped are shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Ads;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using me.lanrovia.tether.FlyoutMenu;
using me.lanrovia.tether.DB.Tables;
using Android.Text;
using Tether;

namespace me.lanrovia.tether.Media
{
    [Activity(Label = "Media")]
    class Media : Activity
    {
        GridView gridMedia;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                //Create a new action bar for this activity
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                // The title, back and home buttons below are looked up inside this custom view, so
                // it must be set before those FindViewById calls.
                ActionBar.SetCustomView(Resource.Layout.ActionBarAll);
                ActionBar.SetDisplayShowCustomEnabled(true);

                TextView tvTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.action_bar_title);
                tvTitle.Text = "Media";

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnBack);
                btnBack.Click += delegate
                {
	                // Closes only this activity and returns to whatever launched it.
	                this.Finish();
                };

                ImageButton btnMenu = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.Home_button);
                btnMenu.Click += delegate
                {
                    // Opens Home without finishing this activity, so Media stays on the back
                    // stack.
                    Intent intentMenu = new Intent(ApplicationContext, typeof(me.lanrovia.tether.Home.Home));
                    StartActivity(intentMenu);
                };

                // The grid, flyout container and ad views below come from this layout, so their
                // lookups must follow this call.
                this.SetContentView(Resource.Layout.Media);

                //portrait Mode
                this.RequestedOrientation = ScreenOrientation.Portrait;

                FlyOutContainer root = this.FindViewById<FlyOutContainer>(Resource.Id.LayoutContainer);
                ManageFlyoutMenu manu = new ManageFlyoutMenu(this, root);

                gridMedia = (GridView)FindViewById(Resource.Id.gridViewMedia);
                // The adapter reads the database rows and builds the unsubscribe dialog at
                // construction time.
                gridMedia.Adapter = new MediaChannelsSource(this);

                //گسترش عرض جداول محتوای صفحه
                if (clsUserMetaData.IsSubscriped == false)
                {
                    // Ads are requested only for users without a subscription.
                    AdView mAdView = (AdView)FindViewById(Resource.Id.adView);
                    AdRequest adRequest = new AdRequest.Builder()
                        .Build();
                    mAdView.LoadAd(adRequest);
                }
                else
                {
                    // For subscribers, zero-by-zero parameters pinned to the bottom collapse the
                    // ad container, so it takes no space.
                    RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(0, 0);
                    lp.AddRule(LayoutRules.AlignParentBottom);

                    LinearLayout layADS = this.FindViewById<LinearLayout>(Resource.Id.layADS);
                    layADS.LayoutParameters = lp;
                }
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Media", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        protected override void OnRestart()
        {
            try
            {
                base.OnRestart();
                // A new adapter reloads the rows and drops every cached tile. Channels that the
                // sync task inserted, updated or deleted while the activity was stopped then
                // appear.
                gridMedia.Adapter = new MediaChannelsSource(this);

            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Media", "OnRestart", ex.Message + "---" + ex.InnerException);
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
                DataLogic.InsertError("Media", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }

        #region [ BaseAdapter ]

        /// <summary>
        /// Grid adapter over the local channel rows. Tiles are square, each side half the usable
        /// screen width, with a circular translucent background. A tile is built once per row id
        /// and reused for the adapter's lifetime.
        /// </summary>
        public class MediaChannelsSource : BaseAdapter<tblMediaChannels>
        {
            Media main;

            List<tblMediaChannels> channelsLocalList;

            int iItemSize;
            int ScreenWidth;
            float ScreenWidthByDB;

            /// <summary>
            /// Maps a row Id to its built tile, so scrolling returns the same View with its single
            /// click handler instead of rebuilding it.
            /// </summary>
            private Dictionary<int, View> divChannels;

            FrameLayout.LayoutParams fl;
            AbsListView.LayoutParams abl;
            GradientDrawable style;
            /// <summary>
            /// Holds only the most recently built tile's ClipDrawable and is overwritten for each
            /// new tile.
            /// </summary>
            ClipDrawable drawable;

            public MediaChannelsSource(Media main)
            {
                try
                {
                    this.main = main;
                    channelsLocalList = clsStaticFunctions.db._MediaDB.GetMediaChannels();

                    DisplayMetrics displayMetrics = main.Resources.DisplayMetrics;
                    ScreenWidth = displayMetrics.WidthPixels;
                    // Converts the width to density units, takes off 24, converts back and halves.
                    // For example, 1080 px at density 3 gives 360 − 24 = 336, then 336 × 3 / 2 =
                    // 504 px per tile.
                    ScreenWidthByDB = ScreenWidth / clsStaticFunctions.fWindowDensity;
                    ScreenWidthByDB = ScreenWidthByDB - 24;

                    iItemSize = (int)((ScreenWidthByDB * clsStaticFunctions.fWindowDensity) / 2);

                    fl = new FrameLayout.LayoutParams(iItemSize, iItemSize);
                    fl.Gravity = GravityFlags.CenterHorizontal;
                    abl = new AbsListView.LayoutParams(iItemSize, iItemSize);
                    style = new GradientDrawable();
                    // A corner radius of half the side turns the square background into a circle.
                    // The colour is black at alpha 80 of 255.
                    style.SetCornerRadius(iItemSize / 2);
                    style.SetColor(Android.Graphics.Color.Argb(80, 0, 0, 0));

                    divChannels = new Dictionary<int, View>();
                    // The dialog is built once here, so its texts reflect the subscription status
                    // at the time this adapter is created.
                    InitUnSubscribeDialog();
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("MediaChannelsSource", "MediaChannelsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count
            {
                // Counts the list loaded in the constructor. It changes only when a new adapter is
                // created.
                get { return channelsLocalList.Count; }
            }

            public override tblMediaChannels this[int position]
            {
                get { return channelsLocalList[position]; }
            }

            public override long GetItemId(int position)
            {
                // The position doubles as the id, since rows are addressed only by index.
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    var item = channelsLocalList[position];
                    View divView = convertView;

                    // A cached tile is returned unchanged, so its name, logo and gray filter are
                    // not re-applied. Changes to a row show only after a new adapter is created.
                    if (divChannels.ContainsKey(item.Id))
                    {
                        divView = divChannels[item.Id];
                    }
                    else
                    {
                        divView = LayoutInflater.From(main).Inflate(Resource.Layout.MediaChannelItem, null, false);

                        FrameLayout divFrame = divView.FindViewById<FrameLayout>(Resource.Id.frameMediaChannel);
                        divFrame.LayoutParameters = new AbsListView.LayoutParams(iItemSize, iItemSize);
                        divFrame.Background = style;

                        RelativeLayout divUnSubscribe = divView.FindViewById<RelativeLayout>(Resource.Id.RLMediaUNsubscribe);
                        divUnSubscribe.LayoutParameters = fl;
                        drawable = (ClipDrawable)divUnSubscribe.Background;
                        // ClipDrawable levels run from 0 to 10000, so 2800 shows about 28% of the
                        // unsubscribe overlay background.
                        drawable.SetLevel(2800);

                        TextView TVChannelEnglishName = divView.FindViewById<TextView>(Resource.Id.TVmediaChannelEnglishName);
                        ImageView IVChannelLogo = divView.FindViewById<ImageView>(Resource.Id.IVmediaChannelLogo);

                        TVChannelEnglishName.Text = item.EnglishName;

                        string sdAvatarCardPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ProfileImages");
                        string sename = clsStaticFunctions.RemoveBetween(item.Logo);
                        string localPath = System.IO.Path.Combine(sdAvatarCardPath, sename);
                        // DecodeFile returns null when the logo file is missing or cannot be
                        // decoded, for example before its download finishes. The image then stays
                        // empty, and because the tile is cached it is not retried.
                        var bitmap = BitmapFactory.DecodeFile(localPath);
                        
                        IVChannelLogo.SetImageBitmap(bitmap);
                        // Grays out the logo only when the user is not subscribed and the channel
                        // is hidden from unsubscribed users.
                        if (clsUserMetaData.IsSubscriped == false && item.ShowForUnsubscribe == false)
                        {
                            GrayStyle(IVChannelLogo);
                        }

                        divChannels.Add(item.Id, divView);

                        // Attached once per tile. It reads IsSubscriped at the moment of the tap,
                        // so a subscription gained during the session opens the player even if the
                        // tile is still gray. The first two branches both open Player with the
                        // same extras.
                        divView.Click += delegate
                        {
                            if (clsUserMetaData.IsSubscriped == true)
                            {
                                Intent playerIntent = new Intent(main, typeof(Player));
                                playerIntent.PutExtra("Type", "Media");
                                playerIntent.PutExtra("ChannelID", item.MediaChannelExternalID);
                                main.StartActivity(playerIntent);
                            }
                            else if (item.ShowForUnsubscribe == true)
                            {
                                Intent playerIntent = new Intent(main, typeof(Player));
                                playerIntent.PutExtra("Type", "Media");
                                playerIntent.PutExtra("ChannelID", item.MediaChannelExternalID);
                                main.StartActivity(playerIntent);
                            }
                            else
                            {
                                dialogUnSubscripe.Show();
                            }
                        };

                    }

                    return divView;
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("MediaChannelsSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }

            }

            /// <summary>
            /// Saturation 0 yields a grayscale colour filter. The bitmap itself is not modified.
            /// </summary>
            public static void GrayStyle(ImageView img)
            {
                try
                {
                    ColorMatrix matrix = new ColorMatrix();
                    matrix.SetSaturation(0);

                    ColorMatrixColorFilter colorFilter = new ColorMatrixColorFilter(matrix);
                    img.SetColorFilter(colorFilter);
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("MediaChannelsSource", "GrayStyle", ex.Message + "---" + ex.InnerException);
                }
            }

            Dialog dialogUnSubscripe;
            private void InitUnSubscribeDialog()
            {
                try
                {
                    DisplayMetrics displayMetrics = main.Resources.DisplayMetrics;
                    int width = displayMetrics.WidthPixels;

                    LayoutInflater inflater = (LayoutInflater)main.GetSystemService(Context.LayoutInflaterService);
                    View addView = inflater.Inflate(Resource.Layout.MessageBoxTrivia, null);

                    dialogUnSubscripe = new Dialog(main, Resource.Style.ThemeTranslucentNoTitleBar);

                    dialogUnSubscripe.SetContentView(addView);
                    dialogUnSubscripe.SetCanceledOnTouchOutside(true);
                    dialogUnSubscripe.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
                    // The dialog takes 90% of the screen width, so a 1080 px screen gives 972 px.
                    dialogUnSubscripe.Window.Attributes.Width = (int)(width * 0.9);

                    TextView TVOneButton = addView.FindViewById<TextView>(Resource.Id.TVMBOneOptionLeft);
                    TVOneButton.Click += delegate{
                        Intent billingIntent = new Intent(main, typeof(me.lanrovia.tether.Billing.Billing));
                        billingIntent.PutExtra("Type", "FirstBillingTetherSub");
                        // Starts billing for a result with request code 5 on the activity, then
                        // closes the dialog.
                        main.StartActivityForResult(billingIntent, 5);
                        dialogUnSubscripe.Dismiss();
                    };
                    
                    TextView TVTowButtons = addView.FindViewById<TextView>(Resource.Id.TVMBTowOptions);
                    TVTowButtons.Click += delegate
                    {
                        dialogUnSubscripe.Dismiss();
                    };

                    TextView TVCTitle = addView.FindViewById<TextView>(Resource.Id.TVMBCTitleMessage);
                    TextView TVCTSubTitle = addView.FindViewById<TextView>(Resource.Id.TVMBCSubTitleMessage);

                    if (clsUserMetaData.IsSubscriped == false)
                    {
                        // For status "3", "10" or "20" the purchase option is hidden and only OK
                        // remains. For "2" only the texts change. Any other value keeps the
                        // layout's own texts.
                        if (clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" || clsStaticFunctions.UserSubscriptionStatus == "20")
                        {
                            TVCTitle.Text = "PLEASE VERIFY YOUR EMAIL TO";
                            TVCTSubTitle.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
                            // Invisible rather than gone, so the hidden option still keeps its
                            // space in the layout.
                            TVOneButton.Visibility = ViewStates.Invisible;
                            TVTowButtons.Text = "OK";
                        }
                        else if (clsStaticFunctions.UserSubscriptionStatus == "2")
                        {
                            TVCTitle.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
                            TVCTSubTitle.Text = "";
                        }
                    }
                    
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("MediaChannelsSource", "InitUnSubscribeDialog", ex.Message + "---" + ex.InnerException);
                }
            }
            #endregion
        }
    }
}
