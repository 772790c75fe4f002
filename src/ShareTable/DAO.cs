/*
 * Data access for the menu permission lookup and one class per budget model table. Each class
 * binds BaseDAO to a table name and its key columns. The key columns are listed in the order
 * SelectByKey expects its values, and Save uses them for DELETE and UPDATE.
 */
using System.Collections.Generic;
using System.Linq;
using DBModel;

namespace ShareTable.DAO
{
    /// <summary>Menu permissions of the users.</summary>
    public class sysMenuBaseDAO : System.IDisposable
    {
        /// <summary>The user's mode for the menu, "" when the user may not open it.</summary>
        public string checkMenu(string menuId, short userSysNo)
        {
            var dt = DataAccess.Query("SELECT smuMode FROM sysMenuUser WHERE smuMenuID = @p0 AND smuUserSysNo = @p1", menuId ?? "", userSysNo);
            // Only the first row counts. A DBNull mode converts to "" through ToString, the same
            // result as no row at all.
            return dt.Rows.Count > 0 ? (dt.Rows[0][0] ?? "").ToString() : "";
        }

        public void Dispose()
        {
        }
    }

    public class codTrlPlanCodeDAO : BaseDAO<codTrlPlanCode>
    {
        /// <summary>
        /// The key order (year, then plan code) is the order in which getData passes its values.
        /// </summary>
        public codTrlPlanCodeDAO() : base("codTrlPlanCode", "codCodeVer", "plnTrlPlanCode") { }

        public IEnumerable<codTrlPlanCode> getList()
        {
            return Select("ORDER BY codCodeVer, plnTrlPlanCode");
        }

        public codTrlPlanCode getData(short year, string trlPlanCode)
        {
            return SelectByKey(year, trlPlanCode);
        }
    }

    public class actPlanApprovalDAO : BaseDAO<actPlanApproval>
    {
        public actPlanApprovalDAO() : base("actPlanApproval", "acmYear", "plnTrlAppCode") { }

        public IEnumerable<actPlanApproval> getList()
        {
            return Select("ORDER BY acmYear, plnTrlAppCode");
        }
    }

    public class codDepBizDAO : BaseDAO<codDepBiz>
    {
        /// <summary>
        /// Returns one row through SelectByKey's FirstOrDefault, or null when there is none.
        /// </summary>
        public codDepBizDAO() : base("codDepBiz", "dpzYear", "dpzDepCode") { }

        public codDepBiz getData2(short year, string depCode)
        {
            return SelectByKey(year, depCode);
        }
    }

    public class bgtTrlBudgetSetDAO : BaseDAO<bgtTrlBudgetSet>
    {
        public bgtTrlBudgetSetDAO() : base("bgtTrlBudgetSet", "bgsYear", "bgsNo") { }

        public bgtTrlBudgetSet getData(short year, short no)
        {
            return SelectByKey(year, no);
        }
    }

    public class bgtBudgetSetDAO : BaseDAO<bgtBudgetSet>
    {
        public bgtBudgetSetDAO() : base("bgtBudgetSet", "bgsYear", "bgsNo") { }

        public bgtBudgetSet getData(short year, short no)
        {
            return SelectByKey(year, no);
        }
    }

    public class bgtTrlBudgetDAO : BaseDAO<bgtTrlBudget>
    {
        public bgtTrlBudgetDAO() : base("bgtTrlBudget", "bgtYear", "bgtNo") { }

        /// <summary>
        /// Takes the number first but passes the year first, matching the key order bgtYear, bgtNo.
        /// </summary>
        public bgtTrlBudget getData(int no, short year)
        {
            return SelectByKey(year, no);
        }
    }

    public class bgtBudgetDAO : BaseDAO<bgtBudget>
    {
        public bgtBudgetDAO() : base("bgtBudget", "bgtYear", "bgtNo") { }

        public bgtBudget getData(int year, int no)
        {
            return SelectByKey(year, no);
        }
    }
}
