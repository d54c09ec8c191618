/*
 * Keeps this device's GCM topic subscriptions in line with the topics stored in the local
 * database. When the instance ID token is refreshed, the listener starts
 * RegistrationIntentService. That service fetches a token for the app's sender ID and subscribes
 * it to each stored topic. Topics is the SQLite row that holds each topic name.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Gms.Gcm;
using Android.Gms.Gcm.Iid;
using SQLite;
using Xamarin;

namespace me.lanrovia.tether.Notifications
{
	class InstanceIdListenerService
	{
		[Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
		class MyInstanceIDListenerService : InstanceIDListenerService
		{
			// Redoes every stored subscription under the new token.
			public override void OnTokenRefresh()
			{
				var intent = new Intent(this, typeof(RegistrationIntentService));
				StartService(intent);
			}
		}
	}

	[Service(Exported = false)]
	class RegistrationIntentService : IntentService
	{
		/// <summary>
		/// Static, so concurrent service instances in the process fetch tokens and subscribe one at
		/// a time.
		/// </summary>
		static object locker = new object();
		public RegistrationIntentService() : base("RegistrationIntentService") { }

		protected override void OnHandleIntent(Intent intent)
		{
			try
			{
				var senderID = Resources.GetString(Resource.String.gcm_defaultSenderId);

				Android.Util.Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");

				lock (locker)
				{
					var instanceID = InstanceID.GetInstance(this);
					// GetToken blocks on the network, which OnHandleIntent allows because it runs
					// on a worker thread.
					var token = instanceID.GetToken(senderID, GoogleCloudMessaging.InstanceIdScope, null);
					Log.Info("RegistrationIntentService", "GCM Registration Token received");

					Subscribe(token);
				}
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("RegistrationIntentService", "OnHandleIntent",ex.Message + "---" + ex.InnerException);
			}
		}

		void Subscribe(string token)
		{
			try
			{
				var pubSub = GcmPubSub.GetInstance(this);
				// Reads the shared clsStaticFunctions.db. An empty table subscribes nothing.
				List<Topics> _list = clsStaticFunctions.db._NotificationDB.SelectTopics();
				foreach (Topics top in _list)
				{
					// Unsubscribing first leaves each topic with one fresh subscription. Because
					// the catch is outside the loop, an error on one topic skips all the topics
					// after it.
					pubSub.Unsubscribe(token, "/topics/" + top.Name);
					pubSub.Subscribe(token, "/topics/" + top.Name, null);
				}
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("RegistrationIntentService", "Subscribe", ex.Message + "---" + ex.InnerException);
			}
		}
	}

	[Table("Topics")]
	public class Topics
	{
		/// <summary>
		/// Auto-incremented key stored in the "_id" column.
		/// </summary>
		[PrimaryKey, AutoIncrement, Column("_id")]
		public int Id { get; set; }

		[Column("Name")]
		public string Name { get; set; }
	}
}
