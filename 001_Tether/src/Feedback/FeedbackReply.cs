/*
 * An Android activity that shows the messages of one feedback ticket, lets the user post a reply,
 * and lets the user update the ticket so they can move to a new feedback. OnCreate finds the
 * ticket, either from the intent extras or by asking the server, and then FillFeedbackReplyList
 * loads the ticket's messages into a pull-to-refresh list. The ticketID and ticketName fields are
 * shared by the refresh handler, the send button and the action-bar button, so they must be set
 * before those handlers run. Each DataLogic call returns an HttpResponseMessage directly, and its
 * body is read by blocking on .Result. Status codes map to alert dialogs, and exceptions are
 * reported to Insights and logged through DataLogic.InsertError.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using Tether;
using Android.Views;
using Insights = Xamarin.Insights;

namespace me.lanrovia.tether.Feedback
{
    [Activity(Label = "FeedbackReply")]
    public class FeedbackReply : Activity
    {
        TextView lblFeedbackSubject;
        EditText txtFeedbackReplyBody;
        Button btnSendFeedbackReply;
        PullToRefresharp.Android.Widget.ListView lstFeedbackReply;
        /// <summary>
        /// Kept as a string because the intent extra arrives as one; every server call parses it
        /// back with Int32.Parse.
        /// </summary>
        string ticketID;
        string ticketName;
        /// <summary>
        /// Holds the last successfully parsed message rows. It is not cleared before a new fetch,
        /// so after a non-OK response the list is rebuilt from the rows of the previous fetch.
        /// </summary>
        List<TetherWebAPI_GetTicketDetails_Result> ticketDetails;
        /// <summary>
        /// Compared as a string against each row's UTD_Sender to decide which messages are labelled
        /// "Me".
        /// </summary>
        int userID;

        /// <summary>
        /// Registered at the end of OnCreate's try block and unregistered in OnDestroy.
        /// </summary>
        BroadcastReceiver _broadcastReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowTitleEnabled(false);

            ActionBar.SetCustomView(Resource.Layout.action_bar_top);
            ActionBar.SetDisplayShowCustomEnabled(true);
            TextView action_bar_title_left = ActionBar.CustomView
                .FindViewById<TextView>(Resource.Id.action_bar_title_left);
            TextView action_bar_title_right = ActionBar.CustomView
                .FindViewById<TextView>(Resource.Id.action_bar_title_right);
            // The right-hand title acts as a button. Its handler updates the ticket on the server
            // and, on success, opens the Feedback activity.
            action_bar_title_right.Click += BtnNewFeedback_Click;
            action_bar_title_left.Text = "FEEDBACK REPLY";
            ImageButton imgTopBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.imgTopBack);
            imgTopBack.Click += (sender, e) => { this.Finish(); };

            SetContentView(Resource.Layout.FeedbackReply);
            RequestedOrientation = ScreenOrientation.Portrait;

            lblFeedbackSubject = FindViewById<TextView>(Resource.Id.lblFeedbackSubject);
            txtFeedbackReplyBody = FindViewById<EditText>(Resource.Id.txtFeedbackReplyBody);
            btnSendFeedbackReply = FindViewById<Button>(Resource.Id.btnSendFeedbackReply);
            btnSendFeedbackReply.Click += BtnSendFeedbackReply_Click;
            lstFeedbackReply = (PullToRefresharp.Android.Widget.ListView)FindViewById(Resource.Id.lstFeedbackReply);
            // Read before any list fill, because FillFeedbackReplyList uses it to label the user's
            // own messages.
            userID = clsUserMetaData.iServerUserID;

            try
            {
                ticketID = Intent.GetStringExtra("ticketID");
                ticketName = Intent.GetStringExtra("ticketName");
                // Both extras are needed to skip the server lookup; if either is missing, the
                // ticket is fetched instead.
                if (ticketID != null && ticketName != null)
                {
                    FillFeedbackReplyList(ticketID, ticketName);
                }
                else
                {
                    TetherWebAPI_GetTicket_Result ticketList = null;
                    // Only an OK response yields a ticketList. Every other status leaves it null,
                    // so ticketID stays null and no list is loaded.
                    HttpResponseMessage getTicket = DataLogic.GetTicket();

                    switch (getTicket.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            // This blocks the UI thread until the body is read, since OnCreate
                            // runs on it.
                            string strJsonObj = getTicket.Content.ReadAsStringAsync().Result;
                            ticketList = Newtonsoft.Json.JsonConvert.DeserializeObject<TetherWebAPI_GetTicket_Result>(strJsonObj);
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                            break;
                        case System.Net.HttpStatusCode.UpgradeRequired:
                            clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            //nothing found
                            break;
                        default:
                            break;
                    }
                    if (ticketList != null)
                    {
                        // UT_ID is turned into a string here and parsed back to an int inside
                        // FillFeedbackReplyList.
                        ticketID = ticketList.UT_ID.ToString();
                        ticketName = ticketList.UT_Subject;
                        FillFeedbackReplyList(ticketID, ticketName);
                    }
                }
                // A pull to refresh reloads the same ticket. If ticketID is still null,
                // Int32.Parse throws inside FillFeedbackReplyList, which catches it, and its
                // finally block still stops the refresh indicator.
                lstFeedbackReply.RefreshActivated += delegate (object o, EventArgs e)
                {
                    FillFeedbackReplyList(ticketID, ticketName);
                };

                // If an exception above skips this registration, the UnregisterReceiver call in
                // OnDestroy throws and is handled by that method's catch.
                _broadcastReceiver = new CheckNetwork.ConnectionChangeReceiver(this);
                IntentFilter filter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");
                RegisterReceiver(_broadcastReceiver, filter);

            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("FeedbackReply", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        #region "ButtonClick"
        /// <summary>
        /// Does nothing while no ticket is known. Otherwise it sends UpdateTicket with the value 2
        /// and parses the OK body as an integer. Only a result of exactly 1 opens Feedback and
        /// closes this activity. A non-numeric body makes Int32.Parse throw into the catch below.
        /// </summary>
        void BtnNewFeedback_Click(object sender, EventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(ticketID))
                {
                    int isSuccessfull = 0;
                    // A ticketID that is not numeric makes Int32.Parse throw here, so the server
                    // call is never made.
                    HttpResponseMessage updateTicket = DataLogic.UpdateTicket(Int32.Parse(ticketID), 2);

                    switch (updateTicket.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            string strJsonObj = updateTicket.Content.ReadAsStringAsync().Result;
                            isSuccessfull = Int32.Parse(strJsonObj);
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                            break;
                        case System.Net.HttpStatusCode.UpgradeRequired:
                            clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                            break;
                        default:
                            break;
                    }

                    // Any non-OK status, or an OK body other than "1", leaves isSuccessfull at 0
                    // and the user stays on this screen.
                    if (isSuccessfull == 1)
                    {
                        Intent i = new Intent(this.ApplicationContext, typeof(Feedback));
                        StartActivity(i);
                        Finish();
                    }
                }                
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("FeedbackReply", "BtnNewFeedback_Click", ex.Message + "---" + ex.InnerException);
            }
        }
        void BtnSendFeedbackReply_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming means a message of only spaces counts as empty and is rejected before
                // any server call.
                string strTicketReplyBody = txtFeedbackReplyBody.Text.Trim();
                if (strTicketReplyBody == "")
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "Insert Your Message!!");
                    return;
                }

                // A null or non-numeric ticketID makes Int32.Parse throw, so nothing is sent and
                // the catch logs the error.
                HttpResponseMessage addTicketDetail = DataLogic.AddTicketDetail(Int32.Parse(ticketID),strTicketReplyBody);

                switch (addTicketDetail.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // The response body is read but not used. Success is judged only by the OK
                        // status.
                        string strJsonObj = addTicketDetail.Content.ReadAsStringAsync().Result;
                        // The input is cleared only on success, so after a failure the user's text
                        // remains for another try.
                        txtFeedbackReplyBody.Text = "";
                        // Reloads the whole thread so the reply that was just posted appears in
                        // the list.
                        FillFeedbackReplyList(ticketID, ticketName);
                        break;
                    case System.Net.HttpStatusCode.BadRequest:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    default:
                        break;
                }
             }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("FeedbackReply", "BtnSendFeedbackReply_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        #endregion

        #region "FillFeedbackReplyList"
        /// <summary>
        /// Rebuilds the visible thread from scratch. It fetches the ticket's messages, turns each
        /// row into a FeedbackReplyItem, updates the status of some messages from others on the
        /// server, and then replaces the list's adapter. The subject label and adapter change only
        /// when ticketDetails is non-null. An empty list from the server gives an empty adapter.
        /// </summary>
        private void FillFeedbackReplyList(string strTicketID, string strTicketName)
        {
            try
            {
                // A new list is built on every call, so each refresh shows only the rows from the
                // latest usable fetch.
                List<FeedbackReplyItem> feedbackReply = new List<FeedbackReplyItem>();
                HttpResponseMessage getTicketDetails = DataLogic.GetTicketDetails(Int32.Parse(strTicketID));
                switch (getTicketDetails.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        string strJsonObj = getTicketDetails.Content.ReadAsStringAsync().Result;
                        ticketDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TetherWebAPI_GetTicketDetails_Result>>(strJsonObj);
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                        break;
                    default:
                        break;
                }
                if(ticketDetails != null)
                { 
                    foreach (TetherWebAPI_GetTicketDetails_Result row in ticketDetails)
                    {

                        // Example: if userID is 42 and a row's UTD_Sender is "42", the row shows
                        // sender "Me". A row from "7" keeps "7" as its sender.
                        if (row.UTD_Sender == userID.ToString())
                        {
                            feedbackReply.Add(new FeedbackReplyItem("Me", row.UTD_MessageBody, row.UTD_InsertedDate.ToString()));
                        }
                        else
                        {
                            feedbackReply.Add(new FeedbackReplyItem(row.UTD_Sender, row.UTD_MessageBody, row.UTD_InsertedDate.ToString()));

                            // For each message from another sender with status 3, one
                            // UpdateTicketDetails call sets status 4, made synchronously inside
                            // this loop. A failure shows a dialog but the loop goes on to the next
                            // row.
                            if (row.Fk_Users_TicketsStatus == 3)
                            {
                                HttpResponseMessage updateTicketDetails = DataLogic.UpdateTicketDetails(row.UTD_ID, 4);

                                switch (updateTicketDetails.StatusCode)
                                {
                                    case System.Net.HttpStatusCode.OK:
                                        // The body is read but not used. Only the status code
                                        // matters for this update.
                                        string strJsonObj = updateTicketDetails.Content.ReadAsStringAsync().Result;
                                        break;
                                    case System.Net.HttpStatusCode.NotFound:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                        break;
                                    case System.Net.HttpStatusCode.InternalServerError:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!!Something went wrong!!Please try again later.");
                                        break;
                                    case System.Net.HttpStatusCode.Unauthorized:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Something isn't right !! Please login again.");
                                        break;
                                    case System.Net.HttpStatusCode.UpgradeRequired:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version.");
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    //end forloop
                    lblFeedbackSubject.Text = strTicketName;
                    // Each refresh binds a new adapter instead of changing the old one.
                    FeedbackSource source = new FeedbackSource(this, feedbackReply);
                    lstFeedbackReply.Adapter = source;
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("FeedbackReply", "FillFeedbackReplyList", ex.Message + "---" + ex.InnerException);
            }
            finally
            {
                // Runs after success, after an error, and on the first load, so the
                // pull-to-refresh indicator never stays active.
                lstFeedbackReply.OnRefreshCompleted();
            }

        }
        #endregion

        /// <summary>
        /// All four calls share one try block, so an exception from an earlier call skips
        /// UnregisterReceiver.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Finish();
                GC.Collect();
                UnregisterReceiver(_broadcastReceiver);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("FeedbackReply", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }
        }
        #region "FeedbackRepliy Source"
        /// <summary>
        /// A plain holder for the three strings one list row displays. The sender is either "Me" or
        /// the raw UTD_Sender value.
        /// </summary>
        public class FeedbackReplyItem
        {
            public string strSender;
            public string strBody;
            public string strDateTime;

            public FeedbackReplyItem(string strSender, string strBody, string strDateTime)
            {
                try
                {
                    this.strSender = strSender;
                    this.strBody = strBody;
                    this.strDateTime = strDateTime;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("FeedbackReplyItem", "FeedbackReplyItem Const.", ex.Message + "---" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// An adapter over the list handed to its constructor. Rows are looked up by position, and
        /// each row's ID is simply its position.
        /// </summary>
        public class FeedbackSource : BaseAdapter<FeedbackReplyItem>
        {
            Context _context;
            /// <summary>
            /// The initializer is replaced by the constructor argument. The adapter keeps a
            /// reference to the caller's list rather than a copy.
            /// </summary>
            List<FeedbackReplyItem> lstFeedback = new List<FeedbackReplyItem>();
            public FeedbackSource(Context context, List<FeedbackReplyItem> FeedbackReplyItems)
            {
                try
                {
                    _context = context;
                    lstFeedback = FeedbackReplyItems;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("FeedbackSource", "FeedbackSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }
            public override FeedbackReplyItem this[int position]
            {
                // An out-of-range position throws here, because the list indexer does its own
                // bounds check.
                get { return lstFeedback[position]; }
            }
            public override int Count
            {
                get { return lstFeedback.Count; }
            }
            public override long GetItemId(int position)
            {
                // Uses the position as the ID, so IDs are not stable when the list content
                // changes.
                return position;
            }
            /// <summary>
            /// Reuses convertView when the list offers one and inflates FeedbackListItem only when
            /// it does not. It then fills the sender, body and date text views from the item at
            /// this position.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    View view = convertView;
                    if (view == null)
                    {
                        // Inflated with no parent and without attaching. The ListView adds the
                        // returned view itself.
                        view = LayoutInflater.From(_context).Inflate(Resource.Layout.FeedbackListItem, null, false);
                    }
                    FeedbackReplyItem item = lstFeedback[position];
                    TextView lblFeedbackReplySender = view.FindViewById<TextView>(Resource.Id.lblFeedbackReplySender);
                    lblFeedbackReplySender.Text = item.strSender;
                    TextView lblFeedbackReplyBody = view.FindViewById<TextView>(Resource.Id.lblFeedbackReplyBody);
                    lblFeedbackReplyBody.Text = item.strBody;
                    TextView lblFeedbackReplyDateTime = view.FindViewById<TextView>(Resource.Id.lblFeedbackReplyDateTime);
                    lblFeedbackReplyDateTime.Text = item.strDateTime;

                    return view;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("FeedbackSource", "GetView", ex.Message + "---" + ex.InnerException);
                    // On any exception the row is logged and null is returned to the ListView.
                    return null;
                }
            }
        }
        #endregion
    }
}
