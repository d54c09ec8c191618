/*
 * Shows SoundCloud search results in a list and lets the user play a result, share its track URL
 * or add it to a user-created playlist. The outer view inflates a layout and exposes its ListView,
 * which SoundCloudSearchSource fills with rows. Tapping a row starts the Player activity with that
 * row's index, and the row's menu button opens a popup. Picking the playlist option calls
 * InitPlaylistsDialog, which builds a dialog listing user playlists through PlayListsSource;
 * tapping a playlist there inserts the track and dismisses that dialog. The dialog field is shared
 * across these classes and must be built before it is shown, and failures are reported to Insights
 * and logged through DataLogic.InsertError rather than thrown.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Media;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Java.Lang;
using Android.Provider;
using Android.Views.InputMethods;
using Android.Util;
using Android.Views.Animations;
using Xamarin;
using Android.Net;
using MetadataIntegrity;
using me.lanrovia.tether.DB.Tables;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;


namespace me.lanrovia.tether.Home
{
    /// <summary>
    /// Draws nothing itself: its content is the detached layout held in the public view field,
    /// which the caller must place in its own hierarchy.
    /// </summary>
    class vwSoundCloudSearch : View
    {
        private Context context;
        public View view;
        public ListView lstSoundCloudSearch;
        public Dialog dialogChoosePlayList;
        /// <summary>
        /// Refreshed on each InitPlaylistsDialog call; vwOnClick indexes it with PlayListsSource
        /// row positions, so it relies on the same query returning playlists in the same order as
        /// the adapter's own list.
        /// </summary>
        List<PlayLists> lstPlayLists;

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; init still runs, but context
        /// stays null on this path.
        /// </summary>
        protected vwSoundCloudSearch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            init();
        }

        /// <summary>
        /// Chains through the two-argument constructor to the three-argument one, so init runs
        /// exactly once; the repeated context assignments only set the same value again.
        /// </summary>
        public vwSoundCloudSearch(Context context) : this(context, null)
        {
            this.context = context;
        }

        public vwSoundCloudSearch(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            this.context = context;
        }

        public vwSoundCloudSearch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.context = context;
            init();
        }

        /// <summary>
        /// Inflates with the sliding activity's application context rather than the constructor's
        /// context, with no root and attach false, so the layout is not added to this view. If
        /// inflation throws, both view and lstSoundCloudSearch stay null.
        /// </summary>
        private void init()
        {
            try
            {
                view = LayoutInflater.From(clsStaticFunctions.sliding.ApplicationContext).Inflate(Resource.Layout.vwSoundCloudSearch, null, false);
                this.lstSoundCloudSearch = view.FindViewById<ListView>(Resource.Id.lstSoundCloudSearch);
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("vwSoundCloudSearch", "init", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Must run before dialogChoosePlayList is shown; HandelPopupMenu calls it and then Show in
        /// that order.
        /// </summary>
        public void InitPlaylistsDialog(SoundCloudSearchResult item)
        {
            try
            {
                this.lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();

                LayoutInflater inflater = (LayoutInflater)clsStaticFunctions.sliding.GetSystemService(Context.LayoutInflaterService);
                View view = inflater.Inflate(Resource.Layout.ChoosePlayList, null);
                ListView lstPlayLists = view.FindViewById<ListView>(Resource.Id.lstPlayLists);
                // The adapter receives the tapped search result so every playlist row it binds
                // knows which track to insert.
                lstPlayLists.Adapter = new PlayListsSource(this, item);
                // A new Dialog replaces the field on every call; any earlier dialog is not
                // dismissed here.
                dialogChoosePlayList = new Dialog(clsStaticFunctions.sliding, Resource.Style.Theme_PopUpWindow);
                dialogChoosePlayList.SetContentView(view);
                dialogChoosePlayList.SetCanceledOnTouchOutside(true);
                // Changes the window's attribute object in place so the dialog height follows its
                // content.
                dialogChoosePlayList.Window.Attributes.Height= ViewGroup.LayoutParams.WrapContent;
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("ItemsSource", "ShowPlaylistsDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Binds search results to SearchCellItem rows, wiring row and play-button taps to the
        /// Player activity and the menu button to the share and playlist popup.
        /// </summary>
        public class SoundCloudSearchSource : BaseAdapter<SoundCloudSearchResult>
        {
            Context _context;
            vwSoundCloudSearch main;
            List<SoundCloudSearchResult> lstSoundCloudSearch = new List<SoundCloudSearchResult>();

            Dictionary<int, Bitmap> searchDic;

            ImageLoader imageLoader;
            DisplayImageOptions options;

            public SoundCloudSearchSource(vwSoundCloudSearch main, Context context, List<SoundCloudSearchResult> SearchItems)
            {
                try
                {
                    this.main = main;
                    _context = context;
                    // Keeps the caller's list reference, so items the caller adds or removes later
                    // show up once setGridData is called.
                    lstSoundCloudSearch = SearchItems;
                    searchDic = new Dictionary<int, Bitmap>();
                    imageLoader = ImageLoader.Instance;
                    // Covers are cached in memory and on disk and drawn with corners rounded by a
                    // radius of 20 pixels.
                    options = new DisplayImageOptions.Builder()
                    .CacheInMemory(true)
                    .CacheOnDisk(true)
                    .Displayer(new RoundedBitmapDisplayer(20))
                                .Build();
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("SoundCloudSearchSource", "SoundCloudSearchSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override SoundCloudSearchResult this[int position]
            {
                get
                {
                    return lstSoundCloudSearch[position];
                }
            }

            public override int Count
            {
                get
                {
                    return lstSoundCloudSearch.Count;
                }
            }

            public SoundCloudSearchResult GetItemAtPosition(int position)
            {
                return lstSoundCloudSearch[position];
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Only signals a refresh; the caller must change the shared list first for anything to
            /// differ.
            /// </summary>
            public void setGridData()
            {
                try
                {
                    NotifyDataSetChanged();
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("SoundCloudSearchSource", "setGridData", ex.Message + "---" + ex.InnerException);
                }

            }

            /// <summary>
            /// Rows are recycled through convertView, so every listener and tag is set again on
            /// each call; a reused row therefore never keeps the click target of the position it
            /// showed before.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    View view = convertView;
                    if (convertView == null)
                        view = LayoutInflater.From(_context).Inflate(Resource.Layout.SearchCellItem, null, false);

                    SoundCloudSearchResult item = lstSoundCloudSearch[position];

                    ImageButton ibMenu = view.FindViewById<ImageButton>(Resource.Id.ibMenu);
                    ibMenu.SetOnClickListener(new MenuOnClickListener(this, item));

                    TextView tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
                    tvTitle.Text = item.Name;

                    TextView tvTime = view.FindViewById<TextView>(Resource.Id.tvTime);
                    // Every row shows the same text, the current search string, not a value taken
                    // from the item.
                    tvTime.Text = clsStaticFunctions.strSearch;

                    ImageView imgPlayListItemCover = view.FindViewById<ImageView>(Resource.Id.ivPhotoCount);
                    ImageButton ivPlayButton = view.FindViewById<ImageButton>(Resource.Id.ivPlayButton);

                    // Only the second callback, the one taking just the URI and view, does
                    // anything: it sets a drawable resource on the cover; the remaining callbacks
                    // and the progress listener are empty.
                    imageLoader.DisplayImage(item.Image, imgPlayListItemCover, options, new ImageLoadingListener((string imageUri, View v, Bitmap loadedImage) => { }, (string imageUri, View v) => { imgPlayListItemCover.SetImageResource(Resource.Drawable.icon_174); }, (string imageUri, View v, FailReason failReason) => { }, (string imageUri, View v) => { }), new ImageLoadingProgressListener((string imageUri, View v, int current, int total) => { }));

                    // Tags hold the row position; handlers here capture the position in their
                    // constructors instead of reading these tags.
                    ibMenu.Tag = position;
                    view.Tag = position;
                    // Tapping the row body or the play button starts the same player screen for
                    // the same index.
                    view.SetOnClickListener(new CellOnClickListener(position));
                    ivPlayButton.Tag = position;
                    ivPlayButton.SetOnClickListener(new CellOnClickListener(position));

                    return view;
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("SoundCloudSearchSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

            /// <summary>
            /// Called once per menu-button tap with a freshly built popup, so the click handler is
            /// added only once to each popup.
            /// </summary>
            private void HandelPopupMenu(SoundCloudSearchResult item, PopupMenu popup)
            {
                try
                {
                    popup.MenuInflater.Inflate(Resource.Menu.PopupMenu_Search, popup.Menu);

                    popup.MenuItemClick += (object s1, PopupMenu.MenuItemClickEventArgs arg1) =>
                    {
                        if (arg1.Item.ItemId == Resource.Id.itmPlaylists)
                        {
                            popup.Dismiss();
                            // The popup is dismissed before the dialog is built and shown, so both
                            // never appear at once.
                            main.InitPlaylistsDialog(item);
                            main.dialogChoosePlayList.Show();
                        }
                        else if (arg1.Item.ItemId == Resource.Id.itmShareFile)
                        {
                            popup.Dismiss();
                            CreateShareSongIntent(item);
                        }
                    };

                    popup.Show();

                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("SoundCloudSearchSource", "HandelPopupMenu", ex.Message + "---" + ex.InnerException);
                }
            }

            /// <summary>
            /// Sends a plain-text share with the track name as subject and its track URL as body,
            /// through a chooser titled "Share via".
            /// </summary>
            private void CreateShareSongIntent(SoundCloudSearchResult item)
            {
                try
                {
                    Intent sharingIntent = new Intent(Intent.ActionSend);
                    sharingIntent.SetType("text/plain");
                    // Marks the launched activity to be cleared from the task when the task is
                    // reset.
                    sharingIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                    sharingIntent.PutExtra(Intent.ExtraSubject, item.Name);
                    sharingIntent.PutExtra(Intent.ExtraText, item.TrackURL);

                    clsStaticFunctions.sliding.StartActivity(Intent.CreateChooser(sharingIntent, "Share via"));
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ItemsSource", "CreateShareFileIntent", ex.Message + "---" + ex.InnerException);
                }
            }

            /// <summary>
            /// Passes only the index and the type string, never the result itself; tapping the
            /// third row, for example, sends CurrentIndex 2.
            /// </summary>
            class CellOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                int iCurrentIndex;

                public CellOnClickListener(int iCurrentIndex)
                {
                    this.iCurrentIndex = iCurrentIndex;
                }

                public void OnClick(View v)
                {
                    try
                    {
                        Intent intentPlayer = new Intent(clsStaticFunctions.sliding, typeof(Player));
                        intentPlayer.PutExtra("Type", "SearchSoundCloud");
                        intentPlayer.PutExtra("CurrentIndex", iCurrentIndex);
                        clsStaticFunctions.sliding.StartActivity(intentPlayer);
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex);
                        DataLogic.InsertError("CellOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }

            /// <summary>
            /// Holds the result bound when the row was drawn and anchors the popup to the tapped
            /// view, which the cast requires to be an ImageButton.
            /// </summary>
            class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                SoundCloudSearchSource main;
                SoundCloudSearchResult item;
                public MenuOnClickListener(SoundCloudSearchSource main, SoundCloudSearchResult item)
                {
                    this.main = main;
                    this.item = item;
                }

                public void OnClick(View v)
                {
                    try
                    {
                        PopupMenu popup = new PopupMenu(clsStaticFunctions.sliding, (ImageButton)v);
                        main.HandelPopupMenu(item, popup);
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex);
                        DataLogic.InsertError("MenuOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the user-created playlists inside the choose-playlist dialog and inserts the held
        /// search result into whichever playlist row is tapped.
        /// </summary>
        public class PlayListsSource : BaseAdapter<PlayLists>
        {
            vwSoundCloudSearch main;
            private List<PlayLists> lstPlayLists;
            SoundCloudSearchResult soundclouditem;

            public PlayListsSource(vwSoundCloudSearch main, SoundCloudSearchResult soundclouditem)
            {
                try
                {
                    this.main = main;
                    this.soundclouditem = soundclouditem;
                    // Loads its own list, separate from main.lstPlayLists; Count and GetView read
                    // this one while the click handler reads main's.
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count
            {
                get
                {
                    return lstPlayLists.Count;
                }
            }


            public override PlayLists this[int position]
            {
                get
                {
                    return lstPlayLists[position];
                }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    View row = convertView;

                    if (row == null)
                    {
                        row = LayoutInflater.From(clsStaticFunctions.sliding).Inflate(Resource.Layout.ChoosePlayList_Row, null, false);
                    }

                    PlayLists item = lstPlayLists[position];

                    TextView playlistName = row.FindViewById<TextView>(Resource.Id.playlistName);
                    playlistName.Text = item.UserPlaylist_Name;

                    // The click handler reads this tag back to find which playlist was tapped.
                    row.Tag = position;
                    // Each row gets a new listener carrying the same track; only the tag tells
                    // rows apart.
                    row.SetOnClickListener(new vwOnClick(main, soundclouditem));
                    return row;
                }
                catch (System.Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

            public class vwOnClick : Java.Lang.Object, View.IOnClickListener
            {
                vwSoundCloudSearch main;
                SoundCloudSearchResult item;
                public vwOnClick(vwSoundCloudSearch main, SoundCloudSearchResult item)
                {
                    this.main = main;
                    this.item = item;
                }

                public void OnClick(View v)
                {
                    try
                    {
                        // The tag holds a boxed Java integer, so its string form is parsed back; a
                        // tag of 2 gives "2" and then index 2.
                        int position = int.Parse(v.Tag.ToString());
                        PlayLists UserPlaylist = main.lstPlayLists[position];
                        // Stores the track under both the local and external playlist IDs, with
                        // its name, the track URL with a client_id query parameter appended, and
                        // its image; the remaining fields are empty strings or false.
                        clsStaticFunctions.db._PlayListDB.InsertPlayListItem(UserPlaylist.UserPlaylistLocalID, UserPlaylist.UserPlaylistExternalID, item.Name, "", item.TrackURL + "?client_id=YOUR_SOUNDCLOUD_CLIENT_ID", "", "", false, item.Image);

                        // The dialog is closed before the confirmation alert so the alert is not
                        // drawn over the playlist list.
                        main.dialogChoosePlayList.Dismiss();

                        clsStaticFunctions.DisplayAlertDialog(clsStaticFunctions.sliding, "Added to playlist: " + UserPlaylist.UserPlaylist_Name);
                    }
                    catch (System.Exception ex)
                    {
                        Insights.Report(ex);
                        DataLogic.InsertError("PlayListItemsGrid", "lstPlayLists_ItemClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
        }
    }
}
