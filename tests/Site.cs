using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Npgsql;

namespace TrlBudgetTransfer.Tests
{
    /// <summary>The started site and its database (settings of Web.config and run.sh).</summary>
    public static class Site
    {
        public const string BaseUrl = "http://127.0.0.1:8080";
        public const string ConnString = "Host=127.0.0.1;Port=5440;Database=trlbudget;Username=postgres";
        public const int DefYear = 115;
        public const string MenuId = "TRL0301";

        /// <summary>A client with its own cookies, signed in through the stand-in when userSysNo is given.</summary>
        public static async Task<HttpClient> Client(int? userSysNo)
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };
            if (userSysNo != null)
                (await client.GetAsync("/stubs/SignIn.aspx?UserSysNo=" + userSysNo + "&UserName=tester&UnitNo=U0001")).EnsureSuccessStatusCode();
            return client;
        }

        /// <summary>Posts the page's form back as a browser would: its hidden fields, the given fields and the clicked button.</summary>
        public static async Task<string> PostBack(HttpClient client, string url, string page, Dictionary<string, string> fields)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                if (name.StartsWith("__")) form[name] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            foreach (var field in fields) form[field.Key] = field.Value;
            var response = await client.PostAsync(url, new FormUrlEncodedContent(form));
            return await response.Content.ReadAsStringAsync();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using var conn = new NpgsqlConnection(ConnString);
            conn.Open();
            using var cmd = new NpgsqlCommand(sql, conn);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
            return cmd.ExecuteScalar();
        }
    }
}
