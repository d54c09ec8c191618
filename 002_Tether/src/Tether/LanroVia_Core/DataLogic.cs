/*
 * Turns each backend operation into a URL and an HTTP verb, and hands the request to a fresh
 * ApiServiceHandler. Every URL is clsUserMetaData.strUrlPath followed by a relative route through
 * plain concatenation with no separator added, so the base path must end in a slash. Most routes
 * also embed clsUserMetaData.iServerUserID, so that value has to be set before these calls.
 * Playlist names, song names, ticket messages and search terms go through Uri.EscapeDataString so
 * that each stays inside one path segment. Most methods rethrow any exception; five return null
 * instead, and InsertError swallows every failure.
 */
using System;
using System.Net.Http;
using Tether;

namespace me.lanrovia
{
    public class DataLogic
    {
        /// <summary>
        /// Empty constructor; every member is static, so callers never need an instance.
        /// </summary>
        public DataLogic()
        {
        }

//----------------------------------------------------------------------------------------------------
        public static HttpResponseMessage getVersion(string platform)
        {
            // The pattern here repeats in most methods below: build the URL, create a handler, and
            // return its blocking result.
            try
            {
                // With platform "android" this becomes strUrlPath + "api/splash/Version/android";
                // the route carries no user id.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/splash/Version/{0}", platform);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                // Rethrown unchanged; no logging or recovery happens at this layer.
                throw ex;
            }
        }

