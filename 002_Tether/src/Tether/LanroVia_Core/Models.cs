/*
 * Data classes made only of public auto-properties, with no constructors, checks or behaviour.
 * Unset strings stay null and unset numbers stay 0 until a caller fills them. Renaming a property
 * changes the field name that any name-based serializer writes for it, including lowercase names
 * such as grant_type. SocialAccountModel has no members at all.
 */
using System;

namespace Tether
{
    public class SongModel
    {
        public string PlaylistName { get; set; }
        public string Name { get; set; }
        public string AlbumName { get; set; }
        public string ArtistName { get; set; }
        public string ImageUrl { get; set; }
        public string LocalPath { get; set; }
        public string ServerPath { get; set; }
        public int Order { get; set; }
        public bool AllowShare { get; set; }
    }

    public class TicketModel
    {
        public string Subject { get; set; }
        public string AppVersion { get; set; }
        public string Email { get; set; }
        public string UserIp { get; set; }
        public int CategoryId { get; set; }
    }

    public class LoginModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string grant_type { get; set; }
    }

    public class ChangePasswordBindingModel
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
        public int UserId { get; set; }
    }

    public class BillingModel
    {
        public string Platform { get; set; }
        public string Datastring { get; set; }
    }

    public class ProfileData
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Nullable, so a profile without a birth date carries null instead of DateTime.MinValue;
        /// RegisterSocialBindingModel.BirthDate works the same way.
        /// </summary>
        public DateTime? BirthDate { get; set; }
    }

    public class SocialAccountModel
    {
    }

    public class UserTrackingModel
    {
        public string Architecture { get; set; }
        public string DeviceName { get; set; }
        public string IMEI { get; set; }
        public string IpAddress { get; set; }
        public string OsVersion { get; set; }
        public string Notes { get; set; }
    }

    public class ErrorModel
    {
        public string IMEI { get; set; }
        public string OsVersion { get; set; }
        public string PhoneModel { get; set; }
        public string Architecture { get; set; }
        public string ClassName { get; set; }
        public string FunctionName { get; set; }
        public string MessageDetails { get; set; }
    }

    public class RegisterSocialBindingModel
    {
        public string Email { get; set; }
        public string ExternalSocialId { get; set; }
        public string Photo { get; set; }
        public string FirstName { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// A plain integer, with no enum or range check here.
        /// </summary>
        public int RegisterType { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
