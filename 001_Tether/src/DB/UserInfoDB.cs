/*
 * Reads and writes UserInfo rows through the shared connection clsStaticFunctions.db.con, which
 * must exist before any call. Each method catches its errors, reports them and logs them through
 * DataLogic.InsertError under the method's name. Readers then return null and writers return
 * normally. The five Update methods pass a small change to the private Update, which loads the row
 * by local ID, applies the change and writes the whole row back.
 */
using System;
using System.Linq;
using me.lanrovia.tether.SignUp;

namespace me.lanrovia.tether.DB
{
    public class UserInfoDB
    {
        public UserInfo GetUserInfoByLocalUserID(int iLocalUserID)
        {
            try
            {
                // Get looks up by primary key and throws when no row has that key, so a missing
                // user also ends in the catch and returns null.
                return clsStaticFunctions.db.con.Get<UserInfo>(iLocalUserID);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("UserInfoDB", "GetUserInfoByLocalUserID", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        public UserInfo GetUserInfoByExternalUserID(int iServerUserID)
        {
            try
            {
                // FirstOrDefault returns null without an exception when no row matches; if server
                // IDs repeat, the first row the query yields is returned.
                return clsStaticFunctions.db.con.Table<UserInfo>().Where(User => User.ServerUserID == iServerUserID).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("UserInfoDB", "GetUserInfoByExternalUserID", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        public UserInfo GetUserInfoNewID()
        {
            try
            {
                // Returns the row with the highest idLocalUser, or null when the table is empty.
                return clsStaticFunctions.db.con.Table<UserInfo>().OrderByDescending(User => User.idLocalUser).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("UserInfoDB", "GetUserInfoNewID", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }

        public void InsertUserInfo(int iServerUserID, string Email, string Photo, string ProfileName, string Gender, string BirthDate,
                                   int RegistrationType, string ExternalSocialID, string AccessToken, bool IsSubscribed, int IsFirstSub)
        {
            try
            {
                UserInfo user = new UserInfo();
                user.ServerUserID = iServerUserID;
                user.Email = Email;
                user.Photo = Photo;
                user.ProfileName = ProfileName;
                user.Gender = Gender;
                user.BirthDate = BirthDate;
                user.RegistrationType = RegistrationType;
                user.ExternalSocialID = ExternalSocialID;
                user.AccessToken = AccessToken;
                user.IsSubscribed = IsSubscribed;
                user.IsFirstSub = IsFirstSub;
                // New users start with Status 1, the value MainActivity looks for when it picks
                // the signed-in user.
                user.Status = 1;
                // A failed insert is logged and not rethrown, so the method returns normally
                // either way.
                clsStaticFunctions.db.con.Insert(user);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("UserInfoDB", "InsertUserInfo", ex.Message + "---" + ex.InnerException);
            }
        }

        public void UpdateUserInfoDetails(int iLocalUserID, string ProfileName, string Email, string Gender, string BirthDate)
        {
            // Only these four fields change; every other column keeps the value loaded from the
            // row.
            Update(iLocalUserID, "UpdateUserInfoDetails", user =>
            {
                user.ProfileName = ProfileName;
                user.Email = Email;
                user.Gender = Gender;
                user.BirthDate = BirthDate;
            });
        }

        public void UpdateUserStatus(int iLocalUserID, int Status)
        {
            Update(iLocalUserID, "UpdateUserStatus", user => user.Status = Status);
        }

        public void UpdateAccessToken(int iLocalUserID, string AccessToken)
        {
            Update(iLocalUserID, "UpdateAccessToken", user => user.AccessToken = AccessToken);
        }

        public void UpdateUserSubscription(int iLocalUserID, bool IsSubscribed)
        {
            Update(iLocalUserID, "UpdateUserSubscription", user => user.IsSubscribed = IsSubscribed);
        }

        public void UpdateUserFirstSub(int iLocalUserID, int IsFirstSub)
        {
            Update(iLocalUserID, "UpdateUserFirstSub", user => user.IsFirstSub = IsFirstSub);
        }

        /// <summary>
        /// FunctionName only labels the error log. A local ID with no row makes Get throw, so
        /// nothing is written and the error is logged under the calling method's name.
        /// </summary>
        void Update(int iLocalUserID, string FunctionName, Action<UserInfo> change)
        {
            try
            {
                UserInfo user = clsStaticFunctions.db.con.Get<UserInfo>(iLocalUserID);
                change(user);
                // Update writes every column by primary key, so the change must already be applied
                // to the loaded object.
                clsStaticFunctions.db.con.Update(user);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("UserInfoDB", FunctionName, ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
