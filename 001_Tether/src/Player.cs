using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Graphics;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using System.IO;
using Android.Webkit;
using System.Threading;
using System.Threading.Tasks;
using Com.Google.Android.Youtube.Player;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Assist;
using me.lanrovia.tether.DB.Tables;
using Tether;


namespace me.lanrovia.tether
{
    /// <summary>
    /// Declaring Orientation and ScreenSize as handled configuration changes keeps Android from
    /// recreating the activity on rotation. OnConfigurationChanged receives the change instead and
    /// switches between the landscape full-screen layout and the portrait carousel layout, so
    /// lstSongs, the players and the playback position all survive a rotation.
    /// </summary>
    [Activity(Label = "Player", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class Player : YouTubeBaseActivity, IYouTubePlayerOnInitializedListener
    {
        /// <summary>
        /// Request code handed to the YouTube recovery dialog; OnActivityResult compares against it
        /// to retry player initialization after the user has dealt with the error.
        /// </summary>
        private static int RECOVERY_DIALOG_REQUEST = 1;
        /// <summary>
        /// Source selector read from the Type extra. OnCreate, FillItems, PlayNext and OnPause
        /// compare it with fixed strings such as Media, Charts, MusicWall or SearchYoutubePlaylist;
        /// a value matching none of them leaves lstSongs empty and the header at its layout
        /// defaults.
        /// </summary>
        string strMainType = "";

        /// <summary>
        /// Channel id from the Media extras, used to load the channel header logo and the channel's
        /// song list; 0 when the extra is absent.
        /// </summary>
        int iChannelID = 0;

        /// <summary>
        /// Chart id, table name and display name come from the Charts extras; the first two are
        /// sent with the chart song request and the display name becomes the header text.
        /// </summary>
        int iChartID = 0;
        string strTableName = "";
        string chartDisplayName = "";



        /// <summary>
        /// Position of the carousel item whose center lies nearest the middle of the visible strip,
        /// written by ScrollEvent while the carousel scrolls; it stays -1 until the first scroll
        /// event selects an item.
        /// </summary>
        public int iItemSelectedIndex = -1;

        public HorizontalScrollView scrollView;
        public RelativeLayout flSongs;

        public List<Song> lstSongs;
        int ScreenWidth;
        int ScreenHeight;
        /// <summary>
        /// Base size in pixels of the focused carousel circle: half the screen width in portrait or
        /// half the screen height in landscape, fixed at creation. Every carousel size, margin and
        /// scroll offset is derived from it, e.g. 540 on a 1080-pixel-wide portrait screen.
        /// </summary>
        public int vwSondCircleWidth;

        UniversalImageLoader.Core.ImageLoader imageLoader;
        DisplayImageOptions optionsLogo, options;

        TextView lblNowPlaying, lblSongName, lblArtistName, lblAlbumName;

        RelativeLayout.LayoutParams vidLandscapeParams, vidPortraitParams;
        /// <summary>
        /// Position in lstSongs of the item being played. It starts at the field default 0 or at
        /// the CurrentIndex extra, and changes through PlayNext, the previous button, carousel taps
        /// and the remapping in FillMusicWall.
        /// </summary>
        int iCurrentPlayingIndex;

        /// <summary>
        /// Player for local audio files and streamed URLs. PlaySong resets it before each new
        /// source, and the prepared listener starts it once buffering completes.
        /// </summary>
        MediaPlayer mpSound;

        ImageView imgTether;
        LinearLayout YoutubeFragmentContainer;
        VideoView vidLocal;
        /// <summary>
        /// Which player is active: the YouTube player, the local VideoView, or mpSound when both
        /// flags are false. PlaySong clears both and then sets at most one, and every pause,
        /// resume, seek and polling branch tests them in this same order.
        /// </summary>
        bool bCurrentIsYoutube;
        bool bCurrentIsLocalVideo;

        /// <summary>
        /// Set by the loop and shuffle buttons. PlayNext checks shuffle first, so shuffle decides
        /// the next item when both are on.
        /// </summary>
        bool bAllowLoop, bAllowShuffel;
        /// <summary>
        /// Set at the end of OnCreate so that the first OnWindowFocusChanged starts the seek-bar
        /// polling thread once; later focus changes see it cleared.
        /// </summary>
        bool bLoad;
        /// <summary>
        /// Loop condition of the polling thread; FinishActivity and OnDestroy clear it to let
        /// VideoCurrentTime return.
        /// </summary>
        bool bActivityRunning = true;
        /// <summary>
        /// Set by OnRestart when the user returns from a nested playlist screen; the next window
        /// focus change calls PlayNext and clears it.
        /// </summary>
        bool bOnRestart;

        ImageButton btnPlay, btnPause, btnNext, btnPrevious, btnShuffel, btnLoop;

        IYouTubePlayer YouTubePlayer;
        IYouTubePlayerProvider youtube_fragment;

        Thread VideoCurrentTimeThread;
        ThreadStart ThreadDelegate;

        SeekBar PlayerSeekBar;
        /// <summary>
        /// True while the user drags the seek bar, so the polling thread stops overwriting Progress
        /// until the drag ends and the new position has been applied.
        /// </summary>
        bool bChangeSeekbarProgress;
        RelativeLayout PlayerController;

        public Dialog dialogChoosePlayList;
        List<PlayLists> lstPlayLists;
        /// <summary>
        /// Playlist id from the MusicWall extra. It selects the rows FillMusicWall loads and is
        /// left out of the add-to-playlist dialog; it stays 0 for every other source.
        /// </summary>
        long lPlayListID = 0;

        /// <summary>
        /// True when the opened playlist is named HISTORY, which stops PlaySong from writing
        /// history entries for items replayed from the history list itself.
        /// </summary>
        bool bIsHistory = false;
        /// <summary>
        /// Set by FinishActivity before mpSound is released, so that a prepare callback arriving
        /// afterwards releases and nulls the player instead of starting playback.
        /// </summary>
        bool bIsFinish = false;

        /// <summary>
        /// Items of a YouTube playlist fetched in OnCreate for the SearchYoutubePlaylist source;
        /// FillYoutubePlaylist turns them into songs.
        /// </summary>
        List<MetadataIntegrity.YoutubeTrack> lstYoutubePlaylistItems;
         
        ImageButton btnShare;

        YouTubePlayerFragment youTubePlayerFragment;
        /// <summary>
        /// Set when PlaySong opens a nested Player for a playlist search result, so OnRestart knows
        /// the user has come back from that child screen.
        /// </summary>
        bool bItemIsYoutubePlaylist = false;

        /// <summary>
        /// Playback position in milliseconds saved by OnPause for YouTube and local video; it is
        /// used later to reload the video or seek back to the same point.
        /// </summary>
        int iCurrentPosition = 0;

        #region V.1.2

        ImageView imgYoutubeLogo;
        /// <summary>
        /// Real display size including system bars, used to size the centered landscape video and
        /// artwork.
        /// </summary>
        public int FullWidth;
        public int FullHeight;

        #endregion

        #region V.1.3

        /// <summary>
        /// Spinner shown by the refresh button; it cannot be cancelled and is dismissed by the
        /// refresh task.
        /// </summary>
        ProgressDialog progressDialog;

        #endregion

        /// <summary>
        /// The order of steps here matters: the action bar header is set up from the extras before
        /// SetContentView, mpSound exists before any item can play, and lstSongs is filled and
        /// drawn only after vwSondCircleWidth is known, because DrawItems and the round image
        /// options both depend on it. Any exception is reported and logged, leaving the screen
        /// partly built.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.PlayerActionbar);
                ActionBar.SetDisplayShowCustomEnabled(true);

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnBack);
                btnBack.Click += delegate 
                {
                    FinishActivity();
                };


                ImageButton btnAddToPlaylist = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnAddToPlaylist);
                btnAddToPlaylist.Click += btnAddToPlaylist_Click;

                ImageButton btnRefresh = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnRefrsh);
                btnRefresh.Click += BtnRefresh_Click;
                    
                

