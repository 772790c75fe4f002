/*
 * Drives Modify.aspx through its New, Modify, View and Del states with signed-in clients, posting
 * forms through Site.PostBack and checking both the answer text and the rows written to the four
 * budget tables. The helpers build the page URL with its JSON Keys, the posted field set, and
 * direct database reads. CreateTransfer reads the next set number before saving so later steps can
 * address the new set. The tests rely on seeded sets 2, 7 and 8 and plans T01 and T02, and they
 * change the shared database, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// The tests change the database that they all read: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrlBudgetTransfer.Tests
{
    public class ModifyPageTests
    {
        /// <summary>
        /// Keys is URL-escaped JSON of year and set number; for example, set 5 gives
        /// {"AbgsYear":115,"AbgsNo":5}, while a null number omits Keys, as New needs.
        /// </summary>
        static string Url(string status, int? no)
        {
            return "/src/FrmTrlBudgetTransfer/Modify.aspx?MenuID=" + Site.MenuId + "&FormStatus=" + status
                + (no == null ? "" : "&Keys=" + Uri.EscapeDataString("{\"AbgsYear\":" + Site.DefYear + ",\"AbgsNo\":" + no + "}"));
        }

        /// <summary>
        /// The keys are the posted names of FormView1's controls, and including btnSave makes the
        /// postback count as a click on save.
        /// </summary>
        static Dictionary<string, string> Transfer(string outPlan, string outApp, string inPlan, string inApp, string money, string date = "2026/12/01", string memo = "test")
        {
            return new Dictionary<string, string>
            {
                ["FormView1$txtbgsDate"] = date, ["FormView1$txtbgsMemo"] = memo, ["FormView1$txtIn_bgtMoney"] = money,
                ["FormView1$ddlOutbgtTrlPlanCode"] = outPlan, ["FormView1$ddlOutbgtTrlAppCode"] = outApp,
                ["FormView1$ddlInbgtTrlPlanCode"] = inPlan, ["FormView1$ddlInbgtTrlAppCode"] = inApp, ["btnSave"] = "存檔"
            };
        }

        /// <summary>
        /// The page is fetched first with the same client so that PostBack can copy its hidden "__"
        /// fields from that answer, after which the given fields override them.
        /// </summary>
        static async Task<string> Submit(HttpClient client, string url, Dictionary<string, string> fields)
        {
            return await Site.PostBack(client, url, await client.GetStringAsync(url), fields);
        }

        static long Count(string table, int no)
        {
            // Set tables name their year column bgsYear and budget tables bgtYear; for example,
            // "bgtBudgetSet" ends with Set and is filtered on bgsYear, while "bgtBudget" is
            // filtered on bgtYear.
            string noColumn = table.EndsWith("Set") ? "bgsYear" : "bgtYear";
            return (long)Site.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + noColumn + " = @p0 AND bgsNo = @p1", (short)Site.DefYear, (short)no);
        }

        static long RowCount()
        {
            // The total over all four tables shows that a refused action added or removed no row
            // anywhere.
            return (long)Site.Scalar("SELECT (SELECT COUNT(*) FROM bgtTrlBudgetSet) + (SELECT COUNT(*) FROM bgtBudgetSet) + (SELECT COUNT(*) FROM bgtTrlBudget) + (SELECT COUNT(*) FROM bgtBudget)");
        }

        /// <summary>One budget row of the set: "money plan app" or "money planCode depCode".</summary>
        static string Row(string table, int no, string sign, string columns)
        {
            // The sign filter picks the outflow row (-1) or the inflow row (1) of the set, and the
            // money is cast to int so that, for example, -700 compares as "-700".
            return (string)Site.Scalar("SELECT CAST(bgtNo AS varchar) || ' ' || CAST(bgtMoney AS int) || ' ' || " + columns + " FROM " + table
                + " WHERE bgtYear = @p0 AND bgsNo = @p1 AND SIGN(bgtMoney) = " + sign, (short)Site.DefYear, (short)no);
        }

        static async Task<int> CreateTransfer(HttpClient client, string money)
        {
            // The expected number is read before saving, which assumes the page gives the new set
            // MAX+1, as NewWritesTheSetsAndBothBudgetRows checks.
            int no = (int)Site.Scalar("SELECT MAX(bgsNo) + 1 FROM bgtBudgetSet WHERE bgsYear = @p0", (short)Site.DefYear);
            Assert.Contains("資料更新成功", await Submit(client, Url("New", null), Transfer("T01", "1", "T02", "3", money)));
            return no;
        }

        [Fact]
        public async Task NewWritesTheSetsAndBothBudgetRows()
        {
            using var client = await Site.Client(1);
            // Both numbers are captured before the post; the outflow row is then expected to get
            // bgtNo and the inflow row bgtNo+1.
            int next = (int)Site.Scalar("SELECT MAX(bgsNo) + 1 FROM bgtBudgetSet WHERE bgsYear = @p0", (short)Site.DefYear);
            int bgtNo = (int)Site.Scalar("SELECT MAX(bgtNo) + 1 FROM bgtBudget WHERE bgtYear = @p0", (short)Site.DefYear);
            string page = await client.GetStringAsync(Url("New", null));
            // The pattern needs the value attribute to come before the name inside the input tag.
            Assert.Matches("value=\"" + next + "\"[^>]*name=\"FormView1\\$txtbgsNo\"", page);
            Assert.Contains("value=\"" + DateTime.Now.ToString("yyyy/MM/dd") + "\"", page);

            Assert.Contains("資料更新成功", await Site.PostBack(client, Url("New", null), page, Transfer("T01", "1", "T02", "3", "700")));
            Assert.Equal(1, Count("bgtTrlBudgetSet", next));
            Assert.Equal("4", Site.Scalar("SELECT bgsKind FROM bgtBudgetSet WHERE bgsYear = @p0 AND bgsNo = @p1", (short)Site.DefYear, (short)next));
            // With bgtNo 20, for example, the expected rows are "20 -700 T01 1" and "21 700 T02
            // 3"; bgtBudget repeats the numbers with plan P1 and departments D01 and D02.
            Assert.Equal(bgtNo + " -700 T01 1", Row("bgtTrlBudget", next, "-1", "bgtTrlPlanCode || ' ' || bgtTrlAppCode"));
            Assert.Equal(bgtNo + 1 + " 700 T02 3", Row("bgtTrlBudget", next, "1", "bgtTrlPlanCode || ' ' || bgtTrlAppCode"));
            Assert.Equal(bgtNo + " -700 P1 D01", Row("bgtBudget", next, "-1", "bgtPlanCode || ' ' || bgtDepCode"));
            Assert.Equal(bgtNo + 1 + " 700 P1 D02", Row("bgtBudget", next, "1", "bgtPlanCode || ' ' || bgtDepCode"));
        }

        [Fact]
        public async Task NewRefusedWritesNothing()
        {
            using var client = await Site.Client(1);
            // Every refusal below must leave this total unchanged.
            long before = RowCount();
            Assert.Contains("流入會議尚未選擇", await Submit(client, Url("New", null), Transfer("T01", "1", "T02", "", "100")));
            Assert.Contains("流用金額不可空值或小於零", await Submit(client, Url("New", null), Transfer("T01", "1", "T02", "3", "")));
            Assert.Contains("流用金額不可空值或小於零", await Submit(client, Url("New", null), Transfer("T01", "1", "T02", "3", "0")));

            // The balance is the year's sum for plan T01, so asking for one more leaves a
            // shortfall of exactly 1.
            int balance = (int)(decimal)Site.Scalar("SELECT SUM(bgtMoney) FROM bgtTrlBudget WHERE bgtYear = @p0 AND bgtTrlPlanCode = 'T01'", (short)Site.DefYear);
            // The outflow meeting is left empty, so the refusal message names the plan T01 rather
            // than a meeting.
            string refused = await Submit(client, Url("New", null), Transfer("T01", "", "T02", "3", (balance + 1).ToString()));
            Assert.Matches("計畫【T01】[^']*預算不足 1 元。錯誤", refused);
            Assert.Equal(before, RowCount());
        }

        [Fact]
        public async Task ModifyWritesAmountPlansDateAndMemo()
        {
            using var client = await Site.Client(1);
            int no = await CreateTransfer(client, "100");
            // The direction is swapped, with T02 meeting 3 flowing out and T01 meeting 2 flowing
            // in, and the amount, date and memo all change.
            string answer = await Submit(client, Url("Modify", no), Transfer("T02", "3", "T01", "2", "250", "2026/11/30", "changed"));
            Assert.Contains("資料更新成功", answer);
            foreach (var table in new[] { "bgtTrlBudgetSet", "bgtBudgetSet" })
                Assert.Equal("2026-11-30 changed", Site.Scalar("SELECT to_char(bgsDate, 'YYYY-MM-DD') || ' ' || bgsMemo FROM " + table + " WHERE bgsYear = @p0 AND bgsNo = @p1", (short)Site.DefYear, (short)no));
            // Only the endings are compared because the bgtNo values of this set are not
            // predicted.
            Assert.EndsWith(" -250 T02 3", Row("bgtTrlBudget", no, "-1", "bgtTrlPlanCode || ' ' || bgtTrlAppCode"));
            Assert.EndsWith(" 250 T01 2", Row("bgtTrlBudget", no, "1", "bgtTrlPlanCode || ' ' || bgtTrlAppCode"));
            // D02 now flows out and D01 flows in, following the swapped plans.
            Assert.EndsWith(" -250 P1 D02", Row("bgtBudget", no, "-1", "bgtPlanCode || ' ' || bgtDepCode"));
            Assert.EndsWith(" 250 P1 D01", Row("bgtBudget", no, "1", "bgtPlanCode || ' ' || bgtDepCode"));

            // A transfer budgeted in another year lists that year's plans, and is saved with them.
            Site.Scalar("INSERT INTO codTrlPlanCode VALUES (@p0, 'T01', '舊年度計畫甲', 'P2', '1', 'D03'), (@p0, 'T91', '舊年度計畫乙', 'P2', '1', 'D01');"
                + "INSERT INTO actPlanApproval VALUES (@p0, 1, '舊年度會議甲', 'T01'), (@p0, 3, '舊年度會議乙', 'T91')", (short)(Site.DefYear - 1));
            // Moving the outlay year back makes the page resolve plan codes from the previous
            // year's rows inserted above, where T01 gives P2 and D03 and T91 gives P2 and D01.
            Site.Scalar("UPDATE bgtTrlBudget SET bgtOutlayYear = @p0 WHERE bgtYear = @p1 AND bgsNo = @p2", (short)(Site.DefYear - 1), (short)Site.DefYear, (short)no);
            Assert.Contains("資料更新成功", await Submit(client, Url("Modify", no), Transfer("T01", "1", "T91", "3", "200")));
            Assert.EndsWith(" -200 P2 D03", Row("bgtBudget", no, "-1", "bgtPlanCode || ' ' || bgtDepCode"));
            Assert.EndsWith(" 200 P2 D01", Row("bgtBudget", no, "1", "bgtPlanCode || ' ' || bgtDepCode"));
        }

        [Fact]
        public async Task ViewShowsTheTransferWithoutButtons()
        {
            using var client = await Site.Client(1);
            // Set 2 comes from the seeded data.
            string page = await client.GetStringAsync(Url("View", 2));
            Assert.Contains("出國預算流用檢視作業", page);
            Assert.Matches("value=\"乙案經費不足\"[^>]*name=\"FormView1\\$txtbgsMemo\"", page);
            Assert.Matches("value=\"10000\"[^>]*name=\"FormView1\\$txtIn_bgtMoney\"", page);
            Assert.Matches("<option selected=\"selected\" value=\"T01\"", page);
            // Without save and delete buttons, the View page offers no way to post a change.
            Assert.DoesNotContain("name=\"btnSave\"", page);
            Assert.DoesNotContain("name=\"btnDelete\"", page);
        }

        [Fact]
        public async Task DelRemovesTheTransferUnlessTheInflowWouldGoBelowZero()
        {
            using var client = await Site.Client(1);
            // Only the clicked button is posted; the set number travels in the Keys of the URL.
            var delete = new Dictionary<string, string> { ["btnDelete"] = "刪除" };
            int no = await CreateTransfer(client, "300");
            Assert.Contains("資料更新成功", await Submit(client, Url("Del", no), delete));
            foreach (var table in new[] { "bgtTrlBudgetSet", "bgtBudgetSet", "bgtTrlBudget", "bgtBudget" })
                Assert.Equal(0, Count(table, no));

            // Set 7 brought 6,000 to meeting 6, of which set 8 spent 5,000.
            long before = RowCount();
            // The shortfall is shown with a thousands separator.
            Assert.Matches("會議【6】[^']*預算不足 5,000 元。錯誤", await Submit(client, Url("Del", 7), delete));
            Assert.Equal(before, RowCount());
            // Both budget rows of set 7 must remain after the refusal.
            Assert.Equal(2, Count("bgtBudget", 7));
        }

        [Fact]
        public async Task WithoutTheMenuNoPage()
        {
            // User 2 is expected to lack the TRL0301 menu, so the page shows its no-permission
            // message instead of the form.
            using var client = await Site.Client(2);
            Assert.Contains("您沒有權限進入此單元。", await client.GetStringAsync(Url("View", 2)));
        }
    }
}
