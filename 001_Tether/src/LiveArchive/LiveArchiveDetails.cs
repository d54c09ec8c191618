/*
 * Fetches the detail rows of one event from a web API, using the integer "EventID" extra of the
 * starting Intent, and shows them in a ListView through the nested ArchiveDetailsSource adapter.
 * Tapping a row plays that row's preview URL through the single MediaPlayer owned by the activity.
 * The adapter's click listeners reach back into the activity's player, vwCurrentPlaying,
 * iCurrentPlayingIndex and lstArchiveDetails fields, so that at most one row is highlighted and
 * the previous one is restored. A row's popup menu stores the chosen item in
 * clsStaticFunctions.mContent and starts the Billing activity. An Ok result returns through
 * OnActivityResult, which passes that stored item to InsertPlayListContentInLocalDB. bIsFinish
 * records that the exit path has already released the player, and player_Prepared and OnDestroy
 * both check it.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Tether;
using System.Net;
using Java.Lang;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core;
using Java.IO;
using Android.Net;
using me.lanrovia.tether.DB.Tables;
using me.lanrovia.tether.DB.DataAccess;
using Android.Media;
using me.lanrovia.tether.DB;
using me.lanrovia.tether.Billing;

namespace me.lanrovia.tether.LiveArchive
{
    /// <summary>
    /// Screen for one event's archived items. EventID comes from the Intent extra and falls back to
    /// 0 when the extra is absent, in which case FillList asks the API for event 0.
    /// </summary>
    [Activity(Label = "LiveArchiveDetails")]
    public class LiveArchiveDetails : Activity
    {

        /// <summary>
        /// The adapter is set on this list only when FillList gets a non-empty result. The list is
        /// also used to find the on-screen row for a list position through GetChildAt(position -
        /// FirstVisiblePosition).
        /// </summary>
        ListView lstArchiveDetails;
        int EventID;
        /// <summary>
        /// One player is shared by every row. It is created in OnCreate after FillList, and it is
        /// set to null only in player_Prepared once bIsFinish is true.
        /// </summary>
        MediaPlayer player;
        /// <summary>
        /// Null means no row is currently highlighted for playback. PlayOnClickListener checks only
        /// whether it is null, and uses iCurrentPlayingIndex to find the row again.
        /// </summary>
        View vwCurrentPlaying;
        /// <summary>
        /// List position of the highlighted row, or -1 when nothing is playing. player_Completion
        /// and a second tap on the same row both set it back to -1.
        /// </summary>
        int iCurrentPlayingIndex = -1;
        /// <summary>
        /// Set to true by FinishActivity and by the home button before they release the player, so
        /// that OnDestroy and player_Prepared do not use the released player again.
        /// </summary>
        bool bIsFinish;
        /// <summary>
        /// Adapter over the deserialized event detail list. Besides binding rows, it owns the popup
        /// menu and the playlist insert that follows a successful billing result.
        /// </summary>
        public class ArchiveDetailsSource : BaseAdapter<TetherWebAPI_GetEventDetails_Result>
        {
            /// <summary>
            /// The owning activity. It is used as the Context for inflating and dialogs, and it
            /// gives the listeners access to the player and playback fields.
            /// </summary>
            LiveArchiveDetails main;
            List<TetherWebAPI_GetEventDetails_Result> lst;

            ImageLoader imageLoader;
            /// <summary>
            /// Built once in the constructor and reused for every row's image request.
            /// </summary>
            DisplayImageOptions options;
            /// <summary>
            /// Any failure here is logged, not rethrown. The adapter may then be left with lst or
            /// options unset.
            /// </summary>
            public ArchiveDetailsSource(LiveArchiveDetails main, List<TetherWebAPI_GetEventDetails_Result> lstArchivedEvents)
            {
                try
                {
                    this.main = main;
                    lst = lstArchivedEvents;



                    imageLoader = ImageLoader.Instance;

                    // Images are cached both in memory and on disk, and the grey placeholder is
                    // shown while loading. A corner radius of 0 gives square corners.
                    options = new DisplayImageOptions.Builder()
                        .CacheInMemory(true)
                        .CacheOnDisk(true)
                        .ShowImageOnLoading(Resource.Drawable.background_placeholder_grey_16x16)
                        .Displayer(new RoundedBitmapDisplayer(0))
                        .Build();
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                    DataLogic.InsertError("ArchiveDetailsSource", "ArchiveDetailsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            #region implemented abstract members of BaseAdapter
            public override int Count
            {
                get { return lst.Count; }
            }

            public override TetherWebAPI_GetEventDetails_Result this[int position]
            {
                get { return lst[position]; }
            }

            /// <summary>
            /// The id is simply the position, so ids are not stable if the list contents change.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Same result as the indexer, exposed as a named method.
            /// </summary>
            public TetherWebAPI_GetEventDetails_Result GetItemAtPosition(int position)
            {
                return lst[position];
            }



            /// <summary>
            /// Reuses convertView when the ListView supplies one, and inflates
            /// view_livearchive_cell otherwise. New listener objects are attached on every call, so
            /// a recycled view always carries the item and position it currently shows.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    var item = lst[position];
                    var view = convertView;
                    if (view == null)
                    {
                        // Inflated with a null root, so the layout's root parameters are not
                        // resolved against the ListView.
                        view = LayoutInflater.From(main).Inflate(Resource.Layout.view_livearchive_cell, null, false); //// INFLATE THE VIEW
                    }
                    // This must be set before the PlayOnClickListener constructors run, because
                    // they read the position back by parsing view.Tag.
                    view.Tag = position;
                    TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_title);
                    TextView txtArtist = view.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_artist);

                    ImageView img = view.FindViewById<ImageView>(Resource.Id.img_livearchive_cell);
                    // The button with the _play id opens the popup menu, and the _Pause id button
                    // triggers playback. PlayOnClickListener.OnClick looks up the same two ids
                    // under the names btnPlay and btnPause.
                    ImageButton btnMenu = view.FindViewById<ImageButton>(Resource.Id.btnlivearchivecell_play);
                    ImageButton btnPlay = view.FindViewById<ImageButton>(Resource.Id.btnlivarchivecell_Pause);

                    txtTitle.Text = item.Content_EName;
                    txtArtist.Text = item.Artist_EName;


                    // For rows whose fk_status is 2, the local playlist entry identified by
                    // FK_playListDetailsID gets the row's server path. This runs every time the
                    // row is bound, not once.
                    if (item.fk_status == 2)
                    {
                        clsStaticFunctions.db._PlayListDB.UpdatePlayListItemServerPath(Convert.ToInt64(item.FK_playListDetailsID), item.UPDetail_ServerPath);
                    }




                    // Loads Artist_Image into the row's ImageView. Every loading and progress
                    // callback is empty, so only the placeholder and the final bitmap are shown.
                    imageLoader.DisplayImage(item.Artist_Image, img, options, new UniversalImageLoader.Core.Listener.ImageLoadingListener((string imageUri, View v, Android.Graphics.Bitmap loadedImage) =>
                            {

                            }, (string imageUri, View v) =>
                            {
                            }, (string imageUri, View v, FailReason failReason) =>
                            {
                            }, (string imageUri, View v) =>
                            {
                            }), new UniversalImageLoader.Core.Listener.ImageLoadingProgressListener((string imageUri, View v, int current, int total) =>
                            {
                            }));

                    btnMenu.Tag = position; ////PUT TAG VALUE
                    btnMenu.SetOnClickListener(new MenuOnClickListener(this, item)); //// SET OPTION MENU 
                    // The Pause-id button and the whole row share the same play-toggle behaviour.
                    btnPlay.SetOnClickListener(new PlayOnClickListener(this, view, item));
                    view.SetOnClickListener(new PlayOnClickListener(this, view, item));

                    return view;
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                    DataLogic.InsertError("ArchiveDetailsSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }
            #endregion

            /// <summary>
            /// Inflates livearchive_popup_menu and hides the add item when fk_status is 2. Only the
            /// add item has a click action; any other item does nothing.
            /// </summary>
            private void HandelPopupMenu(TetherWebAPI_GetEventDetails_Result item, PopupMenu popup)
            {
                try
                {
                    popup.MenuInflater.Inflate(Resource.Menu.livearchive_popup_menu, popup.Menu);
                    if (item.fk_status == 2)
                    { popup.Menu.FindItem(Resource.Id.livearchivepopupmenu_additem).SetVisible(false); }

                    popup.MenuItemClick += (s1, arg1) =>
                    {
                        if (arg1.Item.ItemId == Resource.Id.livearchivepopupmenu_additem)
                        {
                            // StartActivityForResult only queues the launch. mContent is therefore
                            // holding item again before Billing returns and OnActivityResult reads
                            // it.
                            clsStaticFunctions.mContent = null;
                            popup.Dismiss();
                            var a = new Intent(main, typeof(Billing.Billing));
                            a.PutExtra("Type", "FirstBillingArchiveContent");
                            // Request code 5 is sent, but OnActivityResult acts on the result code
                            // alone.
                            main.StartActivityForResult(a, 5);

                            clsStaticFunctions.mContent = item;
                        }
                    };

                    popup.Show();
                }
                catch (System.Exception ex)
                {
                    DataLogic.InsertError("ArchiveDetailsSource", "HandelPopupMenu", ex.Message + "---" + ex.InnerException);
                }
            }

            /// <summary>
            /// Looks up the local playlist named "PURCHASED" and does nothing if it is not found.
            /// Otherwise it registers the content with the server and mirrors it locally only when
            /// the server returns a non-zero id.
            /// </summary>
            public void InsertPlayListContentInLocalDB(TetherWebAPI_GetEventDetails_Result item)
            {
                try
                {
                    var iPlayListPurchasedID = clsStaticFunctions.db._PlayListDB.SelectPlayListIdByName("PURCHASED");
                    var pl = clsStaticFunctions.db._PlayListDB.SelectPlayListByID(iPlayListPurchasedID);
                    if (pl != null)
                    {
                        // NotFound and any status code not listed below end without any action or
                        // message.
                        var response = DataLogic.InsertPlaylistContent(item.Content_ID, pl.UserPlaylistExternalID);
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                break;
                            case HttpStatusCode.OK:
                                // The body is read synchronously through .Result. It is parsed as
                                // a decimal and then converted to long, so a body of "42.0" gives
                                // 42. A non-numeric body throws, and the catch below logs it.
                                string val = response.Content.ReadAsStringAsync().Result;
                                var dValue = System.Convert.ToDecimal(val);
                                var playlistexternalId = System.Convert.ToInt64(dValue);

                                // A zero id skips the local insert. Otherwise the new item is
                                // stored under the purchased playlist with the status text
                                // "Pending" and empty path fields.
                                if (playlistexternalId != 0)
                                {
                                    clsStaticFunctions.db._PlayListDB.InsertPlayListItemInLocalDBOnly(iPlayListPurchasedID, pl.UserPlaylistExternalID, item.Content_EName, "Pending", "", "",
                                        item.Artist_EName, false, item.Content_ImageURL, playlistexternalId);
                                }

                                break;
                            case HttpStatusCode.InternalServerError:
                                clsStaticFunctions.DisplayAlertDialog(main, "Sorry!! Something went wrong!! Please try again later.");
                                break;
                            case HttpStatusCode.Unauthorized:
                                clsStaticFunctions.DisplayAlertDialog(main, "Something isn't right !! Please login again.");
                                break;
                            case HttpStatusCode.UpgradeRequired:
                                clsStaticFunctions.DisplayAlertDialog(main, "Please update your application to most recent version.");
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    DataLogic.InsertError("ArchiveDetailsSource", "InsertPlayListContentInLocalDB", ex.Message + "---" + ex.InnerException);
                }
            }

            /// <summary>
            /// Derives from Java.Lang.Object so that Android can hold it as a click listener. It
            /// opens the popup menu for one item.
            /// </summary>
            private class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                ArchiveDetailsSource main;
                TetherWebAPI_GetEventDetails_Result item;
                public MenuOnClickListener(ArchiveDetailsSource main, TetherWebAPI_GetEventDetails_Result item)
                {
                    this.main = main;
                    this.item = item;
                }
                public void OnClick(View v)
                {
                    try
                    {
                        // The clicked view is cast to ImageButton and used as the popup's anchor.
                        // GetView attaches this listener only to the _play id button.
                        PopupMenu menu = new PopupMenu(main.main, (ImageButton)v);
                        main.HandelPopupMenu(item, menu);
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                        DataLogic.InsertError("ArchiveDetailsSource -- MenuOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }

            /// <summary>
            /// Toggles preview playback for one row. It keeps the row view, the item, and the
            /// position parsed from the row's Tag when the listener is created.
            /// </summary>
            private class PlayOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                ArchiveDetailsSource main;
                View vw;
                TetherWebAPI_GetEventDetails_Result item;
                int position;
                public PlayOnClickListener(ArchiveDetailsSource main, View vw, TetherWebAPI_GetEventDetails_Result item)
                {
                    try
                    {
                        this.main = main;
                        this.vw = vw;
                        this.item = item;
                        // If Tag is missing or not numeric, the exception is logged and position
                        // stays 0.
                        position = int.Parse(this.vw.Tag.ToString());
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                        DataLogic.InsertError("ArchiveDetailsSource -- PlayOnClickListener", "GetView", ex.Message + "---" + ex.InnerException);
                    }
                }
                /// <summary>
                /// Three cases. With nothing playing, tapping row 3 (which has a preview)
                /// highlights it and prepares its URL. Tapping row 3 again unhighlights it and
                /// resets the player. Tapping row 5 while row 3 plays restores row 3's colours,
                /// highlights row 5 and switches the source. A row with an empty preview gets no
                /// highlight and no playback.
                /// </summary>
                public void OnClick(View v)
                {
                    try
                    {
                        TextView txtTitle = vw.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_title);
                        TextView txtArtist = vw.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_artist);

                        ImageView img = vw.FindViewById<ImageView>(Resource.Id.img_livearchive_cell);
                        ImageButton btnPlay = vw.FindViewById<ImageButton>(Resource.Id.btnlivearchivecell_play);
                        ImageButton btnPause = vw.FindViewById<ImageButton>(Resource.Id.btnlivarchivecell_Pause);
                        // No Reset is needed in this branch: the player is new, or was reset on
                        // completion or on a stop, so it is idle and SetDataSource is allowed.
                        if (main.main.vwCurrentPlaying == null)
                        {
                            if (!string.IsNullOrWhiteSpace(item.Content_Preview))
                            {
                                vw.SetBackgroundColor(Color.White);
                                btnPlay.SetImageResource(Resource.Drawable.blackmuteplay);
                                btnPause.SetImageResource(Resource.Drawable.blackmutepause);
                                txtTitle.SetTextColor(Color.Black);
                                txtArtist.SetTextColor(Color.Black);

                                main.main.vwCurrentPlaying = vw;
                                main.main.iCurrentPlayingIndex = position;
                                if (main.main.player != null)
                                {
                                    main.main.player.SetDataSource(item.Content_Preview);
                                    // Preparation is asynchronous, and playback actually starts in
                                    // player_Prepared.
                                    main.main.player.PrepareAsync();
                                }
                            }
                        }
                        else
                        {
                            // Converts the list position into a child index of the visible rows.
                            // For example, position 7 with first visible position 5 gives child 2.
                            // If the row has scrolled away, the result is null and its colours are
                            // not restored.
                            var prevView = main.main.lstArchiveDetails.GetChildAt(main.main.iCurrentPlayingIndex - main.main.lstArchiveDetails.FirstVisiblePosition);
                            if (prevView != null)
                            {
                                prevView.Background = null;

                                TextView txtTitlePrev = prevView.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_title);
                                TextView txtArtistPrev = prevView.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_artist);

                                ImageButton btnPlayPrev = prevView.FindViewById<ImageButton>(Resource.Id.btnlivearchivecell_play);
                                ImageButton btnPausePrev = prevView.FindViewById<ImageButton>(Resource.Id.btnlivarchivecell_Pause);

                                btnPlayPrev.SetImageResource(Resource.Drawable.whitemuteplay);
                                btnPausePrev.SetImageResource(Resource.Drawable.whitemutepause);

                                txtTitlePrev.SetTextColor(Color.White);
                                txtArtistPrev.SetTextColor(Color.White);
                            }


                            // A second tap on the row that is already playing stops playback and
                            // clears both playback fields.
                            if (position == main.main.iCurrentPlayingIndex)
                            {
                                vw.Background = null;
                                main.main.vwCurrentPlaying = null;
                                main.main.iCurrentPlayingIndex = -1;
                                btnPlay.SetImageResource(Resource.Drawable.whitemuteplay);
                                btnPause.SetImageResource(Resource.Drawable.whitemutepause);
                                txtTitle.SetTextColor(Color.White);
                                txtArtist.SetTextColor(Color.White);
                                if (main.main.player != null)
                                {
                                    main.main.player.Reset();
                                }
                            }
                            else
                            {
                                // When the tapped row has no preview, only the previous row's
                                // colours have been restored. The player, vwCurrentPlaying and
                                // iCurrentPlayingIndex keep their old values.
                                if (!string.IsNullOrWhiteSpace(item.Content_Preview))
                                {
                                    vw.SetBackgroundColor(Color.White);
                                    main.main.vwCurrentPlaying = vw;
                                    main.main.iCurrentPlayingIndex = position;

                                    btnPlay.SetImageResource(Resource.Drawable.blackmuteplay);
                                    btnPause.SetImageResource(Resource.Drawable.blackmutepause);
                                    txtTitle.SetTextColor(Color.Black);
                                    txtArtist.SetTextColor(Color.Black);
                                    if (main.main.player != null)
                                    {
                                        // Reset comes first because the player may be prepared or
                                        // playing, and SetDataSource is only accepted in the idle
                                        // state.
                                        main.main.player.Reset();
                                        main.main.player.SetDataSource(item.Content_Preview);
                                        main.main.player.PrepareAsync();
                                    }
                                }
                            }

                        }
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                        DataLogic.InsertError("ArchiveDetailsSource -- PlayOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the custom action bar, loads the list for EventID, then creates the player and
        /// wires its Prepared and Completion handlers. The player exists only after FillList has
        /// returned.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {

                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                // The custom view must be set before CustomView is searched for the title and
                // buttons below.
                ActionBar.SetCustomView(Resource.Layout.view_actionbar_backtitlemenu);
                ActionBar.SetDisplayShowCustomEnabled(true);
                TextView txtTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtactionbartitel);
                txtTitle.Text = "Live Archive Details";
                var btnback = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnactionbarback);
                btnback.Click += (s, e) =>
                    {
                        FinishActivity();
                    };
                var btnfinish = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnActionBarMenu);
                btnfinish.Click += (s, e) =>
                    {
                        // bIsFinish is set before Release, so that OnDestroy skips a second
                        // release.
                        bIsFinish = true;
                        player.Reset();
                        player.Release();
                        Intent intent = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.Home.Home));
                        this.StartActivity(intent);
                        this.Finish();
                    };


                SetContentView(Resource.Layout.view_livearchive);
                RequestedOrientation = ScreenOrientation.Portrait;

                EventID = Intent.GetIntExtra("EventID", 0);
                lstArchiveDetails = (ListView)FindViewById(Resource.Id.livearchive_listView_events);

                FillList();

                // Rows tapped before this line runs would find player null, which the listeners
                // check for.
                player = new MediaPlayer();
                player.Prepared += player_Prepared;
                player.Completion += player_Completion;
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Runs when a preview ends. It restores the highlighted row's colours when that row is
        /// still visible, clears the playback fields, and resets the player so that the next tap
        /// can set a new source.
        /// </summary>
        void player_Completion(object sender, EventArgs e)
        {
            try
            {

                var prevView = lstArchiveDetails.GetChildAt(iCurrentPlayingIndex - lstArchiveDetails.FirstVisiblePosition);
                if (prevView != null)
                {
                    prevView.Background = null;
                    TextView txtTitlePrev = prevView.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_title);
                    TextView txtArtistPrev = prevView.FindViewById<TextView>(Resource.Id.txt_livearchive_cell_artist);
                    ImageButton btnPlayPrev = prevView.FindViewById<ImageButton>(Resource.Id.btnlivearchivecell_play);
                    ImageButton btnPausePrev = prevView.FindViewById<ImageButton>(Resource.Id.btnlivarchivecell_Pause);
                    btnPlayPrev.SetImageResource(Resource.Drawable.whitemuteplay);
                    btnPausePrev.SetImageResource(Resource.Drawable.whitemutepause);
                    txtTitlePrev.SetTextColor(Color.White);
                    txtArtistPrev.SetTextColor(Color.White);
                }
                vwCurrentPlaying = null;
                iCurrentPlayingIndex = -1;
                player.Reset();
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "player_Completion", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Starts playback once PrepareAsync finishes. If the exit path has already run, it
        /// releases the player instead and sets it to null, which the listeners' null checks then
        /// skip.
        /// </summary>
        void player_Prepared(object sender, EventArgs e)
        {
            try
            {
                if (bIsFinish)
                {
                    player.Release();
                    player = null;
                }
                else
                {
                    player.Start();
                }
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "player_Prepared", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Requests the event's detail rows and deserializes an OK body as JSON. The adapter and
        /// clsStaticFunctions.LiveArchieveDetails are set only for a non-empty list. NotFound, and
        /// an empty result, leave the list without an adapter.
        /// </summary>
        public void FillList()
        {
            try
            {
                List<TetherWebAPI_GetEventDetails_Result> lst = null;
                var response = DataLogic.GetEventDetails(EventID);
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        string val = response.Content.ReadAsStringAsync().Result;
                        lst = JsonConvert.DeserializeObject<List<TetherWebAPI_GetEventDetails_Result>>(val);
                        if (lst != null && lst.Count > 0)
                        {
                            lstArchiveDetails.Adapter = new ArchiveDetailsSource(this, lst);
                            clsStaticFunctions.LiveArchieveDetails = lst;
                        }
                        break;
                    case HttpStatusCode.InternalServerError:
                        // Error statuses only show a dialog, and the list stays empty.
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    case HttpStatusCode.NotFound:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "FillList", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// base.OnBackPressed runs first. FinishActivity then resets and releases the player and
        /// sets bIsFinish.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                FinishActivity();
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "OnBackPressed", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Sets bIsFinish before touching the player, so that a pending Prepared event and
        /// OnDestroy both see the exit. The player is reset and then released.
        /// </summary>
        private void FinishActivity()
        {
            try
            {
                bIsFinish = true;
                player.Reset();
                player.Release();

                this.Finish();
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "FinishActivity", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Any request code with an Ok result inserts clsStaticFunctions.mContent into the
        /// purchased playlist through the current adapter. This depends on HandelPopupMenu having
        /// set mContent before Billing was launched.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                if (resultCode == Result.Ok)
                {
                    (lstArchiveDetails.Adapter as ArchiveDetailsSource).InsertPlayListContentInLocalDB(clsStaticFunctions.mContent);
                }
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex, Xamarin.Insights.Severity.Warning);
                DataLogic.InsertError("LiveArchiveDetails", "OnActivityResult", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Releases the player only when no exit path has done so already, then calls Finish and
        /// forces a garbage collection.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!bIsFinish && player != null)
                player.Release();
            this.Finish();
            GC.Collect();
        }
    }
}
