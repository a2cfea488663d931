/*
 * Drives the scheme selection page an applicant fills in before registering. The GET Home action
 * admits only sessions with ApplicantName set, fills the district list, and leaves the scheme,
 * category, BHK and floor lists with a single "---Select---" entry. The JSON actions GetDistrict,
 * GetCategory, GetBHkList and GetFloorList each turn the first table of a clsGeneral DataSet into
 * select items for the next list. The POST Home looks up the token amount for the chosen floor,
 * stores the selections in session and, when an amount exists, redirects to ApplicantRegister.
 * GetSchemePath and GetSchemeCategoryPath return image path rows as a JSON string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BusinessLayer;
using System.Data;
using Newtonsoft.Json;
using EntityLayer;

namespace ValraVik.Controllers
{
    public class HomeController : Controller
    {
        // GET: Home
        public ActionResult Home()
        {
            // A null or empty ApplicantName sends the visitor to the login page instead of
            // building the form.
            if (Session["ApplicantName"] == null || string.IsNullOrEmpty(Session["ApplicantName"].ToString()))
            {
                return RedirectToAction("LoginDetail", "Login");
            }
            else
            {
                clsApplicantMaster objclsApplicantMaster = new clsApplicantMaster();
                FillDropDown(objclsApplicantMaster);
                return View(objclsApplicantMaster);
            }            
        }
        private void FillDropDown(clsApplicantMaster objclsApplicantMaster)
        {
            clsGeneral objclsGeneral = new clsGeneral();
            // GetListFromDataTable is given the text column DistrictName and the value column
            // DistrictId; Tables[0] throws if the returned DataSet has no tables.
            objclsApplicantMaster.DistrictIdList = objclsGeneral.GetListFromDataTable(objclsGeneral.GetDistrictNameByScheme().Tables[0], "DistrictName", "DistrictId");
            // Each dependent list starts with only a placeholder whose value is "0", so an
            // untouched field posts 0.
            objclsApplicantMaster.SchemeIdList = new List<SelectListItem>
             {
                 new SelectListItem { Value = "0", Text = "---Select---" }
             };
            objclsApplicantMaster.SchemeCategoryIdList = new List<SelectListItem>
            {
                new SelectListItem { Value = "0", Text = "---Select---" }
            };
            objclsApplicantMaster.BhkList = new List<SelectListItem>
            {
                new SelectListItem { Value = "0", Text = "---Select---" }
            };
            objclsApplicantMaster.FloorList = new List<SelectListItem>
            {
                new SelectListItem { Value = "0", Text = "---Select---" }
            };
        }
        /// <summary>
        /// Despite the name, this takes a district id and returns that district's schemes as select
        /// items. AllowGet is needed because MVC's Json result otherwise rejects GET requests.
        /// </summary>
        public ActionResult GetDistrict(int DistrictId)
        {
            try
            {
                clsGeneral objclsGeneral = new clsGeneral();
                return Json(objclsGeneral.GetListFromDataTable(objclsGeneral.GetSchemeByDistrict(DistrictId).Tables[0], "SchemeName", "SchemeId"), JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the categories for a scheme, using the column names Categoryname and Categoryid
        /// exactly as the data table spells them.
        /// </summary>
        public ActionResult GetCategory(int SchemeId)
        {
            try
            {
                clsGeneral objclsGeneral = new clsGeneral();
                return Json(objclsGeneral.GetListFromDataTable(objclsGeneral.GetSchemeCategory(SchemeId).Tables[0], "Categoryname", "Categoryid"), JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns BHK types for the given EnclaveId, with BHKName as the text and BhkTypeId as the
        /// value.
        /// </summary>
        public ActionResult GetBHkList(int EnclaveId)
        {
            try
            {
                clsGeneral objclsGeneral = new clsGeneral();
                return Json(objclsGeneral.GetListFromDataTable(objclsGeneral.BhkTypeByEnclave(EnclaveId).Tables[0], "BHKName", "BhkTypeId"), JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns floors for a BHK type, with FloorNo as the text and FloorMasterId as the value
        /// that Home later posts as Floor.
        /// </summary>
        public ActionResult GetFloorList(int BhkTypeID)
        {
            try
            {
                clsGeneral objclsGeneral = new clsGeneral();
                return Json(objclsGeneral.GetListFromDataTable(objclsGeneral.FloorNoByBhkType(BhkTypeID).Tables[0], "FloorNo", "FloorMasterId"), JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        [HttpPost]
        [AllowAnonymous]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        public ActionResult Home(clsApplicantMaster objclsApplicantMaster)
        {
            try
            {
                // Convert.ToInt32 turns a null Floor into 0 and throws FormatException on a
                // non-numeric string, which the catch rethrows.
                DataSet dsToken = new clsGeneral().GetTokenAmt(Convert.ToInt32(objclsApplicantMaster.Floor));
                if (dsToken != null && dsToken.Tables.Count > 0 && dsToken.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's TokenAmount is used, and it is stored as a string
                    // before the redirect to ApplicantRegister.
                    Session["TokenAmount"] = dsToken.Tables[0].Rows[0]["TokenAmount"].ToString();
                    Session["SchemeId"] = objclsApplicantMaster.SchemeId;
                    Session["SchemeCategory"] = objclsApplicantMaster.SchemeCategoryId;
                    Session["BHK"] = objclsApplicantMaster.BHK;
                    Session["Floor"] = objclsApplicantMaster.Floor;
                    FillDropDown(objclsApplicantMaster);
                    return RedirectToAction("ApplicantRegister", "ApplicantRegister");
                }
                else
                {
                    //Getting data again for dropdown
                    Session["SchemeId"] = objclsApplicantMaster.SchemeId;
                    // The selections are saved to session even when no token amount exists, so
                    // they overwrite any earlier choices.
                    Session["SchemeCategory"] = objclsApplicantMaster.SchemeCategoryId;
                    Session["BHK"] = objclsApplicantMaster.BHK;
                    Session["Floor"] = objclsApplicantMaster.Floor;
                    // FillDropDown rebuilds the lists the view needs, but scheme, category, BHK
                    // and floor go back to just the placeholder, so earlier options must be
                    // fetched again through the JSON actions.
                    FillDropDown(objclsApplicantMaster);
                    ViewBag.Msg = "Token Amount Not available";
                    return View(objclsApplicantMaster);
                }                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public ActionResult GetSchemePath(int SchemeId)
        {
            try
            {
                DataSet dsSchemePath;
                clsGeneral objclsGeneral = new clsGeneral();
                dsSchemePath = objclsGeneral.GetSchemeImagePath(SchemeId);
                if (dsSchemePath != null && dsSchemePath.Tables.Count > 0 && dsSchemePath.Tables[0].Rows.Count > 0)
                {
                    // The table is first serialized to a string with Json.NET and then passed to
                    // Json(), so the client receives a JSON-encoded string that contains the
                    // array, not the array itself.
                    return Json(JsonConvert.SerializeObject(dsSchemePath.Tables[0]), JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // With no rows, this returns the view named after the action instead of JSON.
                    return View();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        //GetSchemeCategoryPath
        public ActionResult GetSchemeCategoryPath(int Categoryid)
        {
            try
            {
                DataSet dsSchemePath;
                clsGeneral objclsGeneral = new clsGeneral();
                dsSchemePath = objclsGeneral.GetSchemeCategoryImagePath(Categoryid);
                if (dsSchemePath != null && dsSchemePath.Tables.Count > 0 && dsSchemePath.Tables[0].Rows.Count > 0)
                {
                    // Same double encoding as GetSchemePath, here for category image rows.
                    return Json(JsonConvert.SerializeObject(dsSchemePath.Tables[0]), JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return View();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //TermsCondition
        public ActionResult TermsCondition()
        {
            try
            {
                return View();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateInput(true)]
        [ValidateAntiForgeryToken]
        public ActionResult TermsCondition(clsApplicantMaster obj)
        {
            try
            {
                // The posted model is ignored, and the same view is rendered again.
                return View();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
