using System;
using System.Collections.Generic;
using System.Data;
using ShareTable.DAO;

namespace DB.TrlBudgetTransfer.DAT
{
    /// <summary>Queries of the travel-budget transfer pages.</summary>
    public class TrlBudgetTransfer01
    {
        /// <summary>
        /// A transfer is a set whose travel rows hold one outflow (negative) and one inflow
        /// (positive) amount; o and i are those rows, with their plans and meetings.
        /// </summary>
        const string TransferFrom = @"
FROM bgtTrlBudgetSet s
JOIN bgtTrlBudget o ON o.bgtYear = s.bgsYear AND o.bgsNo = s.bgsNo AND o.bgtMoney < 0
JOIN bgtTrlBudget i ON i.bgtYear = s.bgsYear AND i.bgsNo = s.bgsNo AND i.bgtMoney > 0
LEFT JOIN codTrlPlanCode op ON op.codCodeVer = o.bgtOutlayYear AND op.plnTrlPlanCode = o.bgtTrlPlanCode
LEFT JOIN codTrlPlanCode ip ON ip.codCodeVer = i.bgtOutlayYear AND ip.plnTrlPlanCode = i.bgtTrlPlanCode
LEFT JOIN actPlanApproval oa ON oa.acmYear = o.bgtYear AND oa.plnTrlAppCode = o.bgtTrlAppCode
LEFT JOIN actPlanApproval ia ON ia.acmYear = i.bgtYear AND ia.plnTrlAppCode = i.bgtTrlAppCode
";

        const string TransferColumns = @"SELECT s.bgsYear AS AbgsYear, s.bgsNo AS AbgsNo, s.bgsDate AS AbgsDate, s.bgsMemo AS AbgsMemo,
 op.plnTrlPlanName AS Out_plnTrlPlanName, oa.plnTrlAppName AS Out_plnTrlAppName, o.bgtMoney AS Out_bgtMoney,
 ip.plnTrlPlanName AS In_plnTrlPlanName, ia.plnTrlAppName AS In_plnTrlAppName, i.bgtMoney AS In_bgtMoney";

        /// <summary>The transfers of the year, filtered by plan and meeting when set (either side matching).</summary>
        public DataTable getData_bgtBudgetSet(short year, Dictionary<string, string> search)
        {
            string plan = MyLibrary.DictionaryExt.GetValue(search, "bgtTrlPlanCode");
            string app = MyLibrary.DictionaryExt.GetValue(search, "bgtTrlAppCode");
            return DataAccess.Query(TransferColumns + TransferFrom + @"WHERE s.bgsYear = @p0
 AND (@p1 = '' OR o.bgtTrlPlanCode = @p1 OR i.bgtTrlPlanCode = @p1)
 AND (@p2 = 0 OR o.bgtTrlAppCode = @p2 OR i.bgtTrlAppCode = @p2)
ORDER BY s.bgsNo", year, plan, ShareFunc.DBConvert.ToInt(app, 0));
        }

        /// <summary>One transfer, with its plan and meeting codes as text.</summary>
        public DataTable getData_bgtBudgetSet_M(int year, int no)
        {
            return DataAccess.Query(TransferColumns + @",
 o.bgtOutlayYear AS Out_bgtOutlayYear, i.bgtOutlayYear AS In_bgtOutlayYear,
 o.bgtTrlPlanCode AS Out_plnTrlPlanCode, CAST(o.bgtTrlAppCode AS varchar) AS Out_plnTrlAppCode,
 i.bgtTrlPlanCode AS In_plnTrlPlanCode, CAST(i.bgtTrlAppCode AS varchar) AS In_plnTrlAppCode" + TransferFrom
                + "WHERE s.bgsYear = @p0 AND s.bgsNo = @p1", year, no);
        }

        public DataTable getData_bgtTrlBudgetBySet(int year, int no)
        {
            return DataAccess.Query("SELECT * FROM bgtTrlBudget WHERE bgtYear = @p0 AND bgsNo = @p1 ORDER BY bgtNo", year, no);
        }

        public DataTable getData_bgtBudgetBySet(int year, int no)
        {
            return DataAccess.Query("SELECT * FROM bgtBudget WHERE bgtYear = @p0 AND bgsNo = @p1 ORDER BY bgtNo", year, no);
        }

        /// <summary>
        /// The first of count free numbers of the year in table (the block starts after the
        /// highest in use); 0 when it fails.
        /// </summary>
        public int getSystemNo(string table, string yearColumn, string noColumn, int count, int year, string connString)
        {
            try
            {
                return Convert.ToInt32(DataAccess.Scalar(connString,
                    "SELECT COALESCE(MAX(" + noColumn + "), 0) + 1 FROM " + table + " WHERE " + yearColumn + " = @p0", year));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>The plan's meetings of the year, as IText (name) and Ivalue (code).</summary>
        public DataTable get_TrlAppCode_ByPlanCode(int year, string planCode)
        {
            return DataAccess.Query(@"SELECT plnTrlAppName AS IText, CAST(plnTrlAppCode AS varchar) AS Ivalue FROM actPlanApproval
WHERE acmYear = @p0 AND plnTrlPlanCode = @p1 ORDER BY plnTrlAppCode", year, planCode);
        }

        /// <summary>True when both are the same work plan among the year's travel plans.</summary>
        public bool Check_TransferByPlanCode(int year, string planCode1, string planCode2)
        {
            return Convert.ToBoolean(DataAccess.Scalar(null,
                "SELECT EXISTS (SELECT 1 FROM codTrlPlanCode WHERE codCodeVer = @p0 AND plnPlanCode = @p1 AND plnPlanCode = @p2)",
                year, planCode1, planCode2));
        }

        /// <summary>"" while the plan's (and, when appNo > 0, the meeting's) balance is not below zero, else why.</summary>
        public string Get_fn_GetTrlPlanAppOverCheckBudget(int planYear, string planCode, int appYear, int appNo)
        {
            return (DataAccess.Scalar(null, "SELECT fn_GetTrlPlanAppOverCheckBudget(@p0, @p1, @p2, @p3)", planYear, planCode ?? "", appYear, appNo) ?? "").ToString();
        }
    }
}
