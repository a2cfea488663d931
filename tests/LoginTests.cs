/*
 * End-to-end tests of sign-up, sign-in, forgotten password and password change. Each flow checks
 * that an OTP is sent and verified, and then follows the credentials by reading the sent OTPs and
 * SMS texts through Site helpers. Refusal paths are checked as well: a number that is already
 * registered or not registered, an empty number, a wrong or foreign OTP, a wrong password, a
 * differing repeat, and an SMS endpoint reached by URL.
 */
using System.Net;
using Xunit;

namespace ValraVik.Tests;

public class LoginTests
{
    [Fact]
    public async Task SignUpSendsOtpThenCredentials()
    {
        var site = new Site();
        // The mobile number becomes the login's UserName, so the credentials SMS names it as the
        // user name.
        var mobile = "+91" + Site.NewMobile();
        await site.Get("Login/Login");
        await site.Submit("UserName", "Asha Verma", "MobileNo", mobile);
        Assert.Equal("/Login/VerifyOTP", site.Location);
        await site.Submit("OTPNo", Site.Otp(mobile));
        Assert.Equal("/", site.Location);
        Assert.Contains("User Name: " + mobile + " Password:", Site.LastSms(mobile));
    }

    [Fact]
    public async Task SignUpAndSignInRefuseRegisteredNumberEmptyNumberWrongOtpAnotherNumbersOtpAndWrongPassword()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.SignIn(mobile, password + "x");
        Assert.Contains("Please fill correct User id and Password !!!'", site.Body);
        await site.Get("Login/Login");
        // A number that already has a login gets ValidateMobile's "already registerd" message
        // instead of an OTP.
        await site.Submit("UserName", "Asha Verma", "MobileNo", mobile);
        Assert.Contains("Mobile number is already registerd.", site.Body);

        // An empty number fails the [Required] rule on clsSign.MobileNo and returns to the login
        // page.
        await site.Submit("UserName", "Asha Verma", "MobileNo", "");
        Assert.Equal("/Login/Login", site.Location);
        Assert.Contains("The MobileNo field is required.", site.Body);

        var other = Site.NewMobile();
        await site.Submit("UserName", "Asha Verma", "MobileNo", other);
        // A made-up code gets one message. A real OTP sent to a third number gets SaveData1's "Otp
        // does not match", because no OTPMaster row pairs this session's number with that code.
        await site.Submit("OTPNo", "000000");
        Assert.Contains("OTP is not correct.", site.Body);
        var elsewhere = new Site();
        var third = Site.NewMobile();
        await elsewhere.Get("Login/Login");
        await elsewhere.Submit("UserName", "Ravi Verma", "MobileNo", third);
        await site.Submit("OTPNo", Site.Otp(third));
        Assert.Contains("Otp does not match.", site.Body);
    }

    [Fact]
    public async Task SignInGoesToTermsWithTheApplicantInSession()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.SignIn(mobile, password);
        Assert.Equal("/Home/TermsCondition", site.Location);
        // Staying on Home/Home, rather than being sent to "/", shows that the session holds the
        // signed-in applicant.
        await site.Get("Home/Home");
        Assert.Equal("/Home/Home", site.Location);
    }

    [Fact]
    public async Task ForgotPasswordSendsANewPasswordBySms()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.Get("Login/ForgetPassword");
        await site.Submit("MobileNo", mobile);
        Assert.Equal("/Login/VerifyOTPForgatePass", site.Location);
        await site.Submit("OTPNo", Site.Otp(mobile));
        Assert.Equal("/", site.Location);
        // The SMS carries a fresh password that differs from the old one, and signing in with it
        // succeeds.
        Assert.NotEqual(password, Site.SentPassword(mobile));
        await site.SignIn(mobile, Site.SentPassword(mobile));
        Assert.Equal("/Home/TermsCondition", site.Location);
    }

    [Fact]
    public async Task ForgotPasswordRefusesUnregisteredNumberAndWrongOtp()
    {
        var site = new Site();
        await site.Get("Login/ForgetPassword");
        await site.Submit("MobileNo", Site.NewMobile());
        // An unregistered number gets ValidateMobileForgatePass's message shown in an alert
        // script.
        Assert.Contains("<script>swal('Mobile number Not registerd !!!');</script>", site.Body);

        var (mobile, _) = await site.SignUp();
        await site.Get("Login/ForgetPassword");
        await site.Submit("MobileNo", mobile);
        await site.Submit("OTPNo", "000000");
        Assert.Contains("OTP is not correct.", site.Body);
    }

    [Fact]
    public async Task ChangePasswordReplacesThePassword()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.Get("ChangePassword/ChangePassword");
        await site.Submit("UserName", mobile, "Password", password, "NewPassword", "New" + password, "RepeatPassword", "New" + password);
        // A password change first checks the old password, then asks for an OTP. Only after the
        // OTP does the old password stop working.
        Assert.Equal("/ChangePassword/VerifyOTPChangePass", site.Location);
        await site.Submit("OTPNo", Site.Otp(mobile));
        Assert.Equal("/", site.Location);

        await site.SignIn(mobile, password);
        Assert.Contains("Please fill correct User id and Password", site.Body);
        await site.SignIn(mobile, "New" + password);
        Assert.Equal("/Home/TermsCondition", site.Location);
    }

    [Fact]
    public async Task ChangePasswordRefusesWrongOldPasswordDifferingRepeatAndWrongOtpAndNoSmsGoesOutByUrl()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        foreach (var controller in new[] { "ChangePassword", "Login" })
        {
            // sendSMSToMember cannot be reached by URL on either controller, and no SMS with the
            // test text is sent.
            await site.Get(controller + "/sendSMSToMember?mobile=" + mobile + "&message=Hello&templateId=1");
            Assert.Equal(HttpStatusCode.NotFound, site.Status);
        }
        Assert.DoesNotContain("Hello", Site.LastSms(mobile));
        await site.Get("ChangePassword/ChangePassword");
        // Refusals are checked in this order: wrong old password, differing repeat, then a wrong
        // OTP after valid input.
        await site.Submit("UserName", mobile, "Password", "x" + password, "NewPassword", "a1", "RepeatPassword", "a1");
        Assert.Contains("Old Password not Correct.", site.Body);
        await site.Submit("UserName", mobile, "Password", password, "NewPassword", "a1", "RepeatPassword", "a2");
        Assert.Contains("New Password and Confirm Password are not Same", site.Body);
        await site.Submit("UserName", mobile, "Password", password, "NewPassword", "a1", "RepeatPassword", "a1");
        await site.Submit("OTPNo", "000000");
        Assert.Contains("OTP is not correct.", site.Body);
    }
}
