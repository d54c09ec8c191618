/*
 * Provides a profile form with two modes, picked by the "Type" intent extra. "Normal" edits the
 * signed-in user, prefilled from the local UserInfo row. "Register" finishes a social sign-up,
 * prefilled from an FBUser passed as JSON. Saving checks the email and maps the checked radio
 * button to "M" or "F". It then either sends the edit and updates the local row, or registers the
 * social account, logs in, stores the session and local user, adds notification topics, starts
 * push registration and media loading, and opens Home. Profile pictures are cached as files and
 * downloaded when missing, and DatePickerFragment supplies the birthday within a fixed year range.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Tether;
using System;
using System.IO;
using System.Net.Http;
using System.Net;
using me.lanrovia.tether.CheckNetwork;

using Android.Runtime;
using Android.Provider;
using Android.Graphics;
using me.lanrovia.tether.SignUp;
using me.lanrovia.tether.Home;
using SQLite;
using me.lanrovia.tether.Notifications;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Android.Gms.Common;
using Newtonsoft.Json;
using Android.Views;
using Android.Telecom;
using Android.Content.PM;
using Android.Util;
using Android.Media;
using Android.Net;
using Android.Graphics.Drawables;
using Xamarin;

namespace me.lanrovia.tether.EditProfile
{
    /// <summary>
    /// Holds the form views, the mode and the social profile between OnCreate and the save handler;
    /// the save button lives in the action bar, not in the content layout.
    /// </summary>
    [Activity(Label = "EditProfile")]
    public class EditProfile : Activity
    {

        ImageView imageView;
        EditText txtProfileName;
        EditText txtProfileEmailAddress;
        RadioGroup radioGroup;
        RadioButton rbProfileMale;
        RadioButton rbProfileFemale;
        TextView txtProfileBirthday;
        TextView btnSaveProfile;

        /// <summary>
        /// Folder under the app's personal directory where profile pictures are cached; each file
        /// name is made from the picture URL by clsStaticFunctions.RemoveBetween.
        /// </summary>
        string documentsPath;
        /// <summary>
        /// Created on the first download and reused for later ones.
        /// </summary>
        HttpClient httpclient;

        int userID;
        /// <summary>
        /// Social profile data handed over as JSON in the "FBUser" extra; Gender is matched against
        /// "M" and "F", and Birthday may be null when unknown.
        /// </summary>
        public class FBUser
        {
            public string SocialID { get; set; }
            public string Email { get; set; }
            public string Name { get; set; }
            public string Gender { get; set; }
            public DateTime? Birthday { get; set; }
        }

        /// <summary>
        /// Mode taken from the "Type" extra; only "Normal" and "Register" do anything, so any other
        /// value leaves the form blank and makes save stop after the email and gender steps.
        /// </summary>
        string type;
        /// <summary>
        /// Set only in Register mode; the register branch of save does nothing further when it is
        /// null.
        /// </summary>
        FBUser fbuser;

        /// <summary>
        /// Connectivity receiver registered at the end of OnCreate and unregistered in OnDestroy.
        /// </summary>
        Android.Content.BroadcastReceiver _broadcastReceiver;

        /// <summary>
        /// The action bar setup runs before the try block, so an exception there is not caught by
        /// this method.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowTitleEnabled(false);
            ActionBar.SetCustomView(Resource.Layout.ActionBarSurvey);
            ActionBar.SetDisplayShowCustomEnabled(true);
            var textView = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtActionBarTitle);
            var imgBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.ibActionBarBack);
            imgBack.Click += delegate
            {
                this.Finish();
            };
            // The btnSurvey view of the ActionBarSurvey layout serves as the save button and is
            // wired to BtnSaveProfile_Click.
            btnSaveProfile = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.btnSurvey);
            btnSaveProfile.Click += BtnSaveProfile_Click;
            textView.Text = "EDIT PROFILE";

            try
            {
                SetContentView(Resource.Layout.Profile);
                this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

                txtProfileName = FindViewById<EditText>(Resource.Id.profileName);
                txtProfileEmailAddress = FindViewById<EditText>(Resource.Id.ProfileEmail);
                radioGroup = FindViewById<RadioGroup>(Resource.Id.ProfileGender);
                rbProfileMale = FindViewById<RadioButton>(Resource.Id.rbProfileMale);
                rbProfileFemale = FindViewById<RadioButton>(Resource.Id.rbProfileFemale);

                txtProfileBirthday = FindViewById<TextView>(Resource.Id.dateProfileBirthday);
                txtProfileBirthday.Click += TxtProfileBirthday_Click;

                imageView = FindViewById<ImageView>(Resource.Id.imgUserProfilePic);

                // Path only; the folder itself is not created here.
                documentsPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "ProfileImages");

                type = Intent.GetStringExtra("Type");

                if (type != null && type != "")
                {
                    if (type == "Normal")
                    {
                        // Normal mode reads the local row by the local user ID from
                        // clsUserMetaData, while the userID field takes the server ID.
                        userID = clsUserMetaData.iServerUserID;
                        var localUserID = clsUserMetaData.iLocalUserID;
                        var user = new UserInfo();
                        user = clsStaticFunctions.db._UserInfoDB.GetUserInfoByLocalUserID(localUserID);
                        // Email is shown read-only; if the stored email is empty the disabled box
                        // stays empty and every save stops at the email check.
                        txtProfileEmailAddress.Enabled = false;
                        if (user.ProfileName != "")
                        {
                            txtProfileName.Text = user.ProfileName;
                        }
                        if (user.Email != "")
                        {
                            txtProfileEmailAddress.Text = user.Email;
                        }
                        if (user.Gender != "")
                        {
                            // Only "M" and "F" check a button; any other stored value leaves both
                            // unchecked, so save sends an empty gender.
                            if (user.Gender == "M")
                            {
                                rbProfileMale.Checked = true;
                            }
                            else if (user.Gender == "F")
                            {
                                rbProfileFemale.Checked = true;
                            }
                        }
                        if (user.BirthDate != "")
                        {
                            // BirthDate is stored as text; it is parsed with Convert.ToDateTime
                            // and shown in long date form, the same form the date picker writes
                            // and save parses back with DateTime.TryParse.
                            txtProfileBirthday.Text = Convert.ToDateTime(user.BirthDate).ToLongDateString();
                        }
                        // No stored photo means the bundled placeholder image is shown.
                        if (user.Photo == "" || user.Photo == null)
                        {
                            imageView.SetImageResource(Resource.Drawable.UserProfilePic);
                        }
                        else
                        {
                            // The local cache file is named from the photo URL; an existing file
                            // is decoded straight away, otherwise DownloadImages fetches it in the
                            // background and shows it when done.
                            string PhotoName = clsStaticFunctions.RemoveBetween(user.Photo);
                            string _ImagePath = System.IO.Path.Combine(documentsPath, PhotoName);
                            if (!System.IO.File.Exists(_ImagePath))
                            {
                                DownloadImages(user.Photo, _ImagePath);
                            }
                            else
                            {
                                Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeFile(_ImagePath);
                                imageView.SetImageBitmap(bitmap);
                            }
                        }
                    }
                    else if (type == "Register")
                    {
                        // The FBUser extra is JSON; a body that deserializes to null leaves every
                        // field blank.
                        fbuser = JsonConvert.DeserializeObject<FBUser>(Intent.GetStringExtra("FBUser"));


                        if (fbuser != null)
                        {
                            if (fbuser.Name != null && fbuser.Name != "")
                            {
                                txtProfileName.Text = fbuser.Name;
                            }
                            if (fbuser.Email != null && fbuser.Email != "")
                            {
                                txtProfileEmailAddress.Text = fbuser.Email;
                            }
                            if (fbuser.Gender != null && fbuser.Gender != "")
                            {
                                if (fbuser.Gender == "M")
                                {
                                    rbProfileMale.Checked = true;
                                }
                                else if (fbuser.Gender == "F")
                                {
                                    rbProfileFemale.Checked = true;
                                }
                            }
                            if (fbuser.Birthday != null)
                            {
                                // Shown in long date form so save can parse it the same way as a
                                // picked date.
                                txtProfileBirthday.Text = fbuser.Birthday.Value.ToLongDateString();
                            }
                            string _ImageUrl = "http://graph.facebook.com/" + fbuser.SocialID + "/picture?type=large";
                            string PhotoName = clsStaticFunctions.RemoveBetween(_ImageUrl);
                            string _ImagePath = System.IO.Path.Combine(documentsPath, PhotoName);
                            if (!System.IO.File.Exists(_ImagePath))
                            {
                                DownloadImages(_ImageUrl, _ImagePath);
                            }
                            else
                            {
                                Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeFile(_ImagePath);
                                imageView.SetImageBitmap(bitmap);
                            }

                        }
                    }
                }
                // Registered last in the try block, so an exception in the prefill steps skips the
                // registration.
                _broadcastReceiver = new ConnectionChangeReceiver(this);
                var _intentFilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");
                this.RegisterReceiver(_broadcastReceiver, _intentFilter);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }


        /// <summary>
        /// Reads each field once, validates, maps gender, then branches on type; every server call
        /// blocks the UI thread on .Result, and every failure path shows an alert and returns
        /// without leaving the screen.
        /// </summary>
        private void BtnSaveProfile_Click(object sender, EventArgs e)
        {
            try
            {
                string ProfileName = txtProfileName.Text.ToString().Trim();
                string ProfileEmail = txtProfileEmailAddress.Text.ToString().Trim();
                string ProfileBirthDay = txtProfileBirthday.Text.ToString().Trim();
                // CheckedRadioButtonId is -1 when nothing is checked, so this lookup returns null
                // and gender stays empty.
                var ProfileGender = FindViewById<RadioButton>(radioGroup.CheckedRadioButtonId);

                #region ValidateForm
                // Email is required in both modes and must match Android's email pattern.
                if (ProfileEmail == "")
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "You Must Insert Email!!");
                    return;
                }

                if (ProfileEmail != "")
                {
                    bool _check = false;
                    _check = isValidEmail(ProfileEmail);
                    if (!_check)
                    {
                        clsStaticFunctions.DisplayAlertDialog(this, "Insert Correct Email!!");
                        return;
                    }
                }
                #endregion
                string _gender = "";
                // Gender is mapped from the button's visible text, so the layout texts must be
                // exactly "Male" and "Female"; any other text sends an empty gender.
                if (ProfileGender != null && ProfileGender.Text == "Male")
                {
                    _gender = "M";
                }
                else if (ProfileGender != null && ProfileGender.Text == "Female")
                {
                    _gender = "F";
                }

                if (type == "Normal")
                {
                    // In Normal mode the birthday is optional; text that fails to parse sends a
                    // null BirthDate to the server, while the raw text is still stored locally.
                    DateTime? _dt = null;
                    if (ProfileBirthDay != "")
                    {
                        DateTime _birthday;
                        bool ret = DateTime.TryParse(ProfileBirthDay, out _birthday);
                        if (ret)
                        {
                            _dt = _birthday;
                        }
                    }
                    // Local row ID, used to update the local record; the server side of the edit
                    // is identified by DataLogic.EditProfile, not by this ID.
                    int userID = clsUserMetaData.iLocalUserID;
                    ProfileData _profile = new ProfileData()
                    {
                        BirthDate = _dt,
                        Email = ProfileEmail,
                        Gender = _gender,
                        Name = ProfileName
                    };

                    // Only OK updates the local row and leaves the screen; statuses missing from
                    // the switch, such as NotFound, show nothing.
                    var _profileResponse = DataLogic.EditProfile(_profile);
                    switch (_profileResponse.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            string result = _profileResponse.Content.ReadAsStringAsync().Result;
                            // The local row changes only after the server accepts the edit,
                            // storing the trimmed name, email, "M"/"F"/"" gender and the birthday
                            // text as typed.
                            clsStaticFunctions.db._UserInfoDB.UpdateUserInfoDetails(userID, ProfileName, ProfileEmail, _gender, ProfileBirthDay);
                            // Home is started and this screen finished, so Back does not return to
                            // the form.
                            Intent intent = new Intent(ApplicationContext, typeof(Home.Home));
                            StartActivity(intent);
                            Finish();
                            break;
                        case HttpStatusCode.BadRequest:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!!" + _profileResponse.Content.ReadAsStringAsync().Result);
                            break;
                        case HttpStatusCode.InternalServerError:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!!,Please try again later");
                            break;
                        case HttpStatusCode.Unauthorized:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!! Please Login");
                            break;
                        case HttpStatusCode.UpgradeRequired:
                            clsStaticFunctions.DisplayAlertDialog(this, "Sorry, You need to update your application!!");
                            break;
                    }
                }
                else if (type == "Register")
                {
                    #region ValidateForm
                    // Register mode also requires a name and a birthday, checked after the shared
                    // email check.
                    if (ProfileName == "")
                    {
                        clsStaticFunctions.DisplayAlertDialog(this, "You Must Insert Name!!");
                        return;
                    }

                    if (ProfileBirthDay == "")
                    {
                        clsStaticFunctions.DisplayAlertDialog(this, "You Must Insert BirthDay!!");
                        return;
                    }
                    #endregion
                    // The check above guarantees text here, but a failed parse still sends a null
                    // BirthDate.
                    DateTime? _dt = null;
                    if (ProfileBirthDay != "")
                    {
                        DateTime _birthday;
                        bool ret = DateTime.TryParse(ProfileBirthDay, out _birthday);
                        if (ret)
                        {
                            _dt = _birthday;
                        }
                    }
                    // Register chain: register, then log in, then find or create the local user,
                    // then topics, push and Home; each step runs only when the one before produced
                    // an object, so a failure stops at an alert.
                    if (fbuser != null)
                    {
                        string _ImageUrl = "http://graph.facebook.com/" + fbuser.SocialID + "/picture?type=large";
                        Tether.RegisterSocialBindingModel _registerSocial = new Tether.RegisterSocialBindingModel();
                        _registerSocial.Email = ProfileEmail;
                        _registerSocial.ExternalSocialId = fbuser.SocialID;
                        // The value 2 is passed here as RegisterType, to both CheckUserStatusV1
                        // calls and GetUserProfile, and twice to InsertUserInfo below.
                        _registerSocial.RegisterType = 2;
                        _registerSocial.Photo = _ImageUrl;
                        _registerSocial.FirstName = ProfileName;
                        _registerSocial.Gender = _gender;
                        _registerSocial.BirthDate = _dt;

                        RegisterSocialBindingModel _user = null;
                        // A null response skips the switch, leaving _user null so nothing further
                        // happens and no alert is shown.
                        HttpResponseMessage _LoginResponse = DataLogic.RegisterSocial(_registerSocial);
                        if (_LoginResponse != null)
                        {
                            switch (_LoginResponse.StatusCode)
                            {
                                case HttpStatusCode.OK:
                                    string _userString = _LoginResponse.Content.ReadAsStringAsync().Result;
                                    // The returned model's Email and ExternalSocialId become the
                                    // login credentials below.
                                    _user = JsonConvert.DeserializeObject<RegisterSocialBindingModel>(_userString);
                                    break;
                                case HttpStatusCode.InternalServerError:
                                    clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                    break;
                                case HttpStatusCode.BadRequest:
                                    // The BadRequest body is read as JSON with a ModelState
                                    // object; Last.Last.Last walks to the last property, its value
                                    // array and that array's last message, e.g.
                                    // {"ModelState":{"x":["Email taken"]}} yields Email taken,
                                    // with brackets removed.
                                    var _Error = JsonConvert.DeserializeObject(_LoginResponse.Content.ReadAsStringAsync().Result) as Newtonsoft.Json.Linq.JObject;
                                    clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!! " + _Error["ModelState"].Last.Last.Last.ToString().Replace("[", "").Replace("]", ""));
                                    break;
                                case HttpStatusCode.Conflict:
                                    clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!!");
                                    break;
                                case HttpStatusCode.UpgradeRequired:
                                    clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version");
                                    break;
                            }
                        }

                        if (_user != null)
                        {
                            TokenModel _token = null;

                            // Logs in with the email and external social ID that the register call
                            // returned.
                            HttpResponseMessage _LoginResponse2 = DataLogic.Login(_user.Email, _user.ExternalSocialId);

                            if (_LoginResponse2 != null)
                            {
                                switch (_LoginResponse2.StatusCode)
                                {
                                    case HttpStatusCode.OK:
                                        string _userString2 = _LoginResponse2.Content.ReadAsStringAsync().Result;
                                        _token = JsonConvert.DeserializeObject<TokenModel>(_userString2);
                                        break;
                                    case HttpStatusCode.NotFound:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry, You are not registered!!");
                                        break;
                                    case HttpStatusCode.InternalServerError:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                        break;
                                    case HttpStatusCode.BadRequest:
                                        var _Error = JsonConvert.DeserializeObject(_LoginResponse2.Content.ReadAsStringAsync().Result) as Newtonsoft.Json.Linq.JObject;
                                        // BadRequest here carries its reason in the
                                        // error_description field of the JSON body.
                                        clsStaticFunctions.DisplayAlertDialog(this, "Sorry, Something went wrong!! " + _Error["error_description"].ToString());
                                        break;
                                    case HttpStatusCode.UpgradeRequired:
                                        clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version");
                                        break;
                                }
                            }
                            if (_token != null)
                            {
                                // The token's userId is the server user ID; finding a local row by
                                // it decides whether to reuse that row or to fetch the profile and
                                // insert a new one.
                                int userID = _token.userId;
                                UserInfo user = clsStaticFunctions.db._UserInfoDB.GetUserInfoByExternalUserID(userID);
                                if (user != null)
                                {
                                    // Session values are set before CheckUserStatusV1 runs; a
                                    // false result returns with them still set and without opening
                                    // Home.
                                    clsUserMetaData.iServerUserID = userID;
                                    clsUserMetaData.strAccessToken = _token.access_token;
                                    clsUserMetaData.iLocalUserID = user.idLocalUser;

                                    bool _active = clsStaticFunctions.CheckUserStatusV1(this, "Android", 2);
                                    if (!_active)
                                    {
                                        return;
                                    }

                                    // Marks the local row with status 1 and stores the new access
                                    // token and the subscription flag from clsUserMetaData.
                                    clsStaticFunctions.db._UserInfoDB.UpdateUserStatus(clsUserMetaData.iLocalUserID, 1);
                                    clsStaticFunctions.db._UserInfoDB.UpdateAccessToken(clsUserMetaData.iLocalUserID, _token.access_token);
                                    clsStaticFunctions.db._UserInfoDB.UpdateUserSubscription(clsUserMetaData.iLocalUserID, clsUserMetaData.IsSubscriped);

                                    // Two topics are stored: "global" and one per server user,
                                    // e.g. userID 42 gives "utether42".
                                    string _Topic = "utether" + userID;
                                    clsStaticFunctions.db._NotificationDB.InsertTopic("global");
                                    clsStaticFunctions.db._NotificationDB.InsertTopic(_Topic);

                                    // Push registration starts only after the topics are stored.
                                    GcmRegistration();

                                    // Playlists are mapped and media channels loaded in the
                                    // background before Home opens.
                                    clsStaticFunctions.db._PlayListDB.mapPlayList();
                                    new Media.LoadMediaChannelTask().Execute();

                                    Intent intent = new Intent(Application.Context, typeof(Home.Home));
                                    // The Home intent goes through DisableBackToLoginActivity
                                    // before it is started from the application context.
                                    clsStaticFunctions.DisableBackToLoginActivity(intent);
                                    Application.Context.StartActivity(intent);
                                }
                                else
                                {
                                    // No local row yet, so iLocalUserID is set only after the
                                    // insert below succeeds.
                                    clsUserMetaData.iServerUserID = userID;
                                    clsUserMetaData.strAccessToken = _token.access_token;

                                    bool _active = clsStaticFunctions.CheckUserStatusV1(this, "Android", 2);
                                    if (!_active)
                                    {
                                        return;
                                    }

                                    // Profile fetched from the server to fill the new local row;
                                    // statuses missing from the switch leave _UserDetails null and
                                    // show nothing.
                                    HttpResponseMessage _ProfileDetail = DataLogic.GetUserProfile(2);
                                    if (_ProfileDetail != null)
                                    {
                                        TetherWebAPI_GetUserDetails_Result _UserDetails = null;
                                        switch (_ProfileDetail.StatusCode)
                                        {
                                            case HttpStatusCode.OK:
                                                string _userString = _ProfileDetail.Content.ReadAsStringAsync().Result;
                                                _UserDetails = JsonConvert.DeserializeObject<TetherWebAPI_GetUserDetails_Result>(_userString);
                                                break;
                                            case HttpStatusCode.NotFound:
                                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                                break;
                                            case HttpStatusCode.InternalServerError:
                                                clsStaticFunctions.DisplayAlertDialog(this, "Sorry!! Something went wrong!! Please try again later.");
                                                break;
                                            case HttpStatusCode.UpgradeRequired:
                                                clsStaticFunctions.DisplayAlertDialog(this, "Please update your application to most recent version");
                                                break;
                                        }

                                        if (_UserDetails != null)
                                        {

                                            // The server's birth date is stored as its ToString
                                            // text, and the new token and subscription flag are
                                            // saved with the row.
                                            clsStaticFunctions.db._UserInfoDB.InsertUserInfo(userID, _UserDetails.Email, _UserDetails.UserSocial_Photo, _UserDetails.User_Fname,
                                                                _UserDetails.User_Gender, _UserDetails.User_BirthDate.ToString(), 2, _UserDetails.UserSocial_ExternalSocialID,
                                                                _token.access_token, clsUserMetaData.IsSubscriped, 2);
                                            // The row returned by GetUserInfoNewID supplies the
                                            // local ID used for the rest of the session.
                                            UserInfo userInfo = clsStaticFunctions.db._UserInfoDB.GetUserInfoNewID();
                                            clsUserMetaData.iLocalUserID = userInfo.idLocalUser;

                                            string _Topic = "utether" + userID;
                                            clsStaticFunctions.db._NotificationDB.InsertTopic("global");
                                            clsStaticFunctions.db._NotificationDB.InsertTopic(_Topic);

                                            GcmRegistration();

                                            clsStaticFunctions.db._PlayListDB.mapPlayList();
                                            new Media.LoadMediaChannelTask().Execute();
                                            Intent intent = new Intent(Application.Context, typeof(Home.Home));
                                            clsStaticFunctions.DisableBackToLoginActivity(intent);
                                            Application.Context.StartActivity(intent);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "BtnSaveProfile_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Starts RegistrationIntentService only when Google Play services are usable; otherwise
        /// nothing happens and no message is shown.
        /// </summary>
        private void GcmRegistration()
        {
            try
            {
                if (IsPlayServicesAvailable())
                {
                    Intent intent = new Intent(Application.Context, typeof(RegistrationIntentService));
                    Application.Context.StartService(intent);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "GcmRegistration", ex.Message + "---" + ex.InnerException);
            }
        }
        /// <summary>
        /// Any result other than ConnectionResult.Success returns false; exceptions are rethrown
        /// and end up in GcmRegistration's catch.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            try
            {
                GoogleApiAvailability googleAPI = GoogleApiAvailability.Instance;
                int resultCode = googleAPI.IsGooglePlayServicesAvailable(Application.Context);
                if (resultCode != ConnectionResult.Success)
                {
                    googleAPI.IsUserResolvableError(resultCode);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches requires the whole string to fit Android's built-in email pattern; an exception
        /// counts as invalid.
        /// </summary>
        static bool isValidEmail(string email)
        {
            try
            {
                return Android.Util.Patterns.EmailAddress.Matcher(email).Matches();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "isValidEmail", ex.Message + "---" + ex.InnerException);
                return false;
            }
        }

       
        /// <summary>
        /// The picked date is written in long date form, the text both save branches parse with
        /// DateTime.TryParse.
        /// </summary>
        void TxtProfileBirthday_Click(object sender, EventArgs e)
        {
            try
            {
                DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
                {
                    txtProfileBirthday.Text = time.ToLongDateString();
                });
                frag.Show(FragmentManager, DatePickerFragment.TAG);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "TxtProfileBirthday_Click", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// async void, so callers are not awaited: OnCreate carries on and the image appears once
        /// the file is written, and errors are only logged here.
        /// </summary>
        private async void DownloadImages(string _ImageUrl, string _ImagePath)
        {
            try
            {
                if (httpclient == null)
                    httpclient = new HttpClient();
                System.Uri uri = new System.Uri(_ImageUrl);
                byte[] imageBytes = null;
                imageBytes = await httpclient.GetByteArrayAsync(uri);
                if (imageBytes != null)
                {
                    // OpenOrCreate does not truncate, which is fine only because both callers
                    // download when the file does not exist yet.
                    using (var fs = new System.IO.FileStream(_ImagePath, FileMode.OpenOrCreate))
                    {
                        await fs.WriteAsync(imageBytes, 0, imageBytes.Length);
                        // Closed before decoding so the written bytes are on disk when
                        // BitmapFactory reads the file.
                        fs.Close();
                        if (System.IO.File.Exists(_ImagePath))
                        {
                            Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeFile(_ImagePath);
                            imageView.SetImageBitmap(bitmap);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "DownloadImages", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Unregisters the receiver added in OnCreate; if it was never registered, the resulting
        /// exception is caught and logged.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                this.Finish();
                GC.Collect();
                this.UnregisterReceiver(_broadcastReceiver);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("EditProfile", "OnDestroy", ex.Message + "---" + ex.InnerException);
            }

        }

    }
    /// <summary>
    /// Shows a date dialog opened on today and passes the chosen date to a callback only when its
    /// year falls in the allowed range.
    /// </summary>
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        // TAG can be any string of your choice.
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        // Initialize this value to prevent NullReferenceExceptions.
        Action<DateTime> _dateSelectedHandler = delegate { };

        /// <summary>
        /// Stores the callback on a new instance; if no callback is set, the field's default no-op
        /// delegate runs.
        /// </summary>
        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
        {
            try
            {
                DatePickerFragment frag = new DatePickerFragment();
                frag._dateSelectedHandler = onDateSelected;
                return frag;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DatePickerFragment", "NewInstance", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// DatePickerDialog months are zero-based, so Month - 1 is passed, e.g. June (6) opens at
        /// 5.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            try
            {
                DateTime currently = DateTime.Now;
                DatePickerDialog dialog = new DatePickerDialog(Activity,
                                                               this,
                                                               currently.Year,
                                                               currently.Month - 1,
                                                               currently.Day);
                return dialog;
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DatePickerFragment", "OnCreateDialog", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }
        /// <summary>
        /// Only years 1931 through 2009 pass, e.g. 2010 shows "Not allowed Date" and the callback
        /// is not called; monthOfYear + 1 turns the zero-based month back, so 0 becomes January.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            try
            {
                if (year > 1930 && year < 2010)
                {
                    DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
                    _dateSelectedHandler(selectedDate);
                }
                else
                {
                    clsStaticFunctions.DisplayAlertDialog(this.Activity, "Not allowed Date");
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("DatePickerFragment", "OnDateSet", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
