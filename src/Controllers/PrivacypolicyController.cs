/*
 * Serves the privacy policy page by returning its view without any model.
 */
using System.Web.Mvc;

namespace ValraVik.Controllers
{
    public class PrivacypolicyController : Controller
    {
        #region Website menu

        public ActionResult Privacypolicy()
        {
            return View();
        }

        #endregion
    }
}
