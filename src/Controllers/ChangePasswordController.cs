/*
 * Runs a two-step password change confirmed by an SMS one-time password. The first POST checks the
 * current user name and password through clsGeneral.GetUserDetail and compares the new password
 * with the repeated one. It then asks clsLogin.ValidateMobileForgatePass for an OTP, texts it with
 * sendSMSToMember, and keeps the repeated password, the OTP and the user name in session. The
 * second POST, VerifyOTPChangePass, looks up the submitted OTP, requires it to match the session
 * copy, and saves the session-held password through clsLogin.SaveData(2). That step depends on the
 * first POST having run earlier in the same session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using EntityLayer;
using BusinessLayer;
using System.Data;
namespace ValraVik.Controllers
{
    public class ChangePasswordController : Controller
    {
        // GET: ChangePassword
        public ActionResult ChangePassword()
        {
            return View(); 
        }
        [HttpPost]
        [AllowAnonymous]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]

        public ActionResult ChangePassword(clsLogin objclsLogin)
        {
            DataSet ds;
            try
            {
                // GetUserDetail is given both user name and password, and a first table with at
                // least one row counts as proof that the old password is right; any other result
                // falls to the "Old Password not Correct" branch.
                ds = new clsGeneral().GetUserDetail(objclsLogin.UserName, objclsLogin.Password);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string RepeatPassword = objclsLogin.RepeatPassword;
                    // The repeated password goes into session before the new/repeat comparison, so
                    // it is stored even when the two differ; VerifyOTPChangePass later reads this
                    // key as the password to save.
                    Session["ConfirmPass"] = RepeatPassword;
                    string username = ds.Tables[0].Rows[0]["UserName"].ToString();
                    // Both comparisons use ordinal, case-sensitive string equality, so "Abc" and
                    // "abc" count as different user names or passwords.
                    if (objclsLogin.UserName == username && objclsLogin.NewPassword == RepeatPassword)
                    {
                        DataSet dsMassege = objclsLogin.ValidateMobileForgatePass(objclsLogin.UserName);
                        // The shape of the result picks the branch: a "msg" column is reported as
                        // an unregistered mobile number, and an "OTPNo" column means an OTP was
                        // issued. If neither column is present, neither branch returns and control
                        // falls through to the final View() with no message.
                        if (dsMassege != null && dsMassege.Tables.Count > 0 && dsMassege.Tables[0].Rows.Count > 0 && dsMassege.Tables[0].Columns.Contains("msg"))
                        {
                            TempData["msg"] = "<script>swal('Mobile number Not registerd !!!');</script>";
                            return View();
                        }
                        else if (dsMassege != null && dsMassege.Tables.Count > 0 && dsMassege.Tables[0].Rows.Count > 0 && dsMassege.Tables[0].Columns.Contains("OTPNo"))
                        {
                            string OTPNo = dsMassege.Tables[0].Rows[0]["OTPNo"].ToString();
                            Session["OTPNo"] = OTPNo;
                            // The user name serves as the mobile number here, stored as MobileNo
                            // and used as the SMS recipient.
                            Session["MobileNo"] = objclsLogin.UserName;


                            sendSMSToMember(objclsLogin.UserName, "Dear Applicant,  " + OTPNo + "  is the One Time Password (OTP) for your application request with ALVEVIO." +
                            "\nPlease note that this OTP is valid for the next 15 minutes, only." +
                            "\nOTPs are SECRET.DO NOT disclose it to anyone.", "YOUR_TEMPLATE_ID");
                            ViewBag.Msg = "OTP send successfully.";
                            TempData["msg"] = "<script>swal('OTP send successfully !!!');</script>";
                            ModelState.Clear();
                            return RedirectToAction("VerifyOTPChangePass", "ChangePassword");
                        }
                    }
                    else
                    {
                        ViewBag.Msg = "New Password and Confirm Password are not Same";
                        // Clearing ModelState makes the redisplayed form render from the model
                        // instead of the posted values.
                        ModelState.Clear();
                    }
                }
                else
                {
                    ViewBag.Msg = "Old Password not Correct.";
                    ModelState.Clear();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return View();
        }
        //sendSMSToMember
        private void sendSMSToMember(string mobile, string message,string templateId)
        {
            // Builds a GET request from the configured PushSmsUrl base plus pushsms.php; mobile,
            // message and template id are URL-encoded, so the spaces and newlines in the message
            // survive in the query string.
            HttpWebRequest req =
                                 (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["PushSmsUrl"] + "pushsms.php?username=YOUR_SMS_USERNAME&api_password=YOUR_SMS_API_PASSWORD&sender=eALVEVIO&to=" + HttpUtility.UrlEncode(mobile) + "&message=" + HttpUtility.UrlEncode(message) + "&priority=11&e_id=YOUR_ENTITY_ID&t_id=" + HttpUtility.UrlEncode(templateId));

                        // GetResponse throws WebException on a failed HTTP status or a network
                        // error, and ChangePassword's catch rethrows it; the response body is read
                        // and discarded, so the provider's reply is never checked.
                        using (var response = (HttpWebResponse)req.GetResponse())
                        {
                            using (var reader = new StreamReader(response.GetResponseStream()))
                            {
                                reader.ReadToEnd();
                            }
                        }
        }

        //VerifyOTP
        public ActionResult VerifyOTPChangePass()
        {
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        public ActionResult VerifyOTPChangePass(clsSign objclsSign)
        {
            clsGeneral objclsGeneral = new clsGeneral();
            clsLogin objclsLogin = new clsLogin();
            // This is the OTP stored by the first POST; if the session lacks it, the as-cast
            // yields null and the check below fails with "OTP is not correct".
            string expectedOTP = Session["OTPNo"] as string;
            DataSet OTPds = objclsGeneral.GetOTPVrification(objclsSign.OTPNo);
            // The OTP is accepted only when the lookup finds the submitted value and the stored
            // value equals the session OTP ordinally; for example, a session value of "4821" and a
            // stored "4821" pass, while "04821" fails.
            if (!string.IsNullOrEmpty(expectedOTP) && OTPds != null && OTPds.Tables.Count > 0 && OTPds.Tables[0].Rows.Count > 0
                && string.Equals(OTPds.Tables[0].Rows[0]["OTPNo"].ToString(), expectedOTP, StringComparison.Ordinal))
            {
                string OTPNo = OTPds.Tables[0].Rows[0]["OTPNo"].ToString();
                // The mobile number comes from the OTP row, not from the first POST, and it
                // overwrites Session["MobileNo"], which the save below reads.
                string mobileno = OTPds.Tables[0].Rows[0]["MobileNo"].ToString();
                Session["OTPNo"] = OTPNo;
                Session["MobileNo"] = mobileno;
                    DataSet dsApplicant = objclsGeneral.GetPassword(mobileno);
                    if (dsApplicant != null && dsApplicant.Tables.Count > 0 && dsApplicant.Tables[0].Rows.Count > 0)
                    {
                        objclsLogin.UserName = Session["MobileNo"].ToString();
                        // Session["ConfirmPass"] is set by ChangePassword; if it is absent,
                        // ToString on null throws NullReferenceException.
                        objclsLogin.NewPassword = Session["ConfirmPass"].ToString();
                        // A positive return from SaveData(2) is treated as success.
                        int result = objclsLogin.SaveData(2);
                        if (result > 0)
                        {
                            ViewBag.Msg = "Password Change Successfully.";
                            ModelState.Clear();
                        }
                        else
                        {
                            ViewBag.Msg = "Password not change.";
                            ModelState.Clear();
                        }
                        return RedirectToAction("LoginDetail", "Login");
                    }
                    else
                    {
                        // TempData survives the redirect, so the swal script can be shown on the
                        // ForgetPassword page.
                        TempData["msg"] = "<script>swal('Please fill correct Registered mobile no!!!');</script>";
                        ModelState.Clear();
                        return RedirectToAction("ForgetPassword", "Login");
                    }
            }
            else
            {
                ViewBag.Msg = "OTP is not correct.";
                ModelState.Clear();
                return View();
            }
        }


    }
}
