/*
 * Checks keyword search from Home into the pager's three source tabs. Search signs in a fresh
 * user, types the keyword, taps search and returns the screen dump of what opens. The tests then
 * switch tabs, tap rows or buttons inside rows, and pick menu items, reading the log for player,
 * playlist, share and alert entries. Playlists made here are checked again through the music wall.
 * An empty keyword, a keyword with no match and a search with no network make up the edge cases.
 */
using System.Linq;
using AndroidStub;
using Xunit;

namespace Tether.Tests
{
    // Home's search into SlidingPager's YouTube, OnRadio and Dozzan lists, on the device.
    public class SearchTests
    {
        /// <summary>
        /// Leaves the device running and signed in; each caller stops it at the end.
        /// </summary>
        static string Search(string keyword)
        {
            AppStartTests.SignIn(TestServer.NewFolder());
            // Reading the log first keeps sign-in entries out of later log checks.
            Device.Run("log");
            Device.Run("type txtsearch " + keyword);
            Device.Run("tap btnSearch");
            return Device.Run("screen");
        }

        [Fact]
        public void KeywordListsTheSongInEachSource()
        {
            string youTube = Search("Nour");
            Assert.StartsWith("SlidingPager", youTube);
            // "(1 rows)" is the dump's row count, so the keyword must match exactly one YouTube
            // entry.
            Assert.Contains("@lstYouTubeSearch (1 rows)", youTube);
            Assert.Contains("\"Amr Diab - Nour El Ain\"", youTube);
            Device.Run("tap tabOnRadio");
            // The OnRadio tab is checked through the name shown in its search field rather than
            // through a row count.
            Assert.Contains("@txtSearchName \"Nour El Ain\"", Device.Run("screen"));
            Device.Run("tap tabDozzan");
            Assert.Contains("@lstDozzanSearch (1 rows)", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void RowAndPlayButtonOpenPlayer()
        {
            Search("Nour");
            Device.Run("row lstYouTubeSearch 0");
            Assert.Equal("Player", Device.Top.GetType().Name);
            Assert.Contains("youtube: playing TtSong00002", Device.Run("log"));
            Device.Run("back");
            Device.Run("tap tabOnRadio");
            // A third word names a button inside row 0 to tap instead of the row itself; here that
            // button opens the player with the same song.
            Device.Run("row lstSoundCloudSearch 0 imgBtnSoundCloudAddPlaylist");
            Assert.Equal("Player", Device.Top.GetType().Name);
            Assert.Contains("@player_SongName \"Nour El Ain\"", Device.Run("screen"));
            Assert.Contains("youtube: playing TtSong00002", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void AddToNewPlaylistThenMusicWallShowsIt()
        {
            Search("Nour");
            // Opens the row's own menu button, which leads to the playlist chooser where a new
            // playlist can be made.
            Device.Run("row lstYouTubeSearch 0 btnSongMenu");
            Device.Run("menu action_options_addto");
            Device.Run("tap btnAddNewPlaylist");
            Device.Run("type txtNewPlaylist Road");
            Device.Run("tap btnSaveNewPlaylist");
            Assert.Contains("@lblPlayList \"Road\"", Device.Run("screen"));
            // Picking the new playlist adds the song and raises an alert, which must be dismissed
            // with OK before going on.
            Device.Run("row lstPlayListNames 0");
            Assert.Contains("alert: Added to playlist: Road", Device.Run("log"));
            Device.Run("button OK");

            Device.Run("back");
            Device.Run("tap btnImgBottom");
            // The new playlist is expected at music wall item 4, and its page lists the added
            // song.
            Device.Run("row musicwall_gridMusicWallItems 4");
            string items = Device.Run("screen");
            Assert.Contains("@txtPageTitle \"Road\"", items);
            Assert.Contains("\"Amr Diab - Nour El Ain\"", items);
            Device.Stop();
        }

        [Fact]
        public void DozzanRowsPlayTheirOwnSongsAndAddToOnePlaylist()
        {
            // An Arabic keyword fills the Dozzan list with at least two rows; row 1 must play its
            // own song.
            Search("عمرو");
            Device.Run("tap tabDozzan");
            Device.Run("row lstDozzanSearch 1");
            Assert.Contains("@player_SongName \"Nour El Ain\"", Device.Run("screen"));
            // Two backs leave the player and the pager, returning to Home before the next search.
            Device.Run("back");
            Device.Run("back");

            foreach (string command in ("type txtsearch Amr;tap btnSearch;row lstYouTubeSearch 0 btnSongMenu;menu action_options_addto;tap btnAddNewPlaylist;type txtNewPlaylist Road;tap btnSaveNewPlaylist;"
                + "row lstPlayListNames 0;button OK;tap tabDozzan;row lstDozzanSearch 0 btnMenu;menu add_to_playlist;row lstPlayLists 0;button OK;"
                + "row lstDozzanSearch 1 btnMenu;menu add_to_playlist;row lstPlayLists 0;button OK").Split(';')) Device.Run(command);
            // Exactly three alerts, one for the YouTube row and one for each of the two Dozzan
            // rows, all added to the playlist made at the start.
            Assert.Equal(3, Device.Run("log").Split('\n').Count(l => l == "alert: Added to playlist: Road"));

            // the Dozzan rows have no path, so Player leaves them out; the YouTube row under them still plays
            Device.Run("back");
            Device.Run("tap btnImgBottom");
            Device.Run("row musicwall_gridMusicWallItems 4");
            Device.Run("row lstPlaylist 2");
            Assert.Contains("@player_SongName \"Amr Diab - Tamally Maak\"", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void ShareSendsTheChooser()
        {
            Search("Nour");
            Device.Run("row lstYouTubeSearch 0 btnSongMenu");
            Device.Run("menu action_options_share");
            // The share intent goes through a chooser and carries the song title as subject and
            // its watch link as text.
            Assert.Contains("intent: chooser \"Share via\": android.intent.action.SEND type=text/plain subject=Amr Diab - Nour El Ain text=https://www.youtube.com/watch?v=TtSong00002", Device.Run("log"));
            Device.Run("tap tabDozzan");
            Device.Run("row lstDozzanSearch 0 btnMenu");
            Device.Run("menu share");
            // Sharing a Dozzan row builds the subject and text from that row's own Arabic strings.
            Assert.Contains("subject=نور العين text=نور العين - عمرو دياب", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void EmptyKeywordDoesNothingAndNoMatchShowsEmptyLists()
        {
            AppStartTests.SignIn(TestServer.NewFolder());
            // With an empty keyword, Home stays on top and nothing opens.
            Device.Run("tap btnSearch");
            Assert.Equal("Home", Device.Top.GetType().Name);

            Device.Run("log");
            Device.Run("type txtsearch qqqzzz");
            // The keyboard's search action starts the same search as the button.
            Device.Run("ime txtsearch search");
            Assert.Contains("@lstYouTubeSearch (0 rows)", Device.Run("screen"));
            Device.Run("tap tabOnRadio");
            Assert.Contains("@lstSoundCloudSearch (0 rows)", Device.Run("screen"));
            Device.Run("tap tabDozzan");
            Assert.Contains("@lstDozzanSearch (0 rows)", Device.Run("screen"));
            // No alerts are raised: results with no match show as empty lists, not as an error
            // message.
            Assert.DoesNotContain("alert:", Device.Run("log"));

            // with no network the search fails and its progress dialog goes away
            Device.Run("back");
            // Turning the network off raises a dialog, which the OK tap dismisses before searching
            // again.
            Device.Run("network off");
            Device.Run("button OK");
            Device.Run("ime txtsearch search");
            Assert.DoesNotContain("Searching. Please wait...", Device.Run("screen"));
            Device.Stop();
        }
    }
}
