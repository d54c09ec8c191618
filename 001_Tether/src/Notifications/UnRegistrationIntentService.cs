/*
 * Removes this device's subscription to one GCM topic, named by the "topicname" extra of the
 * starting intent. It fetches the token under a lock and then unsubscribes from "/topics/" plus
 * that name. Errors are reported to Insights and logged.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Gms.Gcm;
using Android.Gms.Gcm.Iid;
using Xamarin;

namespace me.lanrovia.tether.Notifications
{
	[Service(Exported = false)]
	class UnRegistrationIntentService : IntentService
	{
		/// <summary>
		/// This lock is separate from the one in RegistrationIntentService, so the two services do
		/// not block each other.
		/// </summary>
		static object locker = new object();
		private string topicname;

		public UnRegistrationIntentService() : base("UnRegistrationIntentService") { }

		protected override void OnHandleIntent(Intent intent)
		{
			try
			{
				// A missing extra gives "", and an intent with no extras throws here and goes to
				// the catch.
				topicname = intent.Extras.GetString("topicname","");
				var senderID = Resources.GetString(Resource.String.gcm_defaultSenderId);

				Android.Util.Log.Info("UnRegistrationIntentService", "Calling InstanceID.GetToken");

				lock (locker)
				{
					var instanceID = InstanceID.GetInstance(this);
					var token = instanceID.GetToken(senderID, GoogleCloudMessaging.InstanceIdScope, null);
					Log.Info("UnRegistrationIntentService", "GCM Registration Token received");

					SendRegistrationToAppServer(token);
					// Runs inside the lock, so the topic is removed with the token fetched just
					// above.
					Unsubscribe(token, topicname);
				}
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("UnRegistrationIntentService", "OnHandleIntent", ex.Message + "---" + ex.InnerException);
			}
		}

		void SendRegistrationToAppServer(string token)
		{

		}

		void Unsubscribe(string token, string topname)
		{
			try
			{
				var pubSub = GcmPubSub.GetInstance(this);
				pubSub.Unsubscribe(token, "/topics/"+topname);
			}
			catch(Exception ex)
			{
				Insights.Report(ex);
				DataLogic.InsertError("UnRegistrationIntentService", "Unsubscribe", ex.Message + "---" + ex.InnerException);
			}
		}
	}
} 
