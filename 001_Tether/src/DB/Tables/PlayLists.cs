/*
 * SQLite table of playlists, one row per playlist, keyed by a local ID that sqlite-net assigns on
 * insert.
 */
using SQLite;

namespace me.lanrovia.tether.DB.Tables
{
    [Table("PlayLists")]
    public class PlayLists
    {
        [PrimaryKey, AutoIncrement]
        public int UserPlaylistLocalID { get; set; }
        public string UserPlaylist_Name { get; set; }
        public bool UserPlaylist_UserCreated { get; set; }
        public int UserExternalID { get; set; }
        public long UserPlaylistExternalID { get; set; }
    }
}
