/*
 * Signs in a free user with PlayerTests.SignInWithMusicFiles, then drives the Archive and Live
 * Archive screens through Device commands. One test walks archive levels down to a playlist and
 * adds, shares and plays its first song. Another checks that locked archive and event entries
 * offer an upgrade that billing refuses. A third checks that an event preview starts and stops on
 * repeated taps and that a refused purchase adds nothing. Assertions read the screen dump and the
 * device log, and each test ends with Device.Stop.
 */
using AndroidStub;
using Xunit;

namespace Tether.Tests
{
    // Archive and Live Archive for a free user, on the device.
    public class ArchiveTests
    {
        [Fact]
        public void ArchiveLevelsLeadToSongsThatPlayAreAddedAndShared()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnLeftBottomCircle");
            Device.Run("row gridArchiveMain 0");
            // The (?s) flag lets "." cross line breaks, so the two artist names may sit on later
            // rows of the dump, but they must come in this order.
            Assert.Matches("(?s)@tvArchiveMainDisplayName \"Golden Era\".*\"Umm Kulthum\".*\"Fairuz\"", Device.Run("screen"));
            // The first sub row leads to Live Concerts, and its first row in turn lists the song
            // Enta Omri.
            Device.Run("row grdArchiveSub 0");
            Assert.Contains("@tvArchiveSubName \"Live Concerts\"", Device.Run("screen"));
            Device.Run("row grdArchiveSub 0");
            Assert.Contains("@txtPlaylistItemName \"Enta Omri\"", Device.Run("screen"));

            // The last word names the control inside the row to tap, here the row's options
            // button.
            Device.Run("row lstArchiveSubDetails 0 btnMoreOptions_");
            Device.Run("menu menu_addplaylist");
            // A new playlist Classics is created from the dialog and then chosen as row 0 of the
            // playlist list.
            Device.Run("tap btnAddNewPlaylist");
            Device.Run("type txtNewPlaylist Classics");
            Device.Run("tap btnAddNewPlaylist2");
            Device.Run("row lstAllPlaylists 0");
            Assert.Contains("alert: Added to playlist: Classics", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("row lstArchiveSubDetails 0 btnMoreOptions_");
            Device.Run("menu menu_from_youtube");
            // Sharing from YouTube sends the song name as the subject and its watch URL, ending in
            // TtSong00004, as the text.
            Assert.Contains("subject=Enta Omri text=https://www.youtube.com/watch?v=TtSong00004", Device.Run("log"));
            Device.Run("row lstArchiveSubDetails 0 btnPlayListItemPlay");
            Assert.Contains("youtube: playing TtSong00004", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void LockedArchiveAndEventAskAFreeUserToUpgrade()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnLeftBottomCircle");
            // Main archive row 1 is locked for a free user, and cancelling the prompt stays on
            // ArchiveMain.
            Device.Run("row gridArchiveMain 1");
            Assert.Contains("@txtGoToBilling \"UPGRADE\"", Device.Run("screen"));
            Device.Run("tap txtCancelBilling");
            Assert.Equal("ArchiveMain", Device.Top.GetType().Name);

            Device.Run("tap imgActivityStart");
            Device.Run("tap btnmenu");
            Device.Run("tap flyout_live_archive");
            // Event row 2 is locked. A refused purchase shows the toast and leaves the user on
            // LiveArchive.
            Device.Run("row gridArchiveItems 2");
            Device.Run("tap btnUnLockNow");
            Assert.Contains("toast: Sorry!! Your purchase was not completed.", Device.Run("log"));
            Assert.Equal("LiveArchive", Device.Top.GetType().Name);
            Device.Stop();
        }

        [Fact]
        public void EventPreviewPlaysAndStopsAndARefusedPurchaseAddsNothing()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnmenu");
            Device.Run("tap flyout_live_archive");
            Device.Run("row gridArchiveItems 0");
            Device.Run("row livearchive_listView_events 0");
            // Tapping the same event row twice starts and then stops its preview. Without (?s),
            // ".*" cannot cross lines, so the two log lines must be adjacent and in this order.
            Device.Run("row livearchive_listView_events 0");
            Assert.Matches("media: playing .*preview101.mp3\nmedia: stopped .*preview101.mp3", Device.Run("log"));

            // Adding event row 1 asks for a purchase. After the refusal, Home must hold no
            // LiveArchiveDetails activity.
            Device.Run("row livearchive_listView_events 1 btnlivearchivecell_play");
            Device.Run("menu livearchivepopupmenu_additem");
            Assert.Contains("toast: Sorry!! Your purchase was not completed.", Device.Run("log"));
            Device.Run("tap btnActionBarMenu");
            Assert.Equal("Home", Device.Top.GetType().Name);
            Assert.DoesNotContain(Device.Activities, a => a.GetType().Name == "LiveArchiveDetails");
            Device.Run("tap btnImgBottom");
            // Wall row 2, where PurchasedSongWaitsThenDownloadsAndPlays later finds a bought song,
            // must still have no rows.
            Device.Run("row musicwall_gridMusicWallItems 2");
            Assert.Contains("@lstPlaylist (0 rows)", Device.Run("screen"));
            Device.Stop();
        }
    }
}