                btnShare = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnShare);
                btnShare.Click += btnShare_Click;

                // The Type extra chooses both the header style below and the source that FillItems
                // later reads.
                strMainType = Intent.GetStringExtra("Type");
                ImageView imgHeaderTitle = ActionBar.CustomView.FindViewById<ImageView>(Resource.Id.imgHeaderTitle);
                TextView lblHeaderTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.lblHeaderTitle);

                Android.Graphics.Drawables.Drawable drawable = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(Resources, Resource.Mipmap.icon_logo, null);

                // Title padding on each side is twice the logo's intrinsic width plus 55 dp; e.g.
                // a 48-pixel logo where 55 dp is 165 pixels gives 261 pixels of padding on each
                // side.
                int iPadding = drawable.IntrinsicWidth * 2;
                iPadding += clsStaticFunctions.dpToPx(55);
                lblHeaderTitle.SetPadding(iPadding, 0, iPadding, 0);



                #region Image Loader

                imageLoader = ImageLoader.Instance;
                // Options for logo-style images: a corner radius of 0 means the bitmap is shown
                // square.
                optionsLogo = new DisplayImageOptions.Builder()
                    .Displayer(new RoundedBitmapDisplayer(0))
                    .ImageScaleType(ImageScaleType.Exactly).Build();

                #endregion

                if (strMainType == "Media")
                {
                    iChannelID = Intent.GetIntExtra("ChannelID", 0);

                    #region Header

                    // The channel logo is read from a cached file under the personal folder's
                    // ProfileImages directory, named by RemoveBetween applied to the stored Logo
                    // value; a file that cannot be decoded gives a null bitmap and an empty header
                    // image.
                    tblMediaChannels channel = clsStaticFunctions.db._MediaDB.GetChannelByExternalID(iChannelID);


                    string LogoFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "ProfileImages");

                    string FileName = clsStaticFunctions.RemoveBetween(channel.Logo);


                    string filePath = System.IO.Path.Combine(LogoFolder, FileName);

                    Bitmap bmp = Android.Graphics.BitmapFactory.DecodeFile(filePath);
                    imgHeaderTitle.SetImageBitmap(bmp);
                    imgHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Visibility = ViewStates.Invisible;
                    // Only the Media branch makes the refresh button visible.
                    btnRefresh.Visibility = ViewStates.Visible;

                    #endregion
                }
                else if (strMainType == "Charts") 
                {
                    iChartID = Intent.GetIntExtra("ChartID", 0);
                    strTableName = Intent.GetStringExtra("TableName");
                    chartDisplayName = Intent.GetStringExtra("DisplayName");
                    lblHeaderTitle.Text = chartDisplayName;
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    // A label needs to be selected for marquee scrolling of long text, and the
                    // same selected-plus-focus pair is repeated for every text header below.
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "ArchiveSubDetails")
                {
                    // For sources opened from a tapped row, CurrentIndex chooses the song PlaySong
                    // starts with; sources that skip this keep the field default of 0.
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = "Archive";
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "SearchYoutube")
                {
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = clsStaticFunctions.strSearch;
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "SearchOnRadio") 
                {
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = clsStaticFunctions.strSearch;
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "GracenoteResult")
                {
                    imgHeaderTitle.SetImageResource(Resource.Mipmap.icongracenote);
                    imgHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Visibility = ViewStates.Invisible;
                }
                else if (strMainType == "MusicWall")
                {
                    // MusicWall opens a saved playlist. Its id drives FillMusicWall and the
                    // add-to-playlist exclusion, and CurrentIndex here is a database row index
                    // that FillMusicWall remaps to a position in lstSongs.
                    lPlayListID = Intent.GetLongExtra("PlaylistId", 0);
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = Intent.GetStringExtra("PlaylistName");
                    if (Intent.GetStringExtra("PlaylistName") == "HISTORY")
                    {
                        bIsHistory = true;
                    }
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "MyLibrary")
                {
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = "My Library";
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "FolderContent")
                {
                    iCurrentPlayingIndex = Intent.GetIntExtra("CurrentIndex", 0);
                    lblHeaderTitle.Text = "My Library";
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }
                else if (strMainType == "SearchYoutubePlaylist") 
                {
                    // The playlist items are fetched here, before the layout is set, and kept in
                    // lstYoutubePlaylistItems until FillYoutubePlaylist reads them.
                    string strID = Intent.GetStringExtra("PlaylistID");
                    MetadataIntegrity.Youtube youtube = new MetadataIntegrity.Youtube();
                    lstYoutubePlaylistItems = youtube.getplaylistitems(strID);

                    lblHeaderTitle.Text = Intent.GetStringExtra("PlaylistName");
                    imgHeaderTitle.Visibility = ViewStates.Invisible;
                    lblHeaderTitle.Visibility = ViewStates.Visible;
                    lblHeaderTitle.Selected = true;
                    lblHeaderTitle.RequestFocus();
                }


                SetContentView(Resource.Layout.Player);

                // The playlist dialog is built up front so the add-to-playlist button only has to
                // show it.
                InitPlaylistsDialog();

                // mpSound has to exist before PlaySong runs, since PlaySong resets it
                // unconditionally.
                InitMediaPlayer();

                youTubePlayerFragment = FragmentManager.FindFragmentById<YouTubePlayerFragment>(Resource.Id.youtube_fragment);
                // The result arrives through OnInitializationSuccess or OnInitializationFailure.
                // The success callback stores the player and calls PlaySong, which is what starts
                // the first song for every source, local audio and video included.
                youTubePlayerFragment.Initialize(GetString(Resource.String.YoutubeAPI), this);

                // The same fragment looked up again through its provider interface; the retry
                // paths in VideoCurrentTime, OnPause and OnActivityResult call Initialize on this
                // reference.
                youtube_fragment = FragmentManager.FindFragmentById<YouTubePlayerFragment>(Resource.Id.youtube_fragment);

                Android.Util.DisplayMetrics displayMetrics = Resources.DisplayMetrics;
                ScreenWidth = displayMetrics.WidthPixels;
                ScreenHeight = displayMetrics.HeightPixels;

                // The circle size is half of whichever screen side applies to the current
                // orientation, e.g. a 1080x1920 portrait screen gives 540; a later rotation does
                // not recompute it.
                if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    vwSondCircleWidth = ScreenHeight / 2;
                }
                else if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
                {
                    vwSondCircleWidth = ScreenWidth / 2;
                }


                // A corner radius of half the circle size, applied to a bitmap scaled exactly to
                // the square view, draws the artwork as a circle.
                options = new DisplayImageOptions.Builder()
             .Displayer(new RoundedBitmapDisplayer(vwSondCircleWidth / 2))
             .ImageScaleType(ImageScaleType.Exactly).Build();


                #region Song Details

                lblNowPlaying = FindViewById<TextView>(Resource.Id.lblNowPlaying);
                lblSongName = FindViewById<TextView>(Resource.Id.player_SongName);
                lblArtistName = FindViewById<TextView>(Resource.Id.player_iTunesArtistName);
                lblAlbumName = FindViewById<TextView>(Resource.Id.player_iTunesAlbumName);


                #endregion

                imgTether = FindViewById<ImageView>(Resource.Id.imgTether);

                vidLocal = FindViewById<VideoView>(Resource.Id.player_vidLocal);
                // Local video end advances like the other players' completion events, and Prepared
                // sets the seek bar range to the video's duration in milliseconds.
                vidLocal.Completion += delegate { PlayNext(); };
                vidLocal.Prepared += delegate { PlayerSeekBar.Max = vidLocal.Duration; };


                YoutubeFragmentContainer = FindViewById<LinearLayout>(Resource.Id.youtubefragmentContainer);

                //V.1.2
                imgYoutubeLogo = FindViewById<ImageView>(Resource.Id.imgYoutubeLogo);

                PlayerControllerInit();
                #region Item Selected
                // All three detail labels are selected so each can marquee its own long text.
                lblSongName.Selected = true;
                lblSongName.RequestFocus();

                lblArtistName.Selected = true;
                lblArtistName.RequestFocus();

                lblAlbumName.Selected = true;
                lblAlbumName.RequestFocus();

                #endregion


                scrollView = FindViewById<HorizontalScrollView>(Resource.Id.scrollView);
                // ScrollEvent runs on every scroll of the carousel, resizing items by their
                // distance from the center and picking the centered one.
                scrollView.ViewTreeObserver.AddOnScrollChangedListener(new ScrollEvent(this));

                // The carousel strip is one screen wide and one circle tall, placed directly above
                // the now-playing label with a 10-pixel gap.
                RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(ScreenWidth, vwSondCircleWidth);
                lp.AddRule(LayoutRules.Above, lblNowPlaying.Id);             
                lp.BottomMargin = 10;
                scrollView.LayoutParameters = lp;
                flSongs = FindViewById<RelativeLayout>(Resource.Id.flSongs);

                lstSongs = new List<Song>();

                // FillItems builds lstSongs from the chosen source; DrawItems then adds each
                // item's image to flSongs in list order and chains them left to right.
                FillItems();
                DrawItems();


                #region Full Screen V.1.2

                Android.Views.Display dpy = this.WindowManager.DefaultDisplay;
                Android.Graphics.Point realSize = new Android.Graphics.Point();
                // GetRealSize includes system decoration, so FullWidth and FullHeight can be
                // larger than ScreenWidth and ScreenHeight from DisplayMetrics.
                dpy.GetRealSize(realSize);
                FullWidth = realSize.X;
                FullHeight = realSize.Y;

                // Portrait placement shared by the local video and the artwork image: wrapped
                // size, centered horizontally between the YouTube logo and the carousel.
                vidPortraitParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                vidPortraitParams.AddRule(LayoutRules.Above, scrollView.Id);             
                vidPortraitParams.AddRule(LayoutRules.Below, imgYoutubeLogo.Id);
                vidPortraitParams.AddRule(LayoutRules.CenterHorizontal);
                

                // Starting in landscape hides the action bar and status bar, stretches artwork and
                // video to the full real display, hides the carousel and labels, and keeps only
                // the playback controller in front.
                if (this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    ActionBar.Hide();

                    this.Window.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);

                    vidLandscapeParams = new RelativeLayout.LayoutParams(FullWidth, FullHeight);
                    vidLandscapeParams.AddRule(LayoutRules.CenterInParent);

                    imgTether.LayoutParameters = vidLandscapeParams;
                    vidLocal.LayoutParameters = vidLandscapeParams;

                    imgTether.BringToFront();
                    vidLocal.BringToFront();



                    scrollView.Visibility = lblSongName.Visibility = lblArtistName.Visibility = lblNowPlaying.Visibility = ViewStates.Invisible;

                    PlayerController.Visibility = ViewStates.Visible;

                    PlayerController.BringToFront();
                }
                else if (this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
                {
                    // In portrait the landscape params are built with the two sizes swapped, so
                    // the real portrait width and height become the landscape height and width.
                    vidLandscapeParams = new RelativeLayout.LayoutParams(FullHeight, FullWidth);
                    vidLandscapeParams.AddRule(LayoutRules.CenterInParent);

                    scrollView.Visibility = lblSongName.Visibility = lblArtistName.Visibility = lblNowPlaying.Visibility = ViewStates.Visible;

                    imgTether.LayoutParameters = vidPortraitParams;
                    vidLocal.LayoutParameters = vidPortraitParams;
                }

                #endregion


                #region Seeek bar

                #region Progress
                // Dragging the seek bar pauses the active player and suspends polling; releasing
                // it seeks to Progress and resumes playback.
                PlayerSeekBar = FindViewById<SeekBar>(Resource.Id.playerSeekBar);

                PlayerSeekBar.StartTrackingTouch += PlayerSeekBar_StartTrackingTouch;
                PlayerSeekBar.StopTrackingTouch += PlayerSeekBar_StopTrackingTouch;

                #endregion

                #endregion
                // Arms the one-time start of the polling thread in OnWindowFocusChanged.
                bLoad = true;

                // Tapping the now-playing label reloads the current YouTube video at the last
                // saved position.
                lblNowPlaying.Click += LblNowPlaying_Click;

                progressDialog = new ProgressDialog(this);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

                progressDialog.SetMessage("Refreshing. Please wait...");

                progressDialog.SetCancelable(false);
            }
            catch(Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Refresh finishes this activity and starts it again with the same intent, so every extra,
        /// fetch and fill step in OnCreate runs again from scratch. The spinner is shown first and
        /// dismissed by the task after the restart has been requested.
        /// </summary>
        void BtnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                progressDialog.Show();

                Task tskdl = new Task(() =>
                   {
                       Finish();
                       StartActivity(Intent);

                       progressDialog.Dismiss();
                   });
                tskdl.Start();                
            }
           catch (Exception ex)
           {
               Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
               DataLogic.InsertError("Player", "BtnRefresh_Click", ex.Message + "---" + ex.InnerException);
           }
        }

        /// <summary>
        /// Only acts for YouTube items. The video id comes from the stored watch link: everything
        /// from the first '&amp;' on is dropped and the text after '=' is taken, so a link ending
        /// in ?v=ID&amp;list=X yields ID. The video is reloaded at iCurrentPosition, the offset
        /// saved by the last OnPause.
        /// </summary>
        void LblNowPlaying_Click(object sender, EventArgs e)
        {
            if (!bCurrentIsYoutube) return;
            string strWatchLink = lstSongs[iCurrentPlayingIndex].youtubeLink.Split('&')[0];
            string strID = strWatchLink.Split('=')[1];

            YouTubePlayer.LoadVideo(strID, iCurrentPosition);
        }

        /// <summary>
        /// Shares whatever item is current, whether or not the share button is shown for it.
        /// </summary>
        void btnShare_Click(object sender, EventArgs e)
        {
            CreateShareSongIntent(lstSongs[iCurrentPlayingIndex]);
        }

        #region Playlist

        /// <summary>
        /// Picks one link to share, preferring the YouTube link, then the SoundCloud URL, then the
        /// BeatPort preview; an item with none of these shares an empty text. The subject is the
        /// song name.
        /// </summary>
        private void CreateShareSongIntent(Song item)
        {
            try
            {
                Intent intentShareSong = new Intent(Android.Content.Intent.ActionSend);
                intentShareSong.SetType("text/plain");
                intentShareSong.AddFlags(Android.Content.ActivityFlags.ClearWhenTaskReset);
                string strLink = "";
                if (!string.IsNullOrEmpty(item.youtubeLink))
                {
                    strLink = item.youtubeLink;
                }
                else if (!string.IsNullOrEmpty(item.SoundCloudDownloadURL))
                {
                    strLink = item.SoundCloudDownloadURL;
                }
                else if (!string.IsNullOrEmpty(item.BeatPortPreviewURL))
                {
                    strLink = item.BeatPortPreviewURL;
                }

                intentShareSong.PutExtra(Android.Content.Intent.ExtraSubject, item.SongName);
                intentShareSong.PutExtra(Android.Content.Intent.ExtraText, strLink);
                // The chooser lets the user pick the app that receives the shared text.
                StartActivity(Intent.CreateChooser(intentShareSong, "Share via"));
            }

            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "CreateShareSongIntent", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// When the activity is finishing the dialog is rebuilt before it is shown; otherwise the
        /// dialog built in OnCreate, or rebuilt by the last save, is reused.
        /// </summary>
        void btnAddToPlaylist_Click(object sender, EventArgs e)
        {
            if (!IsFinishing)
            {
                dialogChoosePlayList.Show();
            }
            else
            {
                InitPlaylistsDialog();
                dialogChoosePlayList.Show();
            }
        }


        /// <summary>
        /// Builds a new dialog listing every playlist except lPlayListID, so a MusicWall screen
        /// never offers the playlist being viewed. PlayListsSource runs the same query itself while
        /// vwOnClick indexes this lstPlayLists by row position, so both queries must return the
        /// same rows in the same order.
        /// </summary>
        public void InitPlaylistsDialog()
        {
            try
            {
                lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsEscapeID(lPlayListID);
 

                LayoutInflater inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);

                View view = inflater.Inflate(Resource.Layout.MyLibraryIntentDialog, null);
                ListView lstPlayListsView = (ListView)view.FindViewById(Resource.Id.lstPlayListitems);

                ImageButton btnAddNewPlaylist = view.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
                Button btnSaveNewPlaylist = view.FindViewById<Button>(Resource.Id.btnSaveNewPlaylist);
                EditText txtNewPlaylist = view.FindViewById<EditText>(Resource.Id.txtNewPlaylist);

                // The add button swaps itself for the name box and save button.
                btnAddNewPlaylist.Click += delegate
                {
                    btnSaveNewPlaylist.Visibility = ViewStates.Visible;
                    txtNewPlaylist.Visibility = ViewStates.Visible;
                    btnAddNewPlaylist.Visibility = ViewStates.Invisible;
                };
                // Blank or whitespace-only names are ignored. After the insert the method calls
                // itself to build a new dialog, which replaces dialogChoosePlayList, so the old
                // dialog is dismissed first and the new one, now listing the added playlist, is
                // shown in its place.
                btnSaveNewPlaylist.Click += delegate 
                {
                    string strPName = txtNewPlaylist.Text.Trim();

                    if (strPName == "") return;

                    clsStaticFunctions.db._PlayListDB.InsertPlayList(strPName);

                    btnSaveNewPlaylist.Visibility = ViewStates.Invisible;
                    txtNewPlaylist.Visibility = ViewStates.Invisible;
                    btnAddNewPlaylist.Visibility = ViewStates.Visible;

                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsEscapeID(lPlayListID);

                    dialogChoosePlayList.Dismiss();
                    InitPlaylistsDialog();
                    dialogChoosePlayList.Show();

                };

                lstPlayListsView.Adapter = new PlayListsSource(this);
                dialogChoosePlayList = new Dialog(this, Resource.Style.Dialog);
                dialogChoosePlayList.SetContentView(view);
                dialogChoosePlayList.SetCanceledOnTouchOutside(true);

                // The dialog window wraps its content height instead of filling the screen.
                dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("ItemsSource", "ShowPlaylistsDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// On the first focus after creation this starts the polling thread, but only when lstSongs
        /// has at least one song; bLoad is cleared either way, so no later focus change starts a
        /// second thread. bOnRestart handles the return from a nested playlist screen by moving to
        /// the next item.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            try
            {

                if (bLoad)
                {
                    if (lstSongs.Count != 0)
                    {
                        ThreadDelegate = new ThreadStart(VideoCurrentTime); ;

                        VideoCurrentTimeThread = new Thread(ThreadDelegate);

                        VideoCurrentTimeThread.Start();
                    }

                    bLoad = false;
                }

                if (bOnRestart)
                {

                    PlayNext();
                    bOnRestart = false;
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnWindowFocusChanged", ex.Message + "---" + ex.InnerException);
            }
        }


        /// <summary>
        /// Finds the controller views and hooks the six buttons. It must run before anything that
        /// toggles btnPlay or btnPause, which is why OnCreate calls it before filling and playing.
        /// </summary>
        private void PlayerControllerInit()
        {
            try
            {
                PlayerController = FindViewById<RelativeLayout>(Resource.Id.playerController);

                btnPlay = FindViewById<ImageButton>(Resource.Id.btnPlay);
                btnPause = FindViewById<ImageButton>(Resource.Id.btnPause);
                btnNext = FindViewById<ImageButton>(Resource.Id.btnNext);
                btnPrevious = FindViewById<ImageButton>(Resource.Id.btnPrevious);
                btnShuffel = FindViewById<ImageButton>(Resource.Id.btnShuffel);
                btnLoop = FindViewById<ImageButton>(Resource.Id.btnLoop);




                btnPlay.Click += btnPlay_Click;
                btnPause.Click += btnPause_Click;
                btnNext.Click += btnNext_Click;
                btnPrevious.Click += btnPrevious_Click;
                btnLoop.Click += btnLoop_Click;
                btnShuffel.Click += btnShuffel_Click;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "ControllerInit", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Seek bar units are milliseconds for all three players, because each prepare or load
        /// callback sets Max from a millisecond duration. The chosen position is applied to
        /// whichever player is active, playback resumes, the pause button is shown, and polling
        /// starts again once bChangeSeekbarProgress is cleared.
        /// </summary>
        private void PlayerSeekBar_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            try
            {
                if (bCurrentIsYoutube)
                {
                    YouTubePlayer.SeekToMillis(PlayerSeekBar.Progress);
                    YouTubePlayer.Play();
                }
                else if (bCurrentIsLocalVideo)
                {
                    vidLocal.SeekTo(PlayerSeekBar.Progress);
                    vidLocal.Start();
                }
                else
                {
                    mpSound.SeekTo(PlayerSeekBar.Progress);
                    mpSound.Start();
                }


                btnPause.Visibility = ViewStates.Visible;
                btnPlay.Visibility = ViewStates.Invisible;

                bChangeSeekbarProgress = false;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "PlayerSeekBar_StopTrackingTouch", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// The drag flag is set before pausing, so the polling thread stops writing Progress before
        /// the active player is paused.
        /// </summary>
        private void PlayerSeekBar_StartTrackingTouch(object sender, SeekBar.StartTrackingTouchEventArgs e)
        {
            try
            {
                bChangeSeekbarProgress = true;
                if (bCurrentIsYoutube)
                {
                    YouTubePlayer.Pause();
                }
                else if (bCurrentIsLocalVideo)
                {
                    vidLocal.Pause();
                }
                else
                {
                    mpSound.Pause();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "PlayerSeekBar_StartTrackingTouch", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Body of the polling thread started by OnWindowFocusChanged. While bActivityRunning is
        /// true and no drag is in progress, it copies the active player's position in milliseconds
        /// into the seek bar.
        /// </summary>
        private void VideoCurrentTime()
        {
            try
            {
                while (bActivityRunning)
                {
                    if (!bChangeSeekbarProgress)
                    {
                        if (bCurrentIsYoutube)
                        {
                            try
                            {
                                PlayerSeekBar.Progress = YouTubePlayer.CurrentTimeMillis;
                            }
                            catch (Java.Lang.IllegalStateException)
                            {
                                youtube_fragment.Initialize(GetString(Resource.String.YoutubeAPI), this);
                                continue;
                            }
                        }
                        else if (bCurrentIsLocalVideo)
                        {
                            PlayerSeekBar.Progress = vidLocal.CurrentPosition;
                        }
                        else
                        {
                            try
                            {
                                PlayerSeekBar.Progress = mpSound.CurrentPosition;
                            }
                            catch (Java.Lang.IllegalStateException)
                            {
                                continue;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "VideoCurrentTime", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Formats milliseconds as zero-padded hours, minutes and seconds, e.g. 3725000 ms gives
        /// 01:02:05; it returns an empty string if formatting throws.
        /// </summary>
        private string MilliSecondsToTimeFormat(int milSeconds)
        {
            try
            {
                TimeSpan time = TimeSpan.FromMilliseconds(milSeconds);


                string str = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                time.Hours,
                                time.Minutes,
                                time.Seconds
                                );

                return str;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "MilliSecondsToTimeFormat", ex.Message + "---" + ex.InnerException);


                return "";
            }
        }

        void btnPlay_Click(object sender, EventArgs e)
        {
            ResumeSong();
        }

        void btnPause_Click(object sender, EventArgs e)
        {
            PauseSong();
        }

        /// <summary>
        /// Set by OnRestart for a YouTube item; the next ResumeSong reloads the video at
        /// iCurrentPosition instead of calling Play, then clears the flag.
        /// </summary>
        bool bActyivityRestart = false;
        /// <summary>
        /// Shows the pause button and resumes the active player. A local video is sought to the
        /// seek bar position before Start, mpSound simply continues, and the -1 branch starts the
        /// first song from scratch through PlaySong.
        /// </summary>
        private void ResumeSong()
        {
            try
            {
                btnPause.Visibility = ViewStates.Visible;
                btnPlay.Visibility = ViewStates.Invisible;

                if (iCurrentPlayingIndex == -1)
                {
                    iCurrentPlayingIndex = 0;
                    PlaySong();
                }
                else if (bCurrentIsYoutube)
                {
                    if (bActyivityRestart)
                    {
                        string strWatchLink = lstSongs[iCurrentPlayingIndex].youtubeLink.Split('&')[0];
                        string strID = strWatchLink.Split('=')[1];

                        YouTubePlayer.LoadVideo(strID, iCurrentPosition);

                        bActyivityRestart = false;
                    }
                    else
                    {
                        YouTubePlayer.Play();
                    }
                }
                else if (bCurrentIsLocalVideo)
                {
                    vidLocal.SeekTo(PlayerSeekBar.Progress);
                    vidLocal.Start();
                }
                else
                {
                    mpSound.Start();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "ResumeSong", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Shows the play button and pauses the active player, checking IsPlaying first so a player
        /// that is already paused is left alone. If mpSound throws IllegalStateException,
        /// InitMediaPlayer replaces it with a new idle player that has the prepared listener
        /// attached.
        /// </summary>
        private void PauseSong()
        {
            try
            {
                btnPause.Visibility = ViewStates.Invisible;
                btnPlay.Visibility = ViewStates.Visible;

                if (bCurrentIsYoutube)
                {
                    if (YouTubePlayer.IsPlaying)
                    {
                        YouTubePlayer.Pause();
                    }
                }
                else if (bCurrentIsLocalVideo)
                {
                    if (vidLocal.IsPlaying)
                    {
                        vidLocal.Pause();
                    }
                }
                else
                {
                    try
                    {
                        if (mpSound.IsPlaying)
                        {
                            mpSound.Pause();
                        }

                    }
                    catch (Java.Lang.IllegalStateException)
                    {
                        InitMediaPlayer();
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "PauseSong", ex.Message + "---" + ex.InnerException);
            }
        }

        void btnNext_Click(object sender, EventArgs e)
        {
            PlayNext();
        }

        /// <summary>
        /// Called by the next button and by the end-of-media callbacks of all three players.
        /// Shuffle picks a random index in [0, Count), which may repeat the current song; with an
        /// empty list Random.Next(0, 0) returns 0 and PlaySong finds no item. Loop leaves the index
        /// unchanged in both branches, so the current song plays again. Otherwise the index moves
        /// up by one and stops at the last item, e.g. Count 5 at index 4 plays nothing.
        /// </summary>
        private void PlayNext()
        {
            try
            {
                // A fetched YouTube playlist screen closes itself after its last item when neither
                // loop nor shuffle is on; the plain branch below then does nothing because the
                // index is already the last one.
                if (strMainType == "SearchYoutubePlaylist" && !bAllowLoop && !bAllowShuffel && (iCurrentPlayingIndex == lstSongs.Count - 1))
                {
                    FinishActivity();
                }

                if (bAllowShuffel)
                {
                    Random random = new Random();
                    iCurrentPlayingIndex = random.Next(0, lstSongs.Count);
                    PlaySong();
                }
                else if (bAllowLoop)
                {
                    if (iCurrentPlayingIndex == lstSongs.Count - 1)
                    {
                        PlaySong();
                    }
                    else
                    {
                        PlaySong();
                    }
                }
                else
                {
                    if (iCurrentPlayingIndex != lstSongs.Count - 1)
                    {
                        iCurrentPlayingIndex++;
                        PlaySong();
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "PlayNext", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Steps back one item and stops at index 0; loop and shuffle have no effect on this
        /// button.
        /// </summary>
        void btnPrevious_Click(object sender, EventArgs e)
        {
            try
            {
                if (iCurrentPlayingIndex > 0)
                {
                    iCurrentPlayingIndex--;
                    PlaySong();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "btnPrevious_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Only the flag and its icon change here, white for on and grey for off; the effect shows
        /// up at the next PlayNext.
        /// </summary>
        void btnLoop_Click(object sender, EventArgs e)
        {
            try
            {
                if (bAllowLoop)
                {
                    bAllowLoop = false;
                    btnLoop.SetImageResource(Resource.Mipmap.loop_grey);
                }
                else
                {
                    bAllowLoop = true;
                    btnLoop.SetImageResource(Resource.Mipmap.loop_white);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "btnLoop_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Same toggle pattern as loop: white icon for on, grey for off, applied at the next
        /// PlayNext.
        /// </summary>
        void btnShuffel_Click(object sender, EventArgs e)
        {
            try
            {
                if (bAllowShuffel)
                {
                    bAllowShuffel = false;
                    btnShuffel.SetImageResource(Resource.Mipmap.random_grey);
                }
                else
                {
                    bAllowShuffel = true;
                    btnShuffel.SetImageResource(Resource.Mipmap.random_white);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "btnShuffel_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Creates an idle MediaPlayer and attaches the prepared listener, which starts playback;
        /// the completion listener is attached later by that prepared listener.
        /// </summary>
        private void InitMediaPlayer()
        {
            mpSound = new MediaPlayer();
            mpSound.SetOnPreparedListener(new mpSoundOnPreparedListener(this));
        }

        #region Fill Items

        /// <summary>
        /// Dispatches to the fill method for strMainType. Each fill method appends Song objects to
        /// lstSongs, each with an ImageView whose artwork the image loader fetches, and drops rows
        /// that have nothing playable.
        /// </summary>
        private void FillItems()
        {
            try
            {
                if (strMainType == "Media")
                {
                    FillMediaList();
                }
                else if (strMainType == "Charts")
                {
                    FillChartsList();
                }
                else if (strMainType == "ArchiveSubDetails")
                {
                    FillArchiveSubDetailsList();
                }
                else if (strMainType == "SearchYoutube")
                {
                    FillSearchYoutubeList();
                }
                else if (strMainType == "SearchOnRadio")
                {
                    FillSearchOnRadioList();
                }
                else if (strMainType == "GracenoteResult")
                {
                    FillGracenoteResult();
                }
                else if (strMainType == "MusicWall")
                {
                    FillMusicWall();
                }
                else if (strMainType == "MyLibrary")
                {
                    FillMyLibrary();
                }
                else if (strMainType == "FolderContent")
                {
                    FillFolderContent();
                }
                else if (strMainType == "SearchYoutubePlaylist")
                {
                    FillYoutubePlaylist();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillItems", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Loads the channel's recently played list from the web API and waits for the body through
        /// Result. Non-OK statuses listed below show an alert and leave channelItemResult empty, so
        /// the loop adds nothing; any status not listed does the same without an alert.
        /// </summary>
        private void FillMediaList()
        {
            try
            {
                Song item;
                List<TetherWebAPI_GetChannelPlaylist_Result> channelItemResult = new List<TetherWebAPI_GetChannelPlaylist_Result>();
                HttpResponseMessage apiResponse = DataLogic.GetChannelPlaylist(iChannelID);

                switch (apiResponse.StatusCode)
                {
                    case HttpStatusCode.OK:
                        string strJSONResult = apiResponse.Content.ReadAsStringAsync().Result;
                        channelItemResult = JsonConvert.DeserializeObject<List<TetherWebAPI_GetChannelPlaylist_Result>>(strJSONResult);
                        break;
                    case HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;

                };


                // These are declared outside the loop, so a row with no usable artwork or title
                // keeps the value from the previous row.
                string strImage = "", strSongName = "";

                for (int i = 0; i < channelItemResult.Count; i++)
                {
                    item = new Song();

                    item.img = new ImageView(this);

                    // Artwork preference: the iTunes album image, then the YouTube image, then the
                    // SoundCloud artwork.
                    if (!string.IsNullOrEmpty(channelItemResult[i].iTunesAlbumImage))
                    {
                        strImage = channelItemResult[i].iTunesAlbumImage;
                    }
                    else if (!string.IsNullOrEmpty(channelItemResult[i].YouTubeImage))
                    {
                        strImage = channelItemResult[i].YouTubeImage;
                    }
                    else if (!string.IsNullOrEmpty(channelItemResult[i].SoundCloudArtWorkURL))
                    {
                        strImage = channelItemResult[i].SoundCloudArtWorkURL;
                    }

                    item.ImageUrl = strImage;

                    // The loader shows the spinner image when loading starts and replaces it with
                    // the round artwork when the download completes; the other callbacks do
                    // nothing.
                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {

                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                             {

                             }));

                    // This Tag is the source row index; DrawItems later overwrites it with the
                    // position in lstSongs, which is the value img_Click relies on.
                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(channelItemResult[i].iTunesSongName))
                    {
                        strSongName = channelItemResult[i].iTunesSongName;
                    }
                    else if (!string.IsNullOrEmpty(channelItemResult[i].YouTubeSongTitle))
                    {
                        strSongName = channelItemResult[i].YouTubeSongTitle;
                    }
                    else if (!string.IsNullOrEmpty(channelItemResult[i].SoundCloudTitle))
                    {
                        strSongName = channelItemResult[i].SoundCloudTitle;
                    }

                    item.SongName = strSongName;
                    item.ArtistName = channelItemResult[i].iTunesArtistName;
                    item.AlbumName = channelItemResult[i].iTunesAlbumName;
                    item.iTunesSongLink = channelItemResult[i].iTunesSongLink;
                    item.youtubeLink = channelItemResult[i].youtubeLink;
                    item.SoundCloudDownloadURL = channelItemResult[i].SoundCloudDownloadURL;

                    // The first row is labeled as last played; later rows show how long ago they
                    // played, built from from_minutes by getMinutesText.
                    if (i == 0)
                    {
                        item.NowPlayingText = "Last Played...";

                    }
                    else
                    {
                        item.NowPlayingText = getMinutesText(channelItemResult[i].from_minutes);
                    }
                    item.AllowShare = true;

                    // Only rows with a YouTube link or a SoundCloud URL are kept, so lstSongs can
                    // be shorter than the response.
                    if (!string.IsNullOrEmpty(item.youtubeLink) || !string.IsNullOrEmpty(item.SoundCloudDownloadURL))
                    {
                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillMediaList", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Turns a minute count into relative text using the hour and minute parts of a TimeSpan:
        /// under an hour gives e.g. 45 mins ago, otherwise hours and minutes, e.g. 135 gives 2 h 15
        /// mins ago. It returns Last Played if anything throws.
        /// </summary>
        public string getMinutesText(int value)
        {
            try
            {
                string strLibraryText = "";
                TimeSpan time = TimeSpan.FromMinutes(value);

                if (time.Hours == 0)
                {
                    strLibraryText = string.Format("{0} mins ago", time.Minutes);
                }
                else
                {
                    strLibraryText = string.Format("{0} h {1} mins ago",
                            time.Hours, time.Minutes);
                }

                return strLibraryText;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "getMinutesText", ex.Message + "---" + ex.InnerException);


                return "Last Played";
            }
        }

        /// <summary>
        /// Same pattern as FillMediaList, for one chart table. NotFound is treated as an empty
        /// chart without an alert, and the now-playing text counts against the full response size.
        /// </summary>
        private void FillChartsList()
        {
            try
            {
                Song item;
                List<TetherWebAPI_ChartGetSongsList_Result> chartItemResult = new List<TetherWebAPI_ChartGetSongsList_Result>();
                HttpResponseMessage apiResponse = DataLogic.ChartGetSongsList(iChartID, strTableName);

                switch (apiResponse.StatusCode)
                {
                    case HttpStatusCode.OK:
                        string strJSONResult = apiResponse.Content.ReadAsStringAsync().Result;
                        chartItemResult = JsonConvert.DeserializeObject<List<TetherWebAPI_ChartGetSongsList_Result>>(strJSONResult);
                        break;
                    case HttpStatusCode.InternalServerError:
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
                };


                string strImage = "", strSongName = "";

                for (int i = 0; i < chartItemResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + chartItemResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(chartItemResult[i].ArtWork))
                    {
                        strImage = chartItemResult[i].ArtWork;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {
                                
                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(chartItemResult[i].SongName))
                    {
                        strSongName = chartItemResult[i].SongName;
                    }

                    item.SongName = strSongName;
                    item.ArtistName = chartItemResult[i].ArtistName;
                    item.AlbumName = chartItemResult[i].AlbumName;
                    item.iTunesSongLink = chartItemResult[i].iTunesDownloadLink;
                    item.youtubeLink = chartItemResult[i].YouTubeWatchLink;
                    item.SoundCloudDownloadURL = chartItemResult[i].SoundCloudDownload;
                    item.BeatPortPreviewURL = chartItemResult[i].BeatPortPreview;
                    item.AllowShare = true;
                    // This is the only source that keeps rows whose only playable link is a
                    // BeatPort preview; PlaySong streams that preview through mpSound.
                    if (!string.IsNullOrEmpty(item.youtubeLink) || !string.IsNullOrEmpty(item.SoundCloudDownloadURL) || !string.IsNullOrEmpty(item.BeatPortPreviewURL))
                    {
                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillChartsList", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Builds songs from the static ArchiveSubDetailsResult list. Only the YouTube watch link
        /// is copied; the iTunes and SoundCloud links are set empty, so every kept item plays
        /// through the YouTube player.
        /// </summary>
        private void FillArchiveSubDetailsList()
        {
            try
            {
                Song item;

                string strSongName = "";
                string strImage = "";

                for (int i = 0; i < clsStaticFunctions.ArchiveSubDetailsResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + clsStaticFunctions.ArchiveSubDetailsResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(clsStaticFunctions.ArchiveSubDetailsResult[i].ArtWork))
                    {
                        strImage = clsStaticFunctions.ArchiveSubDetailsResult[i].ArtWork;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {

                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(clsStaticFunctions.ArchiveSubDetailsResult[i].SongName))
                    {
                        strSongName = clsStaticFunctions.ArchiveSubDetailsResult[i].SongName;
                    }

                    item.SongName = strSongName;
                    item.ArtistName = clsStaticFunctions.ArchiveSubDetailsResult[i].ArtistName;
                    item.AlbumName = clsStaticFunctions.ArchiveSubDetailsResult[i].AlbumName;
                    item.iTunesSongLink = "";
                    item.youtubeLink = clsStaticFunctions.ArchiveSubDetailsResult[i].YouTubeWatchLink;
                    item.SoundCloudDownloadURL = "";
                    item.AllowShare = true;

                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "")
                    {

                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillArchiveSubDetailsList", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Builds songs from the static youTubeSearchResult list. Results can be single videos or
        /// whole playlists, told apart by isplaylist.
        /// </summary>
        private void FillSearchYoutubeList()
        {
            try
            {
                Song item;

                string strSongName = "";
                string strImage = "";

                for (int i = 0; i < clsStaticFunctions.youTubeSearchResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + clsStaticFunctions.youTubeSearchResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(clsStaticFunctions.youTubeSearchResult[i].Image))
                    {
                        strImage = clsStaticFunctions.youTubeSearchResult[i].Image;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {

                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(clsStaticFunctions.youTubeSearchResult[i].Title))
                    {
                        strSongName = clsStaticFunctions.youTubeSearchResult[i].Title;
                    }

                    item.SongName = strSongName;
                    item.ArtistName = "";
                    item.AlbumName = "";
                    item.iTunesSongLink = "";
                    item.IsPlaylist = clsStaticFunctions.youTubeSearchResult[i].isplaylist;
                    
                    // Playlist results get the marker text Playlist as their link so they pass the
                    // filter below, and their TrackURL is kept as PlaylistID; PlaySong checks
                    // IsPlaylist and opens them in a nested Player before it would parse any link.
                    if (clsStaticFunctions.youTubeSearchResult[i].isplaylist)
                    {
                        item.youtubeLink = "Playlist";
                        item.PlaylistID = clsStaticFunctions.youTubeSearchResult[i].TrackURL;
                    }
                    else
                    {
                        item.youtubeLink = clsStaticFunctions.youTubeSearchResult[i].TrackURL;
                    }

                    item.SoundCloudDownloadURL = "";
                    item.AllowShare = true;

                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "")
                    {
                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillSearchYoutubeList", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Builds songs from the static OnRadioSearchResult list. TrackURL is stored as the YouTube
        /// link, so PlaySong parses it as a watch link, and the artist is set only when one is
        /// present.
        /// </summary>
        private void FillSearchOnRadioList()
        {
            try
            {
                Song item;

                string strSongName = "";
                string strImage = "";

                for (int i = 0; i < clsStaticFunctions.OnRadioSearchResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + clsStaticFunctions.OnRadioSearchResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(clsStaticFunctions.OnRadioSearchResult[i].Image))
                    {
                        strImage = clsStaticFunctions.OnRadioSearchResult[i].Image;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {

                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(clsStaticFunctions.OnRadioSearchResult[i].Name))
                    {
                        strSongName = clsStaticFunctions.OnRadioSearchResult[i].Name;
                    }

                    item.SongName = strSongName;

                    if (!string.IsNullOrEmpty(clsStaticFunctions.OnRadioSearchResult[i].ArtistName))
                    {
                        item.ArtistName = clsStaticFunctions.OnRadioSearchResult[i].ArtistName;
                    }

                    item.AlbumName = "";
                    item.iTunesSongLink = "";
                    item.youtubeLink = clsStaticFunctions.OnRadioSearchResult[i].TrackURL;
                    item.SoundCloudDownloadURL = "";
                    item.AllowShare = true;

                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "")
                    {
                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillSearchSoundCloudList", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Builds a single song entirely from intent extras. No filter is applied, so the song is
        /// added even without a track URL, and the default session image is shown while loading and
        /// when the artwork fails.
        /// </summary>
        private void FillGracenoteResult()
        {
            try
            {
                Song item = new Song();
                item.NowPlayingText = "1 of 1";

                item.SongName = Intent.GetStringExtra("song");
                item.ArtistName = Intent.GetStringExtra("artist");
                item.AlbumName = Intent.GetStringExtra("album");
                item.iTunesSongLink = "";
                item.youtubeLink = Intent.GetStringExtra("trackurl");
                item.SoundCloudDownloadURL = "";

                item.img = new ImageView(this);

                string strImage = Intent.GetStringExtra("CoverUrl");
                item.ImageUrl = strImage;

                imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                {
                },
                    (imageUri, view) =>
                    {
                        item.img.SetImageResource(Resource.Mipmap.default_session_image);
                    },
                    (imageUri, view, failReason) =>
                    {
                        item.img.SetImageResource(Resource.Mipmap.default_session_image);
                    },
                    (imageUri, view) =>
                    {

                    }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                    {

                    }));

                item.img.Tag = 0;
                item.AllowShare = true;
                lstSongs.Add(item);


            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillGracenoteResult", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Loads the rows of the local playlist lPlayListID. Each row is classified in order: a
        /// server path containing youtube and ?v= (case-insensitive) becomes a YouTube link, else a
        /// non-empty local path becomes a file, else the server path becomes a streamed URL. Rows
        /// left empty in all three are dropped, and AllowShare comes from the stored row.
        /// </summary>
        private void FillMusicWall()
        {
            try
            {
                Song item;

                List<PlayListItems> playlistItemResult = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(lPlayListID);

                string strImage = "";

                if (playlistItemResult != null && playlistItemResult.Count > 0)
                {
                    for (int i = 0; i < playlistItemResult.Count; i++)
                    {
                        item = new Song();

                        item.NowPlayingText = (i + 1).ToString() + " of " + playlistItemResult.Count.ToString();

                        item.img = new ImageView(this);

                        if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_ImageURL))
                        {
                            strImage = playlistItemResult[i].UPDetail_ImageURL;
                        }

                        item.ImageUrl = strImage;

                        imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                            {
                            },
                                (imageUri, view) =>
                                {
                                    item.img.SetImageResource(Resource.Mipmap.default_session_image);
                                },
                                (imageUri, view, failReason) =>
                                {
                                    item.img.SetImageResource(Resource.Mipmap.default_session_image);
                                },
                                (imageUri, view) =>
                                {

                                }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                                {

                                }));

                        item.img.Tag = i;
                        item.SongName = playlistItemResult[i].UPDetail_SongName;
                        item.ArtistName = playlistItemResult[i].UPDetail_ArtistName;
                        item.AlbumName = playlistItemResult[i].UPDetail_AlbumName;
                        item.iTunesSongLink = "";

                        if (playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("youtube") && playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("?v="))
                        {
                            item.youtubeLink = playlistItemResult[i].UPDetail_ServerPath;
                            item.SoundCloudDownloadURL = "";
                            item.LocalPath = "";
                        }
                        else if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_LocalPath))
                        {
                            item.SoundCloudDownloadURL = "";
                            item.youtubeLink = "";
                            item.LocalPath = playlistItemResult[i].UPDetail_LocalPath;
                        }
                        else
                        {
                            item.SoundCloudDownloadURL = playlistItemResult[i].UPDetail_ServerPath;
                            item.youtubeLink = "";
                            item.LocalPath = "";
                        }
                        item.AllowShare = playlistItemResult[i].UPDetail_AllowShare;
                        // E.g. CurrentIndex 3 with row 1 dropped: when i is 3, lstSongs already
                        // holds two songs, so the index becomes 2, the position row 3 is about to
                        // take. If row 3 itself is dropped, the index ends up on the next kept
                        // row.
                        if (i == iCurrentPlayingIndex) iCurrentPlayingIndex = lstSongs.Count; //rows left out before it
                        if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "" || item.LocalPath != "")
                        {
                            lstSongs.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillMusicWall", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Wraps each file in the static AudioFiles list as a playlist row with only a name, a
        /// local path and the audio icon URL, then runs the same classification as FillMusicWall.
        /// When the LibraryType extra is video no files are added, and sharing is switched off for
        /// every item.
        /// </summary>
        private void FillMyLibrary()
        {
            try
            {
                Song item;

                List<PlayListItems> playlistItemResult = new List<PlayListItems>();
                

                if(Intent.GetStringExtra("LibraryType") != "video") foreach (Java.IO.File f in clsStaticFunctions.AudioFiles) 
                {
                    PlayListItems tracks = new PlayListItems();
                    tracks.UPDetail_SongName = f.Name;
                    tracks.UPDetail_LocalPath = f.Path;
                    tracks.UPDetail_ServerPath = "";
                    tracks.UPDetail_ImageURL = "http://media.example/images/PlaylistIcon/Audio-icon.png";

                    playlistItemResult.Add(tracks);

                }

                string strImage = "";

                for (int i = 0; i < playlistItemResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + playlistItemResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_ImageURL))
                    {
                        strImage = playlistItemResult[i].UPDetail_ImageURL;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.default_session_image);
                            },
                            (imageUri, view, failReason) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.default_session_image);
                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;
                    item.SongName = playlistItemResult[i].UPDetail_SongName;
                    item.ArtistName = playlistItemResult[i].UPDetail_ArtistName;
                    item.AlbumName = playlistItemResult[i].UPDetail_AlbumName;
                    item.iTunesSongLink = "";

                    if (playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("youtube") && playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("?v="))
                    {
                        item.youtubeLink = playlistItemResult[i].UPDetail_ServerPath;
                        item.SoundCloudDownloadURL = "";
                        item.LocalPath = "";
                    }
                    else if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_LocalPath))
                    {
                        item.SoundCloudDownloadURL = "";
                        item.youtubeLink = "";
                        item.LocalPath = playlistItemResult[i].UPDetail_LocalPath;
                    }
                    else
                    {
                        item.SoundCloudDownloadURL = playlistItemResult[i].UPDetail_ServerPath;
                        item.youtubeLink = "";
                        item.LocalPath = "";
                    }
                    item.AllowShare = false;
                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "" || item.LocalPath != "")
                    {
                        lstSongs.Add(item);
                    }
                }


            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillMusicWall", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Same as FillMyLibrary but for the static _FileListItems list, choosing the audio or
        /// video icon from each entry's MimeType; any other MimeType leaves the icon unset, so
        /// strImage keeps the previous row's icon. Whether the file then plays as video or audio is
        /// decided later by GetMimeType on its path.
        /// </summary>
        private void FillFolderContent()
        {
            try
            {
                Song item;

                List<PlayListItems> playlistItemResult = new List<PlayListItems>();


                for (int i = 0; i < clsStaticFunctions._FileListItems.Count; i++)
                {
                    PlayListItems tracks = new PlayListItems();
                    tracks.UPDetail_SongName = clsStaticFunctions._FileListItems[i].Name;
                    tracks.UPDetail_ServerPath = "";
                    tracks.UPDetail_LocalPath = clsStaticFunctions._FileListItems[i].Path;

                    if(clsStaticFunctions._FileListItems[i].MimeType == "audio") tracks.UPDetail_ImageURL = "http://media.example/images/PlaylistIcon/Audio-icon.png";
                    else if (clsStaticFunctions._FileListItems[i].MimeType == "video") tracks.UPDetail_ImageURL = "http://media.example/images/PlaylistIcon/Video-icon.png";

                    playlistItemResult.Add(tracks);


                }

                string strImage = "";

                for (int i = 0; i < playlistItemResult.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + playlistItemResult.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_ImageURL))
                    {
                        strImage = playlistItemResult[i].UPDetail_ImageURL;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                        {
                        },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.default_session_image);
                            },
                            (imageUri, view, failReason) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.default_session_image);
                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;
                    item.SongName = playlistItemResult[i].UPDetail_SongName;
                    item.ArtistName = playlistItemResult[i].UPDetail_ArtistName;
                    item.AlbumName = playlistItemResult[i].UPDetail_AlbumName;
                    item.iTunesSongLink = "";

                    if (playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("youtube") && playlistItemResult[i].UPDetail_ServerPath.ToLower().Contains("?v="))
                    {
                        item.youtubeLink = playlistItemResult[i].UPDetail_ServerPath;
                        item.SoundCloudDownloadURL = "";
                        item.LocalPath = "";
                    }
                    else if (!string.IsNullOrEmpty(playlistItemResult[i].UPDetail_LocalPath))
                    {
                        item.SoundCloudDownloadURL = "";
                        item.youtubeLink = "";
                        item.LocalPath = playlistItemResult[i].UPDetail_LocalPath;
                    }
                    else
                    {
                        item.SoundCloudDownloadURL = playlistItemResult[i].UPDetail_ServerPath;
                        item.youtubeLink = "";
                        item.LocalPath = "";
                    }
                    item.AllowShare = false;
                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "" || item.LocalPath != "")
                    {
                        lstSongs.Add(item);
                    }
                }


            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillMusicWall", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Builds songs from the playlist items fetched in OnCreate; each TrackURL becomes the
        /// YouTube link that PlaySong parses.
        /// </summary>
        private void FillYoutubePlaylist()
        {
            try
            {
                Song item;

                string strSongName = "";
                string strImage = "";

                for (int i = 0; i < lstYoutubePlaylistItems.Count; i++)
                {
                    item = new Song();

                    item.NowPlayingText = (i + 1).ToString() + " of " + lstYoutubePlaylistItems.Count.ToString();

                    item.img = new ImageView(this);

                    if (!string.IsNullOrEmpty(lstYoutubePlaylistItems[i].Image))
                    {
                        strImage = lstYoutubePlaylistItems[i].Image;
                    }

                    item.ImageUrl = strImage;

                    imageLoader.DisplayImage(strImage, item.img, options, new ImageLoadingListener((imageUri, view, loadedImage) =>
                    {
                    },
                            (imageUri, view) =>
                            {
                                item.img.SetImageResource(Resource.Mipmap.spinner);
                            },
                            (imageUri, view, failReason) =>
                            {

                            },
                            (imageUri, view) =>
                            {

                            }), new ImageLoadingProgressListener((imageUri, view, current, total) =>
                            {

                            }));

                    item.img.Tag = i;

                    if (!string.IsNullOrEmpty(lstYoutubePlaylistItems[i].Title))
                    {
                        strSongName = lstYoutubePlaylistItems[i].Title;
                    }

                    item.SongName = strSongName;
                    item.ArtistName = "";
                    item.AlbumName = "";
                    item.iTunesSongLink = "";
                    item.youtubeLink = lstYoutubePlaylistItems[i].TrackURL;
                    item.SoundCloudDownloadURL = "";
                    item.AllowShare = true;

                    if (item.youtubeLink != "" || item.SoundCloudDownloadURL != "")
                    {
                        lstSongs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FillYoutubePlaylist", ex.Message + "---" + ex.InnerException);
            }
        }

        #endregion
        /// <summary>
        /// Tapping a carousel circle plays that item unless it is already current; the index comes
        /// from the Tag that DrawItems set to the item's position in lstSongs.
        /// </summary>
        void img_Click(object sender, EventArgs e)
        {
            try
            {
                ImageView image = (ImageView)sender;

                int iIndex = int.Parse(image.Tag.ToString());

                if (iIndex == iCurrentPlayingIndex)
                {
                    return;
                }

                iCurrentPlayingIndex = int.Parse(image.Tag.ToString());

                PlaySong();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "img_Click", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Central entry for starting lstSongs[iCurrentPlayingIndex]. It updates the share button,
        /// labels and carousel scroll, records history, stops every player, and then starts exactly
        /// one player chosen from the item's LocalPath and youtubeLink. Callers set
        /// iCurrentPlayingIndex first, and an index outside the list does nothing.
        /// </summary>
        private void PlaySong()
        {
            try
            {
                Song currentSong = lstSongs.ElementAtOrDefault(iCurrentPlayingIndex);

                if (currentSong != null && iCurrentPlayingIndex >= 0 && iCurrentPlayingIndex < lstSongs.Count)
                {
                    if (currentSong.AllowShare)
                    {
                        btnShare.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        btnShare.Visibility = ViewStates.Invisible;
                    }

                    lblNowPlaying.Text = lstSongs[iCurrentPlayingIndex].NowPlayingText;

                    // A playlist result opens a nested Player for that playlist and returns before
                    // history, stopping or starting anything; the flag lets OnRestart react when
                    // the user comes back.
                    if (currentSong.IsPlaylist)
                    {
                        bItemIsYoutubePlaylist = true;
                        Intent i = new Intent(this, typeof(Player));
                        i.PutExtra("Type", "SearchYoutubePlaylist");
                        i.PutExtra("PlaylistName", currentSong.SongName);
                        i.PutExtra("PlaylistID", currentSong.PlaylistID);

                        StartActivity(i);

                        return;
                    }

                    if (!bIsHistory)
                    {
                        // Skipped for the HISTORY playlist. The stored link prefers the YouTube
                        // link, then the SoundCloud URL, then the BeatPort preview, falling back
                        // to an empty string.
                        clsStaticFunctions.db._PlayListDB.InsertHistoryItem(currentSong.SongName, currentSong.LocalPath, string.IsNullOrEmpty(currentSong.youtubeLink) ? (string.IsNullOrEmpty(currentSong.SoundCloudDownloadURL) ? currentSong.BeatPortPreviewURL ?? "" : currentSong.SoundCloudDownloadURL) : currentSong.youtubeLink, currentSong.AlbumName, currentSong.ArtistName, false, currentSong.ImageUrl);
                    }

                    ImageView vwCurrent = currentSong.img;

                    #region Move

                    // Items more than two places left of the new current item are shrunk first,
                    // matching the 70% widths the offset below counts for them.
                    ResizeHiddenItems();


                    int iW = 0;

                    // The scroll offset puts the current circle roughly in the middle of the
                    // screen. E.g. circle 540, screen 1080, index 3: iW = 378 * 2 = 756; iLeft =
                    // 270 + 434 + 756 + 270 - 405 = 1325, minus 540 gives 785. For index 1 iW
                    // stays 0 and the result is 299.
                    if (iCurrentPlayingIndex - 1 > 0)
                    {
                        iW = vwSondCircleWidth * 70 / 100 * (iCurrentPlayingIndex - 1);
                    }

                    var iLeft = vwSondCircleWidth / 2 + Math.Round((Decimal)vwSondCircleWidth * 80.37m / 100, 0) + iW + vwSondCircleWidth / 2 - (vwSondCircleWidth / 4 * iCurrentPlayingIndex);

                    iLeft -= (ScreenWidth / 2);

                    // The first item always scrolls back to the start of the strip.
                    if (iCurrentPlayingIndex == 0)
                    {
                        iLeft = 0;
                    }

                    scrollView.SmoothScrollTo((int)iLeft, 0);
                    #endregion

                    #region Item Selected
                    lblSongName.Text = currentSong.SongName;

                    lblArtistName.Text = currentSong.ArtistName;

                    lblAlbumName.Text = currentSong.AlbumName;
                    #endregion

                    #region Controller

                    btnPause.Visibility = ViewStates.Visible;
                    btnPlay.Visibility = ViewStates.Invisible;


                    #endregion

                    // Both flags are cleared and every surface hidden before the new item's type
                    // decides which one comes back.
                    bCurrentIsLocalVideo = false;
                    bCurrentIsYoutube = false;


                    imgYoutubeLogo.Visibility = ViewStates.Invisible;
                    YoutubeFragmentContainer.Visibility = ViewStates.Invisible;

                    vidLocal.Visibility = ViewStates.Invisible;

                    imgTether.Visibility = ViewStates.Invisible;

                    if (YouTubePlayer != null)
                        YouTubePlayer.Pause();
                    vidLocal.Pause();
                    // Reset returns mpSound to the idle state, which SetDataSource requires before
                    // a new source can be set.
                    mpSound.Reset();


                    if (!string.IsNullOrEmpty(currentSong.LocalPath))
                    {
                        // A local file plays as video or audio by its extension; an empty result
                        // from GetMimeType, which happens only when it throws, leaves nothing
                        // playing.
                        string strFileType = GetMimeType(currentSong.LocalPath);

                        if (strFileType != null && strFileType != "")
                        {
                            if (strFileType == "video")
                            {
                                bCurrentIsLocalVideo = true;

                                vidLocal.Visibility = ViewStates.Visible;
                                Android.Net.Uri uri = Android.Net.Uri.Parse(currentSong.LocalPath);
                                vidLocal.SetVideoURI(uri);
                                vidLocal.Start();
                            }
                            else if (strFileType == "audio")
                            {
                                imgTether.Visibility = ViewStates.Visible;

                                mpSound.SetDataSource(currentSong.LocalPath);
                                mpSound.PrepareAsync();
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(currentSong.youtubeLink))
                    {
                        imgTether.Visibility = ViewStates.Visible;

                        // Streamed audio: an empty SoundCloud URL means the BeatPort preview is
                        // played, a URL that already ends with the client_id query suffix is used
                        // unchanged, and any other URL gets that suffix appended.
                        if (currentSong.SoundCloudDownloadURL == "")
                        {
                            mpSound.SetDataSource(currentSong.BeatPortPreviewURL);
                        }
                        else if (currentSong.SoundCloudDownloadURL.EndsWith("?client_id=YOUR_SOUNDCLOUD_CLIENT_ID"))
                        {
                            mpSound.SetDataSource(currentSong.SoundCloudDownloadURL);
                        }
                        else
                        {
                            mpSound.SetDataSource(currentSong.SoundCloudDownloadURL + "?client_id=YOUR_SOUNDCLOUD_CLIENT_ID");
                        }

                        // Preparation runs in the background; mpSoundOnPreparedListener sets the
                        // seek bar range and starts playback when it finishes.
                        mpSound.PrepareAsync();
                    }
                    else
                    {
                        bCurrentIsYoutube = true;

                        imgYoutubeLogo.Visibility = ViewStates.Visible;
                        YoutubeFragmentContainer.Visibility = ViewStates.Visible;

                        // In landscape the YouTube player goes full screen as soon as a video is
                        // chosen.
                        if (this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                        {
                            YouTubePlayer.SetFullscreen(true);
                        }

                        // The video id is taken from the watch link the same way as in
                        // LblNowPlaying_Click, and the video plays from its start.
                        string strWatchLink = currentSong.youtubeLink.Split('&')[0];
                        string strID = strWatchLink.Split('=')[1];

                        YouTubePlayer.LoadVideo(strID);
                        YouTubePlayer.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "PlaySong", ex.Message + "---" + ex.InnerException);
            }
        }

        public string GetMimeType(string strItemPath)
        {
            string mimeType = "";
            string strFileType = "";
            try
            {
                
                string extension = MimeTypeMap.GetFileExtensionFromUrl(strItemPath);
                if (extension != null)
                {
                    mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                }

                if (mimeType == null)
                {
                    mimeType = "*/*";
                }

                if (mimeType.Contains("video"))
                {
                    strFileType = "video";
                }
                else
                {
                    strFileType = "audio";
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "GetMimeType", ex.Message + "---" + ex.InnerException);
            }
            return strFileType;
        }

        /// <summary>
        /// Shrinks every item more than two places left of the current one to 70% of the circle
        /// size, e.g. current index 5 resizes items 0 to 2; index 2 or lower resizes nothing.
        /// </summary>
        private void ResizeHiddenItems()
        {
            for (int i = 0; i < iCurrentPlayingIndex - 2; i++)
            {
                lstSongs[i].lParameters.Width = lstSongs[i].lParameters.Height = vwSondCircleWidth * 70 / 100;

                lstSongs[i].img.LayoutParameters = lstSongs[i].lParameters;
            }
        }

        /// <summary>
        /// Receives rotations because of the ConfigurationChanges declared on the activity.
        /// Landscape hides the action bar, centers artwork and video at full real size, hides the
        /// carousel and labels and brings the controller forward; portrait restores the action bar,
        /// the wrapped placement and the carousel. The YouTube player follows with its own
        /// full-screen switch.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            try
            {
                base.OnConfigurationChanged(newConfig);
                if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    ActionBar.Hide();

                    vidLandscapeParams = new RelativeLayout.LayoutParams(FullWidth, FullHeight);
                    vidLandscapeParams.AddRule(LayoutRules.CenterInParent);

                    imgTether.LayoutParameters = vidLandscapeParams;
                    vidLocal.LayoutParameters = vidLandscapeParams;

                    imgTether.BringToFront();
                    vidLocal.BringToFront();

                    scrollView.Visibility = lblSongName.Visibility = lblArtistName.Visibility = lblNowPlaying.Visibility = ViewStates.Invisible;

                    if (bCurrentIsYoutube)
                    {
                        YouTubePlayer.SetFullscreen(true);
                    }

                    PlayerController.Visibility = ViewStates.Visible;

                    PlayerController.BringToFront();
                }
                else if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
                {
                    ActionBar.Show();


                    imgTether.LayoutParameters = vidPortraitParams;
                    vidLocal.LayoutParameters = vidPortraitParams;

                    scrollView.Visibility = lblSongName.Visibility = lblArtistName.Visibility = lblNowPlaying.Visibility = ViewStates.Visible;

                    if (bCurrentIsYoutube)
                    {
                        YouTubePlayer.SetFullscreen(false);
                    }


                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnConfigurationChanged", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Back behaves like the header back button after the default handling, stopping polling
        /// and releasing mpSound.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            FinishActivity();
        }
        /// <summary>
        /// Marks finishing before releasing mpSound, so a prepare callback still in progress
        /// releases instead of starting, then stops the polling thread and closes the activity.
        /// </summary>
        private void FinishActivity()
        {
            try
            {
                if (mpSound != null)
                {
                    bIsFinish = true;
                    mpSound.Reset();
                    mpSound.Release();
                }
                bActivityRunning = false;
                Finish();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "FinishActivity", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Ends polling, drops the YouTube player reference and releases mpSound if it still
        /// exists.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            bActivityRunning = false;
            YouTubePlayer = null;
            if (mpSound != null)
                mpSound.Release();
            Finish();
            GC.Collect();
        }

        /// <summary>
        /// Adds each song's image to flSongs as a chain of overlapping circles. The first is full
        /// size with a half-circle left margin and full opacity; every later item sits right of its
        /// predecessor, overlapped by a quarter circle, at half opacity; the second is 80.5% and
        /// the others 70%. E.g. circle 540: first 540, second 434, others 378, overlap 135.
        /// </summary>
        private void DrawItems()
        {
            try
            {
                for (int i = 0; i < lstSongs.Count; i++)
                {
                    // Ids start at 1 so each item can be placed RightOf its predecessor by id, and
                    // Tag becomes the lstSongs position that img_Click reads.
                    lstSongs[i].img.Id = i + 1;
                    lstSongs[i].img.Tag = i;
                    lstSongs[i].img.SetImageBitmap(lstSongs[i].Image);
                    flSongs.AddView(lstSongs[i].img);

                    lstSongs[i].lParameters = new RelativeLayout.LayoutParams(vwSondCircleWidth, vwSondCircleWidth);

                    lstSongs[i].lParameters.Width = lstSongs[i].lParameters.Height = vwSondCircleWidth * 70 / 100;

                    if (i == 0)
                    {
                        lstSongs[i].lParameters.Width = lstSongs[i].lParameters.Height = vwSondCircleWidth;
                        lstSongs[i].lParameters.LeftMargin = vwSondCircleWidth / 2;
                        lstSongs[i].lParameters.AddRule(LayoutRules.AlignParentLeft);
                        lstSongs[i].img.Alpha = 1f;
                        lstSongs[i].img.BringToFront();
                    }
                    else if (i == lstSongs.Count - 1)
                    {
                        lstSongs[i].lParameters.AddRule(LayoutRules.RightOf, lstSongs[i - 1].img.Id);
                        lstSongs[i].lParameters.LeftMargin = -(vwSondCircleWidth / 4);
                        // The last item gets a half-circle right margin so it can scroll as far
                        // toward the center as the first item's left margin allows.
                        lstSongs[i].lParameters.RightMargin = vwSondCircleWidth / 2;
                        lstSongs[i].img.Alpha = 0.5f;
                    }
                    else if (i == 1)
                    {
                        // The second item is placed before the generic branch only when the list
                        // has more than two items; with exactly two, the last-item branch applies
                        // to it instead.
                        lstSongs[i].lParameters.Width = lstSongs[i].lParameters.Height = (int)(vwSondCircleWidth * 80.5 / 100);
                        lstSongs[i].lParameters.AddRule(LayoutRules.RightOf, lstSongs[i - 1].img.Id);
                        lstSongs[i].lParameters.LeftMargin = -(vwSondCircleWidth / 4);
                        lstSongs[i].img.Alpha = 0.5f;
                    }
                    else
                    {
                        lstSongs[i].lParameters.AddRule(LayoutRules.RightOf, lstSongs[i - 1].img.Id);
                        lstSongs[i].lParameters.LeftMargin = -(vwSondCircleWidth / 4);
                        lstSongs[i].img.Alpha = 0.5f;
                    }

                    lstSongs[i].lParameters.TopMargin = 0;

                    lstSongs[i].img.LayoutParameters = lstSongs[i].lParameters;


                    lstSongs[i].img.Click += img_Click;

                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "DrawItems", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Saves the YouTube player statically except on a nested playlist screen, records the
        /// current position for YouTube or local video, then pauses. A YouTube player that has gone
        /// invalid is initialized again instead of giving a position.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (strMainType != "SearchYoutubePlaylist")
            {
                clsStaticFunctions.YouTubePlayer = YouTubePlayer;
            }

            if (bCurrentIsYoutube)
            {
                if (YouTubePlayer != null)
                {
                    try
                    {
                        iCurrentPosition = YouTubePlayer.CurrentTimeMillis;
                    }
                    catch (Java.Lang.IllegalStateException)
                    {
                        youtube_fragment.Initialize(GetString(Resource.String.YoutubeAPI), this);
                    }
                }
            }
            else if (bCurrentIsLocalVideo)
            {
                iCurrentPosition = vidLocal.CurrentPosition;
            }
            
            PauseSong();
        }

        /// <summary>
        /// Returning from a nested playlist screen closes this one, with bOnRestart set first.
        /// Otherwise playback resumes by type: YouTube only shows the play button and arms
        /// bActyivityRestart so the next play reloads at iCurrentPosition, local video gets its URI
        /// again and seeks to the saved position, and mpSound continues.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            if (bItemIsYoutubePlaylist)
            {
                bOnRestart = true;

                bItemIsYoutubePlaylist = false;

                FinishActivity();
                return;
            }
            btnPause.Visibility = ViewStates.Visible;
            btnPlay.Visibility = ViewStates.Invisible;

            if (iCurrentPlayingIndex == -1)
            {
                iCurrentPlayingIndex = 0;
                PlaySong();
            }
            else if (bCurrentIsYoutube)
            {
                btnPause.Visibility = ViewStates.Invisible;
                btnPlay.Visibility = ViewStates.Visible;

                bActyivityRestart = true;
            }
            else if (bCurrentIsLocalVideo)
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse(lstSongs[iCurrentPlayingIndex].LocalPath);
                vidLocal.SetVideoURI(uri);
                vidLocal.SeekTo(iCurrentPosition);
                vidLocal.Start();
            }
            else
            {
                mpSound.Start();
            }
        }
        #region "Youtube events"
        /// <summary>
        /// A user-recoverable error shows the YouTube error dialog under RECOVERY_DIALOG_REQUEST so
        /// OnActivityResult can retry; any other error only shows a toast, and no song starts from
        /// this callback.
        /// </summary>
        public void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason)
        {
            try
            {
                if (errorReason.IsUserRecoverableError)
                {
                    errorReason.GetErrorDialog(this, RECOVERY_DIALOG_REQUEST).Show();
                }
                else
                {
                    string errMsg = string.Format("There was an error initializing the YouTubePlayer ({0})", errorReason.ToString());
                    Toast.MakeText(this, errMsg, ToastLength.Long).Show();
                }
            }
            catch(Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnInitializationFailure", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Only the recovery request code is handled: it initializes the YouTube fragment again,
        /// whatever the result code.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            try
            {
                if (requestCode == RECOVERY_DIALOG_REQUEST)
                {
                    youtube_fragment.Initialize(GetString(Resource.String.YoutubeAPI), this);
                    return;
                }
            }
            catch(Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnActivityResult", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Chromeless style is applied only to a new player, not a restored one. The player is
        /// shared statically, and PlaySong starts the current item, which is how playback first
        /// begins after OnCreate.
        /// </summary>
        public void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored)
        {
            try
            {
                YouTubePlayer = player;

                if (!wasRestored)
                {
                    YouTubePlayer.SetPlayerStyle(YouTubePlayerPlayerStyle.Chromeless);
                }

                YouTubePlayer.SetPlayerStateChangeListener(new YoutubeChangeListener(this));

                clsStaticFunctions.YouTubePlayer = YouTubePlayer;

                PlaySong();
            }
            catch(Exception ex)
            {
                Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                DataLogic.InsertError("Player", "OnInitializationSuccess", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Bridges YouTube player state events back to the activity: loading a video sets the seek
        /// bar range, and the end of a video advances with PlayNext. Other events are ignored.
        /// </summary>
        public class YoutubeChangeListener : Java.Lang.Object, IYouTubePlayerPlayerStateChangeListener
        {
            Player main;

            public YoutubeChangeListener(Player main)
            {
                this.main = main;
            }

            public void OnAdStarted()
            {
            }

            public void OnError(YouTubePlayerErrorReason p0)
            {
            }

            public void OnLoaded(string p0)
            {
                try
                {
                    // DurationMillis is read once the video has loaded, so the seek bar range
                    // matches the millisecond values the polling thread writes.
                    main.PlayerSeekBar.Max = main.YouTubePlayer.DurationMillis;
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                    DataLogic.InsertError("Player", "OnLoaded", ex.Message + "---" + ex.InnerException);
                }
            }

            public void OnLoading()
            {
            }
            public void OnVideoEnded()
            {
                main.PlayNext();
            }
            public void OnVideoStarted()
            {


            }
        }
        #endregion

        /// <summary>
        /// Adapter for the add-to-playlist dialog, listing each playlist name except lPlayListID.
        /// Row clicks go to vwOnClick, which reads the activity's own lstPlayLists by the same
        /// position.
        /// </summary>
        public class PlayListsSource : BaseAdapter<PlayLists>
        {
            Player main;

            List<PlayLists> lstPlayLists;

            public PlayListsSource(Player main)
            {
                try
                {
                    this.main = main;
                    // The adapter loads its own copy with the same query InitPlaylistsDialog used,
                    // so row positions line up with main.lstPlayLists.
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsEscapeID(main.lPlayListID);
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                    DataLogic.InsertError("PlayListsSource", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count { get { return lstPlayLists.Count; } }

            public override PlayLists this[int position]
            {
                get { return lstPlayLists[position]; }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Reuses convertView when given, sets the playlist name, stores the row position in
            /// Tag and attaches a click listener for that row.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    View view = convertView;
                    if (view == null)
                        view = LayoutInflater.From(main).Inflate(Resource.Layout.MyLibraryIntentdialogListView, null, false);

                    PlayLists pl = lstPlayLists[position];
                    TextView textView = view.FindViewById<TextView>(Resource.Id.textView);
                    textView.Text = pl.UserPlaylist_Name;
                    view.Tag = position;
                    view.SetOnClickListener(new vwOnClick(main));

                    return view;
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                    DataLogic.InsertError("PlayListsSource", "GetView", ex.Message + "---" + ex.InnerException);

                    return null;
                }
            }

            /// <summary>
            /// Adds the current song to the clicked playlist, then closes the dialog and confirms
            /// with a toast.
            /// </summary>
            public class vwOnClick : Java.Lang.Object, View.IOnClickListener
            {
                Player main;
                public vwOnClick(Player main)
                {
                    this.main = main;
                }

                public void OnClick(View v)
                {
                    try
                    {
                        int position = int.Parse(v.Tag.ToString());
                        PlayLists pl = main.lstPlayLists[position];

                        // Name, album and artist come from the on-screen labels; the path is the
                        // local path or an empty string; the link is the YouTube link or else the
                        // SoundCloud URL; sharing and image URL come from the current song.
                        clsStaticFunctions.db._PlayListDB.InsertPlayListItem(pl.UserPlaylistLocalID, pl.UserPlaylistExternalID, main.lblSongName.Text,
                                                                              main.lstSongs[main.iCurrentPlayingIndex].LocalPath == null ? "" : main.lstSongs[main.iCurrentPlayingIndex].LocalPath,
                                                                              string.IsNullOrEmpty(main.lstSongs[main.iCurrentPlayingIndex].youtubeLink) ? main.lstSongs[main.iCurrentPlayingIndex].SoundCloudDownloadURL : main.lstSongs[main.iCurrentPlayingIndex].youtubeLink, 
                                                                              main.lblAlbumName.Text,
                                                                              main.lblArtistName.Text,
                                                                              main.lstSongs[main.iCurrentPlayingIndex].AllowShare,
                                                                              main.lstSongs[main.iCurrentPlayingIndex].ImageUrl
                                                                              );
                                                          

                        main.dialogChoosePlayList.Dismiss();
                        Toast.MakeText(main, "Item added to " + pl.UserPlaylist_Name, ToastLength.Long).Show();
                    }
                    catch (Exception e)
                    {
                        Xamarin.Insights.Report(e, Xamarin.Insights.Severity.Error);
                        DataLogic.InsertError("PlayListItemsGrid", "lstPlayLists_ItemClick", e.Message + "---" + e.InnerException);
                    }
                }
            }
        }

        #region MediaPlayer Events

        /// <summary>
        /// Runs when mpSound finishes preparing. If FinishActivity ran meanwhile, the player is
        /// released and cleared; otherwise the seek bar range is set to the duration in
        /// milliseconds, a completion listener is attached, and playback starts.
        /// </summary>
        private class mpSoundOnPreparedListener : Java.Lang.Object, MediaPlayer.IOnPreparedListener
        {
            Player main;
            public mpSoundOnPreparedListener(Player main)
            {
                this.main = main;
            }

            public void OnPrepared(MediaPlayer mp)
            {
                try
                {
                    if (main.bIsFinish)
                    {
                        main.mpSound.Release();
                        main.mpSound = null;
                    }
                    else
                    {
                        main.PlayerSeekBar.Max = main.mpSound.Duration;

                        main.mpSound.SetOnCompletionListener(new mpSoundOnCompletionListener(main));
                        main.mpSound.Start();
                    }

                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                    DataLogic.InsertError("Player", "mpSound_Prepared", ex.Message + "---" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// On end of audio the listener removes itself before advancing; the next prepare installs
        /// a fresh one.
        /// </summary>
        private class mpSoundOnCompletionListener : Java.Lang.Object, MediaPlayer.IOnCompletionListener
        {
            Player main;
            public mpSoundOnCompletionListener(Player main)
            {
                this.main = main;
            }

            public void OnCompletion(MediaPlayer mp)
            {
                main.mpSound.SetOnCompletionListener(null);

                main.PlayNext();
            }

        }

        #endregion


        /// <summary>
        /// Scroll listener for the carousel. For each item it computes the center's position on
        /// screen, sizes the item by how close that is to the middle, and marks the item nearest
        /// the visible center as selected.
        /// </summary>
        public class ScrollEvent : Java.Lang.Object, ViewTreeObserver.IOnScrollChangedListener
        {
            Player main;


            public ScrollEvent(Player main)
            {
                this.main = main;
            }
            int iArrow, iItemCenter;
            float fChangeSizeRatio;
            public void OnScrollChanged()
            {
                try
                {
                    Rect rec = new Rect();

                    main.scrollView.GetDrawingRect(rec);

                    // Horizontal middle of the visible part of the strip, in content coordinates.
                    iArrow = (rec.Left + rec.Right) / 2;

                    for (int i = 0; i < main.lstSongs.Count; i++)
                    {
                        // The selection test uses the item's left edge plus half the full circle
                        // size, while the sizing below uses half the item's current width.
                        iItemCenter = (int)(main.lstSongs[i].img.GetX() + main.vwSondCircleWidth / 2);

                        // Item center relative to the visible left edge; outside [0, ScreenWidth]
                        // the item is set to 70% size.
                        int iRight = (int)(main.lstSongs[i].img.GetX() + main.lstSongs[i].lParameters.Width / 2) - rec.Left;

                        if (iRight > main.ScreenWidth)
                        {
                            main.lstSongs[i].lParameters.Width = main.lstSongs[i].lParameters.Height = main.vwSondCircleWidth * 70 / 100;
                            main.lstSongs[i].img.LayoutParameters = main.lstSongs[i].lParameters;
                        }
                        else if (iRight < 0)
                        {
                            main.lstSongs[i].lParameters.Width = main.lstSongs[i].lParameters.Height = main.vwSondCircleWidth * 70 / 100;
                            main.lstSongs[i].img.LayoutParameters = main.lstSongs[i].lParameters;
                        }
                        else
                        {
                            int iX = 0;
                            // Size rises linearly from 70% at the screen edge to 100% at one
                            // circle size in from the left. E.g. circle 540: a center at 270 gives
                            // 270 * 30 / 540 + 70 = 85%, or 459 pixels; a center at 810 mirrors to
                            // 270 and also gives 85%.
                            if (iRight > main.vwSondCircleWidth)
                            {
                                iRight -= main.vwSondCircleWidth;
                                iX = main.vwSondCircleWidth - iRight;
                                fChangeSizeRatio = iX * (30f / main.vwSondCircleWidth) + 70f;
                            }
                            else
                            {
                                fChangeSizeRatio = iRight * (30f / main.vwSondCircleWidth) + 70f;
                            }

                            // The item whose center lies within a quarter circle of the middle
                            // becomes opaque, moves to the front, shows its now-playing text and
                            // is stored as iItemSelectedIndex; all others drop to half opacity.
                            if (iItemCenter >= iArrow - main.vwSondCircleWidth / 4 && iItemCenter <= iArrow + main.vwSondCircleWidth / 4)
                            {
                                main.lblNowPlaying.Text = main.lstSongs[i].NowPlayingText;
                                main.lstSongs[i].img.Alpha = 1;
                                main.lstSongs[i].img.BringToFront();

                                main.iItemSelectedIndex = i;
                            }
                            else
                            {
                                main.lstSongs[i].img.Alpha = 0.5f;
                            }

                            main.lstSongs[i].lParameters.Width = main.lstSongs[i].lParameters.Height = (int)(main.vwSondCircleWidth * fChangeSizeRatio / 100f);

                            main.lstSongs[i].img.LayoutParameters = main.lstSongs[i].lParameters;

                        }
                    }
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
                    DataLogic.InsertError("Player", "OnScrollChanged", ex.Message + "---" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// One carousel entry. Which of youtubeLink, SoundCloudDownloadURL, BeatPortPreviewURL and
        /// LocalPath is set decides how PlaySong plays it; img and lParameters are the entry's
        /// carousel view and its layout.
        /// </summary>
        public class Song
        {
            public string SongName { get; set; }
            public string ArtistName { get; set; }
            public string AlbumName { get; set; }
            /// <summary>
            /// Label shown above the controls for this item, e.g. 3 of 10 or 45 mins ago.
            /// </summary>
            public string NowPlayingText { get; set; }
            public string iTunesSongLink { get; set; }
            public string youtubeLink { get; set; }
            public string SoundCloudDownloadURL { get; set; }
            public string BeatPortPreviewURL { get; set; }

            public string LocalPath { get; set; }
            public ImageView img;
            public Bitmap Image;
            public string ImageUrl;
            /// <summary>
            /// Mutated in place by DrawItems, ResizeHiddenItems and ScrollEvent, then assigned back
            /// to img so the new size takes effect.
            /// </summary>
            public RelativeLayout.LayoutParams lParameters;

            /// <summary>
            /// Marks a playlist search result; PlaylistID then holds the playlist's id instead of a
            /// playable link.
            /// </summary>
            public bool IsPlaylist { get; set; }
            public string PlaylistID { get; set; }
            public bool AllowShare { get; set; }
        }
    }
}
