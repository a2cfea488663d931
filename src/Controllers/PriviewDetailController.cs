/*
 * Shows an applicant's saved registration details for review, then accepts the signed registration
 * form. The GET action loads the record for the mobile number held in session and copies the first
 * row's fields into ViewBag. It also puts the applicant id and the configured registration and GST
 * amounts into session. The POST action needs that earlier GET in the same session, because it
 * reads Session["ApplicnatId"]. It requires a PDF upload, saves the registration through
 * SaveregData, stores the file under RegFileSign and redirects to payment.
 */
using BusinessLayer;
using EntityLayer;
using Paytm;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace ValraVik.Controllers
{
    public class PriviewDetailController : Controller
    {
        // GET: PriviewDetail
        public ActionResult PriviewDetail()
        {
            // Session["MobileNo"] and Session["RegAmt"] must already be set, or ToString throws on
            // null. If table 0 has no rows, Rows[0] throws.
            DataSet ds = new clsGeneral().GetPriviewDetail(Session["MobileNo"].ToString());

            ViewBag.ApplicantId = ds.Tables[0].Rows[0]["ApplicantId"].ToString();
            // The key is spelled "ApplicnatId" here and in the POST action; both must stay
            // identical.
            Session["ApplicnatId"] = ViewBag.ApplicantId;
            ViewBag.CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString();
            ViewBag.FullName = ds.Tables[0].Rows[0]["ApplicantName"].ToString();

            ViewBag.SchemeName = ds.Tables[0].Rows[0]["SchemeName"].ToString();
            ViewBag.SchemeCategory = ds.Tables[0].Rows[0]["Categoryname"].ToString();
            ViewBag.Gender = ds.Tables[0].Rows[0]["Gender"].ToString();

            ViewBag.FatherName = ds.Tables[0].Rows[0]["FatherName"].ToString();
            ViewBag.MobileNo = ds.Tables[0].Rows[0]["MobileNo"].ToString();
            ViewBag.DateOfBirth = ds.Tables[0].Rows[0]["DateOfBirth"].ToString();
            ViewBag.PanNo = ds.Tables[0].Rows[0]["PanNo"].ToString();
            ViewBag.MaritalStatus = ds.Tables[0].Rows[0]["MaritalStatus"].ToString();
            ViewBag.NomineeName = ds.Tables[0].Rows[0]["NomineeName"].ToString();
            ViewBag.RelationName = ds.Tables[0].Rows[0]["RelationName"].ToString();
            ViewBag.ApplicantAddress = ds.Tables[0].Rows[0]["ApplicantAddress"].ToString();

            ViewBag.DistrictName = ds.Tables[0].Rows[0]["DistrictName"].ToString();
            ViewBag.PinCode = ds.Tables[0].Rows[0]["PinCode"].ToString();
            ViewBag.BankName = ds.Tables[0].Rows[0]["BankName"].ToString();
            ViewBag.AccountHolderName = ds.Tables[0].Rows[0]["AccountHolderName"].ToString();
            ViewBag.AccountNo = ds.Tables[0].Rows[0]["AccountNo"].ToString();
            ViewBag.ifscCode = ds.Tables[0].Rows[0]["ifscCode"].ToString();
            // These amounts come as strings from appSettings, not from the dataset, and are copied
            // into session with the same values.
            ViewBag.RegistrationAmount = System.Configuration.ConfigurationManager.AppSettings["RegistrationAmount"];
            Session["RegistrationAmount"] = ViewBag.RegistrationAmount;
            ViewBag.GstAmount = System.Configuration.ConfigurationManager.AppSettings["GstAmount"];
            Session["GstAmount"] = ViewBag.GstAmount;
            // RegAmt is read from session, separately from the configured RegistrationAmount
            // above.
            ViewBag.RegAmt = Session["RegAmt"].ToString();
            ViewBag.PaymentType = ds.Tables[0].Rows[0]["PaymentType"].ToString();
            return View();
        }
        [HttpPost]
        public ActionResult PriviewDetail(clsApplicantMaster objclsApplicantMaster,HttpPostedFileBase RegistrationDoc)
        {
            try
            {
                string filename = "";
                // extn stays empty when nothing is uploaded, so the PDF check below also turns
                // back a missing file.
                string extn = "";
                if (RegistrationDoc != null)
                {
                    if (RegistrationDoc.FileName != null)
                    { 
                    // Upper-casing maps "form.pdf" and "form.Pdf" alike to ".PDF"; a name without
                    // an extension gives "".
                    extn = Path.GetExtension(RegistrationDoc.FileName).ToUpper();
                    // Only the client's file name goes into the model; the file content is written
                    // to disk later.
                    objclsApplicantMaster.RegistrationDoc = RegistrationDoc.FileName;
                }
                }
                if (extn != ".PDF")
                {
                    // TempData keeps the message across the redirect back to the GET action.
                    TempData["msg"] = "<script>swal('Please upload the signed form as a PDF file !!!');</script>";
                    return RedirectToAction("PriviewDetail", "PriviewDetail");
                }
                 
                // Convert.ToInt32 throws if the session value is missing or not numeric.
                objclsApplicantMaster.ApplicantId = Convert.ToInt32(Session["ApplicnatId"].ToString());
                object result = objclsApplicantMaster.SaveregData(1);
                // An empty string result is treated as the record not having been saved.
                if (result.ToString() != "")
                {
                     
                    // The signed form is kept only when its extension is PDF in any letter case;
                    // other uploads were turned back above, before SaveregData.
                    if (extn == ".PDF")
                    {
                        // For example, result "57" with upload "C:\docs\form.pdf" gives
                        // "57_Reform.pdf"; GetFileName drops any client-side folder.
                        filename = result.ToString() + "_Re" + Path.GetFileName(RegistrationDoc.FileName);
                        string baseDir = Path.GetFullPath(Server.MapPath("~/RegFileSign/"));
                        string filepath = Path.GetFullPath(Path.Combine(baseDir, filename));
                        // The resolved path must lie inside RegFileSign, compared without regard
                        // to case; otherwise nothing is written.
                        if (!filepath.StartsWith(baseDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidOperationException("Invalid file name.");
                        }
                        RegistrationDoc.SaveAs(filepath);
                    }

                    // Goes on to payment once the signed form is stored.
                    return RedirectToAction("PaymentPage","PaymentPage");
                }
                else
                {
                    // Renders the view directly, without the ViewBag values that the GET action
                    // fills.
                    ViewBag.Msg = "Record not save .";
                }
                return View();
            }
            catch (Exception ex)
            {
                // Any exception is thrown again to the caller.
                throw ex;
            }
           
        }
    }
}
