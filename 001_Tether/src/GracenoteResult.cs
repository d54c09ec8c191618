/*
 * Shows one song whose album, song, artist and cover URLs arrive as intent extras. It looks up a
 * track URL by searching "artist - song" and records the match in the playlist database. It then
 * offers share, play and save-to-playlist actions that all read strTrackUrl and strCoverUrlMedium,
 * which are set once in OnCreate. The nested PlayListsSource adapter fills the activity's public
 * lstPlayLists, and the dialog's item-click handler indexes that same list by position. Handlers
 * and lifecycle methods catch every exception, report it to Xamarin.Insights and log it through
 * DataLogic.InsertError.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using me.lanrovia.tether.DB.Tables;
using System;
using System.Collections.Generic;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;

namespace me.lanrovia.tether
{
    [Activity(Label = "GracenoteResult")]
    public class GracenoteResult : Activity
    {

        ImageView imgCover;
        TextView lblAlbumName;
        TextView lblSongName;
        TextView lblArtistName;

        ImageView btnShowMenu;
        ImageView btnHideMenu;


        LinearLayout linearSongData;
        LinearLayout linearMenu;

        TextView btnShare;
        TextView btnPlayNow;
        TextView btnSaveToPlaylist;

        string strCovertUrl1080;
        string strCoverUrlMedium;
        /// <summary>
        /// Starts empty and stays empty if the search returns null. In that case share, play and
        /// save all pass an empty track URL.
        /// </summary>
        string strTrackUrl = "";

        ImageLoader imageLoader;
        DisplayImageOptions options;

        /// <summary>
        /// Replaced by each InitPlaylistsDialog call, so the handlers always reach the latest
        /// instance.
        /// </summary>
        Dialog dialogChoosePlayList;

        /// <summary>
        /// Filled by the PlayListsSource constructor and read by both the adapter and
        /// lstPlayLists_ItemClick, which keeps dialog positions and list indexes aligned.
        /// </summary>
        public List<PlayLists> lstPlayLists;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // When launched with StartedFromSplash, the activity only records its class name
                // in clsStaticFunctions and finishes. The return keeps the rest of OnCreate from
                // building UI for a finishing activity.
                bool blnFromSplash = Intent.GetBooleanExtra("StartedFromSplash", false);
                if (blnFromSplash)
                {
                    clsStaticFunctions.strGracenoteResultClassName = this.Class.Name;
                    Finish();
                    return;
                }

                //********************* The New ActionBar Code ***************
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.CustomActionbarLayout);
                ActionBar.SetDisplayShowCustomEnabled(true);
                //here you can control the visibility of the items which you added.
                TextView txtTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.TxtTitle);
                txtTitle.Text = "SONG ID";
                ImageButton BtnLeft = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnLeft);
                // Goes through the private parameterless FinishActivity below, not
                // Activity.FinishActivity(int).
                BtnLeft.Click += (sender, e) =>
                {
                    FinishActivity(); 
                };
                //************************ End Code ****************************
                SetContentView(Resource.Layout.GracenoteResult);
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

                // Built before the buttons are wired, so dialogChoosePlayList exists before any
                // click can show it.
                InitPlaylistsDialog();

                linearSongData = FindViewById<LinearLayout>(Resource.Id.linearSongData);
                linearMenu = FindViewById<LinearLayout>(Resource.Id.linearMenu);

                btnShowMenu = FindViewById<ImageView>(Resource.Id.btnShowMenu);
                btnHideMenu = FindViewById<ImageView>(Resource.Id.btnHideMenu);
                btnShare = FindViewById<TextView>(Resource.Id.btnShare);
                btnPlayNow = FindViewById<TextView>(Resource.Id.btnPlayNow);
                btnSaveToPlaylist = FindViewById<TextView>(Resource.Id.btnSaveToPlaylist);


                btnShowMenu.Click += btnShowMenu_Click;
                btnHideMenu.Click += btnHideMenu_Click;
                btnShare.Click += btnShare_Click;
                btnPlayNow.Click += btnPlayNow_Click;
                btnSaveToPlaylist.Click += btnSaveToPlaylist_Click;

                imgCover = (ImageView)FindViewById(Resource.Id.imgCover);
                lblAlbumName = (TextView)FindViewById(Resource.Id.lblAlbumName);
                lblSongName = (TextView)FindViewById(Resource.Id.lblSongName);
                lblArtistName = (TextView)FindViewById(Resource.Id.lblArtistName);


                lblAlbumName.Text = Intent.GetStringExtra("album");
                lblSongName.Text = Intent.GetStringExtra("song");
                lblArtistName.Text = Intent.GetStringExtra("artist");

                strCovertUrl1080 = "http://" + Intent.GetStringExtra("cover1080");
                strCoverUrlMedium = "http://" + Intent.GetStringExtra("covermedium");

                imageLoader = ImageLoader.Instance;
                // A corner radius of 0 gives unrounded bitmaps, and Exactly scales the image to
                // the target view's size.
                options = new DisplayImageOptions.Builder().Displayer(new RoundedBitmapDisplayer(0)).ImageScaleType(ImageScaleType.Exactly).Build();
                // The 1080 cover goes into imgCover. The two-argument callback and the failure
                // callback both set no_cover_art_small, so a failed load leaves that placeholder
                // showing.
                imageLoader.DisplayImage(strCovertUrl1080, imgCover, options, new ImageLoadingListener((imageUri, view, loadedImage) => { }, (imageUri, view) => { imgCover.SetImageResource(Resource.Drawable.no_cover_art_small); },
                    (imageUri, view, failReason) => { imgCover.SetImageResource(Resource.Drawable.no_cover_art_small); }, (imageUri, view) => { }), new ImageLoadingProgressListener((imageUri, view, current, total) => { }));

                //Youtube Result
                MetadataIntegrity.Youtube ytb = new MetadataIntegrity.Youtube();
                // The query joins the label texts with " - ". For example, artist "A" and song "B"
                // give "A - B".
                List<MetadataIntegrity.YouTubeSearchResult> lstSearchList = ytb.Search(lblArtistName.Text + " - " + lblSongName.Text, 1);

                // A null result ends OnCreate here, so no track URL is kept and no row is
                // inserted.
                if (lstSearchList == null)
                {
                    return;
                }

                strTrackUrl = lstSearchList[0].TrackURL;

                //Insert the Matched Song to Playlist Table table
                clsStaticFunctions.db._PlayListDB.InsertSongIDItem(Intent.GetStringExtra("song"), "", strTrackUrl, Intent.GetStringExtra("album"), Intent.GetStringExtra("artist"),
                                                                  false, strCoverUrlMedium == "http://" ? "http://cdn.example/images/PlaylistIcon/ArtistAvatar.PNG" : strCoverUrlMedium);
            }
            catch (Exception ex)
            {
                // Catches failures from the views, the search and the insert alike. The screen
                // stays open with whatever was filled in before the exception.
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Builds a fresh chooser: it inflates PlayListsPopUp, wires the add and save controls,
        /// attaches a new PlayListsSource (which reloads lstPlayLists) and stores the dialog in
        /// dialogChoosePlayList. Callers show it afterwards.
        /// </summary>
        public void InitPlaylistsDialog()
        {
            try
            {
                LayoutInflater layoutInflater = (LayoutInflater)this.GetSystemService(Context.LayoutInflaterService);
                var view = layoutInflater.Inflate(Resource.Layout.PlayListsPopUp, null);

                //Get the ListView
                ListView lstPlaylists = (ListView)view.FindViewById(Resource.Id.ListViewPlayLists);
                ImageButton btnAddNewPlaylist = view.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
                Button btnSaveNewPlaylist = view.FindViewById<Button>(Resource.Id.btnSaveNewPlaylist);
                EditText txtNewPlaylist = view.FindViewById<EditText>(Resource.Id.txtNewPlaylist);

                // Add swaps itself for the name box and save button. Invisible keeps the layout
                // space of the views it hides.
                btnAddNewPlaylist.Click += delegate
                {
                    btnSaveNewPlaylist.Visibility = ViewStates.Visible;
                    txtNewPlaylist.Visibility = ViewStates.Visible;
                    btnAddNewPlaylist.Visibility = ViewStates.Invisible;
                };

                btnSaveNewPlaylist.Click += delegate
                {
                    // A whitespace-only name trims to "" and is ignored, so the input stays
                    // visible.
                    string strPlaylistName = txtNewPlaylist.Text.Trim();
                    if (strPlaylistName != "")
                    {
                        clsStaticFunctions.db._PlayListDB.InsertPlayList(strPlaylistName);
                        btnSaveNewPlaylist.Visibility = ViewStates.Invisible;
                        txtNewPlaylist.Visibility = ViewStates.Invisible;
                        btnAddNewPlaylist.Visibility = ViewStates.Visible;

                        //restart the playlists popup dialog
                        dialogChoosePlayList.Dismiss();
                        InitPlaylistsDialog();
                        dialogChoosePlayList.Show();
                    }

                };
                //Create an adapter to describe how the items are displayed
                lstPlaylists.Adapter = new PlayListsSource(this);
                //Attach an event to the listview
                lstPlaylists.ItemClick += lstPlayLists_ItemClick;

                dialogChoosePlayList = new Dialog(this, Resource.Style.DialogPlaylistsTheme);

                dialogChoosePlayList.SetContentView(view);

                dialogChoosePlayList.SetCanceledOnTouchOutside(true);

                // Sets the window height to wrap its content.
                dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "InitPlaylistsDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        //Here is the class to display the list of playlists
        public class PlayListsSource : BaseAdapter<PlayLists>
        {
            /// <summary>
            /// The owning activity, whose lstPlayLists backs this adapter.
            /// </summary>
            GracenoteResult main;

            public PlayListsSource(GracenoteResult main)
            {
                try
                {
                    this.main = main;
                    // Writes the list into the activity, not the adapter, so
                    // lstPlayLists_ItemClick reads the same list by position. The list comes from
                    // SelectPlayListsEscapeID with clsStaticFunctions.iPlayListID.
                    main.lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsEscapeID(clsStaticFunctions.iPlayListID);
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource -- GracenoteResult", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count
            {
                get { return main.lstPlayLists.Count; }
            }

            public override PlayLists this[int position]
            {
                get { return main.lstPlayLists[position]; }
            }

            public override long GetItemId(int position)
            {
                // The row position serves as the item id.
                return position;
            }

            //You must override the GetView() method, which is responsible for creating the View that
            //represents this item in the list
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    // Rows are recycled, so every field of a reused view must be reassigned below.
                    View view = convertView; // re-use an existing view, if one is available
                    if (view == null) // otherwise create a new one
                        view = LayoutInflater.From(main).Inflate(Resource.Layout.PlayListsPopUpItem, null, false);

                    PlayLists objPlayList = main.lstPlayLists[position];

                    //Find references to each subview in the list item's view
                    TextView text = view.FindViewById<TextView>(Resource.Id.TxtPlayListItemName);


                    //Assign the list item's data
                    text.Text = objPlayList.UserPlaylist_Name;

                    return view;
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("PlayListsSource -- GracenoteResult", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

        }

        //When the user presses on a playlist
        private void lstPlayLists_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // e.Position matches lstPlayLists because the adapter draws its rows from that
                // same list.
                int iPalyListID = lstPlayLists[e.Position].UserPlaylistLocalID;
                long iUserPlayistID = lstPlayLists[e.Position].UserPlaylistExternalID;

                dialogChoosePlayList.Dismiss();

                //Insert the song to the selected Playlist
                clsStaticFunctions.db._PlayListDB.InsertPlayListItem(iPalyListID, iUserPlayistID, lblSongName.Text, "", strTrackUrl, lblAlbumName.Text, lblArtistName.Text, true,
                                                                    strCoverUrlMedium == "http://" ? "http://cdn.example/images/PlaylistIcon/ArtistAvatar.PNG" : strCoverUrlMedium);

                // Reads the playlist name again from lstPlayLists at the same position.
                clsStaticFunctions.DisplayAlertDialog(this, "Added to playlist: "+lstPlayLists[e.Position].UserPlaylist_Name);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "lstPlayLists_ItemClick", ex.Message + "---" + ex.InnerException);
            }

        }

        private void btnShare_Click(object sender, EventArgs e)
        {
            try
            {
                // Shares strTrackUrl, which is empty if OnCreate found no search result.
                CreateShareSongIntent(strTrackUrl);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "btnShare_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        //Send Song's Path
        private void CreateShareSongIntent(string path)
        {
            try
            {
                // Sends a plain-text ACTION_SEND with the song name as subject and the URL as
                // body, through a chooser titled "Share via". ClearWhenTaskReset removes the
                // started activity when its task is reset.
                Intent msg = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                msg.SetType("text/plain");
                msg.AddFlags(ActivityFlags.ClearWhenTaskReset);
                msg.PutExtra(Intent.ExtraSubject, lblSongName.Text);
                msg.PutExtra(Intent.ExtraText, path);
                this.StartActivity(Intent.CreateChooser(msg, "Share via"));
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "CreateShareFileIntent", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnPlayNow_Click(object sender, EventArgs e)
        {
            try
            {
                //Play the Current Song in the Results
                Intent playerIntent = new Intent(this, typeof(Player));
                // Player receives Type "GracenoteResult" plus the shown labels, the medium cover
                // URL and the track URL.
                playerIntent.PutExtra("Type", "GracenoteResult");
                playerIntent.PutExtra("album", lblAlbumName.Text);
                playerIntent.PutExtra("song", lblSongName.Text);
                playerIntent.PutExtra("artist", lblArtistName.Text);
                playerIntent.PutExtra("CoverUrl", strCoverUrlMedium);
                playerIntent.PutExtra("trackurl", strTrackUrl);
                StartActivity(playerIntent);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "btnPlayNow_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnSaveToPlaylist_Click(object sender, EventArgs e)
        {
            try
            {
                // While finishing, the existing dialog is shown as it is. Otherwise it is rebuilt
                // first, so the list reloads any playlists that changed since it was last built.
                if (IsFinishing)
                {
                    dialogChoosePlayList.Show();
                }
                else
                {
                    InitPlaylistsDialog();
                    dialogChoosePlayList.Show();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "btnSaveToPlaylist_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnShowMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // Invisible keeps the hidden panel's space, so the song data and the menu swap in
                // place.
                linearSongData.Visibility = ViewStates.Invisible;
                linearMenu.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "btnShowMenu_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void btnHideMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // Reverses btnShowMenu_Click.
                linearSongData.Visibility = ViewStates.Visible;
                linearMenu.Visibility = ViewStates.Invisible;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "btnHideMenu_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // base.OnBackPressed runs first, then FinishActivity calls Finish.
                base.OnBackPressed();
                FinishActivity();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "OnBackPressed", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Private parameterless wrapper around Finish, used by the action-bar button and
        /// OnBackPressed. It is a separate overload from Activity.FinishActivity(int).
        /// </summary>
        private void FinishActivity()
        {
            try
            {
                Finish();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("GracenoteResult", "FinishActivity", ex.Message + "---" + ex.InnerException);
            }
        }





    }
}
