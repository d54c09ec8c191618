/*
 * Walks the account screens that Settings opens from the flyout: profile, password, feedback,
 * subscription, carrier billing and logout. A form is first sent with a mistake, and its alert is
 * read from the log and dismissed with OK; then the form is sent correctly. Results are checked on
 * the device and by calling DataLogic directly against the test server. Most tests start from
 * PlayerTests.SignInWithMusicFiles and use Device.FacebookAccount, whose first item works as the
 * password and whose second item works as the login name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using AndroidStub;
using me.lanrovia;
using Xamarin.InAppBilling;
using Xunit;

namespace Tether.Tests
{
    // Settings and the account screens it opens, on the device, each form with one mistake its check catches.
    public class SettingsTests
    {
        /// <summary>
        /// Needs a screen with the flyout button; it opens the flyout, then Settings, then the
        /// given row.
        /// </summary>
        static void OpenSettings(string row)
        {
            Device.Run("tap btnmenu");
            Device.Run("tap flyout_setting");
            Device.Run("tap " + row);
        }

        [Fact]
        public void EditedProfileReachesTheServerAndTheFlyout()
        {
            PlayerTests.SignInWithMusicFiles();
            OpenSettings("settings_profile");
            Device.Run("tap dateProfileBirthday");
            // A date that is too recent is refused with an alert, and the date must be picked
            // again after the alert is dismissed.
            Device.Run("date 2015-03-04");
            Device.Run("button OK");
            Assert.Contains("alert: Not allowed Date", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("tap dateProfileBirthday");
            Device.Run("date 1988-07-21");
            Device.Run("button OK");
            Device.Run("type profileName Ann Smith");
            Device.Run("check rbProfileFemale");
            // btnSurvey saves the profile and returns to Home, where the flyout shows the new
            // name.
            Device.Run("tap btnSurvey");
            Assert.Equal("Home", Device.Top.GetType().Name);
            Device.Run("tap btnmenu");
            Assert.Contains("@txtName \"Ann Smith\"", Device.Run("screen"));
            Device.Run("tap img_flyout_profile_pic");
            // The dump marks a checked radio button with "[x]", so the test finds the line of the
            // female button and checks it there.
            Assert.Contains("[x]", Device.Run("screen").Split('\n').First(l => l.Contains("@rbProfileFemale")));
            Device.Stop();

            // Signing the same account in on a new folder and database shows that the name came
            // back from the server.
            AppStartTests.SignIn(TestServer.NewFolder(), Device.FacebookAccount);
            Device.Run("tap btnmenu");
            Assert.Contains("@txtName \"Ann Smith\"", Device.Run("screen"));
            Device.Stop();
        }

        /// <summary>
        /// Reads the birth date that DataLogic.GetUserProfile(2) returns from the server, outside
        /// the app.
        /// </summary>
        static DateTime? ServerBirthDate()
        {
            return TestServer.Read<TetherWebAPI_GetUserDetails_Result>(DataLogic.GetUserProfile(2)).User_BirthDate;
        }

        [Fact]
        public void BirthdayKeepsItsDateAndTheNextStartTakesTheSignedInUser()
        {
            string folder = TestServer.NewFolder();
            string[] ann = { Path.GetFileName(folder), Path.GetFileName(folder) + "@tether.example", "Ann", "female", "01/05/1992" };
            AppStartTests.SignIn(folder, ann);
            Assert.Equal(new DateTime(1992, 1, 5), ServerBirthDate());
            OpenSettings("settings_profile");
            Device.Run("tap dateProfileBirthday");
            Device.Run("date 1988-07-21");
            Device.Run("button OK");
            Device.Run("tap btnSurvey");
            // Opening the profile again and saving it without changes must keep the date chosen
            // before.
            OpenSettings("settings_profile");
            Device.Run("tap btnSurvey");
            Assert.Equal(new DateTime(1988, 7, 21), ServerBirthDate());
            // Logging out before stopping lets a different user sign in next on the same folder.
            OpenSettings("settings_logout");
            Device.Stop();

            // A second user signs in on the same folder and logs out; then the first user signs in
            // again, and the following start must open as that user, with the birthday saved on
            // the server.
            AppStartTests.SignIn(folder, new[] { "b" + ann[0], "b" + ann[1], "Bob", "male", "02/02/1985" });
            OpenSettings("settings_logout");
            Device.Stop();
            AppStartTests.SignIn(folder, ann);
            Device.Stop();
            Assert.Equal("Home", AppStartTests.StartApp(folder));
            Device.Run("tap btnmenu");
            Device.Run("tap img_flyout_profile_pic");
            Assert.Contains("@dateProfileBirthday \"Thursday, 21 July 1988\"", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void PasswordChangesOnlyWithTheRightOldOne()
        {
            PlayerTests.SignInWithMusicFiles();
            OpenSettings("settings_change_password");
            // Sending the form with every field empty is refused first for the missing old
            // password.
            Device.Run("tap btnChangePassword");
            Assert.Contains("alert: Insert Old Password!!", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("type txtOldPassword wrong");
            Device.Run("type txtPassword secret99");
            Device.Run("type txtConfirmPassword secret98");
            Device.Run("tap btnChangePassword");
            Assert.Contains("alert: Your New password and confirmation New password do not match!!", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("type txtConfirmPassword secret99");
            Device.Run("tap btnChangePassword");
            // A wrong old password passes the local checks and is refused with "Incorrect
            // password.".
            Assert.Contains("Incorrect password.", Device.Run("log"));
            Device.Run("button OK");
            // The account's first item is its current password.
            Device.Run("type txtOldPassword " + Device.FacebookAccount[0]);
            Device.Run("tap btnChangePassword");
            Assert.Contains("alert: Your Password is changed!!", Device.Run("log"));
            // The new password is checked by logging in directly against the server with the
            // account's second item.
            Assert.Equal(HttpStatusCode.OK, DataLogic.Login(Device.FacebookAccount[1], "secret99").StatusCode);
            Device.Stop();
        }

        [Fact]
        public void FeedbackTicketGetsRepliesIsReadAndClosed()
        {
            PlayerTests.SignInWithMusicFiles();
            OpenSettings("settings_feedback");
            Assert.Equal("Feedback", Device.Top.GetType().Name);
            Device.Run("tap btnSendFeedback");
            Assert.Contains("alert: Insert Subject!!", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("pick feedbackSpinner 1");
            Device.Run("type txtFeedbackSubject Crash");
            Device.Run("type txtFeedbackBody It stops when I tap play");
            // A malformed email address is caught before anything is sent.
            Device.Run("type txtFeedbackEmailAddress not-an-email");
            Device.Run("tap btnSendFeedback");
            Assert.Contains("alert: Insert Correct Email!!", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("type txtFeedbackEmailAddress ann@example.com");
            Device.Run("tap btnSendFeedback");
            Assert.Contains("@lblFeedbackSubject \"Crash\"", Device.Run("screen"));

            // The ticket ID comes from the server, which the test then answers as support through
            // the server's own URL.
            int ticket = TestServer.Read<Tether.TetherWebAPI_GetTicket_Result>(DataLogic.GetTicket()).UT_ID;
            // The POST adds a support reply to the ticket, with the reply text carried in the
            // path.
            using (var http = new HttpClient()) Assert.True(http.PostAsync(TestServer.Url + "support/Tickets/" + ticket + "/Update your app", null).Result.IsSuccessStatusCode);
            Device.Run("type txtFeedbackReplyBody Which version? #2");
            Device.Run("tap btnSendFeedbackReply");
            // The thread shows the first message, then the support reply, then the user's reply,
            // each under its sender.
            Assert.Matches("(?s)\"Me\".*\"It stops when I tap play\".*\"Tether Support\".*\"Update your app\".*\"Me\".*\"Which version\\? #2\"", Device.Run("screen"));
            var details = TestServer.Read<List<Tether.TetherWebAPI_GetTicketDetails_Result>>(DataLogic.GetTicketDetails(ticket));
            // After the thread has been shown, the support reply's stored status, read back from
            // the server, must be 4.
            Assert.Equal(4, details.Single(d => d.UTD_Sender == "Tether Support").Fk_Users_TicketsStatus);

            Device.Run("back");
            // With an open ticket, the feedback row opens the reply thread instead of the form.
            Device.Run("tap settings_feedback");
            Assert.Equal("FeedbackReply", Device.Top.GetType().Name);
            // The right-hand title action closes the ticket: the form comes back, and the server
            // answers NotFound for an open ticket.
            Device.Run("tap action_bar_title_right");
            Assert.Equal("Feedback", Device.Top.GetType().Name);
            Assert.Equal(HttpStatusCode.NotFound, DataLogic.GetTicket().StatusCode);
            Device.Stop();
        }

        [Fact]
        public void SubscriptionAndCarrierBillingRefuseAFreeUser()
        {
            PlayerTests.SignInWithMusicFiles();
            OpenSettings("settings_subscription");
            // A free user's purchase is not completed; a toast says so and SubscriptionInfo stays
            // on top.
            Device.Run("tap btnSubscripeNow");
            Assert.Contains("toast: Sorry!! Your purchase was not completed.", Device.Run("log"));
            Assert.Equal("SubscriptionInfo", Device.Top.GetType().Name);
            Device.Run("back");
            Device.Run("tap settings_du_billing");
            Device.Run("tap btnPayDUBilling");
            // The carrier form checks for a missing mobile number locally, then refuses a filled
            // one with an unavailable-billing alert.
            Assert.Contains("alert: Insert Mobile Number!!", Device.Run("log"));
            Device.Run("button OK");
            Device.Run("type txtDUMobileNo 0501234567");
            Device.Run("tap btnPayDUBilling");
            Assert.Contains("alert: Sorry, DU billing is not available.", Device.Run("log"));
            Device.Stop();
        }

        [Fact]
        public void PurchaseBillingReportsShowsSubscriptionAppliedButTheServerKeepsTheLock()
        {
            PlayerTests.SignInWithMusicFiles();
            // Marks the subscription as purchased in the billing stub; the finally block resets
            // it, so later tests see no purchase even if an assert fails.
            InAppBillingServiceConnection.SetPurchasedForTest("tether_premium_subscription", true);
            try
            {
                OpenSettings("settings_subscription");
                Device.Run("tap btnSubscripeNow");
                Assert.Equal("SubscriptionInfoApplied", Device.Top.GetType().Name);
                Device.Run("tap btnOk");
            }
            finally
            {
                InAppBillingServiceConnection.SetPurchasedForTest("tether_premium_subscription", false);
            }
            // Two backs return to Home; media channel row 2 must still offer UPGRADE, so the
            // server still treats the user as free.
            Device.Run("back");
            Device.Run("back");
            Device.Run("tap btnLeftTopCircle");
            Device.Run("row gridViewMedia 2");
            Assert.Contains("@TVMBOneOptionLeft \"UPGRADE\"", Device.Run("screen"));
            Device.Stop();
        }

        [Fact]
        public void LogOutUnsubscribesTopicsAndReturnsToSignIn()
        {
            string folder = PlayerTests.SignInWithMusicFiles();
            OpenSettings("settings_logout");
            Assert.Equal("MainActivity", Device.Top.GetType().Name);
            string log = Device.Run("log");
            Assert.Contains("gcm: unsubscribed /topics/global", log);
            // Only the prefix is matched, because the user ID follows it.
            Assert.Contains("gcm: unsubscribed /topics/utether", log);
            Device.Stop();
            // The next start must also land on sign-in, so logout left no stored session.
            Assert.Equal("MainActivity", AppStartTests.StartApp(folder));
            Device.Stop();
        }
    }
}
