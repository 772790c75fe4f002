/*
 * Converts database and form values with fallbacks, maps a DataTable to objects, and moves search
 * criteria between a page's search panel and a dictionary. The DataFunc methods rely on
 * MyLibrary.ControlExt: SetSearchValue reads the panel into the dictionary and SetSearchCtrls
 * writes it back, and both strip the same ID prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ShareFunc
{
    public static class DBConvert
    {
        public static short ToShort(object value, short defaultValue)
        {
            // Empty input gives the default. Input that Convert.ToInt16 rejects, such as "abc" or
            // "40000" (beyond the short range), throws inside the try and also gives the default.
            try { return IsEmpty(value) ? defaultValue : Convert.ToInt16(value); }
            catch (Exception) { return defaultValue; }
        }

        public static int ToInt(object value)
        {
            return ToInt(value, 0);
        }

        public static int ToInt(object value, int defaultValue)
        {
            try { return IsEmpty(value) ? defaultValue : Convert.ToInt32(value); }
            catch (Exception) { return defaultValue; }
        }

        /// <summary>The date, or null when the value is not one.</summary>
        public static DateTime? ToDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            DateTime date;
            // Strings are parsed with the current culture; blank or whitespace-only input gives
            // null without any parsing.
            return !IsEmpty(value) && DateTime.TryParse(value.ToString(), out date) ? date : (DateTime?)null;
        }

        /// <summary>The message on one line, fit for an alert.</summary>
        public static string ToErrorMsg(string msg)
        {
            // A CRLF pair becomes two spaces.
            return (msg ?? "").Replace("\r", " ").Replace("\n", " ");
        }

        static bool IsEmpty(object value)
        {
            // Whitespace-only text counts as empty, so "  " gives the default just as null and
            // DBNull do.
            return value == null || value == DBNull.Value || value.ToString().Trim().Length == 0;
        }
    }

    public static class DBFunc
    {
        /// <summary>
        /// One new T a row, each property filled from the column of the same name, matched without
        /// regard to case; DBNull leaves the default.
        /// </summary>
        public static IList<T> ToIList<T>(this DataTable dt) where T : new()
        {
            var list = new List<T>();
            // Properties are chosen once per table, and only writable ones with a column of the
            // same name take part.
            var props = typeof(T).GetProperties().Where(p => p.CanWrite && dt.Columns.Contains(p.Name)).ToList();
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (var p in props)
                {
                    object value = row[p.Name];
                    if (value == DBNull.Value) continue;
                    // Convert.ChangeType cannot target Nullable<T>, so a short? property is
                    // converted to Int16. A value that does not fit, such as 70000 into a short,
                    // throws out of this method.
                    Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    p.SetValue(item, Convert.ChangeType(value, type), null);
                }
                list.Add(item);
            }
            return list;
        }
    }

    /// <summary>Search criteria to and from a search panel's controls.</summary>
    public static class DataFunc
    {
        public static void SetSearchValue(Dictionary<string, string> searchValue, Control panel, string year)
        {
            MyLibrary.ControlExt.GetControlsValue(panel, searchValue, 3);
            // Set after the controls are read, so it overrides any control whose ID ends in Year.
            searchValue["Year"] = year;
        }

        public static void SetSearchCtrls(ControlCollection ctrls, Dictionary<string, string> searchValue, int prefixLength)
        {
            foreach (Control c in ctrls)
            {
                string value;
                // Example with prefix 3: the key bgtTrlPlanCode sets the control
                // ddlbgtTrlPlanCode, which is looked up again through its parent.
                if (c.ID != null && c.ID.Length > prefixLength && searchValue.TryGetValue(c.ID.Substring(prefixLength), out value))
                    MyLibrary.ControlExt.SetControlValue(c.Parent, c.ID, value);
                SetSearchCtrls(c.Controls, searchValue, prefixLength);
            }
        }

        /// <summary>Lists back to the item at selectedIndex and boxes to text, but for the IDs named in except.</summary>
        public static void ClearCtrlsData(ControlCollection ctrls, int selectedIndex, string text, string except)
        {
            // The list is split without trimming, so IDs must be given without spaces. A null or
            // empty except yields one empty entry, which matches no control that has an ID.
            var kept = (except ?? "").Split(',');
            foreach (Control c in ctrls)
            {
                if (c.ID == null || !kept.Contains(c.ID))
                {
                    // A list with no more than selectedIndex items keeps its selection. Controls
                    // that are kept are still descended into below.
                    if (c is ListControl && ((ListControl)c).Items.Count > selectedIndex) ((ListControl)c).SelectedIndex = selectedIndex;
                    else if (c is TextBox) ((TextBox)c).Text = text;
                }
                ClearCtrlsData(c.Controls, selectedIndex, text, except);
            }
        }
    }
}
