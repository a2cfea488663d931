/*
 * Carries the sign-up form's name, mobile number and OTP; only MobileNo is required.
 */
using System.ComponentModel.DataAnnotations;

namespace EntityLayer
{
    public class clsSign
    {
        public string UserName { get; set; }
        [Required]
        public string MobileNo { get; set; }
        public string OTPNo { get; set; }
    }
}
