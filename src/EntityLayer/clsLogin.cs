using System;
using System.Data;
using System.Web;
using BusinessLayer;

namespace EntityLayer
{
    public class clsLogin
    {
        static readonly Random OtpRandom = new Random();

        public string UserName { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string RepeatPassword { get; set; }
        public string MobileNo { get; set; }
        public string ApplicantType { get; set; }
        public string OTPNo { get; set; }
        public string UserIp { get; set; }
        public string CreatedBy { get; set; }
        public string RoleId { get; set; }

        public string GetIp()
        {
            return HttpContext.Current.Request.UserHostAddress;
        }

        // A row with "msg" when the number is already registered, else a new OTP in "OTPNo".
        public DataSet ValidateMobile(string MobileNo)
        {
            return NewOtp(MobileNo, false, "Mobile number is already registerd");
        }

        // A row with "msg" when the number is not registered, else a new OTP in "OTPNo".
        public DataSet ValidateMobileForgatePass(string MobileNo)
        {
            return NewOtp(MobileNo, true, "Mobile number Not registerd");
        }

        DataSet NewOtp(string mobileNo, bool registered, string msg)
        {
            if ((clsGeneral.Fill("SELECT UserName FROM LoginMaster WHERE UserName = @p0", mobileNo).Tables[0].Rows.Count > 0) != registered)
            {
                return clsGeneral.Fill("SELECT @p0 AS msg", msg);
            }
            string otp;
            lock (OtpRandom)
            {
                otp = OtpRandom.Next(100000, 1000000).ToString();
            }
            return clsGeneral.Fill("INSERT INTO OTPMaster (MobileNo, OTPNo, UserIp) VALUES (@p0, @p1, @p2); SELECT @p1 AS OTPNo", mobileNo, otp, UserIp);
        }

        // Creates the login of MobileNo when OTPNo is the OTP sent to it; UserName holds the applicant's name.
        public DataSet SaveData1(int flag)
        {
            if (clsGeneral.Fill("SELECT OTPNo FROM OTPMaster WHERE MobileNo = @p0 AND OTPNo = @p1", MobileNo, OTPNo).Tables[0].Rows.Count == 0)
            {
                return clsGeneral.Fill("SELECT 'Otp does not match' AS msg");
            }
            string password = NewPasswordText();
            return clsGeneral.Fill("INSERT INTO LoginMaster (UserName, Password, ApplicantName, RoleId, UserIp, CreatedBy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5); SELECT UserName, @p6 AS Password FROM LoginMaster WHERE UserName = @p0",
                MobileNo, clsGeneral.HashPassword(password), UserName, RoleId, UserIp, CreatedBy, password);
        }

        // A new password for a login, sent to the applicant by SMS.
        public static string NewPasswordText()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public int SaveData(int flag)
        {
            return clsGeneral.Execute("UPDATE LoginMaster SET Password = @p0 WHERE UserName = @p1", clsGeneral.HashPassword(NewPassword), UserName);
        }
    }
}
