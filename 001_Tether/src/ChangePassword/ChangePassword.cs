/*
 * Lets the user replace their password. OnCreate swaps the action bar for a custom header with a
 * back button, inflates the form and connects the button to BtnChangePassword_Click. The click
 * handler checks the trimmed fields one rule at a time, sends the old and new password through
 * DataLogic.ChangePassword and turns the HTTP status code into an alert. Each handler catches its
 * own exceptions, reports them to Xamarin.Insights and logs them with DataLogic.InsertError, so
 * none escape to the caller.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using me.lanrovia.tether.FlyoutMenu;
using Tether;
using System.Net.Http;
using me.lanrovia.tether.AboutUs;
using Newtonsoft.Json.Linq;
using me.lanrovia.tether.Home;
using Newtonsoft.Json;
using me.lanrovia.tether.Charts;
using me.lanrovia.tether.LyricPlanner;


namespace me.lanrovia.tether.ChangePassword
{
	[Activity (Label = "ChangePassword")]			
	public class ChangePassword : Activity
	{
		EditText txtOldPassword;
		EditText txtPassword, txtConfirmPassword;
		Button btnChangePassword;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			try 
			{
				// The default icon and title are hidden so the custom header view is the only
				// content of the action bar.
				this.ActionBar.SetDisplayShowHomeEnabled(false); this.ActionBar.SetDisplayShowTitleEnabled(false);
				this.ActionBar.SetCustomView (Resource.Layout.header_change_password_layout); this.ActionBar.SetDisplayShowCustomEnabled(true);
				TextView txtHeaderText = this.ActionBar.CustomView.FindViewById<TextView>(Resource.Id.tvHeader);
				txtHeaderText.Text = "Change Password";
				ImageButton btnBack = this.ActionBar.CustomView.FindViewById<ImageButton> (Resource.Id.btnBack);
				btnBack.Click += (s, e) => 
				{
					this.Finish();
				};
				// The layout has to be set before the FindViewById calls below, which search the
				// content view.
				SetContentView (Resource.Layout.ChangePassword_Layout);
				RequestedOrientation = ScreenOrientation.Portrait;

				txtOldPassword = FindViewById<EditText> (Resource.Id.txtOldPassword);
				txtPassword = FindViewById<EditText> (Resource.Id.txtPassword);
				txtConfirmPassword = FindViewById<EditText> (Resource.Id.txtConfirmPassword);
				btnChangePassword = FindViewById<Button> (Resource.Id.btnChangePassword);
				btnChangePassword.Click += BtnChangePassword_Click;
			} 
			catch(Exception ex) 
			{
				// A failure here is only logged, so the activity stays open with whatever was set
				// up before the exception.
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("ChangePassword", "OnCreate", ex.Message + "---" + ex.InnerException);
			}
		}

		private void BtnChangePassword_Click (object sender, EventArgs e)
		{
			try 
			{
				// Trimming makes whitespace-only input count as empty and sends the trimmed value,
				// so " abc " is submitted as "abc".
				string oldPassword = txtOldPassword.Text.Trim();
				string password = txtPassword.Text.Trim();
				string confirmPass = txtConfirmPassword.Text.Trim ();

				// Each check returns after its alert, so the user sees only the first failing
				// rule: old, new, confirm, then the case-sensitive match.
				if(oldPassword == "")
				{
					clsStaticFunctions.DisplayAlertDialog (this, "Insert Old Password!!");
					return;
				}
				if(password == "")
				{
					clsStaticFunctions.DisplayAlertDialog (this, "Insert New Password!!");
					return;
				}
				if(confirmPass == "")
				{
					clsStaticFunctions.DisplayAlertDialog (this, "Insert Confirm Password!!");
					return;
				}
				if(password != confirmPass)
				{
					clsStaticFunctions.DisplayAlertDialog (this, "Your New password and confirmation New password do not match!!");
					return;
				}

				HttpResponseMessage response = DataLogic.ChangePassword (oldPassword, password);
				// A null response shows no alert.
				if (response != null) 
				{
					switch (response.StatusCode) {

					case System.Net.HttpStatusCode.OK:
						clsStaticFunctions.DisplayAlertDialog (this, "Your Password is changed!!" );
						break;					

					case System.Net.HttpStatusCode.NotFound:
						clsStaticFunctions.DisplayAlertDialog (this, "Sorry, Something went wrong!! " );
						break;

					case System.Net.HttpStatusCode.InternalServerError:
						clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
						break;
					case System.Net.HttpStatusCode.BadRequest:
						// The error body is read synchronously, and ModelState is walked to its
						// last property, that property's value array and the array's last entry.
						// For {"ModelState":{"x":["Too short"]}} the alert ends with Too short. A
						// body without ModelState throws and is caught below.
						JObject o = JsonConvert.DeserializeObject (response.Content.ReadAsStringAsync ().Result) as JObject;
						clsStaticFunctions.DisplayAlertDialog (this, "Sorry, Something went wrong!! " + o ["ModelState"].Last.Last.Last.ToString().Replace("[", "").Replace("]", ""));
						break;

					case System.Net.HttpStatusCode.UpgradeRequired:
						clsStaticFunctions.DisplayAlertDialog (this, "Please update your application to most recent version.");
						break;
					// Any other status, such as Unauthorized, gets the generic retry message.
					default:
						clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
						break;
					}
				} 
			} 
			catch (Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("ChangePassword", "BtnChangePassword_Click", ex.Message + "---" + ex.InnerException);
			}
		}

		protected override void OnDestroy ()
		{
			try 
			{
				base.OnDestroy ();
				this.Finish ();
				GC.Collect ();
			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("ChangePassword", "OnDestroy", ex.Message + "---" + ex.InnerException);
			}
		}
	}
}
