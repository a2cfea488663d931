/*
 * Carries one application form and stores it. SaveApplicantMaster builds a single INSERT from the
 * Columns list, reading each value through reflection from the property of that name, and returns
 * the id the database assigns. SaveregData later writes the signed form's name to the same row by
 * ApplicantId. The select-list properties feed the form's drop-downs and are not stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BusinessLayer;

namespace EntityLayer
{
    /// <summary>
    /// Adding a column to Columns requires a property with exactly that name. GetProperty is
    /// case-sensitive and returns null for an unknown name, which would make the save throw.
    /// </summary>
    public class clsApplicantMaster
    {
        // The columns of ApplicantMaster that SaveApplicantMaster fills, each from the property of the same name.
        static readonly string[] Columns = { "ApplicantName", "FatherName", "Gender", "DateOfBirth", "MaritalStatus", "MobileNo", "PanNo",
            "ApplicantAddress", "StateId", "DistrictId", "PinCode", "ReservationId", "HorizontalCategoryId", "RegistrationAmt",
            "NomineeName", "NomineeRelationId", "BankName", "AccountHolderName", "AccountNo", "IfscCode", "PaymentType",
            "ApplicantType", "SchemeId", "SchemeCategoryId", "BHK", "Floor", "PhotoPath", "PanCardPath", "ReservationCertificate",
            "FreedomFighterCertificate", "Horizontalcertificate", "UserIp", "CreatedBy" };

        /// <summary>
        /// Not among Columns. SaveApplicantMaster returns the new id instead of setting this
        /// property, so it must be set before SaveregData is called.
        /// </summary>
        public int ApplicantId { get; set; }
        public string ApplicantName { get; set; }
        public string FatherName { get; set; }
        public string Gender { get; set; }
        public string DateOfBirth { get; set; }
        public string MaritalStatus { get; set; }
        public string MobileNo { get; set; }
        public string PanNo { get; set; }
        public string ApplicantAddress { get; set; }
        public string StateId { get; set; }
        public string DistrictId { get; set; }
        public string PinCode { get; set; }
        public string ReservationId { get; set; }
        public string HorizontalCategoryId { get; set; }
        public string RegistrationAmt { get; set; }
        public string NomineeName { get; set; }
        public string NomineeRelationId { get; set; }
        public string BankName { get; set; }
        public string AccountHolderName { get; set; }
        public string AccountNo { get; set; }
        public string IfscCode { get; set; }
        public string PaymentType { get; set; }
        public string ApplicantType { get; set; }
        /// <summary>
        /// The only int among the stored values; the others are strings, bound as given.
        /// </summary>
        public int SchemeId { get; set; }
        public string SchemeCategoryId { get; set; }
        public string BHK { get; set; }
        public string Floor { get; set; }
        public string PhotoPath { get; set; }
        public string PanCardPath { get; set; }
        public string ReservationCertificate { get; set; }
        public string FreedomFighterCertificate { get; set; }
        public string Horizontalcertificate { get; set; }
        /// <summary>
        /// Not among Columns. Only SaveregData writes it, after the application row exists.
        /// </summary>
        public string RegistrationDoc { get; set; }
        public string UserIp { get; set; }
        public string CreatedBy { get; set; }

        /// <summary>
        /// Not among Columns, so never saved; they only fill the form's drop-downs.
        /// </summary>
        public IEnumerable<SelectListItem> DistrictIdList { get; set; }
        public IEnumerable<SelectListItem> SchemeIdList { get; set; }
        public IEnumerable<SelectListItem> SchemeCategoryIdList { get; set; }
        public IEnumerable<SelectListItem> BhkList { get; set; }
        public IEnumerable<SelectListItem> FloorList { get; set; }
        public IEnumerable<SelectListItem> StateIdList { get; set; }
        public IEnumerable<SelectListItem> ReservationIdList { get; set; }
        public IEnumerable<SelectListItem> HorizontalCategoryIdList { get; set; }
        public IEnumerable<SelectListItem> NomineeRelationIdList { get; set; }

        public string GetIp()
        {
            // Works only during a web request, since HttpContext.Current is null otherwise.
            return HttpContext.Current.Request.UserHostAddress;
        }

        // The new ApplicantId, or "" when nothing was saved.
        public object SaveApplicantMaster(int flag)
        {
            // With the 33 entries in Columns this yields placeholders @p0 to @p32.
            // LAST_INSERT_ID() runs on the same connection as the INSERT, so it returns this row's
            // id.
            string sql = "INSERT INTO ApplicantMaster (" + string.Join(", ", Columns) + ") VALUES ("
                + string.Join(", ", Columns.Select((c, i) => "@p" + i)) + "); SELECT LAST_INSERT_ID()";
            // Values are taken in Columns order, so the value at index N binds to @pN for the
            // column at position N.
            var rows = clsGeneral.Fill(sql, Columns.Select(c => GetType().GetProperty(c).GetValue(this)).ToArray()).Tables[0].Rows;
            // The id comes back as the driver's value for LAST_INSERT_ID(), not as an int.
            return rows.Count > 0 ? rows[0][0] : "";
        }

        // Stores the signed form's name for ApplicantId; returns the ApplicantId, or "" when no application has it.
        public object SaveregData(int flag)
        {
            // Execute's count is 0 when no row has this ApplicantId, and that case gives "".
            return clsGeneral.Execute("UPDATE ApplicantMaster SET RegistrationDoc = @p0 WHERE ApplicantId = @p1", RegistrationDoc, ApplicantId) > 0 ? (object)ApplicantId : "";
        }
    }
}
