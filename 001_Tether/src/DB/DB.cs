/*
 * Opens one SQLite connection at the static DbPath and makes sure the topic, user info, playlist,
 * playlist item and media channel tables exist. It then builds the helper objects for
 * notifications, user info, media and playlists. DbPath must be set before construction. A failure
 * is reported and logged, and any field not yet assigned stays null.
 */
using System;
using Android.Util;
using SQLite;
using me.lanrovia.tether.Notifications;
using me.lanrovia.tether.SignUp;
using me.lanrovia.tether.DB.Tables;
using Android.Content;
using Android.Runtime;

namespace me.lanrovia.tether.DB
{
    class DB
    {
        public static string DbPath;
        public SQLiteConnection con;
        public NotificationDB _NotificationDB;
        public UserInfoDB _UserInfoDB;
        public MediaDB _MediaDB;
        public PlayListDB _PlayListDB;

        public DB()
        {
            try
            {
                // The second argument tells SQLite-net to store DateTime values as ticks.
                con = new SQLiteConnection(DbPath, true);
                con.CreateTable<Topics>();
                con.CreateTable<UserInfo>();
                con.CreateTable<PlayLists>();
                con.CreateTable<PlayListItems>();
                con.CreateTable<tblMediaChannels>();
                _NotificationDB = new NotificationDB();
                _UserInfoDB = new UserInfoDB();
                _MediaDB = new MediaDB();
                _PlayListDB = new PlayListDB();
                _UserInfoDB = new UserInfoDB();

            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DB", "DB const", ex.Message + "---" + ex.InnerException);
            }

        }

    }
}
