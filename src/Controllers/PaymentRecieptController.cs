/*
 * Renders the payment receipt view with no model or extra data.
 */
using System.Web;
using System.Web.Mvc;

namespace ValraVik.Controllers
{
    public class PaymentRecieptController : Controller
    {
        public ActionResult PaymentReciept()
        {
            return View();
        }
    }
}
