/*
 * Small helpers for Web Forms pages. They cover dictionary lookups that return "" instead of
 * failing, reads of appSettings and connection strings, alert scripts registered on the running
 * page, and setting or collecting control values by ID. GetControlsValue and SetControlValue are
 * the two halves that ShareFunc.DataFunc uses to move search criteria between a panel and a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class DictionaryExt
    {
        public static string GetValue(Dictionary<string, string> d, string key)
        {
            return GetValue(d, key, false);
        }

        /// <summary>The value of key, or "" when absent; ignoreCase matches the key without regard to case.</summary>
        public static string GetValue(Dictionary<string, string> d, string key, bool ignoreCase)
        {
            if (d == null) return "";
            string value;
            // The exact-key lookup runs first, and a stored null comes back as "".
            if (d.TryGetValue(key, out value)) return value ?? "";
            if (ignoreCase)
                return d.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault() ?? "";
            return "";
        }
    }

    public static class ConfigExt
    {
        public static string GetAppConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        public static string GetConnectionString(string name)
        {
            return ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }
    }

    /// <summary>Startup scripts registered on the page that is running.</summary>
    public static class JavaScriptExt
    {
        public static void Alert(string msg)
        {
            // A fresh GUID gives each call its own key, so two alerts in one request both register
            // rather than the second being dropped as a duplicate key. JavaScriptStringEncode
            // escapes quotes so the message cannot end the string literal early.
            RegisterStartupJS("alert" + Guid.NewGuid().ToString("N"), "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');");
        }

        public static void RegisterStartupJS(string key, string js)
        {
            // This cast holds only while the current handler is a Page. The final true makes
            // ASP.NET wrap the script in script tags.
            Page page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterStartupScript(page.GetType(), key, js, true);
        }
    }

    public static class ControlExt
    {
        public static void SetControlValue(this Control parent, string id, string value)
        {
            Control c = parent.FindControl(id);
            // Tested before ITextControl because list controls also implement ITextControl.
            // ClearSelection runs first so at most one item ends up selected, and a value not in
            // the list leaves none selected. An ID that is not found gives null, which matches no
            // branch, so nothing happens.
            if (c is DropDownList)
            {
                var ddl = (DropDownList)c;
                ddl.ClearSelection();
                ListItem item = ddl.Items.FindByValue(value ?? "");
                if (item != null) item.Selected = true;
            }
            else if (c is ITextControl) ((ITextControl)c).Text = value;
            else if (c is HyperLink) ((HyperLink)c).Text = value;
            else if (c is HiddenField) ((HiddenField)c).Value = value;
        }

        public static void SetControlToolTip(this WebControl c, string text)
        {
            c.ToolTip = text;
        }

        public static void SetControlReadOnly(this Control parent, string id, bool readOnly)
        {
            TextBox c = parent.FindControl(id) as TextBox;
            if (c != null) c.ReadOnly = readOnly;
        }

        public static void SetControlsEnable(this Control parent, string id, bool enable)
        {
            WebControl c = parent.FindControl(id) as WebControl;
            if (c != null) c.Enabled = enable;
        }

        public static void SetControlVisible(this Control parent, string id, bool visible)
        {
            Control c = parent.FindControl(id);
            if (c != null) c.Visible = visible;
        }

        /// <summary>
        /// Every input control inside, keyed by its ID less its three-letter prefix
        /// (ddlOutbgtTrlPlanCode gives OutbgtTrlPlanCode).
        /// </summary>
        public static void GetControlsValue(this Control parent, Dictionary<string, string> values)
        {
            GetControlsValue(parent, values, 3);
        }

        internal static void GetControlsValue(Control parent, Dictionary<string, string> values, int prefixLength)
        {
            foreach (Control c in parent.Controls)
            {
                string value = InputValue(c);
                // IDs of three characters or fewer are skipped. The tree is walked depth first in
                // control order, so a later control with the same suffix overwrites an earlier
                // one.
                if (value != null && c.ID != null && c.ID.Length > prefixLength)
                    values[c.ID.Substring(prefixLength)] = value;
                // Recurses into every control, input or not, so inputs nested inside panels and
                // containers are collected too.
                GetControlsValue(c, values, prefixLength);
            }
        }

        static string InputValue(Control c)
        {
            // ListControl covers drop-down, radio-button and check-box lists. SelectedValue is ""
            // when nothing is selected, so an unselected list still adds an entry with an empty
            // value.
            if (c is ListControl) return ((ListControl)c).SelectedValue;
            if (c is TextBox) return ((TextBox)c).Text;
            if (c is HiddenField) return ((HiddenField)c).Value;
            if (c is HtmlInputControl) return ((HtmlInputControl)c).Value;
            return null;
        }
    }
}

namespace MyLibrary.Plugin
{
    public static class JsonConvertExt
    {
        public static T GetDeserializeData<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}
