/*
 * Turns each incoming push message into a system notification. For a "buy_not" message it first
 * stores the playlist item's server path as a download in the local database. It then builds a
 * notification whose tap opens MainActivity with the whole message bundle and any "pldata" JSON
 * attached. Failures at each stage are reported to Insights and written through
 * DataLogic.InsertError, so exceptions stay inside the service and any stage that completed before
 * the failure keeps its effect.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Support.V4.Content;
using Android.Gms.Gcm;
using Android.Gms.Gcm.Iid;
using SQLite;
using Tether;
using Xamarin;
using me.lanrovia.tether.DB;

namespace me.lanrovia.tether.Notifications
{
	[Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
	public class MyGcmListenerService : GcmListenerService
	{
		// Runs once per downstream message, and the message Bundle is passed on unchanged.
		public override void OnMessageReceived(string from, Bundle data)
		{
			try
			{
				SendNotification(data);
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("MyGcmListenerService", "OnMessageReceived",ex.Message + "---" + ex.InnerException);
			}
		}

		void SendNotification(Bundle data)
		{
			try
			{
				// The static DbPath is set before DB is constructed, so the new shared instance
				// opens Tether.db in the app's personal folder. The payload code below then uses
				// that instance through clsStaticFunctions.db.
				string main_dbpath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Tether.db");
				DB.DB.DbPath = main_dbpath;
				clsStaticFunctions.db = new DB.DB();
				string typ = data.GetString("type");

				// Only "buy_not" touches the database, but every message type, this one included,
				// still gets a notification below.
				if(typ == "buy_not")
				{
					string objobjjson = data.GetString("pldata");
					if (!String.IsNullOrEmpty(objobjjson))
					{
						// A malformed or unexpected payload is caught here, so the notification is
						// still shown.
						try
						{
							TetherWebAPI_SelectUserPlaylistDetails_Result objpl = JsonConvert.DeserializeObject<TetherWebAPI_SelectUserPlaylistDetails_Result>(objobjjson);
							if (objpl != null)
							{
								// Marks the item found by UPDetail_ID with its server path and the
								// "Download" state.
								clsStaticFunctions.db._PlayListDB.UpdatePlayListItemDownloadPath(objpl.UPDetail_ID, objpl.UPDetail_ServerPath,"Download");
							}
						}
						catch (Exception ex)
						{
							Insights.Report(ex);
							DataLogic.InsertError("MyGcmListenerService", "SendNotification", ex.Message + "---" + ex.InnerException);
						}
					}
				}
				var message = data.GetString("message");
				var mySubject = data.GetString("subject");
				var intent = new Intent(this, typeof(MainActivity));
				// ClearTop makes an existing MainActivity receive this intent after the activities
				// above it are closed.
				intent.AddFlags(ActivityFlags.ClearTop);
				intent.PutExtra("notificationdata", data);
				try
				{
					string objobjjson = data.GetString("pldata");
					if ((!String.IsNullOrEmpty(objobjjson)) && (!String.IsNullOrEmpty(objobjjson)))
					{
						intent.PutExtra("objobj", objobjjson);
					}
				}
				catch (Exception ex)
				{
					Insights.Report(ex);
					DataLogic.InsertError("clsStaticFunctions", "NotificationRedirector",ex.Message + "---" + ex.InnerException);
				}
				// The request code is milliseconds since midnight, so 10:00:00.250 gives 36000250.
				// Notifications posted at different times therefore get distinct PendingIntents
				// that carry their own extras, and OneShot lets each one fire only once.
				var pendingIntent = PendingIntent.GetActivity(this, (int)(DateTime.Now.TimeOfDay.Ticks / TimeSpan.TicksPerMillisecond), intent, PendingIntentFlags.OneShot, data);
				var notificationBuilder = new Notification.Builder(this)
				.SetContentTitle(mySubject)
					.SetContentText(message)
					.SetSmallIcon(getNotificationIcon())
					.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.icon))
					.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
					.SetPriority(Notification.PriorityMax)
					.SetContentIntent(pendingIntent);
				// Dismisses the notification when the user taps it.
				notificationBuilder.SetAutoCancel(true);
				var notificationManager = (NotificationManager)this.GetSystemService(Android.Content.Context.NotificationService);
				// Uses the same millisecond value as the notification id, so a later message adds
				// a new entry instead of replacing the earlier one.
				notificationManager.Notify((int)(DateTime.Now.TimeOfDay.Ticks / TimeSpan.TicksPerMillisecond), notificationBuilder.Build());
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("MyGcmListenerService", "SendNotification",ex.Message + "---" + ex.InnerException);
			}
		}

		int getNotificationIcon()
		{
			// From Lollipop on, small icons are drawn from their alpha channel only, so those
			// versions get the white icon.
			bool useWhiteIcon = (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop);
			return useWhiteIcon ? Resource.Drawable.icon_white : Resource.Drawable.notification_icon;
		}
	}
}
