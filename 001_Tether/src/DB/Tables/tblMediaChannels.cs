/*
 * SQLite table of media channels, with a database-assigned local Id beside the external channel
 * ID.
 */
using SQLite;

namespace me.lanrovia.tether.DB.Tables
{
    [Table("tblMediaChannels")]
    public class tblMediaChannels
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int MediaChannelExternalID { get; set; }
        public string ArabicName { get; set; }
        public string EnglishName { get; set; }
        public string Logo { get; set; }
        /// <summary>
        /// Nullable, so a row can hold no value for this flag besides true or false.
        /// </summary>
        public bool? ShowForUnsubscribe { get; set; }
        public string Channel_Image_MD5 { get; set; }
        public int Channel_Order { get; set; }
    }
}
