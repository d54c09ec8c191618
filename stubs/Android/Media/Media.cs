// Stands in for Android.Media (Mono.Android): MediaPlayer plays nothing, counts time and completes on the device's "ended".
using System;
using System.Diagnostics;
using Android.Runtime;
using AndroidStub;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        readonly MediaClock clock = new MediaClock();
        bool prepared;
        public MediaPlayer() { }

        public event EventHandler Prepared;
        public event EventHandler Completion;
        IOnPreparedListener preparedListener;
        IOnCompletionListener completionListener;
        public void SetOnPreparedListener(IOnPreparedListener listener) => preparedListener = listener;
        public void SetOnCompletionListener(IOnCompletionListener listener) => completionListener = listener;

        string source;
        public void SetDataSource(string path)
        {
            if (source != null) throw new Java.Lang.IllegalStateException("setDataSource in state " + (prepared ? "prepared" : "initialized"));
            source = path;
        }
        public void Prepare()
        {
            if (source == null) throw new Java.Lang.IllegalStateException("prepare without a data source");
            clock.Load(source);
            prepared = true;
        }
        // Prepared is heard on the UI queue, as on a phone.
        public void PrepareAsync()
        {
            // PrepareAsync prepares at once here; Android prepares in the background.
            Prepare();
            Device.RunOnUi(() =>
            {
                preparedListener?.OnPrepared(this);
                Prepared?.Invoke(this, EventArgs.Empty);
            });
        }
        public void Start()
        {
            if (!prepared) return;
            if (!clock.IsPlaying) Device.AddLog("media: playing " + source);
            clock.Start(() =>
            {
                Device.AddLog("media: ended " + source);
                completionListener?.OnCompletion(this);
                Completion?.Invoke(this, EventArgs.Empty);
            });
        }
        public void Pause() => clock.Pause();
        public void SeekTo(int msec) => clock.SeekTo(msec);
        public void Reset() { if (clock.IsPlaying) Device.AddLog("media: stopped " + source); clock.Stop(); source = null; prepared = false; }
        /// <summary>
        /// Release only resets here, so the player can be used again; Android's released player
        /// cannot.
        /// </summary>
        public void Release() => Reset();
        public bool IsPlaying => clock.IsPlaying;
        public int CurrentPosition => clock.Position;
        /// <summary>
        /// Once prepared, every source reports 180000 ms here whatever the file holds; Android's
        /// player reports the file's real length.
        /// </summary>
        public int Duration => prepared ? clock.Duration : 0;

        public interface IOnPreparedListener : IJavaObject { void OnPrepared(MediaPlayer mp); }
        public interface IOnCompletionListener : IJavaObject { void OnCompletion(MediaPlayer mp); }
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// The type is ignored; Android gives other default URIs for the ringtone and alarm types.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri([GeneratedEnum] RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    [Flags] public enum RingtoneType { Notification = 2 }

    // Reads the tags of a music file from its ID3v1 tail (artist, album, title); nothing else.
    public class MediaMetadataRetriever : Java.Lang.Object
    {
        string path;
        public void SetDataSource(string path) => this.path = path;
        /// <summary>
        /// Always null here, even for a file with embedded artwork that Android's retriever would
        /// return.
        /// </summary>
        public byte[] GetEmbeddedPicture() => null;
        public void Release() => path = null;
        public string ExtractMetadata([GeneratedEnum] MetadataKey keyCode)
        {
            if (path == null || !System.IO.File.Exists(path)) return null;
            var bytes = System.IO.File.ReadAllBytes(path);
            if (bytes.Length < 128 || bytes[bytes.Length - 128] != 'T' || bytes[bytes.Length - 127] != 'A' || bytes[bytes.Length - 126] != 'G') return null;
            int offset = keyCode switch { MetadataKey.Title => 3, MetadataKey.Artist => 33, MetadataKey.Album => 63, _ => -1 };
            if (offset < 0) return null;
            string v = System.Text.Encoding.Latin1.GetString(bytes, bytes.Length - 128 + offset, 30).TrimEnd('\0', ' ');
            return v.Length == 0 ? null : v;
        }
    }

    public enum MetadataKey { Album = 1, Artist = 2, Title = 7 }
}

namespace AndroidStub
{
    // Position of a stand-in player: runs while started; the device's "ended" takes every started one to its end.
    internal class MediaClock
    {
        readonly Stopwatch watch = new Stopwatch();
        int basePosition;
        Action onEnd;
        public int Duration { get; private set; } = 180000;
        public bool IsPlaying => watch.IsRunning;
        public int Position => Math.Min(Duration, basePosition + (int)watch.ElapsedMilliseconds);

        public void Load(string source) { basePosition = 0; watch.Reset(); }
        public void Start(Action ended)
        {
            onEnd = ended;
            if (watch.IsRunning) return;
            watch.Start();
            Device.MediaEnded += End;
        }
        public void Pause()
        {
            if (!watch.IsRunning) return;
            basePosition = Position;
            watch.Reset();
            Device.MediaEnded -= End;
        }
        public void Stop() { Pause(); basePosition = 0; }
        public void SeekTo(int msec) { basePosition = Math.Max(0, Math.Min(msec, Duration)); if (watch.IsRunning) watch.Restart(); }

        void End()
        {
            Pause();
            basePosition = Duration;
            var ended = onEnd;
            if (ended != null) Device.RunOnUi(ended);
        }
    }
}