        public static HttpResponseMessage getCountry()
        {
            try
            {
                // Fixed route with no parameters and no user id.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "api/splash/country";
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetDUBilling(string MobileNo, string platform)
        {
            try
            {
                // Segments in order are user id, mobile number and platform: user 12, "555" and
                // "ios" give "api/splash/12/DUBilling/555/ios".
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/splash/{0}/DUBilling/{1}/{2}", clsUserMetaData.iServerUserID, MobileNo, platform);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
//----------------------------------------------------------------------------------------------------
        public static HttpResponseMessage AddPlaylist(string playlistName)
        {
            try
            {
                // The name travels in the URL, so the POST body is a null object; Post infers T as
                // object from obj's declared type.
                object obj = null;
                // Escaping keeps the name in one segment: "Road Trip/2" becomes "Road%20Trip%2F2"
                // rather than adding a path level.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/{1}", clsUserMetaData.iServerUserID, Uri.EscapeDataString(playlistName));
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage RenamePlaylist(long playlistID, string playlistName)
        {
            try
            {
                object obj = null;
                // Uses the playlist route with the id and the escaped new name added, sent as PUT
                // with a null body.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/{1}/{2}", clsUserMetaData.iServerUserID, playlistID, Uri.EscapeDataString(playlistName));
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage DeletePlaylist(long playlistID)
        {
            try
            {
                // Same shape as the rename route without the name segment, sent as DELETE.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/{1}", clsUserMetaData.iServerUserID, playlistID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Delete(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage AddSong(long playlistID, SongModel song)
        {
            try
            {
                // The song is sent as the JSON body under the playlist's Songs route.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/{1}/Songs", clsUserMetaData.iServerUserID, playlistID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, song);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage DeleteSong(long songID)
        {
            try
            {
                // Deletes by song id alone under the user's Songs route; no playlist id is sent.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/Songs/{1}", clsUserMetaData.iServerUserID, songID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Delete(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public static HttpResponseMessage SortPlaylistDetails(long songID, int order)
        {
            try
            {
                object obj = null;
                // Both values ride in the path: song 40 moved to order 2 for user 12 gives
                // "api/Playlists/12/Songs/40/Order/2".
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/Songs/{1}/Order/{2}", clsUserMetaData.iServerUserID, songID, order);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put<object>(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage RenamePlaylistDetails(long songId, string name)
        {
            try
            {
                object obj = null;
                // The new song name is escaped just like playlist names, and the body is null.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/Songs/{1}/Name/{2}", clsUserMetaData.iServerUserID, songId, Uri.EscapeDataString(name));
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage SelectUserPlaylist()
        {
            try
            {
                // Lists every playlist of the current user.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage SelectUserPlaylistDetails(long playlistID)
        {
            try
            {
                // Same id prefix as the playlist routes, with a trailing "Details" segment.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Playlists/{0}/{1}/Details", clsUserMetaData.iServerUserID, playlistID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage InsertPlaylistContent(int contentID, long playlistID)
        {
            try
            {
                object obj = null;
                // Content id and then playlist id follow the user id; the body is null.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/PlayLists/{0}/PlaylistContent/{1}/{2}", clsUserMetaData.iServerUserID, contentID, playlistID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                // Any failure, a timeout included, yields null rather than an exception, so
                // callers must check for null as well as the status code.
                return null;
            }

        }
//----------------------------------------------------------------------------------------------------

        public static HttpResponseMessage GetTicket()
        {
            try
            {
                // GET on the user's ticket route; AddTicket posts to this same URL.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage AddTicket(TicketModel TicketModel)
        {
            try
            {
                // Same URL as GetTicket; the POST verb and the JSON model body are what make this
                // a create.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, TicketModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage AddTicketDetail(int ticketid, string message)
        {
            try
            {
                object obj = null;
                // The message goes in the path, escaped, with a null body: "Hi there?" becomes
                // "Hi%20there%3F".
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/{1}/{2}", clsUserMetaData.iServerUserID, ticketid, Uri.EscapeDataString(message));
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage UpdateTicket(int ticketID, int status)
        {
            try
            {
                object obj = null;
                // Has the same three-segment shape as AddTicketDetail's route; the server tells
                // them apart only by PUT versus POST.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/{1}/{2}", clsUserMetaData.iServerUserID, ticketID, status);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage UpdateTicketDetails(int ticketDetailID, int status)
        {
            try
            {
                object obj = null;
                // The "Details" segment separates a ticket-detail status update from a
                // whole-ticket update.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/Details/{1}/{2}", clsUserMetaData.iServerUserID, ticketDetailID, status);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetTicketDetails(int ticketID)
        {
            try
            {
                // Detail lines for a single ticket.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/{1}/Details", clsUserMetaData.iServerUserID, ticketID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetTicketCategories()
        {
            try
            {
                // Category list, scoped by the user id only.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/Categories", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

//----------------------------------------------------------------------------------------------
        public static HttpResponseMessage Register(string email, string password)
        {
            try
            {
                // Account routes do not embed the user id, since the user may not have one yet.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "api/Account/Register";
                // ConfirmPassword copies password, so the two fields always match in the request.
                RegisterModel user = new RegisterModel
                {
                    Email = email,
                    Password = password,
                    ConfirmPassword = password,
                };
                ApiServiceHandler _httpService = new ApiServiceHandler();
                // Goes through ApiServiceHandler.Register, which sends no bearer header.
                return _httpService.Register(apiURLWithQueryString, user);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage RegisterSocial(RegisterSocialBindingModel RegisterSocialBindingModel)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "api/Account/RegisterSocial";
                ApiServiceHandler _httpService = new ApiServiceHandler();
                // The model is passed through as given, to the handler method that sends no bearer
                // header.
                return _httpService.RegisterSocial(apiURLWithQueryString, RegisterSocialBindingModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //----------------------------------------------------------------------------------
        public static HttpResponseMessage Login(string UserName, string password)
        {
            try
            {
                // The token endpoint is strUrlPath + "token", outside the api/ prefix used
                // everywhere else.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "token";
                ApiServiceHandler _httpService = new ApiServiceHandler();

                // grant_type "password" makes the form body an OAuth2 password-grant request; this
                // method returns the response without reading any token from it.
                LoginModel model = new LoginModel
                {
                    UserName = UserName,
                    Password = password,
                    grant_type = "password"
                };
                return _httpService.Login(apiURLWithQueryString, model);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage ForgetPassword(string email)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "api/Account/ForgetPassword";

                // Only Email is set; Password and ConfirmPassword stay null and UserId stays 0 in
                // the serialised model.
                RegisterModel model = new RegisterModel
                {
                    Email = email
                };

                ApiServiceHandler _httpService = new ApiServiceHandler();
                // Uses the general Post, so whatever bearer token is stored is attached.
                return _httpService.Post<RegisterModel>(apiURLWithQueryString, model);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage ChangePassword(string OldPassword, string NewPassword)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + "api/Account/ChangePassword";
                // UserId comes from the static metadata rather than a parameter, and
                // ConfirmPassword copies NewPassword.
                ChangePasswordBindingModel model = new ChangePasswordBindingModel
                {
                    OldPassword = OldPassword,
                    NewPassword = NewPassword,
                    ConfirmPassword = NewPassword,
                    UserId = clsUserMetaData.iServerUserID
                };

                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post<ChangePasswordBindingModel>(apiURLWithQueryString, model);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //----------------------------------------------------------------------------------
        public static HttpResponseMessage CheckUserStatusV2(string platform, int regType)
        {
            try
            {
                object obj = null;
                // User 12, device id "abc", platform "android" and regType 1 give
                // "api/Account/12/UserStatusV2/abc/android/1", sent as POST with a null body.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Account/{0}/UserStatusV2/{1}/{2}/{3}", clsUserMetaData.iServerUserID, clsUserMetaData.strIEMI, platform, regType);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post<object>(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage InsertSubscriptionBilling(string platform, string Datastring)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Account/{0}/SubscriptionBilling", clsUserMetaData.iServerUserID);
                // Platform and the caller's data string go in the JSON body, not the URL.
                BillingModel model = new BillingModel
                {
                    Platform = platform,
                    Datastring = Datastring
                };
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post<BillingModel>(apiURLWithQueryString, model);
            }
            catch (Exception ex)
            {
                // Failures return null rather than rethrowing, as in InsertPlaylistContent.
                return null;
            }
        }

        public static HttpResponseMessage UpdateDeviceSubscription(string platform, int status)
        {
            try
            {
                object obj = null;
                // This subscription update uses the Tickets route, with the platform and status as
                // path segments and a null body.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Tickets/{0}/SubscriptionBillingUpdate/{1}/{2}", clsUserMetaData.iServerUserID, platform, status);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Put(apiURLWithQueryString, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage EditProfile(ProfileData profileModel)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Account/{0}/Profile", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                // The profile object is the whole JSON body of the PUT.
                return _httpService.Put(apiURLWithQueryString, profileModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage InsertSocialAccount(SocialAccountModel socialAccountModel)
        {
            try
            {
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Account/{0}/Social", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                // The social account details are posted as the JSON body under the user's Social
                // route.
                return _httpService.Post(apiURLWithQueryString, socialAccountModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetUserProfile(int RegistrationType)
        {
            try
            {
                // The registration type picks which profile the route returns.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Account/{0}/Profile/{1}", clsUserMetaData.iServerUserID, RegistrationType);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                // Returns null on any failure, so a missing profile and a failed request look the
                // same to the caller.
                return null;
            }
        }
//--------------------------------------------------------------------------------
        public static HttpResponseMessage InsertUserTrack(string strNotes)
        {
            try
            {
                // The device fields are read from clsUserMetaData, so they carry whatever values
                // it holds when this runs; only Notes comes from the caller.
                UserTrackingModel user = new UserTrackingModel
                {
                    Architecture = clsUserMetaData.strArchitecture,
                    DeviceName = clsUserMetaData.strPhoneModel,
                    IMEI = clsUserMetaData.strIEMI,
                    IpAddress = "",
                    OsVersion = clsUserMetaData.strOS,
                    Notes = strNotes
                };
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/UserTracking/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, user);
            }
            catch (Exception ex)
            {
                // Tracking failures return null rather than interrupting the caller.
                return null;
            }
        }

        public static HttpResponseMessage InsertUserSearchTrack(string strNotes)
        {
            try
            {
                UserTrackingModel user = new UserTrackingModel
                {
                    Architecture = clsUserMetaData.strArchitecture,
                    DeviceName = clsUserMetaData.strPhoneModel,
                    IMEI = clsUserMetaData.strIEMI,
                    IpAddress = "",
                    OsVersion = clsUserMetaData.strOS,
                    Notes = strNotes
                };
                // Same model as InsertUserTrack; only the trailing SearchTrack segment differs.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/UserTracking/{0}/SearchTrack", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Post(apiURLWithQueryString, user);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

//------------------------------------------Error -----------------------------------------------
        public static void InsertError(string strClass, string strFunction, string strMessage)
        {
            try
            {
                // Error reports reuse the device fields from clsUserMetaData along with the
                // caller's class, function and message names.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Errors/{0}", clsUserMetaData.iServerUserID);
                ErrorModel error = new ErrorModel
                {
                    IMEI = clsUserMetaData.strIEMI,
                    OsVersion = clsUserMetaData.strOS,
                    PhoneModel = clsUserMetaData.strPhoneModel,
                    Architecture = clsUserMetaData.strArchitecture,
                    ClassName = strClass,
                    FunctionName = strFunction,
                    MessageDetails = strMessage
                };
                ApiServiceHandler _httpService = new ApiServiceHandler();
                // The response is discarded, so a failed report goes unnoticed; the empty catch
                // also keeps exceptions from reaching the caller.
                _httpService.Post(apiURLWithQueryString, error);
            }
            catch (Exception ex)
            {
            }
        }
//-------------------------------------------------------------------------------------------------
        public static HttpResponseMessage GetChannels(int countryId)
        {
            try
            {
                // Channels are filtered by the country id given here, not by
                // clsUserMetaData.iCountryID.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Channels/{0}/{1}", clsUserMetaData.iServerUserID,countryId);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetChannelPlaylist(int channelId)
        {
            try
            {
                // The playlist for one channel, under the same user prefix.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Channels/{0}/{1}/PlayList", clsUserMetaData.iServerUserID, channelId);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
//--------------------------------------------------------------------
        public static HttpResponseMessage GetArchivedEvents()
        {
            try
            {
                // The event list for the user; GetEventDetails adds an id and "Details".
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/events/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage GetEventDetails(int eventId)
        {
            try
            {
                // Event id follows the user id, then "Details".
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/events/{0}/{1}/Details", clsUserMetaData.iServerUserID,eventId);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
//---------------------------------------------------------------------
        public static HttpResponseMessage GetArchiveMain()
        {
            try
            {
                // The archive tree starts here; GetArchiveSub and GetArchiveSubDetails drill down
                // by id.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage GetArchiveSub(int ArchiveMainID)
        {
            try
            {
                // Children of one main archive entry.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/{1}/ArchiveSub", clsUserMetaData.iServerUserID, ArchiveMainID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage GetArchiveSubDetails(int ArchiveSubID)
        {
            try
            {
                // Details of one sub entry.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/{1}/ArchiveSubDetails", clsUserMetaData.iServerUserID, ArchiveSubID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
//------------------------------------------
        public static HttpResponseMessage GetArchiveMainList()
        {
            try
            {
                // A list-form variant of the archive routes, with its own sub and detail methods
                // below.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/ArchiveMainList", clsUserMetaData.iServerUserID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage GetArchiveSubList(int ArchiveMainListID, Nullable<int> parentrid)
        {
            try
            {
                string apiURLWithQueryString = "";
                // string.Format would turn a null parentrid into an empty string and leave a
                // trailing "ArchiveSubList/", so the literal "null" is written instead. User 12
                // and list 5 give ".../12/5/ArchiveSubList/null"; with parentrid 3 the ending is
                // ".../ArchiveSubList/3".
                if (parentrid == null)
                {
                    apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/{1}/ArchiveSubList/null", clsUserMetaData.iServerUserID, ArchiveMainListID);
                }
                else
                {
                    apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/{1}/ArchiveSubList/{2}", clsUserMetaData.iServerUserID, ArchiveMainListID, parentrid);
                }
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static HttpResponseMessage GetArchiveSubDetailsList(int ArchiveSubListID)
        {
            try
            {
                // Detail items for one sub list entry.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Archive/{0}/{1}/ArchiveSubDetailsList", clsUserMetaData.iServerUserID, ArchiveSubListID);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //--------------------------------------------------------------------
        public static HttpResponseMessage GetCharts(Nullable<int> parentrid)
        {
            try
            {
                string apiURLWithQueryString = "";
                // Same null handling as GetArchiveSubList: no parent gives
                // "api/Charts/12/GetList/null" and parent 7 gives "api/Charts/12/GetList/7".
                if (parentrid == null)
                {
                    apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Charts/{0}/GetList/null", clsUserMetaData.iServerUserID);
                }
                else
                {
                    apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Charts/{0}/GetList/{1}", clsUserMetaData.iServerUserID, parentrid);
                }
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage ChartGetSongsList(int chart_ID, string tablename)
        {
            try
            {
                // The country comes from clsUserMetaData.iCountryID rather than a parameter, so it
                // must be set first; tablename is placed in the path as given.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/Charts/{0}/{1}/{2}/{3}/Details", clsUserMetaData.iServerUserID, chart_ID, clsUserMetaData.iCountryID, tablename);
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
//-------------------------------------------------------------
        public static HttpResponseMessage GetDozzanData(string term)
        {
            try
            {
                // The search term is escaped so spaces and slashes stay inside the last segment.
                string apiURLWithQueryString = clsUserMetaData.strUrlPath + string.Format("api/IdentifiedSongs/{0}/GetDozzanData/{1}", clsUserMetaData.iServerUserID, Uri.EscapeDataString(term));
                ApiServiceHandler _httpService = new ApiServiceHandler();
                return _httpService.Get(apiURLWithQueryString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
