/*
 * Serves the booking report. The GET action shows the page, and two actions return business-layer
 * rows for the scheme held in session as JSON strings: one for bookings in a date range and one
 * for a single applicant's documents.
 */
using BusinessLayer;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;

using Newtonsoft.Json;

namespace ValraVik.Controllers
{
    public class BookingReportController : Controller
    {
        public ActionResult BookingReport()
        {
            try
            {

                return View();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// The dates are passed on as the client sent them, the session's SchemeId limits the
        /// result, and the first table comes back serialized as a JSON string.
        /// </summary>
        [HttpPost]
        public ActionResult BookingReport(string Fromdate, string Todate)
        {
            try
            {
                clsGeneral objBLL = new clsGeneral();
                DataSet ds = objBLL.GetDataForBookingReport(Fromdate, Todate, Convert.ToInt32(Session["SchemeId"].ToString()));
                string RetJsonValue = JsonConvert.SerializeObject(ds.Tables[0]);
                return Json(RetJsonValue, JsonRequestBehavior.AllowGet);
               
            }
            catch (Exception ex)
            {

              throw ex;
            }
        }

        /// <summary>
        /// ApplicantId binds from a query-string or form value of that name, for example
        /// ?ApplicantId=5, and the default route's {id} segment does not fill it. Rows are limited
        /// to the session's scheme.
        /// </summary>
        public ActionResult ViewDocument(int ApplicantId)
        {
            try
            {
                clsGeneral objBLL = new clsGeneral();
                DataSet ds = objBLL.GetDataForBookingDoc(ApplicantId, Convert.ToInt32(Session["SchemeId"].ToString()));
                string RetJsonValue = JsonConvert.SerializeObject(ds.Tables[0]);
                return Json(RetJsonValue, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
    }
}
