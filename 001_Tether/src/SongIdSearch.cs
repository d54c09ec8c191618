// Song ID screen: stands in for the Java activity me.lanrovia.tether.SongIdSearch (Gracenote MusicID) that Home and the flyout start by class name.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Gracenote;

namespace me.lanrovia.tether
{
    /// <summary>
    /// The fixed Name makes the Java class carry exactly this name. Without it, Xamarin.Android
    /// gives the class a generated package name, and callers that start the screen by this plain
    /// class name would not find it.
    /// </summary>
    [Activity(Label = "SongIdSearch", Name = "me.lanrovia.tether.SongIdSearch")]
    public class SongIdSearch : Activity
    {
        TextView lblSongIdStatus;
        Button btnListen;
        /// <summary>
        /// Null or empty when the caller passed no extra; results then go to GracenoteResult.
        /// </summary>
        string strResultClassName;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.CustomActionbarLayout);
                ActionBar.SetDisplayShowCustomEnabled(true);
                TextView txtTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.TxtTitle);
                txtTitle.Text = "SONG ID";
                ImageButton BtnLeft = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnLeft);
                BtnLeft.Click += delegate
                {
                    Finish();
                };

                SetContentView(Resource.Layout.SongIdSearch);
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

                // Home passes the result activity's class name; the flyout passes nothing.
                strResultClassName = Intent.GetStringExtra("GracenoteResultClassName");

                lblSongIdStatus = FindViewById<TextView>(Resource.Id.lblSongIdStatus);
                lblSongIdStatus.Text = "Tap Listen while the song is playing.";
                btnListen = FindViewById<Button>(Resource.Id.btnListen);
                btnListen.Click += btnListen_Click;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SongIdSearch", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Identification runs on a background task, so the UI thread stays free while listening.
        /// However the task ends, it posts ShowResult to the UI thread, so each tap ends in either
        /// a result screen or the no-match message. The button stays enabled, so a tap during
        /// listening starts a second task and produces a second result.
        /// </summary>
        private void btnListen_Click(object sender, EventArgs e)
        {
            try
            {
                lblSongIdStatus.Text = "Listening...";

                Task listenTask = new Task(() =>
                {
                    MusicIdResult result = null;
                    try
                    {
                        // An exception here is logged and leaves result null, which ShowResult
                        // treats the same as no match.
                        result = new MusicIdStream().Identify();
                    }
                    catch (Exception ex)
                    {
                        Xamarin.Insights.Report(ex);
                        DataLogic.InsertError("SongIdSearch", "Identify", ex.Message + "---" + ex.InnerException);
                    }
                    // ShowResult changes views and starts an activity, which must happen on the UI
                    // thread; that is why it goes through RunOnUiThread instead of being called
                    // from the task.
                    RunOnUiThread(() => ShowResult(result));
                });
                listenTask.Start();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SongIdSearch", "btnListen_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        private void ShowResult(MusicIdResult result)
        {
            try
            {
                if (result == null)
                {
                    lblSongIdStatus.Text = "No match found. Tap Listen to try again.";
                    clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! We could not recognise this song. Please try again.");
                    return;
                }

                // A null song or artist shows as empty text beside the dash, because string
                // concatenation turns null into an empty string.
                lblSongIdStatus.Text = result.Song + " - " + result.Artist;

                // Class.ForName throws when the name is not a class of the app. The catch below
                // then logs the error, and no result screen opens.
                Intent intentResult = string.IsNullOrEmpty(strResultClassName)
                    ? new Intent(this, typeof(GracenoteResult))
                    : new Intent(this, Java.Lang.Class.ForName(strResultClassName));

                // GracenoteResult puts "http://" in front of the cover addresses itself.
                string strCover = RemoveScheme(result.CoverUrl);
                // The same cover address, with its scheme removed, fills both the large and the
                // medium cover extras.
                intentResult.PutExtra("album", result.Album);
                intentResult.PutExtra("song", result.Song);
                intentResult.PutExtra("artist", result.Artist);
                intentResult.PutExtra("cover1080", strCover);
                intentResult.PutExtra("covermedium", strCover);
                StartActivity(intentResult);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SongIdSearch", "ShowResult", ex.Message + "---" + ex.InnerException);
            }
        }

        private string RemoveScheme(string strUrl)
        {
            if (string.IsNullOrEmpty(strUrl))
            {
                return "";
            }
            int iIndex = strUrl.IndexOf("://");
            return iIndex < 0 ? strUrl : strUrl.Substring(iIndex + 3);
        }
    }
}
