/*
 * Plain property classes that mirror the budget tables one row at a time. Their property names
 * must be the column names, because BaseDAO builds its SQL from the properties of T and
 * DBFunc.ToIList fills them by matching column names. Inheritance is used to share columns:
 * bgtBudgetSet extends the set row, and both budget row classes extend BudgetRow.
 */
using System;

namespace DBModel
{
    /// <summary>Travel plan of a year.</summary>
    public class codTrlPlanCode
    {
        /// <summary>
        /// Together with plnTrlPlanCode, this is the key that codTrlPlanCodeDAO looks rows up by.
        /// The transfer queries join it to a budget row's bgtOutlayYear.
        /// </summary>
        public short codCodeVer { get; set; }
        public string plnTrlPlanCode { get; set; }
        public string plnTrlPlanName { get; set; }
        public string plnPlanCode { get; set; }
        public string plnTrlKind { get; set; }
        public string bgtDepCode { get; set; }
    }

    /// <summary>Meeting of a travel plan.</summary>
    public class actPlanApproval
    {
        public short acmYear { get; set; }
        public int plnTrlAppCode { get; set; }
        public string plnTrlAppName { get; set; }
        public string plnTrlPlanCode { get; set; }
    }

    public class codDepBiz
    {
        /// <summary>
        /// Together with dpzDepCode, this is the key that codDepBizDAO passes to SelectByKey.
        /// </summary>
        public short dpzYear { get; set; }
        public string dpzDepCode { get; set; }
        public string dpzBizCode { get; set; }
    }

    public class bgtTrlBudgetSet
    {
        public short bgsYear { get; set; }
        public short bgsNo { get; set; }
        public DateTime? bgsDate { get; set; }
        public string bgsMemo { get; set; }
    }

    /// <summary>
    /// Inherits bgsYear, bgsNo, bgsDate and bgsMemo. Type.GetProperties includes inherited public
    /// properties, so BaseDAO reads and writes those columns for this table too.
    /// </summary>
    public class bgtBudgetSet : bgtTrlBudgetSet
    {
        public string bgsBgtSourceCode { get; set; }
        public string bgsKind { get; set; }
    }

    /// <summary>Columns that bgtTrlBudget and bgtBudget share.</summary>
    public abstract class BudgetRow
    {
        public short bgtYear { get; set; }
        public int bgtNo { get; set; }
        public short bgsNo { get; set; }
        /// <summary>
        /// The sign decides the side of a transfer. The queries take a row below zero as the
        /// outflow and a row above zero as the inflow; for example, -500 from one plan and 500 to
        /// another.
        /// </summary>
        public decimal bgtMoney { get; set; }
        public short bgtOutlayYear { get; set; }
        public string bgtKind { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDTime { get; set; }
        public string ModifyUser { get; set; }
        public DateTime? ModifyDTime { get; set; }
        public string PassFlag { get; set; }
        public DateTime? PassDTime { get; set; }
        public string PassUser { get; set; }
    }

    public class bgtTrlBudget : BudgetRow
    {
        public string bgtTrlPlanCode { get; set; }
        /// <summary>
        /// Nullable, so a row without a meeting keeps null: ToIList skips DBNull and leaves the
        /// property at its default.
        /// </summary>
        public int? bgtTrlAppCode { get; set; }
    }

    public class bgtBudget : BudgetRow
    {
        public string bgtPlanCode { get; set; }
        public string bgtOutlayCode { get; set; }
        public string bgtDepCode { get; set; }
        public string bgtBizCode { get; set; }
        public string bgtAccKind { get; set; }
        public string bgtBgtSourceCode { get; set; }
        public string bgtMarkUnitNo { get; set; }
        public DateTime? bgtDate { get; set; }
    }
}
