/*
 * Exercises two JSON pages of the transfer form over HTTP: one lists the meetings of a plan for a
 * year, the other checks whether two selected meetings may transfer to each other. Each test
 * fetches the raw body through Get, parses it with JObject and compares the success and msg
 * fields, while some cases expect an empty body instead of JSON.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TrlBudgetTransfer.Tests
{
    public class JsonPagesTests
    {
        const string Ajax01 = "/src/FrmTrlBudgetTransfer/ajax01.aspx";
        const string Check = "/src/FrmTrlBudgetTransfer/ajax_checkTransferByPlanCode.aspx";

        /// <summary>
        /// A fresh client is made per call and never signed in, because null is passed; it is
        /// disposed once the body string has been read.
        /// </summary>
        static async Task<string> Get(string url)
        {
            using var client = await Site.Client(null);
            return await client.GetStringAsync(url);
        }

        [Fact]
        public async Task MeetingsOfAPlanComeFromTheDatabase()
        {
            var json = JObject.Parse(await Get(Ajax01 + "?acmYear=" + Site.DefYear + "&plnTrlPlanCode=T02"));
            Assert.True((bool)json["success"]);
            var items = (JArray)json["_ddlbgtTrlAppCodeItem"];
            // The expected count is read from actPlanApproval for the same year and plan, so the
            // list must have one item per approval row.
            Assert.Equal((long)Site.Scalar("SELECT COUNT(*) FROM actPlanApproval WHERE acmYear = @p0 AND plnTrlPlanCode = 'T02'", (short)Site.DefYear), items.Count);
            Assert.Equal("乙案第一次審查會議", (string)items[0]["IText"]);
            Assert.Equal("3", (string)items[0]["Ivalue"]);
        }

        [Fact]
        public async Task MeetingsOfAnUnknownPlanOrWithoutYear()
        {
            var json = JObject.Parse(await Get(Ajax01 + "?acmYear=" + Site.DefYear + "&plnTrlPlanCode=NONE"));
            Assert.False((bool)json["success"]);
            Assert.Equal("查無資料", (string)json["msg"]);
            // Without acmYear the page answers an empty body rather than JSON, so that answer is
            // compared as a string and not parsed.
            Assert.Equal("", await Get(Ajax01 + "?plnTrlPlanCode=T01"));
        }

        /// <summary>
        /// Only identical values succeed with no msg; the other cases change the last part, change
        /// the middle part, or drop the last part.
        /// </summary>
        [Theory]
        [InlineData("115:P1:1", "115:P1:1", true, null)]
        [InlineData("115:P1:1", "115:P1:2", false, "案件種類不同不可以流用")]
        [InlineData("115:P1:1", "115:P2:1", false, "不同工作計畫不可互相流用")]
        [InlineData("115:P1:1", "115:P1", false, "比對錯誤，請確認該筆會議所屬計畫資料是否完善")]
        public async Task TransferBetweenPlans(string value1, string value2, bool success, string msg)
        {
            var json = JObject.Parse(await Get(Check + "?selectValue1=" + value1 + "&selectValue2=" + value2));
            Assert.Equal(success, (bool)json["success"]);
            Assert.Equal(msg, (string)json["msg"]);
        }

        [Fact]
        public async Task TransferCheckWithAnEmptyValueAnswersNothing()
        {
            // An empty second value makes the check page answer with an empty body.
            Assert.Equal("", await Get(Check + "?selectValue1=115:P1:1&selectValue2="));
        }
    }
}
