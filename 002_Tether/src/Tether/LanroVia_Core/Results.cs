/*
 * Result data classes made only of public auto-properties, with no logic. Nullable members (bool?,
 * int?, long?, DateTime?) keep a missing value as null, so readers must decide how null counts.
 * Non-nullable members fall back to false, 0 or DateTime.MinValue when no value is set. Ids differ
 * in width: the playlist ids are long, while the ticket, channel and archive ids are int.
 */
using System;

namespace Tether
{
    public class TokenModel
    {
        /// <summary>
        /// The lowercase names are kept as written; renaming one changes the field name that
        /// name-based serialization matches.
        /// </summary>
        public string access_token { get; set; }
        public int userId { get; set; }
    }

    public class TetherWebApi_GetAppVersion_DownloadLink_Result
    {
        public string version { get; set; }
        public string urllink { get; set; }
    }

    public class TetherWebAPI_SelectUserPlaylist_Result
    {
        public long UserPlaylist_ID { get; set; }
        public string UserPlaylist_Name { get; set; }
        public bool UserPlaylist_UserCreated { get; set; }
    }

    public class TetherWebAPI_SelectUserPlaylistDetails_Result
    {
        public long UPDetail_ID { get; set; }
        /// <summary>
        /// Declared as long, the same type as UserPlaylist_ID, so the two compare without
        /// conversion.
        /// </summary>
        public long Fk_Users_UsersPlaylists { get; set; }
        public string UPDetail_SongName { get; set; }
        public string UPDetail_AlbumName { get; set; }
        public string UPDetail_ArtistName { get; set; }
        public string UPDetail_LocalPath { get; set; }
        public string UPDetail_ServerPath { get; set; }
        public string UPDetail_ImageURL { get; set; }
        public int UPDetail_Order { get; set; }
        public bool UPDetail_AllowShare { get; set; }
    }

    public class TetherWebAPI_GetTicket_Result
    {
        public int UT_ID { get; set; }
        public string UT_Subject { get; set; }
    }

    public class TetherWebAPI_GetTicketDetails_Result
    {
        public int UTD_ID { get; set; }
        public string UTD_Sender { get; set; }
        public string UTD_MessageBody { get; set; }
        /// <summary>
        /// When left unset this is DateTime.MinValue, not null, unlike User_BirthDate below.
        /// </summary>
        public DateTime UTD_InsertedDate { get; set; }
        public int Fk_Users_TicketsStatus { get; set; }
    }

    public class TetherWebAPI_GetTicketsCategories_Result
    {
        public int Category_ID { get; set; }
        public string Category_Name { get; set; }
    }

    public class TetherWebAPI_GetUserDetails_Result
    {
        public string Email { get; set; }
        public string UserSocial_Photo { get; set; }
        public string User_Fname { get; set; }
        public string User_Gender { get; set; }
        public string UserSocial_ExternalSocialID { get; set; }
        public DateTime? User_BirthDate { get; set; }
    }

    public class ChannelModel
    {
        public int Id { get; set; }
        public string EnglishName { get; set; }
        public string Logo { get; set; }
        public string Channel_ImageMD5 { get; set; }
        public int Channel_Order { get; set; }
        /// <summary>
        /// A plain bool, so an unset value reads as false, unlike the bool? ShowForUnsubscribe
        /// flags of the archive and chart results.
        /// </summary>
        public bool Channel_ShowForUnsubscribe { get; set; }
    }

    public class TetherWebAPI_GetChannelPlaylist_Result
    {
        /// <summary>
        /// Song fields come in parallel sets with iTunes, YouTube and SoundCloud prefixes. Each is
        /// a separate string that is null when unset, and nothing here prefers one set over
        /// another.
        /// </summary>
        public string iTunesAlbumImage { get; set; }
        public string YouTubeImage { get; set; }
        public string SoundCloudArtWorkURL { get; set; }
        public string iTunesSongName { get; set; }
        public string YouTubeSongTitle { get; set; }
        public string SoundCloudTitle { get; set; }
        public string iTunesArtistName { get; set; }
        public string iTunesAlbumName { get; set; }
        public string iTunesSongLink { get; set; }
        public string youtubeLink { get; set; }
        public string SoundCloudDownloadURL { get; set; }
        public int from_minutes { get; set; }
    }

