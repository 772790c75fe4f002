<%-- Stand-in for the wider system's sign-in, which is not part of this project: it puts the
     signed-in user's session values in place from the query string (UserSysNo, UserName, UnitNo)
     and redirects to ReturnUrl, a path on this site. It checks no password. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["default_UserSysNo"] = Request.QueryString["UserSysNo"];
        Session["default_UserName"] = Request.QueryString["UserName"];
        Session["default_UnitNo"] = Request.QueryString["UnitNo"];
        string returnUrl = Request.QueryString["ReturnUrl"];
        if (!string.IsNullOrEmpty(returnUrl) && returnUrl.StartsWith("/")) Response.Redirect(returnUrl);
        else Response.Write("Signed in as user " + Server.HtmlEncode(Request.QueryString["UserSysNo"]) + ".");
    }
</script>
