/*
 * SQLite table of songs in playlists, one row per song, mapped by sqlite-net attributes and keyed
 * by a local ID.
 */
using SQLite;

namespace me.lanrovia.tether.DB.Tables
{
    [Table("PlayListItems")]
    public class PlayListItems
    {
        /// <summary>
        /// sqlite-net fills this on insert and ignores any value set beforehand.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int UPDetail_LocalID { get; set; }
        public long UserPlaylistExternaID { get; set; }
        public long UPDetail_ExternalID { get; set; }
        public string UPDetail_SongName { get; set; }
        public string UPDetail_AlbumName { get; set; }
        public string UPDetail_ArtistName { get; set; }
        public string UPDetail_LocalPath { get; set; }
        public string UPDetail_ServerPath { get; set; }
        public int UPDetail_Order { get; set; }
        public bool UPDetail_AllowShare { get; set; }
        public string UPDetail_ImageURL { get; set; }
    }
}
