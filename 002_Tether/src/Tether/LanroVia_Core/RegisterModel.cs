/*
 * JSON body for account requests; Preserve keeps all its members from being removed by the Android
 * linker.
 */
using Android.Runtime;

namespace Tether
{
    [Preserve(AllMembers = true)]
    public class RegisterModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public int UserId { get; set; }
    }

}
