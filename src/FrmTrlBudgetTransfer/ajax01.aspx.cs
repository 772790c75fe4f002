/*
 * Returns the approval-code items for a year and plan code as JSON. When acmYear parses to a value
 * above 0, it queries TrlBudgetTransfer01 and writes a serialized ResultClass; otherwise the
 * response has no body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ShareFunc;

namespace UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer
{
    public class ajax01 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int AcmYear = 0;
            string PlanCode = "";
            if (Request["acmYear"] != null)
            {
                AcmYear = ToolsFun.StrFun.atoi(Request["acmYear"]);
            }
            if (Request["plnTrlPlanCode"] != null)
            {
                PlanCode = Request["plnTrlPlanCode"];
            }
            // A missing or non-positive year writes nothing, so the caller gets an empty response
            // rather than JSON.
            if (AcmYear > 0)
            {
                ResultClass resultClass = new ResultClass();
                DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01 dataDAT = new DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01();
                System.Data.DataTable dt = dataDAT.get_TrlAppCode_ByPlanCode(AcmYear, PlanCode);

                // An empty result gives success false and the message, and the list stays null, so
                // the JSON holds "_ddlbgtTrlAppCodeItem":null.
                if (dt.Rows.Count > 0)
                {
                    resultClass.success = true;
                    resultClass._ddlbgtTrlAppCodeItem = dt.ToIList<ddlbgtTrlAppCodeItem>().ToList();
                }
                else
                {
                    resultClass.success = false;
                    resultClass.msg = "查無資料";
                }

                // The plan code defaults to an empty string and is still passed to the query when
                // it is absent from the request.
                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(resultClass);
                Response.Write(jsonString);

            }
        }
        /// <summary>
        /// JSON property names follow these member names exactly, including the leading underscore
        /// and lower case.
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
            public List<ddlbgtTrlAppCodeItem> _ddlbgtTrlAppCodeItem { get; set; }
            
        }
        public class ddlbgtTrlAppCodeItem
        {
            public string IText { get; set; }
            public string Ivalue { get; set; }
        }
    }
}
