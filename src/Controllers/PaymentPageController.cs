/*
 * Starts an online payment by building a gateway transaction request from the applicant's session
 * data and record, signing it with the Paytm checksum library, and posting it to the gateway's
 * initiateTransaction endpoint to get a transaction token. PaymentPage sends visitors without an
 * applicant name to login and everyone else to Payment. Payment loads applicant data into
 * Constants for the view, then calls getTransactionTokenNew, which puts the token, order id,
 * amounts and merchant id into ViewBag before the view renders. The nested classes give the shape
 * of the JSON request, whose head carries a signature computed over the body. The session keys
 * ApplicnatId, MobileNo, RegAmt, RegistrationAmount and GstAmount must be set first.
 */
using BusinessLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Data;
using Paytm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValraVik.Controllers
{
    public class PaymentPageController : Controller
    {
        public ActionResult PaymentPage()
        {
            // Convert.ToString turns a missing session entry (null) into "", so both an absent and
            // an empty name lead to the login page.
            if (Convert.ToString(Session["ApplicantName"]) == "")
            {
                return RedirectToAction("LoginDetail", "Login");
            }
            return RedirectToAction("Payment", "PaymentPage");
        }
        APITrans apibody = new APITrans();
        APIResponse apiresponse = new APIResponse();
        string key = "";
        string TransUrl = "";

        public ActionResult Payment()
        {
            Constants objConstants = new Constants();
            // Calling ToString on a missing session entry throws NullReferenceException, so the
            // applicant id must already be in session.
            int ApplicantId = Convert.ToInt32(Session["ApplicnatId"].ToString());
            objConstants.GetData(Convert.ToString(ApplicantId));
            // This must run before View is returned because it fills the ViewBag values the view
            // reads; the returned token is not used here.
            getTransactionTokenNew();
            return View(objConstants);
        }

        public string getTransactionTokenNew()
        {
            // Only the first row of the first table is read below; an empty result throws at
            // Rows[0], outside the try block.
            DataSet ds = new clsGeneral().GetPriviewDetail(Session["MobileNo"].ToString());

            string strToken = "";
            Constants envObj = new Constants();
            apibody = new APITrans();
            apibody.body = new APIBody();
            apibody.head = new APIHead();

            key = Constants.key;
            // For example, RegAmt 1000 + RegistrationAmount 500 + GstAmount 90 gives 1590, which
            // is sent as "1590". Text that is not a whole number, such as "1590.50", throws
            // FormatException before the try block.
            int BookingPlusGst = Convert.ToInt32(Session["RegAmt"].ToString()) + Convert.ToInt32(Session["RegistrationAmount"].ToString()) + Convert.ToInt32(Session["GstAmount"].ToString());
            ViewBag.RegAmt = BookingPlusGst.ToString();
            apibody.body.txnAmount.value = BookingPlusGst.ToString();
            apibody.body.orderId = Constants.Oid;
            apibody.body.extendInfo.Add("udf1", "{'AlloteeName':'" + ds.Tables[0].Rows[0]["ApplicantName"].ToString() +
                "','Gender':'" + ds.Tables[0].Rows[0]["Gender"].ToString() + "','FatherName':'" + ds.Tables[0].Rows[0]["FatherName"].ToString() +
                "','MobileNo':'" + ds.Tables[0].Rows[0]["MobileNo"].ToString() + "'}");
            apibody.body.extendInfo.Add("mercUnqRef", "{'DateOfBirth':'" + ds.Tables[0].Rows[0]["DateOfBirth"].ToString() +
                "','ApplicantAddress':'" + ds.Tables[0].Rows[0]["ApplicantAddress"].ToString() + "','ApplicantId':'" + ds.Tables[0].Rows[0]["ApplicantId"].ToString() +
                "','SchemeName':'" + ds.Tables[0].Rows[0]["SchemeName"].ToString() + "','Categoryname':'" + ds.Tables[0].Rows[0]["Categoryname"].ToString() + "'}");


            apibody.body.vanInfo.merchantPrefix = "AMCP";
            apibody.body.vanInfo.purpose = "Testing";

            try
            {
                // The signature covers only the serialized body, so the body must not change
                // between here and the serialization of the whole request on the next lines.
                string TransHashvalue = Paytm.Checksum.generateSignature(JsonConvert.SerializeObject(apibody.body), key);

                apibody.head.signature = TransHashvalue;
                string requestJsonV = JsonConvert.SerializeObject(apibody);

                TransUrl = Constants.TransUrl;
                // This sets TLS 1.2 for every later ServicePointManager connection in the process,
                // not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.Expect100Continue = true;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(TransUrl + "theia/api/v1/initiateTransaction" + "?mid=" + apibody.body.mid + "&orderId=" + apibody.body.orderId);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                // The StreamWriter below writes UTF-8 without a byte order mark, so this byte
                // count matches what is actually sent.
                webRequest.ContentLength = new UTF8Encoding(false).GetByteCount(requestJsonV);

                using (StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    requestWriter.Write(requestJsonV);
                }

                string responseData = string.Empty;
                using (StreamReader responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                {
                    responseData = responseReader.ReadToEnd();
                    apiresponse = JsonConvert.DeserializeObject<APIResponse>(responseData);
                }
                // If body.txnToken is absent, SelectToken returns null and reading it throws; the
                // catch below handles that.
                string TransToken = JObject.Parse(responseData).SelectToken("body.txnToken").Value<string>();
                envObj.orderid = apibody.body.orderId;
                envObj.txnToken = TransToken;
                envObj.BookingAmount = BookingPlusGst.ToString();
                envObj.midnew = apibody.body.mid;
                strToken = envObj.txnToken;
                ViewBag.strToken = envObj.txnToken;
                ViewBag.orderid = envObj.orderid;
                // Bookingamtonly holds RegAmt alone, while BookingAmount holds the full three-part
                // sum.
                ViewBag.Bookingamtonly = Session["RegAmt"].ToString();
                ViewBag.BookingAmount = envObj.BookingAmount;
                ViewBag.Mid = envObj.midnew;
            }
            catch (Exception ex)
            {
                // Any failure writes the message into the page and returns ""; the ViewBag token
                // fields then stay unset.
                Response.Write("<h3 style='color:red'; align='center'>" + ex.Message + "</h3>");
            }
            return strToken;
        }
        public class vanInfo
        {
            public string merchantPrefix { get; set; }
            public string purpose { get; set; }
        }
        public class txnAmountObject
        {
            public string value { get; set; }
            public string currency = "INR";
        }
        public class userInfoObject
        {
            public string custId = "CUST001";
        }
        public class APIBody
        {
            public string requestType = "Payment";
            /// <summary>
            /// These initializers read Constants when each APIBody is created.
            /// </summary>
            public string mid = Constants.mid;
            public string orderId = Constants.Oid;
            public string websiteName = Constants.websiteName;
            public Dictionary<string, string> extendInfo = new Dictionary<string, string>();
            public Dictionary<string, string> resultInfo = new Dictionary<string, string>();
            public txnAmountObject txnAmount = new txnAmountObject();
            public vanInfo vanInfo = new vanInfo();
            public userInfoObject userInfo = new userInfoObject();
            /// <summary>
            /// If the siteurl setting is missing, the null concatenates as empty, leaving just
            /// "/CallBack/CallBack".
            /// </summary>
            public string callbackUrl = ConfigurationManager.AppSettings["siteurl"] + "/CallBack/CallBack";

        }
        public class APIHead
        {
            public string signature = "";
        };

        /// <summary>
        /// This has the same head and body shape as APITrans so the gateway reply can be
        /// deserialized into it.
        /// </summary>
        public class APIResponse
        {
            public APIHead head { get; set; }
            public APIBody body { get; set; }
        }
        public class APITrans
        {
            public APIHead head { get; set; }
            public APIBody body { get; set; }
        }
    }
}
