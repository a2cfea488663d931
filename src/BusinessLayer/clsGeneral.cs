/*
 * Holds the data access for the application site. Every query in the class goes through Run, which
 * opens one MySQL connection per call, binds the given values as @p0, @p1, ... and hands the
 * command to Fill, which returns a DataSet, or to Execute, which returns the affected row count.
 * HashPassword produces the stored "salt:hash" form, and FillLogin checks a password against it by
 * keeping only the login rows the password reproduces. The remaining methods are parameterised
 * lookups for the sign-in, OTP, scheme-choice, application, preview and booking-report steps, and
 * most drop-down queries return a text column followed by an id column.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Mvc;
using MySqlConnector;

namespace BusinessLayer
{
    public class clsGeneral
    {
        /// <summary>
        /// Shared FROM clause for GetPriviewDetail and GetDataForBookingReport; it starts with a
        /// space so it can follow a column list directly. Its inner joins drop any application
        /// whose SchemeId or SchemeCategoryId has no matching scheme or category row.
        /// </summary>
        const string Application = " FROM ApplicantMaster a JOIN SchemeMaster s ON s.SchemeId = a.SchemeId JOIN SchemeCategory c ON c.Categoryid = a.SchemeCategoryId";

        // Runs sql against the database named by the connection string "ConStr"; values are its parameters @p0, @p1, ...
        static T Run<T>(string sql, object[] values, Func<MySqlCommand, T> run)
        {
            // Each call gets its own connection, and the using blocks dispose it and the command
            // when run returns, so run must finish reading all results before it exits.
            using (var con = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConStr"].ConnectionString))
            using (var cmd = new MySqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Parameter names follow array position: the value at index 2 binds to @p2. A
                    // null value is sent as DBNull.Value, so a null property is stored as SQL
                    // NULL.
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                // The connection must be open before run executes the command.
                con.Open();
                return run(cmd);
            }
        }

        internal static DataSet Fill(string sql, params object[] values)
        {
            // The adapter adds one table for each result set. In statements such as "INSERT ...;
            // SELECT ..." the INSERT returns no result set, so Tables[0] holds the SELECT's rows.
            return Run(sql, values, cmd => { var ds = new DataSet(); new MySqlDataAdapter(cmd).Fill(ds); return ds; });
        }

        internal static int Execute(string sql, params object[] values)
        {
            // Returns the count the driver reports for the statement, for example 0 when an
            // UPDATE's WHERE clause matches no row.
            return Run(sql, values, cmd => cmd.ExecuteNonQuery());
        }

        // Passwords are stored as "salt:hash": a random salt and the PBKDF2 hash of the password with that salt, both Base64.
        internal static string HashPassword(string Password, string Salt = null)
        {
            // A new salt is 16 bytes. When a salt is passed in, this array is replaced by the
            // decoded bytes, whatever their length.
            byte[] salt = new byte[16];
            if (Salt != null)
            {
                // Reusing the stored salt makes the hash reproducible, so the same password and
                // salt give exactly the stored string again.
                salt = Convert.FromBase64String(Salt);
            }
            else
            {
                using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            }
            // PBKDF2 with 10000 iterations of SHA-256. A null password is hashed as "".
            using (var pbkdf2 = new Rfc2898DeriveBytes(Password ?? "", salt, 10000, HashAlgorithmName.SHA256))
            {
                // Base64 never contains ':', so splitting the result at ':' always separates the
                // salt from the hash.
                return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        // The login row of UserName (columns, Password) when Password is its password, else no row.
        static DataSet FillLogin(string columns, string UserName, string Password)
        {
            // columns is joined into the SQL text. Both callers pass a fixed column name. Password
            // is selected in addition so that each row can be checked.
            DataSet ds = Fill("SELECT " + columns + ", Password FROM LoginMaster WHERE UserName = @p0", UserName);
            // Select() returns an array of the rows, so rows can be deleted while the loop walks
            // it.
            foreach (DataRow row in ds.Tables[0].Select())
            {
                string stored = row["Password"].ToString();
                // The salt before the first ':' is rehashed with the given password. The row
                // survives only if the whole "salt:hash" string matches. A stored value that is
                // not Base64 before its ':' makes Convert.FromBase64String throw.
                if (HashPassword(Password, stored.Split(':')[0]) != stored) row.Delete();
            }
            // AcceptChanges removes the deleted rows from the table, so callers see only matching
            // rows. For a wrong password they see an empty Tables[0].
            ds.AcceptChanges();
            return ds;
        }

        public IEnumerable<SelectListItem> GetListFromDataTable(DataTable table, string textField, string valueField)
        {
            // The first entry is always the "---Select---" placeholder with value "0". An empty
            // table therefore yields a list of one item.
            var list = new List<SelectListItem> { new SelectListItem { Value = "0", Text = "---Select---" } };
            list.AddRange(table.Rows.Cast<DataRow>().Select(r => new SelectListItem { Text = r[textField].ToString(), Value = r[valueField].ToString() }));
            return list;
        }

        public DataSet GetUIDPWD(string UserName, string Password)
        {
            // Same check as GetUserDetail; only the returned name column differs.
            return FillLogin("ApplicantName", UserName, Password);
        }

        public DataSet GetUserDetail(string UserName, string Password)
        {
            return FillLogin("UserName", UserName, Password);
        }

        public DataSet GetPassword(string MobileNo)
        {
            // Returns the stored "salt:hash" string, not a password that can be read.
            return Fill("SELECT Password FROM LoginMaster WHERE UserName = @p0", MobileNo);
        }

        // An OTP is valid for 15 minutes after it was sent.
        public DataSet GetOTPVrification(string OTPNo)
        {
            // The 15-minute window is measured by the database clock. When the same code was sent
            // more than once, only the newest row (highest OTPId) is returned. The row carries the
            // MobileNo the code was sent to.
            return Fill("SELECT OTPNo, MobileNo FROM OTPMaster WHERE OTPNo = @p0 AND CreatedDate >= NOW() - INTERVAL 15 MINUTE ORDER BY OTPId DESC LIMIT 1", OTPNo);
        }

        public DataSet GetState()
        {
            return Fill("SELECT StateName, StateId FROM StateMaster ORDER BY StateName");
        }

        public DataSet GetDistrict(int StateId)
        {
            return Fill("SELECT DistrictName, DistrictId FROM DistrictMaster WHERE StateId = @p0 ORDER BY DistrictName", StateId);
        }

        public DataSet GetResevation()
        {
            return Fill("SELECT Reservationname, Reservationid FROM Reservation ORDER BY Reservationid");
        }

        public DataSet GetHorzentalcategory()
        {
            return Fill("SELECT HCategoryName, HCategoryId FROM HorizontalCategory ORDER BY HCategoryId");
        }

        public DataSet GetRelation()
        {
            return Fill("SELECT RelationName, RelationId FROM Relation ORDER BY RelationId");
        }

        public DataSet GetDistrictNameByScheme()
        {
            return Fill("SELECT DISTINCT d.DistrictName, d.DistrictId FROM DistrictMaster d JOIN SchemeMaster s ON s.DistrictId = d.DistrictId ORDER BY d.DistrictName");
        }

        public DataSet GetSchemeByDistrict(int DistrictId)
        {
            return Fill("SELECT SchemeName, SchemeId FROM SchemeMaster WHERE DistrictId = @p0 ORDER BY SchemeId", DistrictId);
        }

        public DataSet GetSchemeCategory(int SchemeId)
        {
            return Fill("SELECT Categoryname, Categoryid FROM SchemeCategory WHERE SchemeId = @p0 ORDER BY Categoryid", SchemeId);
        }

        public DataSet BhkTypeByEnclave(int EnclaveId)
        {
            // The EnclaveId argument is compared with BhkType.Categoryid.
            return Fill("SELECT BHKName, BhkTypeId FROM BhkType WHERE Categoryid = @p0 ORDER BY BhkTypeId", EnclaveId);
        }

        public DataSet FloorNoByBhkType(int BhkTypeId)
        {
            return Fill("SELECT FloorNo, FloorMasterId FROM FloorMaster WHERE BhkTypeId = @p0 ORDER BY FloorMasterId", BhkTypeId);
        }

        // No row when the floor has no token amount.
        public DataSet GetTokenAmt(int FloorMasterId)
        {
            return Fill("SELECT TokenAmount FROM FloorMaster WHERE FloorMasterId = @p0 AND TokenAmount IS NOT NULL", FloorMasterId);
        }

        public DataSet GetSchemeImagePath(int SchemeId)
        {
            return Fill("SELECT ImagePath FROM SchemeMaster WHERE SchemeId = @p0", SchemeId);
        }

        public DataSet GetSchemeCategoryImagePath(int Categoryid)
        {
            return Fill("SELECT ImagePath FROM SchemeCategory WHERE Categoryid = @p0", Categoryid);
        }

        public DataSet GetRegAmt(int SchemeId, int Categoryid, int Reservationid)
        {
            // At most one amount for each combination of scheme, category and reservation. An
            // unknown combination returns no row.
            return Fill("SELECT RegAmount FROM RegistrationAmount WHERE SchemeId = @p0 AND Categoryid = @p1 AND Reservationid = @p2", SchemeId, Categoryid, Reservationid);
        }

        // The latest application made with this mobile number.
        public DataSet GetAlloteeData(string MobileNo)
        {
            return Fill("SELECT * FROM ApplicantMaster WHERE MobileNo = @p0 ORDER BY ApplicantId DESC LIMIT 1", MobileNo);
        }

        public DataSet GetPriviewDetail(string MobileNo)
        {
            // DATE_FORMAT turns a stored date such as 1990-03-05 into "05-03-1990". The LEFT JOINs
            // keep the application even when no nominee relation or district matches.
            return Fill("SELECT a.ApplicantId, a.CreatedDate, a.ApplicantName, s.SchemeName, c.Categoryname, a.Gender, a.FatherName, a.MobileNo,"
                + " DATE_FORMAT(a.DateOfBirth, '%d-%m-%Y') AS DateOfBirth, a.PanNo, a.MaritalStatus, a.NomineeName, r.RelationName, a.ApplicantAddress,"
                + " d.DistrictName, a.PinCode, a.BankName, a.AccountHolderName, a.AccountNo, a.IfscCode AS ifscCode, a.PaymentType" + Application
                + " LEFT JOIN Relation r ON r.RelationId = a.NomineeRelationId LEFT JOIN DistrictMaster d ON d.DistrictId = a.DistrictId"
                + " WHERE a.MobileNo = @p0 ORDER BY a.ApplicantId DESC LIMIT 1", MobileNo);
        }

        // SchemeId 0 stands for every scheme.
        public DataSet GetDataForBookingReport(string Fromdate, string Todate, int SchemeId)
        {
            // DATE() drops the time, so an application created late on the Todate day still falls
            // inside the range. @p2 appears twice and binds the same SchemeId both times.
            return Fill("SELECT a.ApplicantId, a.ApplicantName, a.MobileNo, s.SchemeName, c.Categoryname, a.RegistrationAmt, a.CreatedDate" + Application
                + " WHERE DATE(a.CreatedDate) BETWEEN @p0 AND @p1 AND (@p2 = 0 OR a.SchemeId = @p2) ORDER BY a.ApplicantId", Fromdate, Todate, SchemeId);
        }

        // The stored files of one application, by the names that ApplicantRegister and PriviewDetail save them under.
        public DataSet GetDataForBookingDoc(int ApplicantId, int SchemeId)
        {
            // For ApplicantId 12 and PhotoPath "photo.png", Photo becomes
            // "FileUpload/12_Phphoto.png". CONCAT returns NULL when the stored name is NULL, so a
            // missing file gives NULL rather than a bare prefix. An ApplicantId outside the given
            // scheme returns no row.
            return Fill("SELECT CONCAT('FileUpload/', ApplicantId, '_Ph', PhotoPath) AS Photo, CONCAT('FileUpload/', ApplicantId, '_P', PanCardPath) AS PanCard,"
                + " CONCAT('FileUpload/', ApplicantId, '_R', ReservationCertificate) AS ReservationCertificate,"
                + " CONCAT('FileUpload/', ApplicantId, '_F', FreedomFighterCertificate) AS FreedomFighterCertificate,"
                + " CONCAT('FileUpload/', ApplicantId, '_H', Horizontalcertificate) AS HorizontalCertificate,"
                + " CONCAT('RegFileSign/', ApplicantId, '_Re', RegistrationDoc) AS SignedForm"
                + " FROM ApplicantMaster WHERE ApplicantId = @p0 AND (@p1 = 0 OR SchemeId = @p1)", ApplicantId, SchemeId);
        }
    }
}
