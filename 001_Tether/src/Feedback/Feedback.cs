/*
 * Shows a feedback form that loads ticket categories from the server into a spinner and checks the
 * user's subject, message and optional email. It then submits them in two calls: the first creates
 * a ticket record and returns its number, and the second attaches the message body to that number.
 * When both calls succeed, the Feedback activity opens FeedbackReply with the ticket number and
 * subject and closes itself. SpinAdapter supplies the spinner rows and turns the selected row
 * position into the category's Category_ID for the request. Most methods catch exceptions and
 * report them to Insights and DataLogic.InsertError instead of throwing, and known HTTP error
 * codes become alert dialogs.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using me.lanrovia.tether.SignUp;
using Tether;
using me.lanrovia.tether.CheckNetwork;
using Xamarin;

namespace me.lanrovia.tether.Feedback
{
    /// <summary>
    /// With NoHistory set, Android drops this activity from the back stack once the user leaves it,
    /// so going back from FeedbackReply does not return to a filled-in form.
    /// </summary>
    [Activity(Label = "Feedback", NoHistory = true)]
    public class Feedback : Activity
    {
        Button btnSendFeedback;
        EditText txtFeedBackEmailAddress, txtFeedbackSubject, txtFeedbackBody;
        Spinner spinnerCategories;
        int userID;
        /// <summary>
        /// Stays empty until both submit calls succeed; it then holds the server's ticket number as
        /// text for the reply screen.
        /// </summary>
        string ticketID;

        /// <summary>
        /// Kept in a field because the same instance must be passed to UnregisterReceiver in
        /// OnDestroy.
        /// </summary>
        Android.Content.BroadcastReceiver _broadcastReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // The default home icon and title are hidden and replaced by a custom action bar
                // layout whose left image button closes the screen.
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);

                ActionBar.SetCustomView(Resource.Layout.abs_custom_layout);
                ActionBar.SetDisplayShowCustomEnabled(true);

                TextView actionBarTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.title_text);
                actionBarTitle.Text = "FEEDBACK";

                ImageButton actionBarLeftButton = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.left_image);
                actionBarLeftButton.Click += (object sender, EventArgs e) =>
                {
                    Finish();
                };

                SetContentView(Resource.Layout.FeedBack);

                RequestedOrientation = ScreenOrientation.Portrait;

                btnSendFeedback = FindViewById<Button>(Resource.Id.btnSendFeedback);
                btnSendFeedback.Click += BtnSendFeedback_Click;

                txtFeedBackEmailAddress = FindViewById<EditText>(Resource.Id.txtFeedbackEmailAddress);
                txtFeedbackSubject = FindViewById<EditText>(Resource.Id.txtFeedbackSubject);
                txtFeedbackBody = FindViewById<EditText>(Resource.Id.txtFeedbackBody);
                spinnerCategories = (Spinner)FindViewById(Resource.Id.feedbackSpinner);

                userID = Tether.clsUserMetaData.iServerUserID;

                int localuserid = Tether.clsUserMetaData.iLocalUserID;

                UserInfo objUser = new UserInfo();
                // The record is looked up by the local user id, and it replaces the empty UserInfo
                // created on the line above.
                objUser = clsStaticFunctions.db._UserInfoDB.GetUserInfoByLocalUserID(localuserid);

                // The email box is prefilled only when the stored email is not the empty string,
                // and the user can still change it before sending.
                if (objUser.Email != "")
                {
                    txtFeedBackEmailAddress.Text = objUser.Email;
                }


                ticketID = "";

                List<TetherWebAPI_GetTicketsCategories_Result> lstTicketCategriest = new List<TetherWebAPI_GetTicketsCategories_Result>();
                // The category list must load before a submit can work, because the click handler
                // reads category ids from the adapter set here.
                HttpResponseMessage response = DataLogic.GetTicketCategories();

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        {
                            // Result waits for the response body, which is deserialized as a JSON
                            // array of categories and handed to SpinAdapter without a copy.
                            string data = response.Content.ReadAsStringAsync().Result;

                            lstTicketCategriest = JsonConvert.DeserializeObject<List<TetherWebAPI_GetTicketsCategories_Result>>(data);
                            SpinAdapter spinnerArrayAdapter = new SpinAdapter(this, lstTicketCategriest);

                            spinnerCategories.Adapter = spinnerArrayAdapter;
                        }
                        break;
                    // For this status and every other non-OK status, the spinner gets no adapter,
                    // so a later send tap stops at the null-adapter check. Statuses not listed
                    // here fail silently.
                    case HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    default:
                        break;
                }

                // The receiver gets this activity and hears connectivity-change broadcasts until
                // OnDestroy unregisters it.
                _broadcastReceiver = new ConnectionChangeReceiver(this);
                IntentFilter intentFilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");
                
                RegisterReceiver(_broadcastReceiver, intentFilter);
            }
            catch (Exception ex)
            {
                // A failure anywhere in setup, such as bad JSON, is only logged, and the screen
                // stays open with whatever was set up before the exception.
                Insights.Report(ex);
                DataLogic.InsertError("Feedback", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Checks the input in order (category adapter, subject, message, then email only if one
        /// was typed) and stops at the first problem with a dialog. It then creates the ticket and,
        /// only if that returns a nonzero number, sends the message body.
        /// </summary>
        private void BtnSendFeedback_Click(object sender, EventArgs e)
        {
            try
            {
                string email = txtFeedBackEmailAddress.Text.Trim();
                string subject = txtFeedbackSubject.Text.Trim();
                string feedbackBody = txtFeedbackBody.Text.Trim();

                int selectedCategory = spinnerCategories.SelectedItemPosition;
                // The adapter is checked before the cast below because it is null when the
                // category request did not return OK.
                if (spinnerCategories.Adapter == null)
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                    return;
                }
                // This is the row position turned into the server's category id. For example, if
                // position 2 holds a category with Category_ID 7, the ticket is filed under 7 and
                // not under 2. With an empty list the position is -1, the indexer throws, and the
                // catch block handles it.
                int id = ((SpinAdapter)spinnerCategories.Adapter).GetId(selectedCategory);

                if (subject == "")
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "Insert Subject!!");
                    return;
                }

                if (feedbackBody == "")
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "Insert Your Message!!");
                    return;
                }

                // The email is optional, so the pattern check runs only when the field is
                // non-empty after trimming.
                if (email != "")
                {
                    bool valid = false;
                    valid = isValidEmail(email);

                    if (!valid)
                    {
                        clsStaticFunctions.DisplayAlertDialog(this, "Insert Correct Email!!");
                        return;
                    }
                }

                TicketModel objTicket = new TicketModel();

                objTicket.Subject = subject;
                objTicket.AppVersion = clsUserMetaData.strOS;
                objTicket.Email = email;
                objTicket.UserIp = "";
                objTicket.CategoryId = id;

                // Zero means no ticket was created. It stays 0 on every non-OK status, and that
                // skips the detail call below.
                int ticket_id = 0;

                HttpResponseMessage response = DataLogic.AddTicket(objTicket);

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        {
                            string returnValue = response.Content.ReadAsStringAsync().Result;

                            // The response text goes through decimal so that numeric text like
                            // "42" or "42.0" becomes 42. Text that is not a number throws and is
                            // handled by the catch block.
                            decimal dec = Convert.ToDecimal(returnValue);
                            ticket_id = Convert.ToInt32(dec);
                        }
                        break;
                    case HttpStatusCode.BadRequest:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    default:
                        break;
                }


                if (ticket_id != 0)
                {
                    // The message body is sent separately, attached to the ticket number from the
                    // first call.
                    response = DataLogic.AddTicketDetail(ticket_id, feedbackBody);

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            ticketID = ticket_id.ToString();
                            // The reply screen reads the ticket number and subject through the
                            // "ticketID" and "ticketName" extras.
                            Intent replyactivity = new Intent(ApplicationContext, typeof(FeedbackReply));
                            replyactivity.PutExtra("ticketID", ticketID);
                            replyactivity.PutExtra("ticketName", subject);
                            StartActivity(replyactivity);

                            // Finish runs after StartActivity so this form closes and the reply
                            // screen takes its place.
                            Finish();

                            break;
                        case HttpStatusCode.BadRequest:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case HttpStatusCode.NotFound:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case HttpStatusCode.InternalServerError:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case HttpStatusCode.Unauthorized:
                            clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                            break;
                        case HttpStatusCode.UpgradeRequired:
                            clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("Feedback", "BtnSendFeedback_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Uses Android's built-in email address pattern, and the whole target string must match.
        /// Any exception is logged and treated as an invalid address.
        /// </summary>
        static bool isValidEmail(string target)
        {
            try
            {
                return Android.Util.Patterns.EmailAddress.Matcher(target).Matches();
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("Feedback", "isValidEmail", ex.Message + "---" + ex.InnerException);
                return false;
            }
        }

        /// <summary>
        /// Unregisters the connectivity receiver registered in OnCreate. If OnCreate failed before
        /// registering it, Android throws on unregister, and the catch below logs that.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Finish();
                System.GC.Collect();
                UnregisterReceiver(_broadcastReceiver);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("Feedback", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }

    }

    /// <summary>
    /// Adapts the category list to the spinner. The list is held by reference, so changes to the
    /// caller's list show up in the rows.
    /// </summary>
    public class SpinAdapter:BaseAdapter<TetherWebAPI_GetTicketsCategories_Result>
    {
        Context context;
        List<TetherWebAPI_GetTicketsCategories_Result> lstTicketCategriey;

        public SpinAdapter(Context _context,List<TetherWebAPI_GetTicketsCategories_Result> values)
        {
            try
            {
                this.context = _context;
                this.lstTicketCategriey = values;
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("SpinAdapter", "SpinAdapter Const.", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// The indexer and Count read the list directly without a catch, so a bad position or a
        /// null list throws to the caller.
        /// </summary>
        public override TetherWebAPI_GetTicketsCategories_Result this[int position]
        {
            get
            {
                return lstTicketCategriey[position];
            }
        }

        public override int Count
        {
            get
            {
                return lstTicketCategriey.Count;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the position is out of range.
        /// </summary>
        public TetherWebAPI_GetTicketsCategories_Result GetItemAtPosition(int position)
        {
            try
            {
                return lstTicketCategriey[position];
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("SpinAdapter", "GetItemAtPosition", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Android's row id is just the position. The server's category id comes from GetId
        /// instead.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public int GetId(int position)
        {
            return lstTicketCategriey[position].Category_ID;
        }

        /// <summary>
        /// A new TextView is built on every call, with convertView ignored. The closed spinner
        /// shows the category name at text size 22, and null is returned on error.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                TextView label = new TextView(context);
                label.TextSize = 22;
                label.Text = lstTicketCategriey[position].Category_Name;

                return label;
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("SpinAdapter", "GetView", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Dropdown rows show the same category name as GetView but keep the default text size.
        /// </summary>
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                TextView label = new TextView(context);
                label.Text = lstTicketCategriey[position].Category_Name;

                return label;
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("SpinAdapter", "getDropDownView", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

    }
}
