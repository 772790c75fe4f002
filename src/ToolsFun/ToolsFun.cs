/*
 * Writes alert scripts directly into the response, and parses integers and doubles, returning 0
 * instead of throwing.
 */
using System.Globalization;
using System.Web;

namespace ToolsFun
{
    public static class WebMsgFun
    {
        /// <summary>Writes the alert script straight into the response.</summary>
        public static void Show(string msg)
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
        }
    }

    public static class StrFun
    {
        public static int atoi(string s)
        {
            int value;
            // Uses invariant culture and trims whitespace: " 7 " gives 7, while "7.5", "abc", null
            // or a value past the int range give 0.
            return int.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static double atof(string s)
        {
            double value;
            // Invariant culture means a dot is the decimal separator, so "2.5" gives 2.5 and "2,5"
            // gives 0.
            return double.TryParse((s ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