    public class TetherWebAPI_GetArchivedEvents_Result
    {
        public int Album_ID { get; set; }
        public string Album_EName { get; set; }
        public string Album_Image { get; set; }
        /// <summary>
        /// Has three states: true, false or null. A test such as == true treats null as false,
        /// while reading .Value on null throws.
        /// </summary>
        public bool? Album_ShowForUnsubscribe { get; set; }
    }

    public class TetherWebAPI_GetEventDetails_Result
    {
        public int Content_ID { get; set; }
        public string Content_EName { get; set; }
        public string Artist_EName { get; set; }
        public string Artist_Image { get; set; }
        public string Content_ImageURL { get; set; }
        public string Content_Preview { get; set; }
        public string UPDetail_ServerPath { get; set; }
        public int fk_status { get; set; }
        /// <summary>
        /// Null when no value is set; reading .Value then throws InvalidOperationException.
        /// </summary>
        public long? FK_playListDetailsID { get; set; }
    }

    public class TetherWebAPI_GetArchiveMainList_Result
    {
        public int ArchiveMainList_ID { get; set; }
        public string ArchiveMainList_DisplayName { get; set; }
        public string ArchiveMainList_ImageURL { get; set; }
        public bool? ArchiveMainList_ShowForUnsubscribe { get; set; }
    }

    public class TetherWebAPI_GetArchiveSubList_Result
    {
        public int ArchiveSubList_ID { get; set; }
        /// <summary>
        /// May be null; comparing it with an int using == gives false in that case, so such a row
        /// equals no int id.
        /// </summary>
        public int? Fk_CMS_ArchiveMainList { get; set; }
        public string ArchiveSubList_DisplayName { get; set; }
        public string ArchiveSubList_ImageURL { get; set; }
        /// <summary>
        /// A bool?, like the ShowForUnsubscribe flags, so code that branches on it must choose how
        /// null counts.
        /// </summary>
        public bool? ArchiveSubList_containsongs { get; set; }
        public bool? ArchiveSubList_ShowForUnsubscribe { get; set; }
    }

    public class TetherWebAPI_GetArchiveSubDetailsList_Result
    {
        public string SongName { get; set; }
        public string ArtistName { get; set; }
        public string AlbumName { get; set; }
        public string ArtWork { get; set; }
        public string YouTubeWatchLink { get; set; }
    }

    public class TetherWebAPI_ChartGetList_Result
    {
        public int ChartRouter_ID { get; set; }
        public string ChartRouter_DisplayName { get; set; }
        public string ChartRouter_ImageURL { get; set; }
        public string ChartRouter_table { get; set; }
        public bool? ChartRouter_containsongs { get; set; }
        public bool? ChartRouter_ShowForUnsubscribe { get; set; }
        /// <summary>
        /// Null when the count is not set; GetValueOrDefault() turns that into 0.
        /// </summary>
        public int? ChartRouter_NumberOFItems { get; set; }
    }

    public class TetherWebAPI_ChartGetSongsList_Result
    {
        public string ArtWork { get; set; }
        public string SongName { get; set; }
        public string ArtistName { get; set; }
        public string AlbumName { get; set; }
        public string iTunesDownloadLink { get; set; }
        public string YouTubeWatchLink { get; set; }
        public string SoundCloudDownload { get; set; }
        public string BeatPortPreview { get; set; }
    }

    public class DozzanSearchResult
    {
        public string track_name_ar { get; set; }
        public string performer_name_ar { get; set; }
        public string cover { get; set; }
    }
}
