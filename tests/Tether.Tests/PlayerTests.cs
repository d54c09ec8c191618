/*
 * Plays lists from each screen that opens the player, then checks the player's screen dump and the
 * log of what was played. SignInWithMusicFiles is the shared setup, also used by other test
 * classes: it puts two dummy songs on the fake SD card, signs in, stops the device and starts the
 * app again, so each test begins on Home. The theory cases pass device commands separated by ';',
 * which are run one by one.
 */
using System.IO;
using AndroidStub;
using Xunit;

namespace Tether.Tests
{
    // Player, opened from each screen that plays a list, on the device.
    public class PlayerTests
    {
        // A new user of their own (a Facebook account and a server user) with two songs in the SD card's Music folder,
        // at the second start, when the media channels have been loaded.
        public static string SignInWithMusicFiles()
        {
            string folder = TestServer.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "sdcard", "Music"));
            // The files hold 100 zero bytes; the tests check only their names and paths in the
            // player and the log.
            File.WriteAllBytes(Path.Combine(folder, "sdcard", "Music", "song_a.mp3"), new byte[100]);
            File.WriteAllBytes(Path.Combine(folder, "sdcard", "Music", "song_b.mp3"), new byte[100]);
            // The folder's own name serves as the account name, so each call gets a user distinct
            // from every earlier test.
            AppStartTests.SignIn(folder, new[] { Path.GetFileName(folder), Path.GetFileName(folder) + "@tether.example", "Test User", "male", "01/15/1990" });
            // Stopping and starting again gives the second start the setup needs; StartApp must
            // land on Home.
            Device.Stop();
            Assert.Equal("Home", AppStartTests.StartApp(folder));
            // Reading the log once here keeps the setup's entries out of the checks each test
            // makes later.
            Device.Run("log");
            return folder;
        }

        [Theory]
        [InlineData("tap btnLeftTopCircle;row gridViewMedia 0", "@lblNowPlaying \"Last Played...\"", "youtube: playing TtSong00001")]
        [InlineData("tap btnMyIamgeView;row gvChartItems 1", "@lblHeaderTitle \"New Releases\"", "youtube: playing TtSong00008")]
        [InlineData("tap btnLeftBottomCircle;row gridArchiveMain 0;row grdArchiveSub 1;row lstArchiveSubDetails 0", "@lblHeaderTitle \"Archive\"", "youtube: playing TtSong00005")]
        [InlineData("type txtsearch Amr;tap btnSearch;row lstYouTubeSearch 2", "@lblHeaderTitle \"Amr Diab Greatest Hits\"", "youtube: playing TtSong00001")]
        [InlineData("tap btnImgBottom;row musicwall_gridMusicWallItems 1;wait 1;tap btnLibrarySongs;row listView1 1", "@lblNowPlaying \"2 of 2\"", "Music/song_b.mp3")]
        [InlineData("tap btnImgBottom;row musicwall_gridMusicWallItems 1;wait 1;row listView1 0;row listView1 0", "@player_SongName \"song_a.mp3\"", "Music/song_a.mp3")]
        public void EachScreenPlaysItsList(string commands, string shown, string played)
        {
            SignInWithMusicFiles();
            // Each case's commands are split on ';' and sent to the device in order; the player
            // must then be on top with the expected label and log line.
            foreach (string command in commands.Split(';')) Device.Run(command);
            Assert.Equal("Player", Device.Top.GetType().Name);
            Assert.Contains(shown, Device.Run("screen"));
            Assert.Contains(played, Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void EndOfSongPlaysTheNextAndRotationKeepsIt()
        {
            SignInWithMusicFiles();
            Device.Run("tap btnMyIamgeView");
            Device.Run("row gvChartItems 1");
            // 'ended' finishes the current song; the counter moving to "2 of 3" and a media log
            // line for the preview file show that the next item plays through the media player.
            Device.Run("ended");
            Assert.Contains("@lblNowPlaying \"2 of 3\"", Device.Run("screen"));
            Assert.Contains("media: playing " + TestServer.Url + "media/preview_song9.mp3", Device.Run("log"));
            // Tapping the counter label must produce no output.
            Assert.Equal("", Device.Run("tap lblNowPlaying"));

            // Landscape drops the scroll view but keeps the controller; after rotating back, the
            // same song must still be shown, so the position survives both rotations.
            Device.Run("rotate");
            string landscape = Device.Run("screen");
            Assert.DoesNotContain("@scrollView", landscape);
            Assert.Contains("@playerController", landscape);
            Device.Run("rotate");
            Assert.Contains("@player_SongName \"Ghareeb\"", Device.Run("screen"));

            // A second end reaches the last item, "3 of 3", which plays through youtube again.
            Device.Run("ended");
            Assert.Contains("@lblNowPlaying \"3 of 3\"", Device.Run("screen"));
            Assert.Contains("youtube: playing TtSong00003", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void PlayedSongsGoToHistoryAndEachRowPlaysItsOwn()
        {
            SignInWithMusicFiles();
            // Plays song_a and then song_b from the library, then the second chart item, lets it
            // end so its successor plays, and opens music wall item 0, the history list.
            foreach (string command in ("tap btnImgBottom;row musicwall_gridMusicWallItems 1;wait 1;tap btnLibrarySongs;row listView1 0;back;row listView1 1;back;back;back;"
                + "tap btnMyIamgeView;row gvChartItems 1;ended;back;back;tap btnImgBottom;row musicwall_gridMusicWallItems 0").Split(';')) Device.Run(command);
            // History lists the newest first: the song that followed the ended one, the chart
            // song, then song_b and song_a.
            string history = "(?s)row 0:.*\"Ghareeb\".*row 1:.*\"Happy\".*row 2:.*\"song_b.mp3\".*row 3:.*\"song_a.mp3\"";
            Assert.Matches(history, Device.Run("screen"));

            string[] played = { "media: playing " + TestServer.Url + "media/preview_song9.mp3", "youtube: playing TtSong00008", "media: playing .*/song_b.mp3", "media: playing .*/song_a.mp3" };
            for (int i = 0; i < played.Length; i++)
            {
                // Reading the log first lets the match below see only what tapping this row
                // played.
                Device.Run("log");
                Device.Run("row lstPlaylist " + i);
                Assert.Contains("@lblHeaderTitle \"HISTORY\"", Device.Run("screen"));
                Assert.Matches(played[i], Device.Run("log"));
                Device.Run("back");
            }
            // Replaying rows must not reorder the list; the same four rows remain in the same
            // order afterwards.
            Assert.Matches(history, Device.Run("screen"));
            Device.Stop();
        }
    }
}
