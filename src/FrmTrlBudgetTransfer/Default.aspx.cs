/*
 * Lists budget records for the current default year in a paged GridView, and only users who pass a
 * menu permission check can open it. Page_Load checks access and rebuilds PageBar from the query
 * string, the config and the pagination panel's attributes. On the first request it also fills the
 * two filter dropdowns and either restores or clears the stored search values. Button handlers
 * only update SearchValue and reset paging. The query runs in Page_PreRender, which comes after
 * the postback events, so ReLoad sees their changes. ReLoad puts one page of the result into
 * ViewState, and BindShowData binds it and writes the paging state onto divPagination for the next
 * request.
 */
using Core.Model;
using DB.TrlBudgetTransfer.DAT;
using DBModel;
using MyLibrary;
using ShareFunc;
using ShareTable.DAO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ToolsFun;
using UI.TrlBudgetTransfer.Web.DTOs;

namespace UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer
{
    public class Default : Core.BaseForm.basePage
    {
        #region ::[控制項宣告]::

        protected HtmlForm form1;
        protected Panel pnlSearch;
        protected DropDownList ddlbgtTrlPlanCode;
        protected DropDownList ddlbgtTrlAppCode;
        protected Button btnSearch;
        protected Button btnSearch2;
        protected Button btnSearchClear;
        protected HtmlInputHidden hdfMenuID;
        protected GridView GridView1;
        protected Panel divPagination;

        #endregion ::[控制項宣告]::

        #region ::[屬性宣告]::

        /// <summary>
        /// Data-access object created with each page instance; ReLoad uses it for the grid query.
        /// </summary>
        private TrlBudgetTransfer01 TrlBudgetTransfer01DAT = new TrlBudgetTransfer01();

        /// <summary>
        /// Holds the current page's rows in ViewState so they survive the postback; the getter
        /// returns null when nothing has been stored yet.
        /// </summary>
        public List<DefaultModel_Search> GridViewShowData
        {
            get { return ViewState["GridViewShowData"] != null ? (ViewState["GridViewShowData"] as List<DefaultModel_Search>) : null; }
            set { ViewState["GridViewShowData"] = value; }
        }

        /// <summary>
        /// Holds the full, unpaged result of the latest ReLoad, and RowDataBound decorates rows
        /// only when it is non-null and non-empty. It is a plain field, so it is empty again on
        /// each request until ReLoad runs in PreRender.
        /// </summary>
        private List<DefaultModel_Search> _tmpView;

        #endregion ::[屬性宣告]::

        #region ::[事件區域]::

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // ReLoad must come first, because BindShowData binds GridViewShowData and writes
            // PageBar.ItemsCount, and ReLoad sets both.
            this.ReLoad();
            this.BindShowData();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            String menu_id = Request.QueryString["MenuID"];
            short userSysNo = DBConvert.ToShort(Session["default_UserSysNo"], 0);

            using (sysMenuBaseDAO _svc = new sysMenuBaseDAO())
            {
                this.Mod = _svc.checkMenu(menu_id, userSysNo);
            }
            // checkMenu returns a blank mode when the user has no access to this menu;
            // Response.End then stops the request before any controls are bound.
            if (String.IsNullOrWhiteSpace(this.Mod))
            {
                WebMsgFun.Show("您沒有權限進入此單元。");
                Response.End();
            }

            this.hdfMenuID.Value = menu_id;

            // PageIndex and SelectedIndex come from the query string, and ItemsCount from the
            // attribute BindShowData wrote on the previous render; ReLoad later replaces
            // ItemsCount with the fresh count.
            this.PageBar = new PageBar
            {
                PageSize = DBConvert.ToInt(ConfigExt.GetAppConfig("PageSize")),
                PageIndex = DBConvert.ToInt(DictionaryExt.GetValue(QueryString, "pageIndex")),
                ItemsCount = DBConvert.ToInt(divPagination.Attributes["ItemsCount"]),
                SelectedIndex = DBConvert.ToInt(DictionaryExt.GetValue(QueryString, "selectedIndex"))
            };
            if (!IsPostBack)
            {
                this.BindControlsData();

                // Any of these query markers means the user came back from the detail page, so the
                // saved search is copied back into the search panel; only the pageindex test
                // ignores case.
                if (Request.Url.Query.IndexOf("selectedIndex") > -1
                    || Request.Url.Query.IndexOf("WIN") > -1
                    || Request.Url.Query.ToLower().IndexOf("pageindex") > -1)
                {
                    //由明細頁切換回來保留查詢條件
                    if (this.SearchValue != null)
                        DataFunc.SetSearchCtrls(pnlSearch.Controls, this.SearchValue, 3);
                }
                else
                {
                    //如果有指定 pageIndex 更改成 第 0 頁，就清除查詢條件
                    if (this.SearchValue != null && this.SearchValue.Count > 0 && this.PageBar.PageIndex == 0)
                    {
                        // A visit without these markers starts from an empty search when the page
                        // index is 0.
                        this.SearchValue.Clear();
                    }
                }
            }
        }

