<%@ Application Inherits="ValraVik.MvcApplication" Language="C#" %>
