/*
 * SQLite-net table row for a user stored on the device. idLocalUser is assigned by the database on
 * insert and is separate from ServerUserID. Status is a plain integer that Settings sets to 0 on
 * logout.
 */
using SQLite;

namespace me.lanrovia.tether.SignUp
{
    [Table("UserInfo")]
    public class UserInfo
    {
        [PrimaryKey, AutoIncrement]
        public int idLocalUser { get; set; }
        public int ServerUserID { get; set; }
        public string Email { get; set; }
        public string Photo { get; set; }
        public string ProfileName { get; set; }
        public string Gender { get; set; }
        public string BirthDate { get; set; }
        public int RegistrationType { get; set; }
        public string ExternalSocialID { get; set; }
        public string AccessToken { get; set; }
        public bool IsSubscribed { get; set; }
        public int IsFirstSub { get; set; }
        public int Status { get; set; }
    }
}
