using System;
using System.Configuration;
using System.Data;

namespace BusinessLayer
{
    // The payment gateway's merchant settings from Web.config, and the values of one transaction.
    public class Constants
    {
        public static string key = ConfigurationManager.AppSettings["key"];
        public static string mid = ConfigurationManager.AppSettings["mid"];
        public static string websiteName = ConfigurationManager.AppSettings["websiteName"];
        public static string TransUrl = ConfigurationManager.AppSettings["TransUrl"];
        public static string Oid = "";

        public string orderid { get; set; }
        public string txnToken { get; set; }
        public string BookingAmount { get; set; }
        public string midnew { get; set; }

        // The application to be paid for; gives it a new order id.
        public DataSet GetData(string ApplicantId)
        {
            Oid = "ORD" + ApplicantId + "T" + DateTime.Now.ToString("yyyyMMddHHmmss");
            return clsGeneral.Fill("SELECT * FROM ApplicantMaster WHERE ApplicantId = @p0", ApplicantId);
        }
    }
}
