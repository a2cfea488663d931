/*
 * Drives the applicant registration form. The GET action checks that a logged-in applicant name is
 * in session, copies session values into ViewBag and fills the dropdown lists. The POST action
 * checks the upload extensions, saves the applicant record, and then writes the uploaded files
 * under names built from the returned applicant id. Session values set before this controller runs
 * feed both actions and the lookup endpoints: UserName, SchemeId, SchemeCategory, ApplicantType,
 * BHK, Floor and TokenAmount. Small JSON actions serve the form's client side: districts for a
 * state, IFSC and PIN code lookups through configured URLs, earlier allottee data and reservation
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using EntityLayer;
using System.Data.SqlClient;
using System.Data;
using ValraVik.Controllers;
using BusinessLayer;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

using System.IO;


namespace ValraVik.Controllers
{
    public class ApplicantRegisterController : Controller
    {
        /// <summary>
        /// GET entry for the form. Without a non-empty ApplicantName in session it sends the user
        /// to Login/LoginDetail. Otherwise TokenAmount, ApplicantType, UserName, SchemeId and
        /// SchemeCategory must already be in session, because each is read with ToString. The POST
        /// action also calls this method to show the form again after a rejected upload or a failed
        /// save.
        /// </summary>
        public ActionResult ApplicantRegister()
        {
            clsApplicantMaster ObjclsApplicantMaster = new clsApplicantMaster();
            
            if ((Session["ApplicantName"] == null) || (string.IsNullOrEmpty(Session["ApplicantName"].ToString())))
            {
                return RedirectToAction("LoginDetail", "Login");
            }
            else
            {
                
                ViewBag.TokenAmt = Session["TokenAmount"].ToString();
                ViewBag.ApplicantType = Session["ApplicantType"].ToString();
                ViewBag.ApplicantName = Session["ApplicantName"].ToString();
                ViewBag.MobileNo = Session["UserName"].ToString();
                // SchemeId goes to the view as an int, parsed from the session text, while
                // CategoryId stays a string; for example, session "7" gives 7.
                ViewBag.SchemeId = Convert.ToInt32(Session["SchemeId"].ToString());
                ViewBag.CategoryId = Session["SchemeCategory"].ToString();

                FillDropDown(ObjclsApplicantMaster);
                return View(ObjclsApplicantMaster);

            }


        }
        /// <summary>
        /// Loads the state, reservation, horizontal category and nominee relation lists from the
        /// first table of each lookup data set, pairing the named text column with the named value
        /// column. Districts depend on the chosen state, so that list starts with a single
        /// placeholder whose value is "0", and the page fetches the real districts through
        /// GetDistrict.
        /// </summary>
        private void FillDropDown(clsApplicantMaster objclsApplicantMaster)
        {
            clsGeneral objclsGeneral = new clsGeneral();

            objclsApplicantMaster.StateIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetState().Tables[0], "StateName", "StateId");
            objclsApplicantMaster.ReservationIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetResevation().Tables[0], "Reservationname", "Reservationid");
            objclsApplicantMaster.HorizontalCategoryIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetHorzentalcategory().Tables[0], "HCategoryName", "HCategoryId");
            objclsApplicantMaster.NomineeRelationIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetRelation().Tables[0], "RelationName", "RelationId");

            IEnumerable<SelectListItem> list = new[] { new SelectListItem { Value = "0", Text = "---Select---" } };
            objclsApplicantMaster.DistrictIdList = list;
        }
        /// <summary>
        /// Returns one state's districts as JSON SelectListItems, built the same way as the other
        /// dropdowns. GET is allowed so the page can call it directly, and any exception is
        /// rethrown to the caller.
        /// </summary>
        public ActionResult GetDistrict(int StateId)
        {
            try
            {
                clsGeneral objclsGeneral = new clsGeneral();
                IEnumerable<SelectListItem> DistrictIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetDistrict(StateId).Tables[0], "DistrictName", "DistrictId");

                return Json(DistrictIdList, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each HttpPostedFileBase binds to the file input of the same name, and a missing input
        /// leaves it null. Request validation and the anti-forgery token both apply to this post.
        /// </summary>
        [HttpPost]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        [AllowAnonymous]
        public ActionResult ApplicantRegister(clsApplicantMaster objclsApplicantMaster, HttpPostedFileBase PhotoPath, HttpPostedFileBase PanCardPath, HttpPostedFileBase ReservationCertificate, HttpPostedFileBase Cancelledcheque, HttpPostedFileBase IncomeCertificate, HttpPostedFileBase FreedomFighterCertificate, HttpPostedFileBase CastCertificate, HttpPostedFileBase NomineeCertificate, HttpPostedFileBase Horizontalcertificate)
        {
            try
            {
                string filename = "";
                string filesrname = "";
                string fileext = "";
                string fileextPan = "";
                string fileextRes = "";
                string fileextFree = "";
                string fileextHorizontal = "";



                // For each file given, this keeps its upper-cased extension for the check below
                // and stores the bare file name, without the client path, on the model. For
                // example, "C:\docs\me.jpg" gives ".JPG" and "me.jpg".
                if (PhotoPath != null && PhotoPath.FileName != null)
                {
                    fileext = System.IO.Path.GetExtension(PhotoPath.FileName).ToUpper();
                    objclsApplicantMaster.PhotoPath = System.IO.Path.GetFileName(PhotoPath.FileName);

                }
                if (PanCardPath != null && PanCardPath.FileName != null)
                {
                    fileextPan = System.IO.Path.GetExtension(PanCardPath.FileName).ToUpper();
                    objclsApplicantMaster.PanCardPath = System.IO.Path.GetFileName(PanCardPath.FileName);

                }
                if (ReservationCertificate != null && ReservationCertificate.FileName != null)
                {
                    fileextRes = System.IO.Path.GetExtension(ReservationCertificate.FileName).ToUpper();
                    objclsApplicantMaster.ReservationCertificate = System.IO.Path.GetFileName(ReservationCertificate.FileName);
                }
                if (FreedomFighterCertificate != null && FreedomFighterCertificate.FileName != null)
                {
                    fileextFree = System.IO.Path.GetExtension(FreedomFighterCertificate.FileName).ToUpper();
                    objclsApplicantMaster.FreedomFighterCertificate = System.IO.Path.GetFileName(FreedomFighterCertificate.FileName);
                }

                if (Horizontalcertificate != null && Horizontalcertificate.FileName != null)
                {
                    fileextHorizontal = System.IO.Path.GetExtension(Horizontalcertificate.FileName).ToUpper();
                    objclsApplicantMaster.Horizontalcertificate = System.IO.Path.GetFileName(Horizontalcertificate.FileName);
                }

                // The photo and PAN card are required images (the PAN card may be a PDF); a certificate, when given, is a PDF.
                string[] images = { ".JPG", ".JPEG", ".PNG" };
                // An empty extension means no file was sent. That fails for the photo and the PAN
                // card, which must be present, but passes for a certificate. For example, photo
                // ".JPEG", PAN ".PDF" and no reservation file passes, while a photo ending ".GIF"
                // fails.
                if (Array.IndexOf(images, fileext) < 0 || (Array.IndexOf(images, fileextPan) < 0 && fileextPan != ".PDF")
                    || (fileextRes != "" && fileextRes != ".PDF") || (fileextFree != "" && fileextFree != ".PDF") || (fileextHorizontal != "" && fileextHorizontal != ".PDF"))
                {
                    ViewBag.Msg = "Please upload the photo (JPG or PNG), the PAN card (JPG, PNG or PDF) and each certificate as a PDF.";
                    // Shows the form again through the GET action, which rebuilds ViewBag and the
                    // dropdowns, or redirects to login if the session has lapsed.
                    return ApplicantRegister();
                }

                // Audit fields and scheme context come from the request and the session, not from
                // the posted form.
                objclsApplicantMaster.UserIp = objclsApplicantMaster.GetIp();
                objclsApplicantMaster.CreatedBy = Session["UserName"].ToString();
                objclsApplicantMaster.SchemeId = Convert.ToInt32(Session["SchemeId"].ToString());
                objclsApplicantMaster.SchemeCategoryId = Session["SchemeCategory"].ToString();                

                // These are stored before the save, so later requests in the session see them even
                // when the save fails.
                Session["MobileNo"] = objclsApplicantMaster.MobileNo;
                Session["RegAmt"] = objclsApplicantMaster.RegistrationAmt;

                objclsApplicantMaster.ApplicantType = Session["ApplicantType"].ToString();
                objclsApplicantMaster.BHK = Session["BHK"].ToString();
                objclsApplicantMaster.Floor = Session["Floor"].ToString();

                // The argument 1 is passed to SaveApplicantMaster as given. The text of the
                // returned object is the new applicant id, and empty text means nothing was saved.
                // Files are written only after this call, so their names can carry the id.
                object ApplicantId = objclsApplicantMaster.SaveApplicantMaster(1);
                if (ApplicantId.ToString() != "")
                {
                    // Stored names put the id and a tag in front of the client file name; for
                    // example, id 42 with "me.jpg" gives "42_Phme.jpg". The PAN card uses _P and
                    // the certificates use _R, _F and _H, and every file goes to the application's
                    // ~/FileUpload folder.
                    filename = ApplicantId.ToString() + "_Ph" + System.IO.Path.GetFileName(PhotoPath.FileName);
                    string path3 = System.IO.Path.Combine(Server.MapPath("~/FileUpload/"), filename);

                    PhotoPath.SaveAs(path3);

                    filesrname = ApplicantId.ToString() + "_P" + System.IO.Path.GetFileName(PanCardPath.FileName);
                    string path4 = System.IO.Path.Combine(Server.MapPath("~/FileUpload/"), filesrname);
                    PanCardPath.SaveAs(path4);

                    /*Reservation*/

                    if (fileextRes == ".PDF")
                    {
                        // Only certificates that passed the check as PDF are written here; a
                        // certificate that was not sent has an empty extension and is skipped.
                        filesrname = ApplicantId.ToString() + "_R" + System.IO.Path.GetFileName(ReservationCertificate.FileName);
                        string path5 = System.IO.Path.Combine(Server.MapPath("~/FileUpload/"), filesrname);
                        ReservationCertificate.SaveAs(path5);

                    }

                    /*Freedom Fighter*/
                    if (fileextFree == ".PDF")
                    {

                        filesrname = ApplicantId.ToString() + "_F" + System.IO.Path.GetFileName(FreedomFighterCertificate.FileName);
                        string path6 = System.IO.Path.Combine(Server.MapPath("~/FileUpload/"), filesrname);
                        FreedomFighterCertificate.SaveAs(path6);
                    }

                    if (fileextHorizontal == ".PDF")
                    {

                        filesrname = ApplicantId.ToString() + "_H" + System.IO.Path.GetFileName(Horizontalcertificate.FileName);
                        string path7 = System.IO.Path.Combine(Server.MapPath("~/FileUpload/"), filesrname);
                        Horizontalcertificate.SaveAs(path7);
                    }

                    ViewBag.Msg = "Record save successfully";
                    ModelState.Clear();
                    FillDropDown(objclsApplicantMaster);
                    // On success, control moves by redirect to PriviewDetail/PriviewDetail.
                    return RedirectToAction("PriviewDetail", "PriviewDetail");
                }
                else
                {
                    ViewBag.Msg = "Record not save .";

                    return ApplicantRegister();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing session key or a failed file write, comes
                // back as its message in a plain-text response.
                return Content(ex.Message);
            }
        }

        /// <summary>
        /// Appends the IFSC code to the IfscUrl app setting, downloads the response as text and
        /// returns it as a JSON string. The client therefore receives the service's body as a
        /// quoted string and must parse it again.
        /// </summary>
        public ActionResult SearchIfsc(string IfscCode)
        {
            try
            {
                // These ServicePointManager settings are process-wide, so they apply to every
                // later outgoing request of the application, not just this one.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string WsUrl = System.Configuration.ConfigurationManager.AppSettings["IfscUrl"] + IfscCode;
                string Result = new WebClient().DownloadString(WsUrl);
                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Follows the same pattern as SearchIfsc, using the PinCodeUrl setting and the same
        /// process-wide TLS settings.
        /// </summary>
        public ActionResult SearchPinCode(string PinCode)
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string WsUrl = System.Configuration.ConfigurationManager.AppSettings["PinCodeUrl"] + PinCode;
                string Result = new WebClient().DownloadString(WsUrl);
                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns "3" when no row exists or when the first row was created by a user other than
        /// the session's UserName. It returns "2" when that row's ApplicantType differs from the
        /// session's, and otherwise the first table serialized to a JSON string. The client tells
        /// these cases apart by the value it receives.
        /// </summary>
        [HttpPost]
        public ActionResult GetAlloteeDetail(string MobileNo)
        {
            try
            {
                clsGeneral objBll = new clsGeneral();

                DataSet Retvalue = objBll.GetAlloteeData(MobileNo);
                string RetJsonValue = JsonConvert.SerializeObject(Retvalue.Tables[0]);

                if (Retvalue != null && Retvalue.Tables.Count > 0 && Retvalue.Tables[0].Rows.Count > 0 && Retvalue.Tables[0].Rows[0]["CreatedBy"].ToString() == Convert.ToString(Session["UserName"]))
                {
                    if (Session["ApplicantType"].ToString() != Retvalue.Tables[0].Rows[0]["ApplicantType"].ToString())
                    {
                        return Json("2", JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(RetJsonValue, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json("3", JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Looks up the registration amount for the session's scheme and category and the chosen
        /// reservation. SchemeCategory must parse as an int here, although other code keeps it as a
        /// string, and the first table comes back as a JSON string.
        /// </summary>
        [HttpPost]
        public ActionResult GetResevationAmountDetail(int ReservationId)
        {
            try
            {
                clsGeneral objBll = new clsGeneral();

                DataSet Retvalue = objBll.GetRegAmt(Convert.ToInt32(Session["SchemeId"].ToString()), Convert.ToInt32(Session["SchemeCategory"].ToString()), ReservationId);
                string RetJsonValue = JsonConvert.SerializeObject(Retvalue.Tables[0]);
                return Json(RetJsonValue, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Renders the SaveStep1 view without reading the posted model or file; an exception comes
        /// back as plain text.
        /// </summary>
        [HttpPost]
        public ActionResult SaveStep1(clsApplicantMaster objclsApplicantMaster, HttpPostedFileBase ReservationCertificate)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return Content(ex.Message);
            }
        }

        public ActionResult GoToView()
        {
            return View();
        }
    }
}