        public void ReLoad()
        {
            int itemsCount = 0;

            // The search panel is read again on every render, so the grid always filters by what
            // the controls hold now, not only after a search click.
            DataFunc.SetSearchValue(this.SearchValue, pnlSearch, DefYear.ToString());
            DataTable dt = TrlBudgetTransfer01DAT.getData_bgtBudgetSet(DefYear, this.SearchValue);


            // The whole result is kept for the row count and the RowDataBound guard, while only
            // one page of it is bound.
            _tmpView = dt.ToIList<DefaultModel_Search>().ToList();
            itemsCount = _tmpView.Count();


            // Example: PageIndex 2 and PageSize 10 skip 20 rows and take rows 21 to 30; an index
            // past the end gives an empty page, and PageSize 0 gives no rows.
            var pVal = _tmpView.Skip(PageBar.PageIndex * PageBar.PageSize).Take(PageBar.PageSize).ToList();
            this.GridViewShowData = pVal;
            this.PageBar.ItemsCount = itemsCount;
        }

        private void BindShowData()
        {
            // GridViewShowData is only the page slice from ReLoad, so RowIndex in RowDataBound
            // counts from 0 on each page.
            this.GridView1.DataSource = this.GridViewShowData;
            this.GridView1.DataBind();

            //Page Bar
            divPagination.Attributes.Add("PageIndex", this.PageBar.PageIndex.ToString());
            // These attributes carry the paging state to the pager markup, and Page_Load reads
            // ItemsCount back on the next request.
            divPagination.Attributes.Add("PageSize", this.PageBar.PageSize.ToString());
            divPagination.Attributes.Add("ItemsCount", this.PageBar.ItemsCount.ToString());
            divPagination.Attributes.Add("SelectedIndex", this.PageBar.SelectedIndex.ToString());
        }

