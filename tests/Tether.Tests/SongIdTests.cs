/*
 * Runs Song ID from Home and from the flyout. Before each listen, 'nearby' sets the fields the
 * recognizer reports, and a bare 'nearby' gives it nothing to hear. An identified song is saved to
 * a new playlist and played. Each identified song is then listed, newest first, on the music
 * wall's Song ID page.
 */
using AndroidStub;
using me.lanrovia.tether;
using Xunit;

namespace Tether.Tests
{
    // Song ID from Home and from the flyout, on the device; the recognizer hears what `nearby` says is playing.
    public class SongIdTests
    {
        [Fact]
        public void SongPlayingNearbyIsIdentifiedStoredPlayedAndAdded()
        {
            PlayerTests.SignInWithMusicFiles();
            Assert.Equal(new Java.Lang.Class(typeof(GracenoteResult)).Name, clsStaticFunctions.strGracenoteResultClassName);
            // The second '|' field is the title that lblSongName must show after listening.
            Device.Run("nearby Amr Diab | Nour El Ain | Nour El Ain | 127.0.0.1/img/song2.png");
            Device.Run("tap btnSongIdText");
            Device.Run("tap btnListen");
            Assert.Contains("@lblSongName \"Nour El Ain\"", Device.Run("screen"));
            Device.Run("tap btnShowMenu");
            Device.Run("tap btnSaveToPlaylist");
            Device.Run("tap btnAddNewPlaylist");
            Device.Run("type txtNewPlaylist Found");
            Device.Run("tap btnSaveNewPlaylist");
            Device.Run("row ListViewPlayLists 0");
            Assert.Contains("alert: Added to playlist: Found", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("tap btnPlayNow");
            Assert.Contains("youtube: playing TtSong00002", Device.Run("log"));
            // Three backs return to Home before the second listen, which starts from the flyout.
            Device.Run("back");
            Device.Run("back");
            Device.Run("back");

            Device.Run("nearby Fairuz | Nassam Alayna El Hawa | Best of Fairuz | 127.0.0.1/img/song5.png");
            Device.Run("tap btnmenu");
            Device.Run("tap flyout_songID");
            Device.Run("tap btnListen");
            Assert.Contains("@lblSongName \"Nassam Alayna El Hawa\"", Device.Run("screen"));
            Device.Run("back");
            Device.Run("back");
            Device.Run("tap btnImgBottom");
            Device.Run("row musicwall_gridMusicWallItems 3");
            // Both identified songs are stored, with the latest in row 0.
            Assert.Matches("(?s)@txtPageTitle \"SONG ID\".*row 0:.*\"Nassam Alayna El Hawa\".*row 1:.*\"Nour El Ain\"", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void NothingPlayingGivesNoMatch()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("nearby");
            Device.Run("tap btnSongIdYellow");
            Device.Run("tap btnListen");
            // With nothing heard, the status label and an alert both report no match.
            Assert.Contains("@lblSongIdStatus \"No match found. Tap Listen to try again.\"", Device.Run("screen"));
            Assert.Contains("alert: Sorry!! We could not recognise this song. Please try again.", Device.Run("log"));
            // After no match, the search screen stays on top so Listen can be tapped again.
            Assert.Equal("SongIdSearch", Device.Top.GetType().Name);
            Device.Stop();
        }
    }
}
