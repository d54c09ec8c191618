/*
 * Drives the Music Wall through Device commands after PlayerTests.SignInWithMusicFiles, each test
 * as its own server user. The tests cover creating, renaming, duplicating and deleting playlists,
 * the free-user limit, adding library songs and moving them between playlists, and a bought song
 * that waits for the server before it downloads. Run sends several commands in turn and returns
 * only the last output. NewPlaylist uses Run to create one playlist. ServerSongs reads a playlist
 * back through DataLogic, so a test can compare what the server holds with what the screen shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStub;
using me.lanrovia;
using Xamarin.InAppBilling;
using Xunit;

namespace Tether.Tests
{
    // Music Wall, its playlists' items and My Library, on the device; each user has a server user of their own.
    public class MusicWallTests
    {
        /// <summary>
        /// Every command runs, but earlier outputs are dropped. End the list with "screen" or "log"
        /// when the result is needed.
        /// </summary>
        static string Run(params string[] commands)
        {
            string output = "";
            foreach (string command in commands) output = Device.Run(command);
            return output;
        }

        /// <summary>
        /// Opens the new-playlist dialog, types the name and saves, then returns the screen dump. A
        /// refused name leaves its toast in the log instead.
        /// </summary>
        static string NewPlaylist(string name)
        {
            return Run("tap ActionBar_btnNew", "type playlistediting_txtPlayListName " + name, "tap playlistediting_btnSavePlayList", "screen");
        }

        [Fact]
        public void PlaylistsAreCreatedRenamedDuplicatedAndDeletedOnTheServer()
        {
            string folder = PlayerTests.SignInWithMusicFiles();
            // Saving with no name typed is refused with a toast, and the dialog is then cancelled.
            Run("tap btnImgBottom", "tap ActionBar_btnNew", "tap playlistediting_btnSavePlayList");
            Assert.Contains("toast: Please, Type Playlist Name", Device.Run("log"));
            Run("tap playlistediting_btnCanceldialog");
            // The first user playlist lands in grid row 4, after the four rows present from
            // sign-in.
            Assert.Contains("row 4:\n        ImageView @musicwallitem_imgCover\n        TextView @musicwallitem_txtName \"Drive\"", NewPlaylist("Drive"));
            // A second Drive is refused, because playlist names must be unique.
            NewPlaylist("Drive");
            Assert.Contains("toast: Playlist Name Already Exist", Device.Run("log"));
            Run("tap playlistediting_btnCanceldialog");

            // Row 4's menu renames Drive to Trip. Duplicating it then proposes "Duplicate of Trip"
            // as the name.
            Run("row musicwall_gridMusicWallItems 4 musicwallitem_imgMenu", "menu musicitemrename_btnMusicItemRenameMenu",
                "type playlistediting_txtPlayListName Trip", "tap playlistediting_btnSavePlayList");
            Run("row musicwall_gridMusicWallItems 4 musicwallitem_imgMenu", "menu musicitemrename_btnMusicItemDuplicateMenu");
            Assert.Contains("\"Duplicate of Trip\"", Device.Run("screen"));
            Run("type playlistediting_txtPlayListName Trip", "tap playlistediting_btnSavePlayList");
            Assert.Contains("toast: Playlist Name Already Exist", Device.Run("log"));
            // The delete confirmation names Trip for row 5, so the new Copy sits at row 4, ahead
            // of Trip.
            Run("type playlistediting_txtPlayListName Copy", "tap playlistediting_btnSavePlayList");
            Run("row musicwall_gridMusicWallItems 5 musicwallitem_imgMenu", "menu musicwallitem_btnMusicItemDelete");
            Assert.Contains("\"Trip playlist will be deleted.\"", Device.Run("screen"));
            Run("button OK");
            Device.Stop();

            // a new phone: the playlists come back from the server at sign-in
            AppStartTests.SignIn(TestServer.NewFolder(), Device.FacebookAccount);
            string wall = Run("tap btnImgBottom", "screen");
            Assert.Contains("\"Copy\"", wall);
            Assert.DoesNotContain("\"Trip\"", wall);
            Assert.DoesNotContain("\"Drive\"", wall);
            Device.Stop();
        }

        [Fact]
        public void FreeUserPastFivePlaylistsIsAskedToUpgradeAndBillingRefuses()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnImgBottom");
            // Five playlists are the free limit, so the sixth asks for an upgrade. After the
            // refusal the grid has 9 rows: 4 from sign-in plus the 5 created.
            foreach (string name in new[] { "P1", "P2", "P3", "P4", "P5" }) NewPlaylist(name);
            Device.Run("tap ActionBar_btnNew");
            Assert.Contains("@unsubscripe_tvCaption \"PLEASE UPGRADE TO PREMIUM VERSION NOW.", Device.Run("screen"));
            Device.Run("tap unsubscripe_btnUpgrade");
            Assert.Contains("toast: Sorry!! Your purchase was not completed.", Device.Run("log"));
            Assert.Contains("(9 rows)", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void LibrarySongsGoToTheTopThenDragRenameMoveCopyAndDelete()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnImgBottom");
            NewPlaylist("A");
            NewPlaylist("B");
            Run("row musicwall_gridMusicWallItems 1", "tap btnLibrarySongs");
            // Chooser row 0 is playlist A. Library song 0 is added and its alert dismissed, then
            // song 1 is added, so A is filled newest first.
            Run("row listView1 0 btnMenu", "menu btnAddToPlaylist", "row listView1 0", "button OK");
            Run("row listView1 1 btnMenu", "menu btnAddToPlaylist", "row listView1 0");
            Assert.Contains("alert: Added to playlist: A", Device.Run("log"));
            // In A, at wall row 4, the song added last, song_b.mp3, is on top.
            Run("button OK", "back", "row musicwall_gridMusicWallItems 4");
            Assert.Matches("(?s)row 0:.*\"song_b.mp3\".*row 1:.*\"song_a.mp3\"", Device.Run("screen"));

            Device.Run("drag lstPlaylist 0 1.8"); // dropped low on row 1: under it
            Assert.Matches("(?s)row 0:.*\"song_a.mp3\".*row 1:.*\"song_b.mp3\"", Device.Run("screen"));
            // Renaming to a name already in this playlist is refused, and Alpha is then accepted.
            Run("row lstPlaylist 0 btnPlayListMenu", "menu menuRename", "type txtPlayListItemName song_b.mp3", "tap btnSavePlayList");
            Assert.Contains("toast: Item Name Already Exist", Device.Run("log"));
            Run("type txtPlayListItemName Alpha", "tap btnSavePlayList");
            Assert.Contains("row 0:\n      ImageView @imgPlayListItemCover\n      TextView @txtSongName \"Alpha\"", Device.Run("screen"));

            // Chooser row 0 is now B. song_b is moved there and Alpha is copied there. A keeps the
            // copied Alpha, so it shows 1 row, and deleting Alpha empties A.
            Run("row lstPlaylist 1 btnPlayListMenu", "menu menuMove", "row lstPlayLists 0");
            Run("row lstPlaylist 0 btnPlayListMenu", "menu menuCopy", "row lstPlayLists 0");
            Assert.Contains("(1 rows)", Device.Run("screen"));
            Run("row lstPlaylist 0 btnPlayListMenu", "menu menuDelete", "button OK");
            Assert.Contains("(0 rows)", Device.Run("screen"));

            Run("back", "row musicwall_gridMusicWallItems 5");
            // B, at wall row 5, lists the copied Alpha above the moved song_b, so a copy also goes
            // to the top.
            Assert.Matches("(?s)row 0:.*\"Alpha\".*row 1:.*\"song_b.mp3\"", Device.Run("screen"));
            Device.Run("row lstPlaylist 1");
            // Tapping the moved library song plays its file from the Music folder.
            Assert.Contains("Music/song_b.mp3", Device.Run("log"));
            Device.Stop();
        }

        // The songs of a playlist on the server, by order, each marked when it has no cover.
        static string ServerSongs(string playlist)
        {
            // Finds the playlist by name among the user's server playlists, and First throws when
            // none matches. Each song is written as order:name, for example "0:song_a.mp3".
            long id = TestServer.Read<List<TetherWebAPI_SelectUserPlaylist_Result>>(DataLogic.SelectUserPlaylist()).First(p => p.UserPlaylist_Name == playlist).UserPlaylist_ID;
            return string.Join(" ", TestServer.Read<List<TetherWebAPI_SelectUserPlaylistDetails_Result>>(DataLogic.SelectUserPlaylistDetails(id))
                .OrderBy(x => x.UPDetail_Order).Select(x => x.UPDetail_Order + ":" + x.UPDetail_SongName + (string.IsNullOrEmpty(x.UPDetail_ImageURL) ? "(no cover)" : "")));
        }

        [Fact]
        public void DuplicateKeepsTheOrderDragFollowsADeleteAndAMovedSongKeepsItsCover()
        {
            string folder = PlayerTests.SignInWithMusicFiles();
            // Adds a third file, song_c.mp3, to the Music folder.
            File.WriteAllBytes(Path.Combine(folder, "sdcard", "Music", "song_c.mp3"), new byte[100]);
            Device.Run("tap btnImgBottom");
            NewPlaylist("A");
            NewPlaylist("B");
            Run("row musicwall_gridMusicWallItems 1", "wait 1", "tap btnLibrarySongs");
            // Library rows 0 to 2 go to A in turn, and each new song goes to the top. The drag of
            // row 2 to row 0 then gives song_a, song_c, song_b, the order the duplicate must keep.
            for (int i = 0; i < 3; i++) Run("row listView1 " + i + " btnMenu", "menu btnAddToPlaylist", "row listView1 0", "button OK");
            Run("back", "row musicwall_gridMusicWallItems 4", "drag lstPlaylist 2 0", "back");
            Run("row musicwall_gridMusicWallItems 4 musicwallitem_imgMenu", "menu musicitemrename_btnMusicItemDuplicateMenu", "tap playlistediting_btnSavePlayList");
            Device.Run("row musicwall_gridMusicWallItems 6");
            Assert.Matches("(?s)@txtPageTitle \"Duplicate of A\".*row 0:.*\"song_a.mp3\".*row 1:.*\"song_c.mp3\".*row 2:.*\"song_b.mp3\"", Device.Run("screen"));
            // The server orders must be 0, 1, 2 in the same sequence as the screen.
            Assert.Equal("0:song_a.mp3 1:song_c.mp3 2:song_b.mp3", ServerSongs("Duplicate of A"));

            // Deleting row 1 (song_c) and dragging song_a under song_b must renumber the server to
            // 0 and 1, with no gap left by the delete.
            Run("row lstPlaylist 1 btnPlayListMenu", "menu menuDelete", "button OK", "drag lstPlaylist 0 2");
            Assert.Matches("(?s)row 0:.*\"song_b.mp3\".*row 1:.*\"song_a.mp3\"", Device.Run("screen"));
            Assert.Equal("0:song_b.mp3 1:song_a.mp3", ServerSongs("Duplicate of A"));
            // Moving song_b to chooser row 1 (B) gives it order 0 there. ServerSongs would append
            // "(no cover)" if its image URL had been lost.
            Run("row lstPlaylist 0 btnPlayListMenu", "menu menuMove", "row lstPlayLists 1");
            Assert.Equal("0:song_b.mp3", ServerSongs("B"));
            Device.Stop();
        }

        [Fact]
        public void PurchasedSongWaitsThenDownloadsAndPlays()
        {
            PlayerTests.SignInWithMusicFiles();
            // The product counts as bought only around the buying steps. The finally block resets
            // it even when a step fails, so later tests see it unbought.
            InAppBillingServiceConnection.SetPurchasedForTest("tether_archive_content", true);
            try
            {
                Run("tap btnmenu", "tap flyout_live_archive", "row gridArchiveItems 0", "row livearchive_listView_events 0 btnlivearchivecell_play",
                    "menu livearchivepopupmenu_additem", "back", "back");
            }
            finally
            {
                InAppBillingServiceConnection.SetPurchasedForTest("tether_archive_content", false);
            }
            Run("tap btnImgBottom", "row musicwall_gridMusicWallItems 2");
            // Right after buying, the new song in wall row 2 shows Pending.
            Assert.Contains("@txtSingerName \"Pending\"", Device.Run("screen"));

            // the server's message that the file is ready
            long id = me.lanrovia.tether.clsStaticFunctions.db.con.Table<me.lanrovia.tether.DB.Tables.PlayListItems>().First(i => i.UPDetail_LocalPath == "Pending").UPDetail_ExternalID;
            // a download that fails leaves the song ready for download again
            Run("back", "push type=buy_not message=Ready subject=Tether pldata={\"UPDetail_ID\":" + id + ",\"UPDetail_ServerPath\":\"" + TestServer.Url + "missing/content101.mp3\"}");
            Assert.Contains("@txtSingerName \"Ready for download\"", Run("row musicwall_gridMusicWallItems 2", "row lstPlaylist 0", "screen"));
            // A push with the real content path leaves the song ready. The first tap downloads it,
            // and the row then shows the singer's name.
            Run("back", "push type=buy_not message=Ready subject=Tether pldata={\"UPDetail_ID\":" + id + ",\"UPDetail_ServerPath\":\"" + TestServer.Url + "media/content101.mp3\"}");
            Assert.Contains("@txtSingerName \"Ready for download\"", Run("row musicwall_gridMusicWallItems 2", "screen"));
            Device.Run("row lstPlaylist 0");
            Assert.Contains("@txtSingerName \"Nancy Ajram\"", Device.Run("screen"));
            // A second tap plays the downloaded content101.mp3 and opens Player.
            Device.Run("row lstPlaylist 0");
            Assert.Matches("media: playing .*content101.mp3", Device.Run("log"));
            Assert.Equal("Player", Device.Top.GetType().Name);
            Device.Stop();
        }
    }
}
