/*
 * Shows a list of YouTube search results, each row with a cover image, title, the current search
 * text and a menu button, and lets the user play a result, share it, or add it to a user-created
 * playlist. The outer view inflates its layout and binds YouTubeSearchSource to the shared static
 * result list. A row's menu builds a popup whose "add to" choice calls InitPlaylistsDialog and
 * then shows dialogChoosePlayList. In that dialog, PlayListsSource lists the playlists and
 * vwOnClick inserts the chosen result into the tapped playlist through the shared database object.
 * Every method catches its own exceptions and logs them to Xamarin.Insights and
 * DataLogic.InsertError instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Tether;

using Color = Android.Graphics.Color;

using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;

namespace me.lanrovia.tether.Home {

    class vwYouTubeSearch : View{

        private Context context;

        /// <summary>
        /// Holds the inflated layout; init keeps it in this field and does not attach it to this
        /// View itself.
        /// </summary>
        public View view;
        public ListView lstYouTubeSearch;

        /// <summary>
        /// Replaced by a new Dialog on every InitPlaylistsDialog call, so InitPlaylistsDialog must
        /// run before each Show.
        /// </summary>
        public Dialog dialogChoosePlayList;
        /// <summary>
        /// Filled by InitPlaylistsDialog; vwOnClick indexes into this list with the tapped row's
        /// position, so it must match the rows PlayListsSource shows.
        /// </summary>
        List<me.lanrovia.tether.DB.Tables.PlayLists> lstPlayLists;

        /// <summary>
        /// Used by the runtime when wrapping an existing Java object; init runs here too, but the
        /// context field is never assigned on this path.
        /// </summary>
        protected vwYouTubeSearch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer){
            init();
        }
        /// <summary>
        /// Chains through the two-argument constructor to the three-argument one, so init runs
        /// exactly once, after context is set.
        /// </summary>
        public vwYouTubeSearch(Context context) : this(context, null){
            this.context = context;
        }
        public vwYouTubeSearch(Context context, IAttributeSet attrs) : this(context, attrs, 0){
            this.context = context;
        }
        public vwYouTubeSearch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle){
            this.context = context;
            init();
        }

        /// <summary>
        /// Any exception while inflating or binding is logged and swallowed, leaving
        /// lstYouTubeSearch or its adapter unset.
        /// </summary>
        void init() {
            try {
                view = LayoutInflater.From(clsStaticFunctions.sliding.ApplicationContext).Inflate(Resource.Layout.layYouTubeSearch, null, false);
                #region form

                lstYouTubeSearch = view.FindViewById<ListView>(Resource.Id.lstYouTubeSearch);

                #endregion

                // The adapter gets the same List instance as
                // clsStaticFunctions.youTubeSearchResult, not a copy, so rows reflect that shared
                // list.
                lstYouTubeSearch.Adapter = new YouTubeSearchSource(this, context, clsStaticFunctions.youTubeSearchResult);
            } catch (System.Exception ex) {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("vwYouTubeSearch", "init", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Rebuilds the whole "add to playlist" dialog for one search result: reloads user
        /// playlists, inflates a fresh layout, wires its buttons and list, and replaces
        /// dialogChoosePlayList; callers show the dialog afterwards.
        /// </summary>
        public void InitPlaylistsDialog(MetadataIntegrity.YouTubeSearchResult item) {
            try {
                lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();

                // This is how you create a custom dialog box with a custom layout
                LayoutInflater inflater = (LayoutInflater)clsStaticFunctions.sliding.GetSystemService("layout_inflater");
                View mlayout = inflater.Inflate(Resource.Layout.ViewAddToPlaylist, null);
                ListView lstPlayList = (ListView)mlayout.FindViewById(Resource.Id.lstPlayListNames);

                ImageButton btnAddNewPlaylist = mlayout.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
                Button btnSaveNewPlaylist = mlayout.FindViewById<Button>(Resource.Id.btnSaveNewPlaylist);
                EditText txtNewPlaylist = mlayout.FindViewById<EditText>(Resource.Id.txtNewPlaylist);

                // The add button only reveals the name box and save button and hides itself;
                // nothing is saved until save is tapped.
                btnAddNewPlaylist.Click += (b, e) => {
                    btnSaveNewPlaylist.Visibility = ViewStates.Visible;
                    txtNewPlaylist.Visibility = ViewStates.Visible;
                    btnAddNewPlaylist.Visibility = ViewStates.Invisible;
                };
                // Saves a new playlist, then rebuilds the dialog so the new name appears in the
                // list.
                btnSaveNewPlaylist.Click += (b, e) => {
                    string playlistname = txtNewPlaylist.Text.Trim();
                    // A name of only spaces trims to "", so "   " is ignored and the dialog stays
                    // as it is.
                    if (playlistname == "") {
                        return;
                    }
                    clsStaticFunctions.db._PlayListDB.InsertPlayList(playlistname);
                    btnSaveNewPlaylist.Visibility = ViewStates.Invisible;
                    txtNewPlaylist.Visibility = ViewStates.Invisible;
                    btnAddNewPlaylist.Visibility = ViewStates.Visible;
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
                    // The lambda reads the field, not a captured copy: Dismiss closes the current
                    // dialog, InitPlaylistsDialog assigns a new one, and Show opens that new
                    // dialog.
                    dialogChoosePlayList.Dismiss();
                    InitPlaylistsDialog(item);
                    dialogChoosePlayList.Show();
                };

                // PlayListsSource loads its own list with the same query as lstPlayLists above, so
                // row positions line up with the list vwOnClick reads.
                lstPlayList.Adapter = new PlayListsSource(this, item);

                // Instantiate the dialog box
                dialogChoosePlayList = new Dialog(clsStaticFunctions.sliding, Resource.Style.DialogSlideAnim);

                // Assign custom layout to dialog box
                dialogChoosePlayList.SetContentView(mlayout);

                dialogChoosePlayList.SetCanceledOnTouchOutside(true);
                // WrapContent lets the dialog's height follow its content instead of a fixed size.
                dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
            } catch (System.Exception ex) {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ItemsSource", "ShowPlaylistsDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        #region Source

        /// <summary>
        /// Binds search results to rows and owns the row menu actions: playing, sharing and adding
        /// to a playlist.
        /// </summary>
        public class YouTubeSearchSource : BaseAdapter<MetadataIntegrity.YouTubeSearchResult> {

            private Context _context;
            private vwYouTubeSearch main;

            List<MetadataIntegrity.YouTubeSearchResult> lstYoutubeSearch;

            /// <summary>
            /// Created in the constructor but never read or written by any member here.
            /// </summary>
            private Dictionary<int, Bitmap> searchDic;

            ImageLoader imageLoader;
            DisplayImageOptions options;

            public YouTubeSearchSource(vwYouTubeSearch main, Context context, List<MetadataIntegrity.YouTubeSearchResult> SearchItems) {
                try {
                    this.main = main;
                    _context = context;
                    this.lstYoutubeSearch = SearchItems;
                    searchDic = new Dictionary<int, Bitmap>();
                    imageLoader = ImageLoader.Instance;
                    // Covers are cached in memory and on disk and drawn with rounded corners of
                    // radius 20.
                    options = new DisplayImageOptions.Builder().CacheInMemory(true).CacheOnDisk(true).Displayer(new RoundedBitmapDisplayer(20)).Build();
                }catch(System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("YouTubeSearchSource", "YouTubeSearchSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override MetadataIntegrity.YouTubeSearchResult this[int position] {
                get { return lstYoutubeSearch[position]; }
            }
            public override int Count {
                get { return lstYoutubeSearch.Count; }
            }
            public MetadataIntegrity.YouTubeSearchResult GetItemAtPosition(int position) {
                return lstYoutubeSearch[position];
            }

            /// <summary>
            /// Ids are just row positions, so they are not stable if the underlying list changes
            /// order.
            /// </summary>
            public override long GetItemId(int position) {
                return position;
            }

            /// <summary>
            /// Reuses convertView when Android supplies one, then rebinds every field and listener
            /// for this position; on failure it logs and returns null.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent) {
                try {
                    View view = convertView;
                    if (convertView == null) {
                        view = LayoutInflater.From(_context).Inflate(Resource.Layout.layYouTubeSong, null, false);
                    }
                    MetadataIntegrity.YouTubeSearchResult item = lstYoutubeSearch[position];
                    ImageButton btnSongMenu = view.FindViewById<ImageButton>(Resource.Id.btnSongMenu);
                    // Setting a new listener replaces the one from the row's previous use, so a
                    // recycled row's menu acts on the current item.
                    btnSongMenu.SetOnClickListener(new MenuOnClickListener(this, item));

                    TextView lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitle);
                    lblTitle.Text = item.Title;
                    TextView lblSearch = view.FindViewById<TextView>(Resource.Id.lblSearch);
                    // Every row shows the same text, the current global search string, not
                    // anything taken from the item.
                    lblSearch.Text = clsStaticFunctions.strSearch;
                    ImageButton imgPlayAll = view.FindViewById<ImageButton>(Resource.Id.imgPlayAll);
                    ImageView imgPlayListItemCover = view.FindViewById<ImageView>(Resource.Id.imgPlayListItemCover);
                    // Only the callback that takes just the URI and view does anything: it sets
                    // the generic app icon on the cover; the other callbacks and the progress
                    // listener are empty.
                    imageLoader.DisplayImage(item.Image, imgPlayListItemCover, options, new ImageLoadingListener(
                    (imageUri, view1, loadedImage) => {
                    },
                    (imageUri, view1) => {
                        imgPlayListItemCover.SetImageResource(Resource.Drawable.app_icon_generic);
                    },
                    (imageUri, view1, failReason) => {
                    },
                    (imageUri, view1) => {
                    }), new ImageLoadingProgressListener(
                    (imageUri, view1, current, total) => {
                    }));

                    btnSongMenu.Tag = position;
                    view.Tag = position;
                    // The whole row and the play button share the same action, starting the player
                    // at this position.
                    view.SetOnClickListener(new CellOnClickListener(position));

                    imgPlayAll.Tag = position;
                    imgPlayAll.SetOnClickListener(new CellOnClickListener(position));

                    return view;
                } catch (System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("YouTubeSearchSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

            /// <summary>
            /// Fills the popup from the playlistoptions resource and routes its two actions;
            /// results marked isplaylist get no share option.
            /// </summary>
            private void HandelPopupMenu(MetadataIntegrity.YouTubeSearchResult item, PopupMenu popup) {
                try {
                    popup.MenuInflater.Inflate(Resource.Layout.playlistoptions, popup.Menu);
                    if (item.isplaylist) {
                        popup.Menu.FindItem(Resource.Id.action_options_share).SetVisible(false);
                    }

                    popup.MenuItemClick += (s1, arg1) => {
                        if (arg1.Item.ItemId == Resource.Id.action_options_addto) {
                            popup.Dismiss();
                            // The dialog is rebuilt for this item before showing, so it always
                            // lists current playlists and targets the right result.
                            main.InitPlaylistsDialog(item);
                            main.dialogChoosePlayList.Show();
                        } else if (arg1.Item.ItemId == Resource.Id.action_options_share) {
                            popup.Dismiss();
                            CreateShareSongIntent(item);
                        }
                    };
                    popup.Show();
                }catch(System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("YouTubeSearchSource", "HandelPopupMenu", ex.Message + "---" + ex.InnerException);
                }
            }
            /// <summary>
            /// Sends the result's title as the subject and its TrackURL as plain text through the
            /// system chooser titled "Share via".
            /// </summary>
            private void CreateShareSongIntent(MetadataIntegrity.YouTubeSearchResult item) {
                try {
                    Intent intent = new Intent(Intent.ActionSend);
                    intent.SetType("text/plain");
                    // ClearWhenTaskReset keeps the receiving activity from staying in this task
                    // when the task is reset from the launcher.
                    intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                    intent.PutExtra(Intent.ExtraSubject, item.Title);
                    intent.PutExtra(Intent.ExtraText, item.TrackURL);
                    clsStaticFunctions.sliding.StartActivity(Intent.CreateChooser(intent, "Share via"));
                } catch (System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("ItemsSource", "CreateShareFileIntent", ex.Message + "---" + ex.InnerException);
                }
            }
            #region Classes

            /// <summary>
            /// Opens the Player activity for a search result, passing only the type "SearchYoutube"
            /// and the row index, not the item itself.
            /// </summary>
            class CellOnClickListener : Java.Lang.Object, View.IOnClickListener{
                int iCurrentIndex;
                public CellOnClickListener(int iCurrentIndex)
                {
                    this.iCurrentIndex = iCurrentIndex;
                }
                public void OnClick(View v){
                    try {
                        Intent intent = new Intent(clsStaticFunctions.sliding, typeof(Player));
                        intent.PutExtra("Type", "SearchYoutube");     
                        intent.PutExtra("CurrentIndex", iCurrentIndex);
                        clsStaticFunctions.sliding.StartActivity(intent);
                    } catch (System.Exception ex) {
                        Xamarin.Insights.Report(ex);
                        DataLogic.InsertError("CellOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
            /// <summary>
            /// Holds the adapter and the row's item so a tap on the menu button can build a popup
            /// anchored to that button.
            /// </summary>
            class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener{
                YouTubeSearchSource main;
                MetadataIntegrity.YouTubeSearchResult item;
                public MenuOnClickListener(YouTubeSearchSource main, MetadataIntegrity.YouTubeSearchResult item)
                {
                    this.main = main;
                    this.item = item;
                }
                public void OnClick(View v){
                    try {
                        // The cast assumes the listener is only set on an ImageButton, as GetView
                        // does.
                        PopupMenu popup = new PopupMenu(clsStaticFunctions.sliding, (ImageButton)v);
                        main.HandelPopupMenu(item, popup);
                    } catch (System.Exception ex) {
                        Xamarin.Insights.Report(ex);
                        DataLogic.InsertError("MenuOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Lists user-created playlists in the dialog; every row carries the same search result to
        /// add.
        /// </summary>
        public class PlayListsSource : BaseAdapter<me.lanrovia.tether.DB.Tables.PlayLists>{
            vwYouTubeSearch main;
            List<me.lanrovia.tether.DB.Tables.PlayLists> lstPlayLists;

            MetadataIntegrity.YouTubeSearchResult youtubeitem;

            /// <summary>
            /// If the database query throws, the error is logged and lstPlayLists stays null.
            /// </summary>
            public PlayListsSource(vwYouTubeSearch main, MetadataIntegrity.YouTubeSearchResult youtubeitem) {
                try {
                    this.main = main;
                    this.youtubeitem = youtubeitem;
                    this.lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
                } catch (System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count {
                get { return lstPlayLists.Count; }
            }

            public override me.lanrovia.tether.DB.Tables.PlayLists this[int position] {
                get { return lstPlayLists[position]; }
            }

            public override long GetItemId(int position) {
                return position;
            }

            /// <summary>
            /// Each row stores its position in Tag so vwOnClick can find which playlist was tapped.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent) {
                try {
                    View view = convertView;
                    if (view == null) {   // otherwise create a new one
                        view = LayoutInflater.From(clsStaticFunctions.sliding).Inflate(Resource.Layout.layplaylists, null, false);
                    }
                    me.lanrovia.tether.DB.Tables.PlayLists item = lstPlayLists[position];
                    TextView lblPlayList = view.FindViewById<TextView>(Resource.Id.lblPlayList);
                    lblPlayList.Text = item.UserPlaylist_Name;

                    view.Tag = position;
                    view.SetOnClickListener(new vwOnClick(this.main, this.youtubeitem));

                    return view;
                } catch (System.Exception ex) {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

            /// <summary>
            /// Adds the carried search result to the tapped playlist, closes the dialog and
            /// confirms with an alert.
            /// </summary>
            public class vwOnClick : Java.Lang.Object, View.IOnClickListener {
                vwYouTubeSearch main;
                MetadataIntegrity.YouTubeSearchResult item;
                public vwOnClick(vwYouTubeSearch main, MetadataIntegrity.YouTubeSearchResult item)
                {
                    this.main = main;
                    this.item = item;
                }
                public void OnClick(View v) {
                    try {
                        // The Tag holds a boxed int, read back through its string form: the third
                        // row has Tag 2, which gives "2", then 2, then main.lstPlayLists[2].
                        var clickedPosition = int.Parse(v.Tag.ToString());
                        var playlist = main.lstPlayLists[clickedPosition];
                        // Only the title, track URL and image come from the result; the other text
                        // fields are stored empty and the flag as false.
                        clsStaticFunctions.db._PlayListDB.InsertPlayListItem(playlist.UserPlaylistLocalID, playlist.UserPlaylistExternalID, item.Title, "", item.TrackURL, "", "", false, item.Image);
                        // Dismisses whichever dialog InitPlaylistsDialog created last, which is
                        // the one holding this row.
                        main.dialogChoosePlayList.Dismiss();
                        clsStaticFunctions.DisplayAlertDialog(clsStaticFunctions.sliding, "Added to playlist: " + playlist.UserPlaylist_Name);
                    } catch (System.Exception ex) {
                        Xamarin.Insights.Report(ex);
                        DataLogic.InsertError("PlayListItemsGrid", "lstPlayLists_ItemClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
        }
        #endregion
    }
}
