/*
 * Drives the app through Device commands the way a new user would. StartApp points both server
 * settings at TestServer.Url, starts MainActivity's assembly in a given folder and reports the top
 * activity. SignIn builds on StartApp to go through Facebook login and the survey to Home. Each
 * test takes a fresh folder from TestServer.NewFolder, asserts on the top activity, screen dump or
 * log, and ends with Device.Stop. Starting twice on one folder is how a test checks what the app
 * kept between runs.
 */
using System.IO;
using AndroidStub;
using me.lanrovia.tether;
using Xunit;

namespace Tether.Tests
{
    // The app on the device, against the replacement server, as a new user would use it.
    public class AppStartTests
    {
        /// <summary>
        /// Returns only the class name of the top activity, so a caller can tell whether stored
        /// state sent the app to MainActivity or straight to Home. Both settings are written before
        /// Device.Start.
        /// </summary>
        public static string StartApp(string folder)
        {
            Device.Settings["server_url"] = TestServer.Url;
            Device.Settings["metadata_url"] = TestServer.Url;
            Device.Start(typeof(MainActivity).Assembly, folder);
            return Device.Top.GetType().Name;
        }

        /// <summary>
        /// A null account falls back to Device.DefaultFacebookAccount. Passing an account lets a
        /// test sign in as a chosen user, or as the same user again on a new folder. The three
        /// asserts pin the path MainActivity, EditProfile, Home, so a failure shows which step
        /// broke.
        /// </summary>
        public static void SignIn(string folder, string[] facebookAccount = null)
        {
            Device.FacebookAccount = facebookAccount ?? Device.DefaultFacebookAccount;
            Assert.Equal("MainActivity", StartApp(folder));
            Device.Run("tap btnFacebookLogin");
            Assert.Equal("EditProfile", Device.Top.GetType().Name);
            Device.Run("tap btnSurvey");
            Assert.Equal("Home", Device.Top.GetType().Name);
        }

        [Fact]
        public void SignInReachesHomeAndNextStartGoesStraightHome()
        {
            string folder = TestServer.NewFolder();
            SignIn(folder);
            Device.Run("tap btnmenu");
            // The flyout shows the signed-in name, here from the default account.
            Assert.Contains("@txtName \"Test User\"", Device.Run("screen"));
            Device.Stop();

            // Second start on the same folder: the app must skip sign-in and open Home.
            Assert.Equal("Home", StartApp(folder));
            Device.Stop();
        }

        [Fact]
        public void FirstSignInListsTheMediaChannels()
        {
            string folder = TestServer.NewFolder();
            // The folder name is both the first entry and the e-mail's local part, so each run
            // signs in a user of its own. It is followed by a name, gender and birth date.
            SignIn(folder, new[] { Path.GetFileName(folder), Path.GetFileName(folder) + "@tether.example", "New User", "male", "01/15/1990" });
            Device.Run("tap btnLeftTopCircle");
            // Three channel rows are expected, and tapping row 0 must start YouTube playback of
            // TtSong00001.
            Assert.Contains("@gridViewMedia (3 rows)", Device.Run("screen"));
            Device.Run("row gridViewMedia 0");
            Assert.Contains("youtube: playing TtSong00001", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void ClosedScreensLeaveNoReceiverOrAnimation()
        {
            SignIn(TestServer.NewFolder());
            Device.Run("tap btnmenu");
            Device.Run("tap flyout_setting");
            Device.Run("tap settings_feedback");
            Device.Run("back");
            // After the feedback screen has been opened and closed, a ticket sent straight through
            // DataLogic must still get OK.
            Assert.Equal(System.Net.HttpStatusCode.OK, me.lanrovia.DataLogic.AddTicket(new TicketModel { Subject = "Crash", CategoryId = 1 }).StatusCode);
            // Each settings row is opened and closed once more, which gives a receiver or
            // animation the chance to outlive its screen.
            foreach (string row in new[] { "settings_feedback", "settings_profile" })
            {
                Device.Run("tap " + row);
                Device.Run("back");
            }
            Assert.Equal("Settings", Device.Top.GetType().Name);
            // Backing out of Settings and Home must leave no activity, animSongID stopped, and no
            // leaked receiver in the log.
            Device.Run("back");
            Device.Run("back");
            Assert.Empty(Device.Activities);
            Assert.False(clsStaticFunctions.animSongID.IsRunning);
            Assert.DoesNotContain("leaked receiver", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void FlyoutRowOpensItsScreen()
        {
            SignIn(TestServer.NewFolder());
            Device.Run("tap btnmenu");
            // The Charts row of the flyout opens Charts, and back returns to Home rather than to
            // the flyout.
            Device.Run("tap flyout_charts");
            Assert.Equal("Charts", Device.Top.GetType().Name);
            Assert.Contains("Top Charts", Device.Run("screen"));
            Device.Run("back");
            Assert.Equal("Home", Device.Top.GetType().Name);
            Device.Stop();
        }
    }
}
