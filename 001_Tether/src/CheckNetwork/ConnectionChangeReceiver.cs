/*
 * Broadcast receiver that, on each broadcast, asks the system ConnectivityManager for the active
 * network. When there is none, or it is not connected, it shows an alert on the activity given to
 * the constructor. Nothing is shown while a network is connected.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;

namespace me.lanrovia.tether.CheckNetwork
{
    //Registered by the screens for connectivity changes: tells the user when the connection is gone.
    public class ConnectionChangeReceiver : BroadcastReceiver
    {
        Activity activity;

        public ConnectionChangeReceiver(Activity activity)
        {
            this.activity = activity;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                NetworkInfo networkInfo = cm.ActiveNetworkInfo;
                // ActiveNetworkInfo is null when no network is active, so both conditions count as
                // offline.
                if (networkInfo == null || !networkInfo.IsConnected)
                {
                    clsStaticFunctions.DisplayAlertDialog(activity, "No internet connection!! Please check your connection and try again.");
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("ConnectionChangeReceiver", "OnReceive", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
