/*
 * Reads and writes media channel rows in the shared SQLite connection held by
 * clsStaticFunctions.db.con, through sqlite-net table queries. The list methods copy query results
 * into new lists. The lookups return the first row matching either the local Id or the external
 * channel ID, and the writers insert, delete or update rows by primary key. Channel names that
 * arrive with a literal backslash-n sequence get real line breaks, both on insert and on update.
 * Each method catches any exception, reports it to Xamarin.Insights and records it through
 * DataLogic.InsertError; methods that return a value then return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using me.lanrovia.tether.DB.Tables;
using Tether;
using SQLite;

namespace me.lanrovia.tether.DB
{
    class MediaDB
    {
        /// <summary>
        /// Either value of clsUserMetaData.IsSubscriped leads to the same query, which returns all
        /// channels in ascending Channel_Order.
        /// </summary>
        public List<tblMediaChannels> GetMediaChannels()
        {
            try
            {
                List<tblMediaChannels> tblMediaChannels = new List<tblMediaChannels>();
                if (clsUserMetaData.IsSubscriped)
                {
                    TableQuery<tblMediaChannels> Media = clsStaticFunctions.db.con.Table<tblMediaChannels>().OrderBy(Channels => Channels.Channel_Order);
                    // Enumerating the TableQuery runs the SQL, and copying each row into the list
                    // hands the caller finished data rather than a lazy query.
                    foreach (tblMediaChannels item in Media)
                    {
                        tblMediaChannels.Add(item);
                    }
                }
                else
                {
                    TableQuery<tblMediaChannels> Media = clsStaticFunctions.db.con.Table<tblMediaChannels>().OrderBy(Channels => Channels.Channel_Order);
                    foreach (tblMediaChannels item in Media)
                    {
                        tblMediaChannels.Add(item);
                    }
                }
                return tblMediaChannels;
            }
            catch (Exception ex)
            {
                // On failure the caller gets null rather than an empty list, so null means a
                // database error and an empty list means there were no rows.
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "GetMediaChannels",  ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        public List<tblMediaChannels> GetMediaChannelsForUnsubscribe()
        {
            try
            {
                List<tblMediaChannels> tblMediaChannels = new List<tblMediaChannels>();
                // Only rows whose nullable ShowForUnsubscribe is exactly true match, so both false
                // and null drop out; no ordering is applied here.
                TableQuery<tblMediaChannels> Media = clsStaticFunctions.db.con.Table<tblMediaChannels>().Where(Channels => Channels.ShowForUnsubscribe == true);
                foreach (tblMediaChannels item in Media)
                {
                    tblMediaChannels.Add(item);
                }
                return tblMediaChannels;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "GetMediaChannelsForUnsubscribe", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Looks up by the local Id column; First throws when no row matches, the catch turns that
        /// into null, so null means either not found or a database error.
        /// </summary>
        public tblMediaChannels GetChannelByID(int ChannelID)
        {
            try
            {
                List<tblMediaChannels> Media = new List<tblMediaChannels>();
                var channel = clsStaticFunctions.db.con.Table<tblMediaChannels>().Where(Channels => Channels.Id == ChannelID).First();                
                return channel;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "GetChannelByID", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Same lookup as GetChannelByID but keyed on MediaChannelExternalID, the chID value that
        /// InsertMEdiaChannel stores.
        /// </summary>
        public tblMediaChannels GetChannelByExternalID(int ChannelID)
        {
            try
            {
                List<tblMediaChannels> Media = new List<tblMediaChannels>();
                var channel = clsStaticFunctions.db.con.Table<tblMediaChannels>().Where(Channels => Channels.MediaChannelExternalID == ChannelID).First();
                return channel;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "GetChannelByID", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }



        public void InsertMEdiaChannel(int chID, string ChEName, string chLogo, bool? ShowForUnsubscribe,string Channel_Image_MD5, int Channel_Order)
        {
            try
            {
                
                tblMediaChannels tblMediaChannels = new tblMediaChannels();
                tblMediaChannels.MediaChannelExternalID = chID;
                tblMediaChannels.ArabicName = "";
                // A name such as Top\nNews, where \n is the two characters backslash and n, is
                // stored as Top and News on separate lines; a null ChEName throws here and nothing
                // is inserted.
                tblMediaChannels.EnglishName =ChEName.Replace("\\n", Environment.NewLine);
                tblMediaChannels.Logo = chLogo;
                tblMediaChannels.ShowForUnsubscribe = ShowForUnsubscribe;
                tblMediaChannels.Channel_Image_MD5 = Channel_Image_MD5;
                tblMediaChannels.Channel_Order = Channel_Order;
                if (tblMediaChannels != null)
                {
                    clsStaticFunctions.db.con.Insert(tblMediaChannels);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "InsertMEdiaChannel", ex.Message + "---" + ex.InnerException); 
            }
        }

        public void DeleteMediaChannel(int iChannel)
        {
            try
            {
                // Deletes by the mapped primary key of tblMediaChannels, so iChannel is matched
                // against that key, not against MediaChannelExternalID.
                clsStaticFunctions.db.con.Delete<tblMediaChannels>(iChannel);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "DeleteMediaChannel", ex.Message + "---" + ex.InnerException);
            }
        }


        public void UpdateMD5(int iChannelID,string md5)
        {
            try
            {
                // If no row has this Id, First throws and the failure is only logged; nothing is
                // written.
                var channel = clsStaticFunctions.db.con.Table<tblMediaChannels>().Where(Channels => Channels.Id == iChannelID).First();
                channel.Channel_Image_MD5 = md5;
                // Update writes the whole fetched object back by primary key, so every column of
                // the row is rewritten, not only the MD5.
                clsStaticFunctions.db.con.Update(channel);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "UpdateMD5", ex.Message + "---" + ex.InnerException);
            } 
        }

        public void UpdateChannel(int iChannelID,int Order, bool ShowForUnsubscribe,string EnglishName)
        {
            try
            {
                var channel = clsStaticFunctions.db.con.Table<tblMediaChannels>().Where(Channels => Channels.Id == iChannelID).First();
                channel.Channel_Order = Order;
                channel.ShowForUnsubscribe = ShowForUnsubscribe;
                // Applies the same backslash-n to newline conversion as InsertMEdiaChannel so that
                // updated names display like newly inserted ones.
                channel.EnglishName = EnglishName.Replace("\\n", Environment.NewLine);
                clsStaticFunctions.db.con.Update(channel);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MediaDB", "UpdateChannel", ex.Message + "---" + ex.InnerException);
            }
        }
    }


}
