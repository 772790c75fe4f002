/*
 * Checks whether a budget transfer between two colon-separated keys is allowed, and answers with
 * JSON. Both selectValue1 and selectValue2 must be non-empty, or nothing is written. Each failed
 * check writes success false with its message and ends the response, so only the first failure is
 * reported. When all checks pass, it writes success true with msg null.
 */
using DB.TrlBudgetTransfer.DAT;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer
{
    public class ajax_checkTransferByPlanCode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string InValue1 = "";
            string InValue2 = "";
            string jsonErr = "";
            if (Request["selectValue1"] != null)
            {
                InValue1 = Request["selectValue1"];
            }
            if (Request["selectValue2"] != null)
            {
                InValue2 = Request["selectValue2"];
            }

            // A missing or empty value on either side skips every check and returns an empty
            // response.
            if (InValue1.Length > 0 && InValue2.Length > 0)
            {
                ResultClass resultClass = new ResultClass();
                DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01 dataDAT = new DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01();

                // Keys are split on ':' into parts. Part 2 must match between the two keys, and
                // part 1 of each key goes to Check_TransferByPlanCode; for example, '5:P1:A' and
                // '5:P2:A' pass the first two checks and reach the data-layer check.
                string[] _val1 = InValue1.Split(':');
                string[] _val2 = InValue2.Split(':');

                // Response.End stops the request here, so later checks run only when both keys
                // have the same number of parts, three or more.
                if (_val1.Length != _val2.Length || _val1.Length < 3)
                {
                    resultClass.success = false;
                    resultClass.msg = "比對錯誤，請確認該筆會議所屬計畫資料是否完善";
                    jsonErr = JsonConvert.SerializeObject(resultClass);
                    Response.Write(jsonErr);
                    Response.End();
                }

                //判斷案件種類是否相同
                if (_val1[2] != _val2[2])
                {
                    // '5:P1:A' against '5:P1:B' stops here because part 2 differs.
                    resultClass.success = false;
                    resultClass.msg = "案件種類不同不可以流用";
                    jsonErr = JsonConvert.SerializeObject(resultClass);
                    Response.Write(jsonErr);
                    Response.End();
                }

                // Only the first key's part 0 is passed, converted with DBConvert.ToInt, so the
                // second key's part 0 is never compared.
                if (!dataDAT.Check_TransferByPlanCode(ShareFunc.DBConvert.ToInt(_val1[0]), _val1[1], _val2[1]))
                {
                    resultClass.success = false;
                    resultClass.msg = "不同工作計畫不可互相流用";
                    jsonErr = JsonConvert.SerializeObject(resultClass);
                    Response.Write(jsonErr);
                    Response.End();
                }
                // Reached only when no check above ended the response; msg stays null in this
                // JSON.
                resultClass.success = true;
                jsonErr = JsonConvert.SerializeObject(resultClass);
                Response.Write(jsonErr);
                Response.End();
            }
           
        }
        /// <summary>
        /// Both the failure replies and the success reply are serialized from this shape.
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
        }
    }
}
