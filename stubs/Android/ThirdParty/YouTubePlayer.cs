// Stands in for the YouTube Android Player API binding (Com.Google.Android.Youtube.Player), only the members the app calls.
using System.Diagnostics;
using AndroidStub;

namespace Com.Google.Android.Youtube.Player
{
    public class YouTubeBaseActivity : global::Android.App.Activity { }

    public interface IYouTubePlayerProvider
    {
        void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener);
    }

    public interface IYouTubePlayerOnInitializedListener
    {
        void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason);
        void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored);
    }

    public interface IYouTubePlayerPlayerStateChangeListener
    {
        /// <summary>
        /// StandInPlayer never calls OnAdStarted or OnError.
        /// </summary>
        void OnAdStarted();
        void OnError(YouTubePlayerErrorReason reason);
        void OnLoaded(string videoId);
        void OnLoading();
        void OnVideoEnded();
        void OnVideoStarted();
    }

    public enum YouTubePlayerPlayerStyle { Chromeless }

    public enum YouTubePlayerErrorReason { }

    // Initialization never fails here, so no error dialog is ever asked for.
    public sealed class YouTubeInitializationResult : Java.Lang.Object
    {
        public bool IsUserRecoverableError => false;
        public global::Android.App.Dialog GetErrorDialog(global::Android.App.Activity activity, int requestCode) => null;
    }

    public interface IYouTubePlayer
    {
        void LoadVideo(string videoId);
        void LoadVideo(string videoId, int timeMillis);
        void Play();
        void Pause();
        bool IsPlaying { get; }
        void SeekToMillis(int milliSeconds);
        int CurrentTimeMillis { get; }
        int DurationMillis { get; }
        void SetFullscreen(bool fullscreen);
        void SetPlayerStyle(YouTubePlayerPlayerStyle style);
        void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener);
    }

    public class YouTubePlayerFragment : global::Android.App.Fragment, IYouTubePlayerProvider
    {
        StandInPlayer player;

        public void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener)
        {
            player ??= new StandInPlayer();
            // The developer key is not checked, and the listener always gets success, with
            // wasRestored false.
            Device.RunOnUi(() => listener.OnInitializationSuccess(this, player, false));
        }
    }

    // Plays nothing: it reports the listener's events and counts time while "playing"; the device's
    // "ended" command ends the video that was loaded last.
    class StandInPlayer : IYouTubePlayer
    {
        /// <summary>
        /// Every loaded video reports this fixed duration.
        /// </summary>
        const int VideoLength = 180000;
        static StandInPlayer current;

        static StandInPlayer()
        {
            Device.MediaEnded += () => Device.RunOnUi(() => current?.End());
        }

        readonly Stopwatch clock = new Stopwatch();
        IYouTubePlayerPlayerStateChangeListener listener;
        string videoId;
        int startMillis;

        public void LoadVideo(string videoId) => LoadVideo(videoId, 0);

        public void LoadVideo(string videoId, int timeMillis)
        {
            current = this;
            this.videoId = videoId;
            startMillis = timeMillis;
            clock.Restart();
            Device.AddLog("youtube: playing " + videoId);
            Device.RunOnUi(() =>
            {
                if (this.videoId != videoId) return;
                listener?.OnLoading();
                listener?.OnLoaded(videoId);
                listener?.OnVideoStarted();
            });
        }

        public void Play() { if (videoId != null) clock.Start(); }
        public void Pause() => clock.Stop();
        public bool IsPlaying => clock.IsRunning;
        public void SeekToMillis(int milliSeconds) { startMillis = milliSeconds; if (clock.IsRunning) clock.Restart(); else clock.Reset(); }
        public int CurrentTimeMillis => videoId == null ? 0 : System.Math.Min(VideoLength, startMillis + (int)clock.ElapsedMilliseconds);
        public int DurationMillis => videoId == null ? 0 : VideoLength;
        /// <summary>
        /// SetFullscreen and SetPlayerStyle do nothing here.
        /// </summary>
        public void SetFullscreen(bool fullscreen) { }
        public void SetPlayerStyle(YouTubePlayerPlayerStyle style) { }
        public void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener) => this.listener = listener;

        void End()
        {
            if (videoId == null || !clock.IsRunning) return;
            clock.Reset();
            startMillis = VideoLength;
            Device.AddLog("youtube: ended " + videoId);
            listener?.OnVideoEnded();
        }
    }
}
