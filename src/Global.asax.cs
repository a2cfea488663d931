/*
 * Starts the web application by registering areas and the routes from RouteConfig, and sets
 * anti-forgery options once for all requests. The session start and end handlers do nothing.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;


namespace ValraVik
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(System.Web.Routing.RouteTable.Routes);
            // Tells the anti-forgery system not to apply its identity heuristics when issuing and
            // checking tokens, such as those the registration post requires.
            AntiForgeryConfig.SuppressIdentityHeuristicChecks = true;
            
        }
        protected void Session_Start(object sender, EventArgs e)
        {
           
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }
        
    }
}
