/*
 * Plain data holders for search hits and playlist tracks, one class per source, with no logic of
 * their own.
 */
namespace MetadataIntegrity
{
    public class YouTubeSearchResult
    {
        public string Title { get; set; }
        public string Image { get; set; }
        // the watch URL of a video, or the playlist id when isplaylist
        public string TrackURL { get; set; }
        /// <summary>
        /// Youtube.Search sets this only for playlist hits, so check it before treating TrackURL as
        /// a link.
        /// </summary>
        public bool isplaylist { get; set; }
    }

    public class YoutubeTrack
    {
        public string Title { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Youtube.getplaylistitems always fills this with a full watch URL, never a bare ID.
        /// </summary>
        public string TrackURL { get; set; }
    }

    public class OnRadioSearchResult
    {
        public string Name { get; set; }
        public string ArtistName { get; set; }
        public string Image { get; set; }
        public string TrackURL { get; set; }
    }

    public class SoundCloudSearchResult
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public string TrackURL { get; set; }
    }

    public class iTunesSearchResult
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public string TrackURL { get; set; }
    }
}
