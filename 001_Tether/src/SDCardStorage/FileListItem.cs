/*
 * Plain description of one media file on storage, as listed for playback.
 */
namespace me.lanrovia.tether.SDCardStorage
{
    public class FileListItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        // "audio" or "video"
        public string MimeType { get; set; }
    }
}
