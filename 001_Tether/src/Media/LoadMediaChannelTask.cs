/*
 * Keeps the locally stored media channels in step with the server's channel list for the user's
 * country, and runs on an AsyncTask worker thread. DoInBackground loads the local rows and fetches
 * and parses the server list. It deletes local rows the server no longer lists, updates the rows
 * that match, and starts asynchronous logo downloads for changed or new channels. Each WebClient
 * carries its server-list index, target path and, for updates, the local row id as request
 * headers, so the completion handlers can read them back. The handlers hash the downloaded file
 * under a shared lock and write to the database only when that hash equals the server's. A new
 * channel therefore gets a row only after its logo arrives intact. The channelsServer field is the
 * state shared between DoInBackground and the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java;
using me.lanrovia.tether.DB.Tables;
using Newtonsoft.Json;
using Xamarin;
using System.IO;
using System.Net;
using Java.Net;
using me.lanrovia.tether.Home;
using System.Net.Http;
using Android.Util;
using System.Security.Cryptography;
using System.ComponentModel;
using Tether;

namespace me.lanrovia.tether.Media
{
    class LoadMediaChannelTask : AsyncTask
    {

        /// <summary>
        /// Filled by DoInBackground and read by index in the download handlers after DoInBackground
        /// has returned. The handlers address entries by the ServerIndex header, so the list must
        /// not be replaced or reordered while downloads are pending.
        /// </summary>
        List<ChannelModel> channelsServer;

        #region [ DoInBackground ]

        /// <summary>
        /// Always returns null, because its work is done through database writes and downloaded
        /// files. Any exception is reported and logged instead of being thrown. A failure partway
        /// through keeps the deletions and updates that already ran.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(Java.Lang.Object[] @params)
        {
            try
            {
                //جستجوی داده ها در بانک داده ها و دریافت همه  آنها
                List<tblMediaChannels> lChannels = new List<tblMediaChannels>();
                lChannels = clsStaticFunctions.db._MediaDB.GetMediaChannels();
                // Starting from an empty list means that on any status other than OK the update
                // and insert loop below runs zero times.
                channelsServer = new List<ChannelModel>();

                // The response comes back as a value and is handled synchronously on this worker
                // thread.
                HttpResponseMessage response = DataLogic.GetChannels(clsUserMetaData.iCountryID);

                //ذخیره داده های دریافت شده در سمت سرور در بانک داده ها ی محلی و دریافت عکس
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Result blocks this worker thread until the whole body has been read.
                        string result = response.Content.ReadAsStringAsync().Result;
                        channelsServer = JsonConvert.DeserializeObject<List<ChannelModel>>(result);
                        break;
                    // Statuses not listed in this switch show no alert. Every non-OK status leaves
                    // channelsServer empty.
                    case System.Net.HttpStatusCode.NotFound:
                        clsStaticFunctions.DisplayAlertDialog(global::Android.App.Application.Context, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        clsStaticFunctions.DisplayAlertDialog(global::Android.App.Application.Context, "Sorry!! Something went wrong!! Please try again later.");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        // ALERT USER HE NEEDS TO LOG IN AGAIN
                        clsStaticFunctions.DisplayAlertDialog(global::Android.App.Application.Context, "Something isn't right !! Please login again.");
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        // TO UPGRADE APP PROGRAM
                        clsStaticFunctions.DisplayAlertDialog(global::Android.App.Application.Context, "Please update your application to most recent version.");
                        break;
                }

                //حذف کانال های بانک داده محلی در صورتی که در لیست دریافتی نباشند
                for (int i = 0; response.StatusCode == System.Net.HttpStatusCode.OK && i < lChannels.Count; i++)
                {
                    // The status check in the outer loop condition keeps every cached channel when
                    // the request failed. Otherwise a local row survives only if its
                    // MediaChannelExternalID equals some server Id. For example, local ids {4, 7}
                    // against server ids {7, 9} delete only the row for 4.
                    bool isExist = false;
                    for (int j = 0; j < channelsServer.Count; j++)
                    {
                        if (lChannels[i].MediaChannelExternalID == channelsServer[j].Id)
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (isExist == false)
                    {
                        clsStaticFunctions.db._MediaDB.DeleteMediaChannel(lChannels[i].Id);
                    }
                }

                // Reloads after the deletions so the matching pass below sees only the rows that
                // still exist.
                lChannels = clsStaticFunctions.db._MediaDB.GetMediaChannels();
                // Records whether server entry i matched any local row. It is reset for each
                // server entry.
                bool IsCached = false;
                for (int i = 0; i < channelsServer.Count; i++)
                {
                    IsCached = false;
                    for (int j = 0; j < lChannels.Count; j++)
                    {
                        if (channelsServer[i].Id == lChannels[j].MediaChannelExternalID)
                        {
                            IsCached = true;						
                            // Order, visibility for unsubscribed users and name are overwritten on
                            // every match, whether or not the image changed.
                            clsStaticFunctions.db._MediaDB.UpdateChannel(lChannels[j].Id, channelsServer[i].Channel_Order, channelsServer[i].Channel_ShowForUnsubscribe, channelsServer[i].EnglishName);

                            //Compare Image MD5
                            if (channelsServer[i].Channel_ImageMD5 != lChannels[j].Channel_Image_MD5)
                            {
                                //Creating New Avatar Image
                                string sdAvatarCardPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ProfileImages");
                                // The file name is derived from the logo URL through
                                // RemoveBetween. The grid adapter rebuilds the same path from the
                                // stored Logo, so the two derivations must stay identical.
                                string sename = clsStaticFunctions.RemoveBetween(channelsServer[i].Logo);
                                string localPath = System.IO.Path.Combine(sdAvatarCardPath, sename);
                                WebClient webClient = new WebClient();
                                WebHeaderCollection headerCollection = new WebHeaderCollection();
                                // These headers carry state to the completion handler: i indexes
                                // channelsServer, and LocalID is the row whose MD5 is updated.
                                // Because they sit in the WebClient headers, they are also sent
                                // with the request.
                                headerCollection.Add("ServerIndex", i.ToString());
                                headerCollection.Add("LocalID", lChannels[j].Id.ToString());
                                headerCollection.Add("localPath", localPath);
                                webClient.Headers.Add(headerCollection);

                                var uri = new Uri(channelsServer[i].Logo);
                                webClient.DownloadFileCompleted += wcDownloadUpdateChannel_DownloadFileCompleted;
                                // The call returns at once. The stored MD5 changes only after the
                                // handler verifies the file, so until then the old hash remains
                                // and the next sync downloads the logo again.
                                webClient.DownloadFileAsync(uri, localPath);
                            }
                        }
                    }

                    //ذخیره کانال ها در صورتی که قبلا در بانک داده ها ذخیره نشده باشند 
                    if (IsCached == false)
                    {
                        //Creating New  Image
                        string sdAvatarCardPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ProfileImages");
                        // No row exists yet for this channel. The new-channel handler inserts it
                        // once the logo hash matches, so a failed download leaves the channel
                        // absent until a later sync succeeds.
                        string sename = clsStaticFunctions.RemoveBetween(channelsServer[i].Logo);
                        string localPath = System.IO.Path.Combine(sdAvatarCardPath, sename);

                        WebClient webClient = new WebClient();
                        WebHeaderCollection headerCollection = new WebHeaderCollection();
                        headerCollection.Add("ServerIndex", i.ToString());
                        headerCollection.Add("localPath", localPath);
                        webClient.Headers.Add(headerCollection);
                        // Backslashes become forward slashes before the Uri is built, so "a\b.png"
                        // becomes "a/b.png".
                        string logoUrl = channelsServer[i].Logo.Replace("\\", "/");
                        var uri = new Uri(logoUrl);
                        webClient.DownloadFileCompleted += wcDownloadNewChannel_DownloadFileCompleted;
                        webClient.DownloadFileAsync(uri, localPath);

                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                // Reports to Insights and also records the message and inner exception through
                // DataLogic.InsertError.
                Insights.Report(ex);
                DataLogic.InsertError("LoadChannelsTask", "DoInBackground", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }
        /// <summary>
        /// A static lock shared by every instance of this task and by both handlers. Hashing a file
        /// and the database write that follows it run one at a time, even when several downloads
        /// finish together.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Reads the headers back, disposes the client and hashes the file as uppercase hex. It
        /// inserts the channel only when that hash equals the server's. The outcome in e is not
        /// read: a failed download shows up as an exception when the file is opened or as a hash
        /// mismatch, and in either case nothing is inserted.
        /// </summary>
        void wcDownloadNewChannel_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                WebHeaderCollection headerCollection = new WebHeaderCollection();
                headerCollection = (sender as WebClient).Headers;
                // Each header was set once before the download, so element [0] is that single
                // value.
                int ServerIndex = Int32.Parse(headerCollection.GetValues("ServerIndex")[0]);
                string localPath = headerCollection.GetValues("localPath")[0];
                (sender as WebClient).Dispose();
                StringBuilder sb = new StringBuilder();

                using (MD5 md5 = MD5.Create())
                {
                    lock (locker)
                    {
                        sb.Clear();
                        using (var stream = File.OpenRead(localPath))
                        {
                            byte[] hash = md5.ComputeHash(stream);
                            for (int i = 0; i < hash.Length; i++)
                            {
                                // "X2" gives two uppercase hex digits per byte, so the 16-byte MD5
                                // becomes a 32-character string. The string comparison below is
                                // case-sensitive, so the server value must also be uppercase.
                                sb.Append(hash[i].ToString("X2"));
                            }
                            if (channelsServer[ServerIndex] != null)
                            {
                                if (channelsServer[ServerIndex].Channel_ImageMD5 == sb.ToString())
								{
									// The stored Logo is what GetView later uses to rebuild this
									// file's local path.
									clsStaticFunctions.db._MediaDB.InsertMEdiaChannel(channelsServer[ServerIndex].Id, channelsServer[ServerIndex].EnglishName, channelsServer[ServerIndex].Logo, channelsServer[ServerIndex].Channel_ShowForUnsubscribe, channelsServer[ServerIndex].Channel_ImageMD5, channelsServer[ServerIndex].Channel_Order);
								}
                            }

                        }
                    }
                }//End using MD5
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LoadChannelsTask", "wcDownloadNewChannel_DownloadFileCompleted", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Follows the same steps as the new-channel handler. A matching hash only updates the
        /// stored MD5 of row LocalID. A mismatch keeps the old hash, so the next sync retries the
        /// download.
        /// </summary>
        void wcDownloadUpdateChannel_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                WebHeaderCollection headerCollection = new WebHeaderCollection();
                headerCollection = (sender as WebClient).Headers;
                int ServerIndex = Int32.Parse(headerCollection.GetValues("ServerIndex")[0]);
                int LocalID = Int32.Parse(headerCollection.GetValues("LocalID")[0]);
                string localPath = headerCollection.GetValues("localPath")[0];
                (sender as WebClient).Dispose();

                StringBuilder sb = new StringBuilder();

                using (MD5 md5 = MD5.Create())
                {
                    lock (locker)
                    {
                        sb.Clear();
                        using (var stream = File.OpenRead(localPath))
                        {
                            byte[] hash = md5.ComputeHash(stream);
                            for (int i = 0; i < hash.Length; i++)
                            {
                                sb.Append(hash[i].ToString("X2"));
                            }
                            // The comparison is case-sensitive against the uppercase hex built
                            // above.
                            if (channelsServer[ServerIndex].Channel_ImageMD5 == sb.ToString())
							{
								clsStaticFunctions.db._MediaDB.UpdateMD5(LocalID, channelsServer[ServerIndex].Channel_ImageMD5);
							}
                        }
                    }
                }//End using MD5
            }
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                DataLogic.InsertError("LoadChannelsTask", "wcDownloadUpdateChannel_DownloadFileCompleted", ex.Message + "---" + ex.InnerException);
            }
        }

        #endregion

    }
}
