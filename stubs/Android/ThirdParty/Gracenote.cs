// Stands in for the Gracenote MusicID SDK: identifies the song playing near the device (the device's "nearby" command).
using AndroidStub;

namespace Gracenote
{
    public class MusicIdResult
    {
        public string Artist { get; set; }
        public string Song { get; set; }
        public string Album { get; set; }
        public string CoverUrl { get; set; }
    }

    public class MusicIdStream
    {
        public MusicIdStream() { }

        // Null when nothing is playing near the device.
        public MusicIdResult Identify()
        {
            string[] nearby = Device.Nearby;
            if (nearby == null) return null;
            return new MusicIdResult { Artist = nearby[0], Song = nearby[1], Album = nearby[2], CoverUrl = nearby[3] };
        }
    }
}
