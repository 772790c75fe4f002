/*
 * Tests the transfer list page against a running site by comparing the transfer numbers the page
 * shows with those read from the database. They check paging, the plan search, the search shown
 * again on a later visit, clearing, the select links and the menu permission. Site supplies the
 * client, the post-back and database access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace TrlBudgetTransfer.Tests
{
    public class DefaultPageTests
    {
        static readonly string Url = "/src/FrmTrlBudgetTransfer/Default.aspx?MenuID=" + Site.MenuId;

        /// <summary>The numbers of the transfers that the page lists (each row's tooltip is year_number).</summary>
        static List<int> Listed(string page)
        {
            // Matches only rows of the default year and returns the numbers in page order.
            return Regex.Matches(page, "title=\"" + Site.DefYear + "_(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        }

        static List<int> Transfers(string plan)
        {
            var numbers = new List<int>();
            // Counts a set when it has an outflow row and, when plan is given, when any of its
            // rows uses that plan, mirroring the page's either-side filter.
            foreach (var no in ((string)Site.Scalar(@"SELECT string_agg(CAST(s.bgsNo AS varchar), ',' ORDER BY s.bgsNo) FROM bgtTrlBudgetSet s
WHERE s.bgsYear = @p0 AND EXISTS (SELECT 1 FROM bgtTrlBudget b WHERE b.bgtYear = s.bgsYear AND b.bgsNo = s.bgsNo AND b.bgtMoney < 0)
AND (@p1 = '' OR EXISTS (SELECT 1 FROM bgtTrlBudget b WHERE b.bgtYear = s.bgsYear AND b.bgsNo = s.bgsNo AND b.bgtTrlPlanCode = @p1))", (short)Site.DefYear, plan)).Split(','))
                numbers.Add(int.Parse(no));
            return numbers;
        }

        static string Selected(string page, string list)
        {
            var select = Regex.Match(page, "<select name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value;
            // Returns "" when no option is marked selected.
            return Regex.Match(select, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public async Task ListsSearchesPagesAndClears()
        {
            using var client = await Site.Client(1);
            var all = Transfers("");
            Assert.True(all.Count > 5);
            string first = await client.GetStringAsync(Url);
            // The first page shows the first five transfers in number order, and pageIndex=1 shows
            // the next five.
            Assert.Equal(all.Take(5), Listed(first));
            Assert.Equal(all.Skip(5).Take(5), Listed(await client.GetStringAsync(Url + "&pageIndex=1")));

            string found = await Site.PostBack(client, Url, first, new Dictionary<string, string>
            {
                ["ddlbgtTrlPlanCode"] = "T02", ["ddlbgtTrlAppCode"] = "", ["btnSearch"] = "查詢"
            });
            var withT02 = Transfers("T02");
            // Ensures the plan filter actually narrows the list, so the equality check below
            // really tests the search.
            Assert.NotEqual(all.Count, withT02.Count);
            Assert.Equal(withT02.Take(5), Listed(found));

            // A later visit with WIN=0 must show the same selected plan and the same filtered
            // list.
            string back = await client.GetStringAsync(Url + "&WIN=0");
            Assert.Equal("T02", Selected(back, "ddlbgtTrlPlanCode"));
            Assert.Equal(withT02.Take(5), Listed(back));

            string cleared = await Site.PostBack(client, Url, back, new Dictionary<string, string>
            {
                ["ddlbgtTrlPlanCode"] = "T02", ["ddlbgtTrlAppCode"] = "3", ["btnSearchClear"] = "清除"
            });
            // After clearing, both lists show no selection and the list is the unfiltered first
            // page.
            Assert.Equal("", Selected(cleared, "ddlbgtTrlPlanCode"));
            Assert.Equal("", Selected(cleared, "ddlbgtTrlAppCode"));
            Assert.Equal(all.Take(5), Listed(cleared));
        }

        [Fact]
        public async Task SelectLinksReplaceTheRowAndPageIndexOfTheUrl()
        {
            using var client = await Site.Client(1);
            string url = Url + "&pageIndex=12&selectedIndex=12";
            string found = await Site.PostBack(client, url, await client.GetStringAsync(url), new Dictionary<string, string>
            {
                ["ddlbgtTrlPlanCode"] = "", ["ddlbgtTrlAppCode"] = "", ["btnSearch"] = "查詢"
            });
            // A search resets paging: the select links must carry pageIndex=0 and selectedIndex=1
            // instead of the URL's 12 and 12. The ampersands appear HTML-encoded.
            Assert.Contains("href=\"" + Url + "&amp;pageIndex=0&amp;selectedIndex=1\"", found);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(null)]
        public async Task WithoutTheMenuNoList(int? user)
        {
            // Runs for user 2 and for no signed-in user. Both must get the permission message in
            // UTF-8 with no transfer rows listed.
            using var client = await Site.Client(user);
            var response = await client.GetAsync(Url);
            Assert.Equal("utf-8", response.Content.Headers.ContentType.CharSet);
            string page = await response.Content.ReadAsStringAsync();
            Assert.Contains("您沒有權限進入此單元。", page);
            Assert.Empty(Listed(page));
        }
    }
}
