using System;
using System.Collections.Generic;
using System.Web.UI;
using MyLibrary;

namespace Core.BaseForm
{
    /// <summary>
    /// Base of the application's pages: the signed-in user from the session, the default year,
    /// the page mode and the query values.
    /// </summary>
    public class basePage : Page
    {
        public enum PageFormStatus { New, Modify, View, Del }

        public string Mod { get; set; }

        public Core.Model.PageBar PageBar { get; set; }

        public short DefYear
        {
            get { return ShareFunc.DBConvert.ToShort(ConfigExt.GetAppConfig("DefYear"), 0); }
        }

        /// <summary>From the query value FormStatus; a page opened without one only shows.</summary>
        public PageFormStatus FormStatus
        {
            get
            {
                PageFormStatus status;
                return Enum.TryParse(Request.QueryString["FormStatus"], true, out status) ? status : PageFormStatus.View;
            }
        }

        public Dictionary<string, string> QueryString
        {
            get
            {
                var values = new Dictionary<string, string>();
                foreach (string key in Request.QueryString.AllKeys)
                    if (key != null) values[key] = Request.QueryString[key];
                return values;
            }
        }

        /// <summary>The search criteria, kept in the session per page.</summary>
        public Dictionary<string, string> SearchValue
        {
            get
            {
                string key = "SearchValue_" + Request.Path;
                var values = Session[key] as Dictionary<string, string>;
                if (values == null) Session[key] = values = new Dictionary<string, string>();
                return values;
            }
        }

        public string UserName
        {
            get { return (Session["default_UserName"] ?? "").ToString(); }
        }

        public string UnitNo
        {
            get { return (Session["default_UnitNo"] ?? "").ToString(); }
        }
    }
}

namespace Core.Model
{
    public class PageBar
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int ItemsCount { get; set; }
        public int SelectedIndex { get; set; }
    }
}
