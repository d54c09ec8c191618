/*
 * Drives the Media channels and Charts screens as a free user after
 * PlayerTests.SignInWithMusicFiles. One test edits the app's SQLite database in the device folder
 * between a Device.Stop and the next StartApp. It checks that at start the channel list takes
 * names, order and entries from the server again. The others check the upgrade prompts on locked
 * channels and charts, and the drill-down through the chart tree back to Home.
 */
using System.IO;
using System.Linq;
using AndroidStub;
using me.lanrovia.tether.DB.Tables;
using Xunit;

namespace Tether.Tests
{
    // Media channels and Charts for a free user, on the device.
    public class MediaChartsTests
    {
        [Fact]
        public void ChannelsFollowTheServerAtEachStart()
        {
            string folder = PlayerTests.SignInWithMusicFiles();
            // The two outputs are joined, so the row count may appear in either.
            Assert.Contains("@gridViewMedia (3 rows)", Device.Run("tap btnLeftTopCircle") + Device.Run("screen"));
            Device.Stop();

            // a channel the server has dropped, and a stored one renamed, reordered and unlocked since
            using (var con = new SQLite.SQLiteConnection(Path.Combine(folder, "personal", "Tether.db")))
            {
                // Channel 1 is given a wrong name and order 9, and channel 3 is marked as shown to
                // free users. Channel 99 reuses channel 1's logo, so only its id and name are
                // unknown to the server.
                var hits = con.Table<tblMediaChannels>().First(c => c.MediaChannelExternalID == 1);
                hits.EnglishName = "Old name";
                hits.Channel_Order = 9;
                con.Update(hits);
                var pop = con.Table<tblMediaChannels>().First(c => c.MediaChannelExternalID == 3);
                pop.ShowForUnsubscribe = true;
                con.Update(pop);
                con.Insert(new tblMediaChannels { MediaChannelExternalID = 99, EnglishName = "Dropped", Logo = hits.Logo, Channel_Order = 0 });
            }
            Assert.Equal("Home", AppStartTests.StartApp(folder));
            Device.Run("tap btnLeftTopCircle");
            string grid = Device.Run("screen");
            // After the restart, row 0 must again show Channel 1's name, and the extra channel is
            // gone. The doubled escapes match a literal backslash followed by n in the dumped
            // name.
            Assert.Matches("(?s)@gridViewMedia \\(3 rows\\).*row 0:.*\"Tether\\\\nHits\"", grid);
            Assert.DoesNotContain("Dropped", grid);
            Device.Run("row gridViewMedia 2");
            // Row 2 must still ask a free user to upgrade after the restart.
            Assert.Contains("@TVMBOneOptionLeft \"UPGRADE\"", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void LockedChannelAndChartAskAFreeUserToUpgrade()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnLeftTopCircle");
            // A free user sees an ad view on the Media screen.
            Assert.Contains("AdView @adView", Device.Run("screen"));
            Device.Run("row gridViewMedia 2");
            // Channel row 2 is locked. Its upgrade button starts a purchase that is refused, and
            // the app stays on Media.
            Assert.Contains("@TVMBCTitleMessage \"PLEASE UPGRADE TO PREMIUM VERSION NOW.", Device.Run("screen"));
            Device.Run("tap TVMBOneOptionLeft");
            Assert.Contains("toast: Sorry!! Your purchase was not completed.", Device.Run("log"));
            Assert.Equal("Media", Device.Top.GetType().Name);

            Device.Run("back");
            Device.Run("tap btnMyIamgeView");
            // Chart row 0 opens the sub level, where row 1 is locked. Declining the upgrade stays
            // on Charts.
            Device.Run("row gvChartItems 0");
            Device.Run("row gvChartItems 1");
            Assert.Contains("@txtYesUnSubscribe \"UPGRADE\"", Device.Run("screen"));
            Device.Run("tap txtNoUnSubscribe");
            Assert.Equal("Charts", Device.Top.GetType().Name);
            Device.Stop();
        }

        [Fact]
        public void ChartTreeDrillsDownAndHomeReturns()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("tap btnMyIamgeView");
            // The top chart row shows its record count, and the wording "2 song" is asserted as it
            // stands.
            Assert.Contains("@tvChartItemTitleRecordCount \"2 song\"", Device.Run("screen"));
            Device.Run("row gvChartItems 0");
            string sub = Device.Run("screen");
            Assert.Contains("@txtHomeArchiveHeader \"Top Charts\"", sub);
            Assert.Matches("(?s)\"Arabic Top 5\".*\"Global Top 3\"", sub);
            // Opening the first sub chart starts the player, and the now-playing label reads 1 of
            // 5.
            Device.Run("row gvChartItems 0");
            Assert.Contains("@lblNowPlaying \"1 of 5\"", Device.Run("screen"));
            Device.Run("back");
            // btnHome returns straight to Home from the chart screens.
            Device.Run("tap btnHome");
            Assert.Equal("Home", Device.Top.GetType().Name);
            Device.Stop();
        }
    }
}
