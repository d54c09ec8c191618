/*
 * Drives the device stub through sign-in, a token refresh and two pushed messages, then reads the
 * device log to check topic subscriptions and the notifications shown. Each test ends with
 * Device.Stop, so the next test starts from a stopped device.
 */
using AndroidStub;
using Tether;
using Xunit;

namespace Tether.Tests
{
    // GCM registration, topics and pushed messages, on the device.
    public class NotificationTests
    {
        [Fact]
        public void SignInSubscribesTheStoredTopicsAndATokenRefreshDoesAgain()
        {
            string folder = TestServer.NewFolder();
            AppStartTests.SignIn(folder, new[] { "fb" + System.IO.Path.GetFileName(folder), "n" + System.IO.Path.GetFileName(folder) + "@tether.example", "Test User", "male", "01/15/1990" });
            // The per-user topic is built from the server user ID that sign-in leaves in
            // clsUserMetaData, so it can only be read after SignIn returns.
            string topic = "/topics/utether" + clsUserMetaData.iServerUserID;
            string log = Device.Run("log");
            Assert.Contains("gcm: subscribed /topics/global", log);
            Assert.Contains("gcm: subscribed " + topic, log);

            // A refreshed token has to subscribe the user topic again; the pattern allows any text
            // between the fixed parts of the token.
            Device.Run("token");
            log = Device.Run("log");
            Assert.Matches("gcm: token device-token-.*-GCM-\\d+", log);
            Assert.Contains("gcm: subscribed " + topic, log);
            Device.Stop();
        }

        [Fact]
        public void PushedMessageShowsANotificationThatOpensTheApp()
        {
            PlayerTests.SignInWithMusicFiles();
            Device.Run("push message=New songs this week subject=Tether");
            Device.Run("push message=Charts updated subject=Tether");
            Assert.Contains("notification: Tether - New songs this week", Device.Run("log"));
            // Counting activities before the taps shows that each tapped notification adds exactly
            // one, with Home on top.
            int before = Device.Activities.Count;
            Device.Run("notification 1");
            Assert.Equal("Home", Device.Top.GetType().Name);
            Assert.Equal(before + 1, Device.Activities.Count);
            Device.Run("notification 2");
            Assert.Equal(before + 2, Device.Activities.Count);
            Device.Stop();
        }
    }
}
