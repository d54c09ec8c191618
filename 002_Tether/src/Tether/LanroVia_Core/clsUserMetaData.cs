/*
 * Holds the session's state in static properties, one set for the whole process: the server base
 * path, the access token, user and country ids, and device details that DataLogic and
 * ApiServiceHandler read on each request.
 */
namespace Tether
{
    public static class clsUserMetaData
    {
        public static int iLocalUserID { get; set; }
        public static int iServerUserID { get; set; }
        public static int iLoggedIn { get; set; }
        public static string strUrlPath { get; set; }
        public static string strAccessToken { get; set; }
        public static string strIEMI { get; set; }
        public static string strOS { set; get; }
        public static string strPhoneModel { set; get; }
        public static string strArchitecture { get; set; }

        public static int iCountryID { get; set; }
        public static bool IsSubscriped { get; set; }
       

    }
}
