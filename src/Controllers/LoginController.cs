/*
 * Handles applicant registration, sign-in and password reset through MVC actions that pair a GET
 * view with an antiforgery-checked POST. Registration runs Login and then VerifyOTP: the first
 * post asks the data layer to validate the mobile number, keeps the returned OTP, mobile and name
 * in session and texts the OTP; the second checks the OTP, saves the account from those session
 * values and texts the credentials. Password reset runs ForgetPassword and then
 * VerifyOTPForgatePass in the same way, ending with a generated password. LoginDetail signs users
 * in, and sendSMSToMember sends every text message as an HTTP GET.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using EntityLayer;

namespace ValraVik.Controllers
{
    public class LoginController : Controller
    {
        // GET: Login
        public ActionResult Login()
        {
            return View();
        }

        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        //
        // POST: /Login/Login
        // To handle Login Page
        public ActionResult Login(clsSign objclsSign)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    clsLogin objclsLogin = new clsLogin();

                    objclsLogin.UserIp = objclsLogin.GetIp();
                    // CreatedBy holds the mobile number, not a user id; VerifyOTP reads both of
                    // these session values back when it saves the account.
                    Session["CreatedBy"] = objclsSign.MobileNo;
                    Session["UserName"] = objclsSign.UserName;
                    objclsLogin.MobileNo = objclsSign.MobileNo;
                    objclsLogin.RoleId = "1";

                    DataSet ds = objclsLogin.ValidateMobile(objclsLogin.MobileNo);

                    // The data layer signals an existing number with a msg column. Because that
                    // column is tested first, a row carrying both msg and OTPNo counts as already
                    // registered.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Columns.Contains("msg"))
                    {
                        ViewBag.Msg = "Mobile number is already registerd.";
                    }
                    else if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Columns.Contains("OTPNo"))
                    {
                        string OTPNo = ds.Tables[0].Rows[0]["OTPNo"].ToString();
                        Session["OTPNo"] = OTPNo;
                        Session["MobileNo"] = objclsLogin.MobileNo;
                        sendSMSToMember(objclsLogin.MobileNo, "Dear Applicant,  " + OTPNo + "  is the One Time Password (OTP) for your application request with ALVEVIO.\nPlease note that this OTP is valid for the next 15 minutes, only.\nOTPs are SECRET.DO NOT disclose it to anyone.", "OTP_TEMPLATE_ID");
                        ViewBag.Msg = "OTP send successfully.";
                        // TempData is not used here, so only the redirect target decides what the
                        // user sees next.
                        ModelState.Clear();
                        return RedirectToAction("VerifyOTP", "Login");
                    }
                }
                // Reached when the model is invalid or the result has neither column; the form is
                // shown again, with a message only in the already-registered case.
                return View();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // SMS code with message
        private void sendSMSToMember(string mobile, string message, string templateId)
        {
            // The address is the SmsUrl app setting followed by send.aspx and a query string; only
            // the mobile number, message and template id are URL-encoded, while the other query
            // values are fixed text.
            string url = System.Configuration.ConfigurationManager.AppSettings["SmsUrl"] + "send.aspx?username=SMS_USERNAME&pass=SMS_PASSWORD&route=trans1&senderid=eALVEVIO&numbers=" + HttpUtility.UrlEncode(mobile) + "&message=" + HttpUtility.UrlEncode(message) + "&priority=11&e_id=SMS_ENTITY_ID&t_id=" + HttpUtility.UrlEncode(templateId);

            HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
            var response = (HttpWebResponse)myRequest.GetResponse();

            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                // The body is read and discarded, so the outcome of a send never reaches the
                // caller; only an exception thrown by the request escapes, and it propagates out
                // of the calling action.
                streamReader.ReadToEnd();
            }
        }
        // End SMS code with message


        [HttpGet]
        public ActionResult LoginDetail()
        {
            return View();
        }

        //
        // POST: /Login/LoginDetail
        // To handle adminLogin Page
        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        public ActionResult LoginDetail(clsLogin objclsLogin)
        {
            try
            {
                BusinessLayer.clsGeneral objclsGeneral = new BusinessLayer.clsGeneral();

                // Fixed name and password pairs are checked before the database, each storing its
                // own SchemeId and going straight to the booking report. The == comparisons are
                // ordinal and case-sensitive, so "admin" matches none of them and falls through to
                // GetUIDPWD.
                if (objclsLogin.UserName == "Admin" && objclsLogin.Password == "ADMIN_PASSWORD")
                {
                    Session["SchemeId"] = 0;
                    return RedirectToAction("BookingReport", "BookingReport");
                }

                if (objclsLogin.UserName == "Moradabad" && objclsLogin.Password == "MORADABAD_PASSWORD")
                {
                    Session["SchemeId"] = 4;
                    return RedirectToAction("BookingReport", "BookingReport");
                }


                if (objclsLogin.UserName == "Gonda" && objclsLogin.Password == "GONDA_PASSWORD")
                {
                    Session["SchemeId"] = 7;
                    return RedirectToAction("BookingReport", "BookingReport");
                }


                if (objclsLogin.UserName == "Budaun" && objclsLogin.Password == "BUDAUN_PASSWORD")
                {
                    Session["SchemeId"] = 6;
                    return RedirectToAction("BookingReport", "BookingReport");
                }


                if (objclsLogin.UserName == "Jhansi" && objclsLogin.Password == "JHANSI_PASSWORD")
                {
                    Session["SchemeId"] = 8;
                    return RedirectToAction("BookingReport", "BookingReport");
                }


                if (objclsLogin.UserName == "Bijnor" && objclsLogin.Password == "BIJNOR_PASSWORD")
                {
                    Session["SchemeId"] = 9;
                    return RedirectToAction("BookingReport", "BookingReport");
                }

                // Any returned row counts as a successful sign-in; the first row must have an
                // ApplicantName column.
                DataSet ds = objclsGeneral.GetUIDPWD(objclsLogin.UserName, objclsLogin.Password);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    ViewBag.Msg = "Login successfully";
                    Session["UserName"] = objclsLogin.UserName;
                    // ApplicantType comes from the posted form, not from the database row.
                    Session["ApplicantType"] = objclsLogin.ApplicantType;
                    Session["ApplicantName"] = ds.Tables[0].Rows[0]["ApplicantName"].ToString();

                   return RedirectToAction("TermsCondition", "Home");
                }
                else if (objclsLogin.UserName != "" && objclsLogin.Password != "")
                {
                    ViewBag.Msg = "Please fill correct User id and Password !!!'";
                    ModelState.Clear();
                    return View();
                }
                else
                {
                    ViewBag.Msg = "Please Fill Correct User id and Password";
                    ModelState.Clear();
                    return View();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public ActionResult VerifyOTP()
        {
            return View();
        }

        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        //
        // POST: /Login/VerifyOTP
        // To handle OTP Page
        public ActionResult VerifyOTP(clsSign objclsSign)
        {
            BusinessLayer.clsGeneral objbllc = new BusinessLayer.clsGeneral();

            clsLogin objclsLogin = new clsLogin();
            // Whether the OTP is valid is decided only by this lookup on the posted OTP; the OTP
            // kept in session by the Login post is not compared here.
            DataSet ds = objbllc.GetOTPVrification(objclsSign.OTPNo);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                objclsLogin.UserIp = objclsLogin.GetIp();
                objclsLogin.OTPNo = objclsSign.OTPNo;
                // These session values come from the earlier Login post. Convert.ToString turns a
                // missing entry into an empty string, so an expired or fresh session saves empty
                // fields instead of throwing.
                objclsLogin.CreatedBy = Convert.ToString(Session["CreatedBy"]);
                objclsLogin.UserName = Convert.ToString(Session["UserName"]);
                objclsLogin.MobileNo = Convert.ToString(Session["MobileNo"]);
                objclsLogin.RoleId = "1";

                DataSet dss = objclsLogin.SaveData1(1);
                // A msg column in the save result means the OTP was rejected during saving, even
                // though the lookup above found it.
                if (dss != null && dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0 && dss.Tables[0].Columns.Contains("msg"))
                {
                    ViewBag.Msg = "Otp does not match.";
                    return View();
                }
                else if (dss != null && dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
                {
                    // The recipient is the UserName column of the saved row, and the credentials
                    // texted are the ones returned by SaveData1.
                    sendSMSToMember(dss.Tables[0].Rows[0]["UserName"].ToString(), "Dear Applicant, You have successfully been registered on ALVEVIO.Kindly Note your user id and password User Name: " + dss.Tables[0].Rows[0]["UserName"].ToString() + " Password:  " + dss.Tables[0].Rows[0]["Password"].ToString() + " Do not disclose your login credentials to anyone.", "CREDENTIALS_TEMPLATE_ID");
                    ViewBag.Msg = "Login Id and Paswword send successfully.";
                    ModelState.Clear();
                    return RedirectToAction("LoginDetail", "Login");
                }
            }
            else
            {
                ViewBag.Msg = "OTP is not correct.";
                ModelState.Clear();
                return View();
            }
            // Reached when SaveData1 returns null or no rows; the form is shown again without a
            // message.
            return View();
        }

        [HttpGet]
        public ActionResult ForgetPassword()
        {
            return View();
        }


        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        //
        // POST: /Login/ForgetPassword
        // To handle ForgetPassword Page
        public ActionResult ForgetPassword(clsLogin objclsLogin)
        {
            try
            {
                // The forgot-password check inverts the registration meaning of msg: here it means
                // the number is not registered.
                DataSet ds1 = objclsLogin.ValidateMobileForgatePass(objclsLogin.MobileNo);

                if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0 && ds1.Tables[0].Columns.Contains("msg"))
                {
                    TempData["msg"] = "<script>swal('Mobile number Not registerd !!!');</script>";
                    return View();
                }
                else if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0 && ds1.Tables[0].Columns.Contains("OTPNo"))
                {
                    string OTPNo = ds1.Tables[0].Rows[0]["OTPNo"].ToString();
                    Session["OTPNo"] = OTPNo;
                    Session["MobileNo"] = objclsLogin.MobileNo;
                    sendSMSToMember(objclsLogin.MobileNo, "Dear Applicant,  " + OTPNo + "  is the One Time Password (OTP) for your application request with ALVEVIO.\nPlease note that this OTP is valid for the next 15 minutes, only.\nOTPs are SECRET.DO NOT disclose it to anyone.", "OTP_TEMPLATE_ID");
                    ViewBag.Msg = "OTP send successfully.";
                    // TempData survives the redirect to VerifyOTPForgatePass, so the script string
                    // it carries is available to the next request.
                    TempData["msg"] = "<script>swal('OTP send successfully !!!');</script>";
                    ModelState.Clear();
                    return RedirectToAction("VerifyOTPForgatePass", "Login");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reached when the lookup returns no rows or neither column; the form is shown again
            // without a message.
            return View();
        }

        public ActionResult VerifyOTPForgatePass()
        {
            return View();
        }

        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        //
        // POST: /Login/VerifyOTPForgatePass
        // To handle OTP Page
        public ActionResult VerifyOTPForgatePass(clsSign objclsSign)
        {
            BusinessLayer.clsGeneral objbllc = new BusinessLayer.clsGeneral();
            clsLogin objclsLogin = new clsLogin();
            DataSet ds = objbllc.GetOTPVrification(objclsSign.OTPNo);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The mobile number is taken from the matched OTP row rather than from the earlier
                // post, and it overwrites the session values.
                string OTPNo = ds.Tables[0].Rows[0]["OTPNo"].ToString();
                string MobileNo = ds.Tables[0].Rows[0]["MobileNo"].ToString();

                Session["OTPNo"] = OTPNo;
                Session["MobileNo"] = MobileNo;


                DataSet dsPass = objbllc.GetPassword(MobileNo);
                if (dsPass != null && dsPass.Tables.Count > 0 && dsPass.Tables[0].Rows.Count > 0)
                {
                    objclsLogin.UserName = MobileNo;
                    // A new password is generated and saved under the mobile number as the user
                    // name. The SMS is sent whatever SaveData returns, because its result is not
                    // checked.
                    objclsLogin.NewPassword = clsLogin.NewPasswordText();
                    objclsLogin.SaveData(2);
                    // Session["MobileNo"] was set just above, so it equals MobileNo at this point.
                    sendSMSToMember(Session["MobileNo"].ToString(), "Dear Applicant, You have successfully been registered on ALVEVIO.Kindly Note your user id and password User Name: " + Session["MobileNo"].ToString() + " Password:  " + objclsLogin.NewPassword + " Do not disclose your login credentials to anyone.", "CREDENTIALS_TEMPLATE_ID");
                    ViewBag.Msg = "Password has been send successfully";
                    ModelState.Clear();
                    return RedirectToAction("LoginDetail", "Login");
                }
                else
                {
                    // Used when no password record exists for the OTP's mobile number; the user is
                    // sent back to ForgetPassword, and TempData carries the alert script across
                    // that redirect.
                    TempData["msg"] = "<script>swal('Please fill correct Registered mobile no!!!');</script>";
                    ModelState.Clear();
                    return RedirectToAction("ForgetPassword", "Login");
                }
            }
            else
            {
                // An unknown OTP changes no session state, so the user can post again from the
                // same view.
                ViewBag.Msg = "OTP is not correct.";
                ModelState.Clear();
                return View();
            }
        }
    }
}