        private void BindControlsData()
        {
            this.ddlbgtTrlPlanCode.Items.Clear();
            // The first item has an empty value and stands for no plan-code filter.
            this.ddlbgtTrlPlanCode.Items.Add(new ListItem("....................", ""));
            using (codTrlPlanCodeDAO _svc2 = new codTrlPlanCodeDAO())
            {
                // Lists only codes whose version equals DefYear; the filter runs over the full
                // list that getList returns.
                IEnumerable<codTrlPlanCode> codTrlItems = _svc2.getList().Where(x => x.codCodeVer == DefYear);
                foreach (var item in codTrlItems)
                {
                    String txt = "【" + item.plnTrlPlanCode + "】 " + item.plnTrlPlanName;

                    ListItem li = new ListItem(txt, item.plnTrlPlanCode);
                    this.ddlbgtTrlPlanCode.Items.Add(li);
                }
            }
            this.ddlbgtTrlAppCode.Items.Clear();
            this.ddlbgtTrlAppCode.Items.Add(new ListItem("....................", ""));
            using (actPlanApprovalDAO _svc2 = new actPlanApprovalDAO())
            {
                // Follows the same pattern as the plan codes, with approval codes filtered by
                // acmYear.
                IEnumerable<actPlanApproval> actPlanApprovalItems = _svc2.getList().Where(x => x.acmYear == DefYear);
                foreach (var item in actPlanApprovalItems)
                {
                    String txt = "【" + item.plnTrlAppCode + "】 " + item.plnTrlAppName;

                    // The item value is plnTrlAppCode converted with ToString, and the display
                    // text has the form 【code】 name.
                    ListItem li = new ListItem(txt, item.plnTrlAppCode.ToString());
                    this.ddlbgtTrlAppCode.Items.Add(li);
                }
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow dr = e.Row;

            DefaultModel_Search drView = dr.DataItem as DefaultModel_Search;
            // Only data rows are decorated; header and footer rows are skipped.
            if (dr.RowType == DataControlRowType.DataRow
                && _tmpView != null
                && _tmpView.Count() > 0)
            {
                if ((dr.RowState & DataControlRowState.Selected) == DataControlRowState.Selected)
                    dr.SetControlValue("hlkSelect", "V");

                //設定 hlkSelect. NavigateUrl
                String _url = this.Server.HtmlDecode(this.Server.UrlDecode(this.Request.RawUrl));
                // The select link is built from the current decoded URL, so other query values
                // such as MenuID and pageIndex carry over to the next request.
                string re = "";

                HyperLink hlkSelect = dr.FindControl("hlkSelect") as HyperLink;
                if (hlkSelect != null)
                {
                    //判斷 Current Url 是否有包含 selectedIndex= 參數值
                    Regex rSelectedIndex = new Regex("selectedIndex=[^&]*");

                    // Example: for row 1, '/Default.aspx?MenuID=5&selectedIndex=3&WIN=0' becomes
                    // '/Default.aspx?MenuID=5&selectedIndex=1'; WIN=0 is removed only when '&'
                    // comes before it.
                    if (rSelectedIndex.IsMatch(_url))
                    {
                        //如果存在 則更改為目前 RowIndex
                        re = rSelectedIndex.Replace(_url.Replace("&WIN=0", ""), "selectedIndex=" + e.Row.RowIndex);
                    }
                    else
                    {
                        //如果不存在 直接接在 Request.Url 後
                        string url = _url.Replace("&WIN=0", "");
                        // The separator depends on whether the URL already has a query:
                        // '/Default.aspx?MenuID=5' gains '&selectedIndex=1', while a bare path
                        // gains '?selectedIndex=1'.
                        string _p = _url.IndexOf("?") > -1 ? "&" : "?";
                        string par = string.Format("selectedIndex={0}", dr.RowIndex);
                        re = url + _p + par;
                    }

                    //當目前 PageIndex == 0 判斷 NavigateUrl 中是否存在 PageIndex 參數 , 如果有則將他清除該設定
                    if (this.PageBar.PageIndex == 0)
                    {
                        // On the first page, any pageIndex value in the link is forced to 0; the
                        // match is case-sensitive, so 'pageindex=' is left as it is.
                        Regex rPageIndex = new Regex("pageIndex=[^&]*");
                        if (rPageIndex.IsMatch(re))
                            re = rPageIndex.Replace(re, "pageIndex=0");
                    }


                    hlkSelect.NavigateUrl = re;
                }

                // SelectedIndex from the query string is compared with the page-relative row
                // index, and the matching row is marked with V.
                if (this.PageBar.SelectedIndex == dr.RowIndex)
                    hlkSelect.Text = "V";

                // The tooltip joins AbgsYear and AbgsNo with an underscore, so year 5 and number 7
                // give '5_7'.
                string s = drView.AbgsYear + "_" + drView.AbgsNo;
                dr.SetControlToolTip(s);
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Copies the search panel into SearchValue; the grid query itself runs later in
                // Page_PreRender.
                DataFunc.SetSearchValue(this.SearchValue, pnlSearch, this.DefYear.ToString());

                //重設 PageIndex
                this.PageBar.PageIndex = 0;
                // Paging is reset so that a new search opens at the first row of its first page.
                this.PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                String msg = "資料查詢發生錯誤！" + Environment.NewLine;
                // When an inner exception exists, its message is shown instead of the outer one.
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    msg += DBConvert.ToErrorMsg(ex.Message);
                }
                else
                    msg += DBConvert.ToErrorMsg(ex.Message);

                JavaScriptExt.Alert(msg);
            }
        }

        /// <summary>
        /// Behaves the same as btnSearch_Click, for the second search button.
        /// </summary>
        protected void btnSearch2_Click(object sender, EventArgs e)
        {
            try
            {
                DataFunc.SetSearchValue(this.SearchValue, pnlSearch, this.DefYear.ToString());

                //重設 PageIndex
                this.PageBar.PageIndex = 0;
                this.PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                String msg = "資料查詢發生錯誤！" + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    msg += DBConvert.ToErrorMsg(ex.Message);
                }
                else
                    msg += DBConvert.ToErrorMsg(ex.Message);

                JavaScriptExt.Alert(msg);
            }
        }

        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            // Clears the search controls; the ReLoad in PreRender then reads the emptied panel
            // into SearchValue.
            DataFunc.ClearCtrlsData(pnlSearch.Controls, 0, "", "");
        }

        #endregion ::[事件區域]::
      
    }
}
