/*
 * Edits one travel-budget transfer: a header keyed by year and number, plus a pair of rows with a
 * negative amount for the outflow plan and meeting and the same amount, positive, for the inflow
 * plan and meeting. The pair is kept in both a travel budget table and a general budget table.
 * Page_Load checks menu rights and restores the keys. On the first request Page_PreRender calls
 * ReLoad, whose DataBind raises FormView1_DataBound to fill the plan and meeting lists and select
 * the stored values. The save and delete handlers read the form into a dictionary and write every
 * table inside one TransactionScope, completing it only when the over-budget check returns no
 * message, while FormStatus, DefYear, UserName and UnitNo from the base page choose the branch,
 * buttons and title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MyLibrary;

namespace UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer
{
    /// <summary>
    /// 出國流用預算修改作業
    /// </summary>
    public partial class Modify : Core.BaseForm.basePage
    {
        /// <summary>
        /// 回傳或設定Ｋeys的值。
        /// </summary>
        public DTOs.bgtBudgetSet_M Keys
        {
            // Holds the year and number of the record to open, taken from the query string on the
            // first request. ViewState carries it across postbacks, so the DTO type must be
            // serializable, and it reads as null until InitAllKeys sets it.
            get { return ViewState["Keys"] != null ? ViewState["Keys"] as DTOs.bgtBudgetSet_M : null; }
            set { ViewState["Keys"] = value; }
        }

        /// <summary>
        /// 回傳或設定_bgtBudgetSet_M的值。
        /// </summary>
        public DTOs.bgtBudgetSet_M _bgtBudgetSet_M
        {
            // The record as ReLoad loaded it, or the new number, year and date in New mode. The
            // save and delete handlers match stored rows against its plan and meeting codes, so it
            // holds the values from before the user's edits, not the posted form input.
            get { return ViewState["bgtBudgetSet_M"] != null ? ViewState["bgtBudgetSet_M"] as DTOs.bgtBudgetSet_M : null; }
            set { ViewState["bgtBudgetSet_M"] = value; }
        }

        /// <summary>
        /// Created with each page instance. It issues system numbers, reads a set's budget rows and
        /// runs the over-budget check.
        /// </summary>
        DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01 tmpTrlBudgetTransfer01DAT = new DB.TrlBudgetTransfer.DAT.TrlBudgetTransfer01();

        /// <summary>
        /// These hold the plan codes posted to btnSave_Click. They are plain fields, so they start
        /// empty on every request. Click events run before PreRender, so Page_PreRender can
        /// reselect the posted plans after rebuilding the lists; on other postbacks the lists fall
        /// back to the blank first item.
        /// </summary>
        string ddlOut_TrlPlanCode = "";
        string ddlIn_TrlPlanCode = "";

        #region Init
        /// <summary>
        /// Looks up the caller's rights using MenuID from the query string and the user number from
        /// session, which is 0 when absent; the result fills Mod before anything else runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string MenuID = Request.QueryString["MenuID"];
            short UserSysNo = ShareFunc.DBConvert.ToShort(Session["default_UserSysNo"], 0);
            using (ShareTable.DAO.sysMenuBaseDAO myDB = new ShareTable.DAO.sysMenuBaseDAO())
            {
                Mod = myDB.checkMenu(MenuID, UserSysNo);
            }

            // An empty result means no rights: the message is shown and Response.End stops the
            // request, so InitAllKeys and the later page events do not run.
            if (string.IsNullOrWhiteSpace(Mod))
            {
                ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                Response.End();
            }

            InitAllKeys();
        }

        /// <summary>
        /// Makes both ViewState-backed DTOs non-null so later code can read their properties. On
        /// the first request only, it then replaces Keys with the JSON object passed as the Keys
        /// query value; on postbacks the ViewState copy is kept.
        /// </summary>
        private void InitAllKeys()
        {
            Keys = Keys != null ? Keys : new DTOs.bgtBudgetSet_M();
            _bgtBudgetSet_M = _bgtBudgetSet_M != null ? _bgtBudgetSet_M : new DTOs.bgtBudgetSet_M();

            if (!IsPostBack)
            {
                //* 畫面初始化 * //
                string qsKeys = MyLibrary.DictionaryExt.GetValue(QueryString, "Keys", true);
                // When the query value is missing or empty, Keys stays the empty DTO created
                // above, and ReLoad then looks up that DTO's default year and number.
                if (!string.IsNullOrEmpty(qsKeys)) Keys = MyLibrary.Plugin.JsonConvertExt.GetDeserializeData<DTOs.bgtBudgetSet_M>(qsKeys);
            }
        }

        /// <summary>
        /// Runs after any click handler. On the first request it loads and binds the record. On
        /// every request it applies the enable and visibility rules and the money field attributes.
        /// On postback it rebuilds the plan lists, because the FormView is bound only on the first
        /// request.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // ReLoad reads the Keys property rather than its parameter, so both calls load the
                // same stored record. The exception is FormStatus New, where a fresh number is
                // requested instead.
                if (FormStatus == PageFormStatus.Modify || FormStatus == PageFormStatus.View)
                {
                    ReLoad(Keys);
                }
                else ReLoad();
            }

            SetControlsEnable(FormStatus == PageFormStatus.Modify || FormStatus == PageFormStatus.New);
            SetControlsVisible();

            Fieldverification();

            // The plan lists are rebuilt with the same year rule as BindControlsData.
            // SetDropDownValue clears the items, which drops the selection, so the saved plan
            // codes are assigned again afterwards. Example: a save posting plan A01 leaves
            // ddlOut_TrlPlanCode as A01 and A01 is selected again, while a delete click leaves it
            // empty and the blank item shows.
            if (IsPostBack)
            {//ddl重做
                using (ShareTable.DAO.codTrlPlanCodeDAO myDB = new ShareTable.DAO.codTrlPlanCodeDAO())
                {
                    // When the outflow outlay year is unset (0), the default year is used.
                    var tmpYear = _bgtBudgetSet_M.Out_bgtOutlayYear == 0 ? DefYear : _bgtBudgetSet_M.Out_bgtOutlayYear;
                    var DataSource = myDB.getList().Where(x => x.codCodeVer == tmpYear); //依年度篩選
                    SetDropDownValue("ddlOutbgtTrlPlanCode", "plnTrlPlanName", "plnTrlPlanCode", DataSource);
                    SetDropDownValue("ddlInbgtTrlPlanCode", "plnTrlPlanName", "plnTrlPlanCode", DataSource);
                    
                     DropDownList Outbgt = FormView1.FindControl("ddlOutbgtTrlPlanCode") as DropDownList;
                     DropDownList Inbgt = FormView1.FindControl("ddlInbgtTrlPlanCode") as DropDownList;
                     Outbgt.SelectedValue = ddlOut_TrlPlanCode;
                     Inbgt.SelectedValue = ddlIn_TrlPlanCode;
                }
          
            }
        }

        /// <summary>
        /// Registers every meeting code of the default year as a valid posted value for both
        /// meeting lists, before the base render. RegisterForEventValidation is accepted only
        /// during Render. This lets a postback carry a meeting code that was not among the items
        /// rendered with the list. These codes are filtered by DefYear, while BindControlsData
        /// fills the lists by the record's outlay year.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            using (ShareTable.DAO.actPlanApprovalDAO myDB = new ShareTable.DAO.actPlanApprovalDAO())
            {
                var DataSource = myDB.getList().Where(x => x.acmYear == DefYear); //依年度篩選
                DropDownList OutbgtAppOut = FormView1.FindControl("ddlOutbgtTrlAppCode") as DropDownList;
                DropDownList InbgtAppOut = FormView1.FindControl("ddlInbgtTrlAppCode") as DropDownList;

                foreach (var o in DataSource)
                {

                    Page.ClientScript.RegisterForEventValidation(OutbgtAppOut.UniqueID, o.plnTrlAppCode.ToString());
                    Page.ClientScript.RegisterForEventValidation(InbgtAppOut.UniqueID, o.plnTrlAppCode.ToString());
                }
            }
            base.Render(writer);
        }
        #endregion

        #region Other function
        /// <summary>
        /// 重讀FormView
        /// </summary>
        /// <param name="pKeys">Key Class</param>
        public void ReLoad(DTOs.bgtBudgetSet_M pKeys = null)
        {
            // New mode calls getSystemNo for table bgtBudgetSet in the default year. The number it
            // returns, the year and today's date fill the otherwise empty DTO that the form shows.
            if (FormStatus == PageFormStatus.New)
            {
                int bgsNo = tmpTrlBudgetTransfer01DAT.getSystemNo("bgtBudgetSet", "bgsYear", "bgsNo", 1, DefYear, MyLibrary.ConfigExt.GetConnectionString("SqlDbConnStr"));
                // A zero result only raises an alert. The code carries on, and the form shows 0 as
                // the number.
                if (bgsNo.Equals(0))
                {
                    MyLibrary.JavaScriptExt.Alert("無法取得核定號，請聯絡管理員");
                }
                _bgtBudgetSet_M.AbgsNo = bgsNo;
                _bgtBudgetSet_M.AbgsYear = DefYear; //年度 
                _bgtBudgetSet_M.AbgsDate = DateTime.Now.Date; //核定日期
            }
            else
            {
                // Other modes read the record by Keys.AbgsYear (0 if it cannot be converted) and
                // Keys.AbgsNo. FirstOrDefault leaves _bgtBudgetSet_M null when no row comes back,
                // and FormView1_DataBound then skips filling the controls.
                var dt = tmpTrlBudgetTransfer01DAT.getData_bgtBudgetSet_M(ShareFunc.DBConvert.ToInt(Keys.AbgsYear, 0), Keys.AbgsNo);
                _bgtBudgetSet_M = ShareFunc.DBFunc.ToIList<DTOs.bgtBudgetSet_M>(dt).ToList().FirstOrDefault();
            }

            // Binding a one-item list makes the FormView render that record and raise DataBound,
            // which is where the drop-down lists get filled.
            FormView1.DataSource = new List<DTOs.bgtBudgetSet_M> { _bgtBudgetSet_M };
            FormView1.DataBind();
        }

        /// <summary>
        /// 設定CheckBoxList的值，呼叫範例:
        /// </summary>
        /// <param name="objName">控制項名稱(字串)</param>
        /// <param name="text">顯示資料表項目(字串)</param>
        /// <param name="value">實際值資料表項目(字串)</param>
        /// <param name="dataSource">資料集</param>
        ///SetcheckboxlistValue("chkActivityCode","okabDesc","okabActCode",ref dtActivityCodeList);
        public void SetcheckboxlistValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // Searches the FormView first, then the whole form. If neither holds a CheckBoxList
            // with that name, nothing is bound.
            CheckBoxList _sender = FormView1.FindControl(objName) as CheckBoxList;
            if (_sender == null) _sender = form1.FindControl(objName) as CheckBoxList;
            if (_sender != null)
            {
                _sender.DataSource = dataSource;
                _sender.DataValueField = value;
                _sender.DataTextField = text;
                _sender.DataBind();
            }
        }

        /// <summary>
        /// 設定DropDownList的值
        /// </summary>
        /// <param name="objName">控制項名稱(字串)</param>
        /// <param name="text">顯示資料表項目(字串)</param>
        /// <param name="value">實際值資料表項目(字串)</param>
        /// <param name="dataSource">資料集</param>
        ///SetDropDownValue("ddlPaymentType (DropDownList 控制項名稱),"docPayTypeName(顯示項目名稱)", "docPayTypeId(實際值項目)",dtPaymentTypeList(資料集)");
        public void SetDropDownValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // Finds the list the same way as SetcheckboxlistValue; the name must exist in the
            // FormView or the form. The list is rebuilt from scratch, starting with a dotted item
            // whose value is empty.
            DropDownList _sender = FormView1.FindControl(objName) as DropDownList;
            if (_sender == null) _sender = form1.FindControl(objName) as DropDownList;
            _sender.Items.Clear();
            _sender.Items.Add(new ListItem("....................", "")); //先新增一個空白預設列
            foreach (var item in dataSource)
            {
                ListItem li = new ListItem();
                // Properties are read by reflection, so any item type works. It reads the named
                // text and value properties, plus codCodeVer, plnPlanCode and plnTrlKind when the
                // type has them, and treats each null read as empty.
                Type t = item.GetType();
                System.Reflection.PropertyInfo[] property = t.GetProperties();
                var textValue = "";
                var valueValue = "";
                var codeCodeVer = "";
                var planCode = "";
                var trlKind = "";

                foreach (var p in property)
                {
                    if (p.Name == text) textValue = ((p.GetValue(item, null)) ?? "").ToString();
                    if (p.Name == value) valueValue = ((p.GetValue(item, null)) ?? "").ToString();
                    if (p.Name == "codCodeVer") codeCodeVer = ((p.GetValue(item, null)) ?? "").ToString();
                    if (p.Name == "plnPlanCode") planCode = ((p.GetValue(item, null)) ?? "").ToString();
                    if (p.Name == "plnTrlKind") trlKind = ((p.GetValue(item, null)) ?? "").ToString();
                }
                //* 有值的才需要做 *//
                if (valueValue.Length > 0)
                {
                    // Example: value A01 with text Travel gives the item text 【A01】 Travel and the
                    // value A01. The title attribute joins codCodeVer, plnPlanCode and plnTrlKind
                    // with colons, leaving a part empty when the type lacks that property.
                    li.Text = "【" + valueValue + "】 " + textValue;
                    li.Value = valueValue;
                    li.Attributes.Add("title", codeCodeVer + ":" + planCode + ":" + trlKind);
                }
                // An item whose value is empty is still added with blank text and value, so the
                // list keeps one entry per source item after the leading dotted item.
                _sender.Items.Add(li);
            }
        }
        /// <summary>
        /// 設定DropDownList的值
        /// </summary>
        /// <param name="objName">控制項名稱(字串)</param>
        /// <param name="text">顯示資料表項目(字串)</param>
        /// <param name="value">實際值資料表項目(字串)</param>
        /// <param name="dataSource">資料集</param>
        ///SetDropDownValue("ddlPaymentType (DropDownList 控制項名稱),"docPayTypeName(顯示項目名稱)", "docPayTypeId(實際值項目)",dtPaymentTypeList(資料集)");
        public void SetDropDownValue2(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // The same rebuild as SetDropDownValue, but without the title attribute.
            // BindControlsData uses it for the outflow and inflow meeting lists.
            DropDownList _sender = FormView1.FindControl(objName) as DropDownList;
            if (_sender == null) _sender = form1.FindControl(objName) as DropDownList;
            _sender.Items.Clear();
            _sender.Items.Add(new ListItem("....................", "")); //先新增一個空白預設列
            foreach (var item in dataSource)
            {
                ListItem li = new ListItem();
                Type t = item.GetType();
                System.Reflection.PropertyInfo[] property = t.GetProperties();
                var textValue = "";
                var valueValue = "";

                foreach (var p in property)
                {
                    if (p.Name == text) textValue = ((p.GetValue(item, null)) ?? "").ToString();
                    if (p.Name == value) valueValue = ((p.GetValue(item, null)) ?? "").ToString();
                }
                //* 有值的才需要做 *//
                if (valueValue.Length > 0)
                {
                    li.Text = "【" + valueValue + "】 " + textValue;
                    li.Value = valueValue;
                }
                _sender.Items.Add(li);
            }
        }
        #endregion
        /// <summary>
        /// 設定SetControlsEnable
        /// </summary>
        /// <param name="pIsEnable">是否enable</param>
        private void SetControlsEnable(bool pIsEnable)
        {
            // In Modify and New, the number and year boxes are both read-only and disabled. These
            // two values key the record, and in New mode they come from getSystemNo. In other
            // modes the boxes keep their markup settings.
            if (FormStatus == PageFormStatus.Modify || FormStatus == PageFormStatus.New)
            {
                FormView1.SetControlReadOnly("txtbgsNo", true);
                FormView1.SetControlsEnable("txtbgsNo", false);

                FormView1.SetControlReadOnly("txtbgsYear", true);
                FormView1.SetControlsEnable("txtbgsYear", false);
            }
        }

        /// <summary>
        /// 設定SetControlsVisible
        /// </summary>
        private void SetControlsVisible()
        {
             
            // Modify and New show only the save button, Del shows only the delete button, and any
            // other status, such as View, hides both. Each branch also sets the matching page
            // title.
            if (this.FormStatus == PageFormStatus.Modify)
            {
                Panel1.SetControlVisible("btnDelete", false);
                Panel1.SetControlVisible("btnSave", true);
                lbltitle.Text = "出國預算流用修改作業";
            }
            else if (this.FormStatus == PageFormStatus.New)
            {
                Panel1.SetControlVisible("btnDelete", false);
                Panel1.SetControlVisible("btnSave", true);
                lbltitle.Text = "出國預算流用新增作業";
            }
            else if (this.FormStatus == PageFormStatus.Del)
            {
                Panel1.SetControlVisible("btnDelete", true);
                Panel1.SetControlVisible("btnSave", false);
                lbltitle.Text = "出國預算流用刪除作業";
            }
            else 
            {
                Panel1.SetControlVisible("btnDelete", false);
                Panel1.SetControlVisible("btnSave", false);
                lbltitle.Text = "出國預算流用檢視作業";
            }
        }

        #region FormView1
        /// <summary>
        /// 資料繫結後顯示下拉資料
        /// </summary>
        protected void FormView1_DataBound(object sender, EventArgs e)
        {

            //* 顯示FormView1 TextBox上的值 *//
            if (_bgtBudgetSet_M != null)
            {
                // BindControlsData fills the lists before any value is set, so the stored codes
                // can be selected among the loaded items. A new record carries no meeting codes,
                // so only the two plan lists are preset.
                BindControlsData(_bgtBudgetSet_M);
                if (FormStatus == PageFormStatus.New)
                {
                    FormView1.SetControlValue("ddlOutbgtTrlPlanCode", _bgtBudgetSet_M.Out_plnTrlPlanCode);
                    FormView1.SetControlValue("ddlInbgtTrlPlanCode", _bgtBudgetSet_M.In_plnTrlPlanCode);
                }
                else
                {
                    FormView1.SetControlValue("ddlOutbgtTrlPlanCode", _bgtBudgetSet_M.Out_plnTrlPlanCode);
                    FormView1.SetControlValue("ddlOutbgtTrlAppCode", _bgtBudgetSet_M.Out_plnTrlAppCode);
                    FormView1.SetControlValue("ddlInbgtTrlPlanCode", _bgtBudgetSet_M.In_plnTrlPlanCode);
                    FormView1.SetControlValue("ddlInbgtTrlAppCode", _bgtBudgetSet_M.In_plnTrlAppCode);
                } 
            }
        }

        /// <summary>
        /// 將資料顯示到FormView
        /// </summary>
        /// <param name="bgtBudgetSet_M">bgtBudgetSet_M class</param>
        private void BindControlsData(DTOs.bgtBudgetSet_M bgtBudgetSet_M)
        {

            // Plan lists and meeting lists are both filtered by the record's outflow outlay year,
            // using DefYear when it is 0. The inflow and outflow lists share one source, so both
            // offer the same choices. Example: Out_bgtOutlayYear 0 with DefYear Y lists only the
            // codes whose version or year is Y.
            using (ShareTable.DAO.codTrlPlanCodeDAO myDB = new ShareTable.DAO.codTrlPlanCodeDAO())
            {
                // The list year comes from the record's outflow outlay year, falling back to
                // DefYear when it is unset (0).
                var tmpYear = bgtBudgetSet_M.Out_bgtOutlayYear == 0 ? DefYear : bgtBudgetSet_M.Out_bgtOutlayYear;
                var DataSource = myDB.getList().Where(x => x.codCodeVer == tmpYear); //依年度篩選
                SetDropDownValue("ddlOutbgtTrlPlanCode", "plnTrlPlanName", "plnTrlPlanCode", DataSource);
                SetDropDownValue("ddlInbgtTrlPlanCode", "plnTrlPlanName", "plnTrlPlanCode", DataSource);
            }
            using (ShareTable.DAO.actPlanApprovalDAO myDB = new ShareTable.DAO.actPlanApprovalDAO())
            {
                var tmpYear = bgtBudgetSet_M.Out_bgtOutlayYear == 0 ? DefYear : bgtBudgetSet_M.Out_bgtOutlayYear;
                var DataSource = myDB.getList().Where(x => x.acmYear == tmpYear); //依年度篩選
                SetDropDownValue2("ddlOutbgtTrlAppCode", "plnTrlAppName", "plnTrlAppCode", DataSource);
                SetDropDownValue2("ddlInbgtTrlAppCode", "plnTrlAppName", "plnTrlAppCode", DataSource);
            }
        }
        #endregion
         
        /// <summary>
        /// Runs on every request and expects the FormView to hold the txtIn_bgtMoney text box. The
        /// required attribute is the standard HTML one, and digits="true" is passed through as it
        /// stands.
        /// </summary>
        private void Fieldverification()
        {
            TextBox txtIn_bgtMoney = FormView1.FindControl("txtIn_bgtMoney") as TextBox;
            txtIn_bgtMoney.Attributes.Add("required", "");
            txtIn_bgtMoney.Attributes.Add("digits", "true");
        }
        #region EventFunction
        /// <summary>
        /// 儲存資料
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // GetControlsValue fills the dictionary from the FormView controls. Every key read
            // below must be present, or indexing throws KeyNotFoundException.
            Dictionary<string, string> tmpKeys = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpKeys);
            // The posted plan codes are stored before validation, so Page_PreRender can reselect
            // them even when a check below fails.
            ddlOut_TrlPlanCode = tmpKeys["OutbgtTrlPlanCode"];
            ddlIn_TrlPlanCode = tmpKeys["InbgtTrlPlanCode"];
            // The checks run in this order, and only the first failure is reported: the inflow
            // meeting code must convert to a positive number (empty gives 0), the approval date
            // must not be empty, the amount must be above 0, and then both plan codes must not be
            // empty. Example: amount -5 passes the first two checks and stops at the third.
            if (ShareFunc.DBConvert.ToInt(tmpKeys["InbgtTrlAppCode"], 0) <= 0)
            {
                MyLibrary.JavaScriptExt.Alert("流入會議尚未選擇");
            }
            else if (tmpKeys["bgsDate"].Equals(""))
            {
                MyLibrary.JavaScriptExt.Alert("尚未填核定日期");
            }
            else if (ToolsFun.StrFun.atof(tmpKeys["In_bgtMoney"]) <= 0)
            {
                MyLibrary.JavaScriptExt.Alert("流用金額不可空值或小於零");
            }
            else if (!(tmpKeys["OutbgtTrlPlanCode"].Length>0))
            {

                MyLibrary.JavaScriptExt.Alert("流出計畫不可空值");


            }
            else if (!(tmpKeys["InbgtTrlPlanCode"].Length>0))
            {

                MyLibrary.JavaScriptExt.Alert("流入計畫不可空值");


            }
            
            else
            {
                string chkStr = ""; //有錯誤時顯示的訊息
                bool isOK = false; //執行結果
                int tmpbgtNo = 0;
                int tmpbgsNo = 0;
                
                // New mode calls getSystemNo for table bgtBudget with 2 as the fourth argument.
                // The rows inserted below use that number and the next one, for outflow and
                // inflow.
                if (FormStatus == PageFormStatus.New)
                {
                    string connString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlDbConnStr"].ConnectionString;// 取得ConnectionString
                    tmpbgtNo = tmpTrlBudgetTransfer01DAT.getSystemNo("bgtBudget", "bgtYear", "bgtNo", 2, DefYear, connString);
                    tmpbgsNo = tmpTrlBudgetTransfer01DAT.getSystemNo("bgtBudgetSet", "bgsYear", "bgsNo", 1, DefYear, connString);
                }


                // All writes happen inside one TransactionScope, which is completed only after the
                // over-budget check passes. An early return, a failed check or an exception
                // disposes it uncompleted, and work enlisted in it rolls back.
                using (var ts = new System.Transactions.TransactionScope())
                {
                    try
                    {
                        if (FormStatus == PageFormStatus.New)
                        {
                            // dt1 stamps the create and pass times. dt is its date part, formatted
                            // and parsed back, so bgtDate carries midnight of the same day.
                            DateTime dt1 = DateTime.Now;
                            string dt = dt1.ToString("yyyy/MM/dd");
                            #region bgtTrlBudgetSet三表
                            // The travel set header takes its year and number from the form, which
                            // ReLoad filled with DefYear and the number it obtained.
                            using (ShareTable.DAO.bgtTrlBudgetSetDAO myDB = new ShareTable.DAO.bgtTrlBudgetSetDAO())
                            {
                                DBModel.bgtTrlBudgetSet bgtBudgetSet = new DBModel.bgtTrlBudgetSet();
                                bgtBudgetSet.bgsDate = ShareFunc.DBConvert.ToDate(tmpKeys["bgsDate"]); //核定日期
                                bgtBudgetSet.bgsMemo = tmpKeys["bgsMemo"]; //備註
                                bgtBudgetSet.bgsYear = ShareFunc.DBConvert.ToShort(tmpKeys["bgsYear"], 0); //年度
                                bgtBudgetSet.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                myDB.Add(bgtBudgetSet);
                                myDB.Save();
                                myDB.Dispose();
                            }
                            // The two travel rows make up the transfer: the outflow row carries
                            // minus the amount under the outflow plan and meeting, the inflow row
                            // plus the amount under the inflow ones. Example: amount 5000 gives
                            // -5000 in row N and 5000 in row N+1, so the pair sums to zero. Both
                            // rows are saved together and marked passed by the current user.
                            using (ShareTable.DAO.bgtTrlBudgetDAO myDB = new ShareTable.DAO.bgtTrlBudgetDAO())
                            {
                                DBModel.bgtTrlBudget bgtBudget = new DBModel.bgtTrlBudget();
                                bgtBudget.bgtYear = DefYear; //年度
                                bgtBudget.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                bgtBudget.bgtNo = tmpbgtNo; //流水號
                                bgtBudget.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0)*-1;
                                bgtBudget.bgtOutlayYear = DefYear; //編列年度
                                bgtBudget.bgtTrlPlanCode = tmpKeys["OutbgtTrlPlanCode"]; //計畫 
                                bgtBudget.bgtTrlAppCode = ShareFunc.DBConvert.ToInt(tmpKeys["OutbgtTrlAppCode"], 0); //會議
                                bgtBudget.bgtKind = "4"; //類別 
                                bgtBudget.CreateUser = UserName;
                                bgtBudget.CreateDTime = dt1;
                                bgtBudget.PassFlag = "1";
                                bgtBudget.PassDTime = dt1;
                                bgtBudget.PassUser = UserName;
                                myDB.Add(bgtBudget);

                                DBModel.bgtTrlBudget bgtBudget2 = new DBModel.bgtTrlBudget();
                                bgtBudget2.bgtYear = DefYear; //年度
                                bgtBudget2.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                bgtBudget2.bgtNo = tmpbgtNo+1; //流水號
                                bgtBudget2.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0);
                                bgtBudget2.bgtOutlayYear = DefYear; //編列年度
                                bgtBudget2.bgtTrlPlanCode = tmpKeys["InbgtTrlPlanCode"]; //計畫 
                                bgtBudget2.bgtTrlAppCode = ShareFunc.DBConvert.ToInt(tmpKeys["InbgtTrlAppCode"], 0); //會議
                                bgtBudget2.bgtKind = "4"; //類別 
                                bgtBudget2.CreateUser = UserName;
                                bgtBudget2.CreateDTime = dt1;
                                bgtBudget2.PassFlag = "1";
                                bgtBudget2.PassDTime = dt1;
                                bgtBudget2.PassUser = UserName;
                                myDB.Add(bgtBudget2);

                                myDB.Save();
                                myDB.Dispose();
                            }
                            // The general set header repeats the date, memo, year and number, and
                            // adds the fixed source and kind codes.
                            using (ShareTable.DAO.bgtBudgetSetDAO myDB = new ShareTable.DAO.bgtBudgetSetDAO())
                            {
                                DBModel.bgtBudgetSet bgtBudgetSet = new DBModel.bgtBudgetSet();
                                bgtBudgetSet.bgsDate = ShareFunc.DBConvert.ToDate(tmpKeys["bgsDate"]); //核定日期
                                bgtBudgetSet.bgsMemo = tmpKeys["bgsMemo"]; //備註
                                bgtBudgetSet.bgsYear = ShareFunc.DBConvert.ToShort(tmpKeys["bgsYear"], 0); //年度
                                bgtBudgetSet.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                bgtBudgetSet.bgsBgtSourceCode = "10"; //來源代碼
                                bgtBudgetSet.bgsKind = "4"; //核定類別
                                myDB.Add(bgtBudgetSet);
                                myDB.Save();
                                myDB.Dispose();
                            }
                            // The general rows reuse the numbers N and N+1 and the same signed
                            // amounts, so a later edit can reach them from the travel rows. Their
                            // plan, outlay and department codes are copied from the default-year
                            // plan record, which must exist because its properties are read
                            // directly.
                            using (ShareTable.DAO.bgtBudgetDAO myDB = new ShareTable.DAO.bgtBudgetDAO())
                            {
                                DBModel.codTrlPlanCode codTrlPlanCode;
                                using (var codTrlPlanCodeDAO = new ShareTable.DAO.codTrlPlanCodeDAO())
                                    codTrlPlanCode = codTrlPlanCodeDAO.getData(ShareFunc.DBConvert.ToShort(DefYear, 0), tmpKeys["OutbgtTrlPlanCode"]);
                                DBModel.bgtBudget bgtBudget = new DBModel.bgtBudget();
                                bgtBudget.bgtYear = DefYear; //年度
                                bgtBudget.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                bgtBudget.bgtNo = tmpbgtNo; //流水號
                                bgtBudget.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0) * -1;
                                bgtBudget.bgtOutlayYear = DefYear; //編列年度
                                bgtBudget.bgtPlanCode = codTrlPlanCode.plnPlanCode.ToString(); //計畫 
                                bgtBudget.bgtOutlayCode = codTrlPlanCode.plnTrlKind.ToString(); //編列單位
                                bgtBudget.bgtDepCode = codTrlPlanCode.bgtDepCode.ToString(); //科目
                                using (var codDepBizDAO = new ShareTable.DAO.codDepBizDAO())
                                {
                                    // The business code is set only when a department record
                                    // exists for the default year; otherwise bgtBizCode keeps its
                                    // default.
                                    var codDepBiz = codDepBizDAO.getData2(ShareFunc.DBConvert.ToShort(DefYear, 0), bgtBudget.bgtDepCode);
                                    if (codDepBiz != null) bgtBudget.bgtBizCode = codDepBiz.dpzBizCode;
                                }
                                bgtBudget.bgtAccKind = "1"; //會計科目
                                bgtBudget.bgtKind = "4"; //類別 
                                bgtBudget.bgtBgtSourceCode = "10";
                                bgtBudget.bgtMarkUnitNo = UnitNo;
                                bgtBudget.CreateUser = UserName;
                                bgtBudget.CreateDTime = dt1;
                                bgtBudget.bgtDate = Convert.ToDateTime(dt);
                                bgtBudget.PassFlag = "1";
                                bgtBudget.PassDTime = dt1;
                                bgtBudget.PassUser = UserName;

                                DBModel.codTrlPlanCode codTrlPlanCode2;
                                using (var codTrlPlanCodeDAO = new ShareTable.DAO.codTrlPlanCodeDAO())
                                    codTrlPlanCode2 = codTrlPlanCodeDAO.getData(ShareFunc.DBConvert.ToShort(DefYear, 0), tmpKeys["InbgtTrlPlanCode"]);
                                DBModel.bgtBudget bgtBudget2 = new DBModel.bgtBudget();
                                bgtBudget2.bgtYear = DefYear; //年度
                                bgtBudget2.bgsNo = ShareFunc.DBConvert.ToShort(tmpKeys["bgsNo"], 0); //核定號
                                bgtBudget2.bgtNo = tmpbgtNo + 1; //流水號
                                bgtBudget2.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0);
                                bgtBudget2.bgtOutlayYear = DefYear; //編列年度
                                bgtBudget2.bgtPlanCode = codTrlPlanCode2.plnPlanCode.ToString(); //計畫 
                                bgtBudget2.bgtOutlayCode = codTrlPlanCode2.plnTrlKind.ToString(); //編列單位
                                bgtBudget2.bgtDepCode = codTrlPlanCode2.bgtDepCode.ToString(); //科目
                                using (var codDepBizDAO = new ShareTable.DAO.codDepBizDAO())
                                {
                                    var codDepBiz2 = codDepBizDAO.getData2(ShareFunc.DBConvert.ToShort(DefYear, 0), bgtBudget2.bgtDepCode);
                                    if (codDepBiz2 != null) bgtBudget2.bgtBizCode = codDepBiz2.dpzBizCode;
                                }
                                bgtBudget2.bgtAccKind = "1"; //會計科目
                                bgtBudget2.bgtKind = "4"; //類別 
                                bgtBudget2.bgtBgtSourceCode = "10";
                                bgtBudget2.bgtMarkUnitNo = UnitNo;
                                bgtBudget2.CreateUser = UserName;
                                bgtBudget2.CreateDTime = dt1;
                                bgtBudget2.bgtDate = Convert.ToDateTime(dt);
                                bgtBudget2.PassFlag = "1";
                                bgtBudget2.PassDTime = dt1;
                                bgtBudget2.PassUser = UserName;

                                myDB.Add(bgtBudget);
                                myDB.Add(bgtBudget2);
                                myDB.Save();
                                myDB.Dispose();
                            }
                            #endregion
                        }
                        else if (FormStatus == PageFormStatus.Modify) //修改
                        {
                            // These tests read the codes that ReLoad loaded, not the form.
                            // Returning here leaves the scope uncompleted.
                            if (_bgtBudgetSet_M.Out_plnTrlPlanCode.Equals(""))
                            {
                                MyLibrary.JavaScriptExt.Alert("流出計畫不可空值");
                                return;
                            }
                            if (_bgtBudgetSet_M.In_plnTrlPlanCode.Equals(""))
                            {
                              
                                MyLibrary.JavaScriptExt.Alert("流入計畫不可空值");
                                return;
                            }

                            // Only the date and memo change on the two set headers. Year and
                            // number stay as loaded because they key the record.
                            using (ShareTable.DAO.bgtTrlBudgetSetDAO myDB = new ShareTable.DAO.bgtTrlBudgetSetDAO())
                            {
                                DBModel.bgtTrlBudgetSet bgtBudgetSet = myDB.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsYear, 0), ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsNo, 0));
                                bgtBudgetSet.bgsDate = ShareFunc.DBConvert.ToDate(tmpKeys["bgsDate"]); //核定日期
                                bgtBudgetSet.bgsMemo = tmpKeys["bgsMemo"]; //備註
                                myDB.Save();
                                myDB.Dispose();
                            }
                            using (ShareTable.DAO.bgtBudgetSetDAO myDB = new ShareTable.DAO.bgtBudgetSetDAO())
                            {
                                DBModel.bgtBudgetSet bgtBudgetSet = myDB.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsYear, 0), ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsNo, 0));
                                bgtBudgetSet.bgsDate = ShareFunc.DBConvert.ToDate(tmpKeys["bgsDate"]); //核定日期
                                bgtBudgetSet.bgsMemo = tmpKeys["bgsMemo"]; //備註
                                bgtBudgetSet.bgsBgtSourceCode = "10"; //來源代碼
                                bgtBudgetSet.bgsKind = "4"; //核定類別
                                myDB.Save();
                                myDB.Dispose();
                            }
                            DateTime dtModify = DateTime.Now;
                            DateTime dt = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                            #region bgtTrlBudgetSet三表
                            #region 資料
                            // The set's travel rows are read back by the stored year and number so
                            // the pair to update can be found.
                            System.Data.DataTable dt2 = tmpTrlBudgetTransfer01DAT.getData_bgtTrlBudgetBySet(_bgtBudgetSet_M.AbgsYear, _bgtBudgetSet_M.AbgsNo);
                            var bgtTrlBudgetheader = ShareFunc.DBFunc.ToIList<DBModel.bgtTrlBudget>(dt2).ToList();
                            #endregion
                            // With no travel rows for the set, both row updates are skipped, and
                            // only the headers change before the budget check.
                            if (dt2.Rows.Count > 0)
                            {

                                // The pair is found by sign, stored plan and stored meeting code.
                                // Meeting codes pass through ToInt, so null and 0 compare equal. A
                                // row with amount 0 meets both the outflow and the inflow
                                // conditions.
                                var bgtTrlBudget = bgtTrlBudgetheader.Where(x => (x.bgtMoney <= 0 && (x.bgtTrlPlanCode == _bgtBudgetSet_M.Out_plnTrlPlanCode)) && ShareFunc.DBConvert.ToInt(x.bgtTrlAppCode, 0) == ShareFunc.DBConvert.ToInt(_bgtBudgetSet_M.Out_plnTrlAppCode, 0)).FirstOrDefault();
                                var bgtTrlBudget2 = bgtTrlBudgetheader.Where(x => (x.bgtMoney >= 0 && (x.bgtTrlPlanCode == _bgtBudgetSet_M.In_plnTrlPlanCode)  && ShareFunc.DBConvert.ToInt(x.bgtTrlAppCode, 0) == ShareFunc.DBConvert.ToInt(_bgtBudgetSet_M.In_plnTrlAppCode, 0))).FirstOrDefault();
                                // A missing row stops the save with an alert, and the header
                                // updates above are then never completed.
                                if (bgtTrlBudget2 == null)
                                {
                                    MyLibrary.JavaScriptExt.Alert("找不到原始流入會議資料");
                                    return;
                                }
                                if (bgtTrlBudget == null)
                                {
                                    MyLibrary.JavaScriptExt.Alert("找不到原始流出會議資料");
                                    return;
                                }
                                #region bgtTrlBudget
                                using (ShareTable.DAO.bgtTrlBudgetDAO myDB = new ShareTable.DAO.bgtTrlBudgetDAO())
                                {
                                    // Each row is fetched again through this DAO, by number and
                                    // then year, so that Save writes the changes. An outflow
                                    // meeting code that converts to 0 or less is stored as null.
                                    DBModel.bgtTrlBudget bgtTrlBudget_New = myDB.getData(bgtTrlBudget.bgtNo, ShareFunc.DBConvert.ToShort(bgtTrlBudget.bgtYear, 0));
                                    bgtTrlBudget_New.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0) * -1;
                                    bgtTrlBudget_New.bgtTrlPlanCode = tmpKeys["OutbgtTrlPlanCode"];
                                    if (ShareFunc.DBConvert.ToInt(tmpKeys["OutbgtTrlAppCode"], 0) > 0)
                                        bgtTrlBudget_New.bgtTrlAppCode = ShareFunc.DBConvert.ToInt(tmpKeys["OutbgtTrlAppCode"], 0);
                                    else bgtTrlBudget_New.bgtTrlAppCode = null;
                                    bgtTrlBudget_New.ModifyUser = UserName;
                                    bgtTrlBudget_New.ModifyDTime = dtModify;
                                    bgtTrlBudget_New.PassFlag = "1";
                                    // Pass time and pass user are filled only when empty, so an
                                    // existing approval stamp is kept while ModifyUser and
                                    // ModifyDTime record this edit.
                                    if (!(bgtTrlBudget_New.PassDTime.HasValue)) bgtTrlBudget_New.PassDTime = DateTime.Now;
                                    if ((bgtTrlBudget_New.PassUser ?? "").Equals("")) bgtTrlBudget_New.PassUser = UserName;


                                    DBModel.bgtTrlBudget bgtTrlBudget2_New = myDB.getData(bgtTrlBudget2.bgtNo, ShareFunc.DBConvert.ToShort(bgtTrlBudget2.bgtYear, 0));
                                    bgtTrlBudget2_New.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0);
                                    bgtTrlBudget2_New.bgtTrlPlanCode = tmpKeys["InbgtTrlPlanCode"];
                                    bgtTrlBudget2_New.bgtTrlAppCode = ShareFunc.DBConvert.ToInt(tmpKeys["InbgtTrlAppCode"], 0);
                                    bgtTrlBudget2_New.ModifyUser = UserName;
                                    bgtTrlBudget2_New.ModifyDTime = dtModify;
                                    bgtTrlBudget2_New.PassFlag = "1";
                                    if (!(bgtTrlBudget2_New.PassDTime.HasValue)) bgtTrlBudget2_New.PassDTime = DateTime.Now;
                                    if ((bgtTrlBudget2_New.PassUser ?? "").Equals("")) bgtTrlBudget2_New.PassUser = UserName;
                                     

                                    myDB.Save();
                                    myDB.Dispose();
                                }
                                #endregion
                                #region bgtBudget
                                using (ShareTable.DAO.bgtBudgetDAO myDB = new ShareTable.DAO.bgtBudgetDAO())
                                {
                                    // The general budget rows are looked up with the year and
                                    // number of the matched travel rows, because both tables share
                                    // the same numbering for one transfer. The plans are looked up in
                                    // the year that the plan lists show.
                                    DBModel.bgtBudget bgtBudget = myDB.getData(ShareFunc.DBConvert.ToInt(bgtTrlBudget.bgtYear, 0), bgtTrlBudget.bgtNo);                                    
                                    DBModel.codTrlPlanCode codTrlPlanCode;
                                    using (var codTrlPlanCodeDAO = new ShareTable.DAO.codTrlPlanCodeDAO())
                                        codTrlPlanCode = codTrlPlanCodeDAO.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.Out_bgtOutlayYear == 0 ? DefYear : _bgtBudgetSet_M.Out_bgtOutlayYear, 0), tmpKeys["OutbgtTrlPlanCode"]);

                                    // The amount and the plan-derived codes are rewritten from the
                                    // form, and bgtDate becomes today's date at midnight. The
                                    // business-code lookup uses DefYear, while the plan lookup
                                    // uses the outflow outlay year.
                                    bgtBudget.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0) * -1;
                                    bgtBudget.bgtPlanCode = codTrlPlanCode.plnPlanCode.ToString();
                                    bgtBudget.bgtOutlayCode = codTrlPlanCode.plnTrlKind.ToString();
                                    bgtBudget.bgtDepCode = codTrlPlanCode.bgtDepCode.ToString();
                                    bgtBudget.ModifyUser = UserName;
                                    bgtBudget.ModifyDTime = dtModify;
                                    bgtBudget.bgtAccKind = "1";
                                    bgtBudget.bgtDate = dt;
                                    bgtBudget.bgtMarkUnitNo = UnitNo;
                                    using (var codDepBizDAO = new ShareTable.DAO.codDepBizDAO())
                                    {
                                        var codDepBiz = codDepBizDAO.getData2(ShareFunc.DBConvert.ToShort(DefYear, 0), bgtBudget.bgtDepCode);
                                        if (codDepBiz != null) bgtBudget.bgtBizCode = codDepBiz.dpzBizCode;
                                    }
                                    bgtBudget.PassFlag = "1";
                                    if (!(bgtBudget.PassDTime.HasValue)) bgtBudget.PassDTime = dtModify;
                                    if ((bgtBudget.PassUser ?? "").Equals("")) bgtBudget.PassUser = UserName;



                                    DBModel.codTrlPlanCode codTrlPlanCode2;
                                    using (var codTrlPlanCodeDAO = new ShareTable.DAO.codTrlPlanCodeDAO())
                                        codTrlPlanCode2 = codTrlPlanCodeDAO.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.Out_bgtOutlayYear == 0 ? DefYear : _bgtBudgetSet_M.Out_bgtOutlayYear, 0), tmpKeys["InbgtTrlPlanCode"]);

                                    // The inflow general row is the one numbered like the matched
                                    // inflow travel row. It receives the positive amount and the
                                    // inflow plan's codes.
                                    DBModel.bgtBudget bgtBudget2 = myDB.getData(ShareFunc.DBConvert.ToInt(bgtTrlBudget2.bgtYear, 0), bgtTrlBudget2.bgtNo);                         
                                    bgtBudget2.bgtMoney = ShareFunc.DBConvert.ToInt(tmpKeys["In_bgtMoney"], 0);
                                    bgtBudget2.bgtPlanCode = codTrlPlanCode2.plnPlanCode.ToString();
                                    bgtBudget2.bgtOutlayCode = codTrlPlanCode2.plnTrlKind.ToString();
                                    bgtBudget2.bgtDepCode = codTrlPlanCode2.bgtDepCode.ToString();
                                    bgtBudget2.ModifyUser = UserName;
                                    bgtBudget2.ModifyDTime = dtModify;
                                    bgtBudget2.bgtAccKind = "1";
                                    bgtBudget2.bgtDate = dt;
                                    bgtBudget2.bgtMarkUnitNo = UnitNo;
                                    using (var codDepBizDAO = new ShareTable.DAO.codDepBizDAO())
                                    {
                                        var codDepBiz = codDepBizDAO.getData2(ShareFunc.DBConvert.ToShort(DefYear, 0), bgtBudget2.bgtDepCode);
                                        if (codDepBiz != null) bgtBudget2.bgtBizCode = codDepBiz.dpzBizCode;
                                    }
                                    bgtBudget2.PassFlag = "1";
                                    if (!(bgtBudget2.PassDTime.HasValue)) bgtBudget2.PassDTime = dtModify;
                                    if ((bgtBudget2.PassUser ?? "").Equals("")) bgtBudget2.PassUser = UserName;

                                    myDB.Save();
                                    myDB.Dispose();
                                }
                                #endregion
                            }
                            #endregion
                        }
                        // In Modify mode the inflow side is checked with the stored inflow plan
                        // and meeting code, the values from before this edit. The outflow check
                        // below runs in both modes with the posted plan and meeting. An empty
                        // result counts as passing.
                        if (FormStatus == PageFormStatus.Modify)
                        {
                            int _bgsYear = _bgtBudgetSet_M.AbgsYear;
                            int _bgsNoSub = ShareFunc.DBConvert.ToInt(_bgtBudgetSet_M.In_plnTrlAppCode,0);
                            int _bgsYearSub = _bgtBudgetSet_M.AbgsYear;
                            string _bgsPlanCodeSub = _bgtBudgetSet_M.In_plnTrlPlanCode;
                            //* 2015/11/19 計畫會議轉換程式呼叫檢查新增/修改統整 *//
                            chkStr += tmpTrlBudgetTransfer01DAT.Get_fn_GetTrlPlanAppOverCheckBudget(_bgsYearSub, _bgsPlanCodeSub, _bgsYear, _bgsNoSub);

                        }
                        int _bgsYear1 = _bgtBudgetSet_M.AbgsYear;
                        int _bgsNoSub1 = ShareFunc.DBConvert.ToInt(tmpKeys["OutbgtTrlAppCode"],0);
                        int _bgsYearSub1 = _bgtBudgetSet_M.AbgsYear;
                        string _bgsPlanCodeSub1 = tmpKeys["OutbgtTrlPlanCode"];
                        //* 2015/11/19 計畫會議轉換程式呼叫檢查新增/修改統整 *//
                        chkStr += tmpTrlBudgetTransfer01DAT.Get_fn_GetTrlPlanAppOverCheckBudget(_bgsYearSub1, _bgsPlanCodeSub1, _bgsYear1, _bgsNoSub1);

                        // Messages from the checks are concatenated. Any text at all fails the
                        // save, and 錯誤 is appended before the message is shown.
                        if (chkStr.Length == 0)
                        {
                            isOK = true;
                        }
                        else
                        {
                            chkStr = chkStr + "錯誤" + Environment.NewLine;
                            isOK = false;
                        }


                        /*resualt is "True" then TransactionScope Complete*/
                        if (isOK)
                        {
                            // Completing the scope before it is disposed commits every save above.
                            // The startup script waits 50 ms, shows a success alert, reloads the
                            // parent page with &WIN=0 appended to its URL and closes the hosting
                            // window through the parent's script.
                            ts.Complete();
                            string _jsString = @"
setTimeout(function(){
    alert('資料更新成功！');
    parent.location.href = parent.location.href+'&WIN=0';
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                            MyLibrary.JavaScriptExt.RegisterStartupJS("save", _jsString);
                        }
                        else
                            MyLibrary.JavaScriptExt.Alert(chkStr);

                    }
                    catch (Exception e1)
                    {
                        // Only one level of InnerException is unwrapped, and its message is passed
                        // through ToErrorMsg. The scope stays uncompleted, so enlisted work rolls
                        // back.
                        string ExceptionMessage = "資料儲存發生錯誤！" + Environment.NewLine;
                        if (e1.InnerException != null) //判斷式
                        {
                            e1 = e1.InnerException; //有內部例外訊息(inner)，取得內部訊息
                            ExceptionMessage += ShareFunc.DBConvert.ToErrorMsg(e1.Message);
                        }
                        else ExceptionMessage += ShareFunc.DBConvert.ToErrorMsg(e1.Message);
                        MyLibrary.JavaScriptExt.Alert(ExceptionMessage);
                    }
                }
            }
        }

        /// <summary>
        /// 刪除資料
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {

            // The form values are collected, but the deletion works from _bgtBudgetSet_M, the
            // record loaded on the first request.
            Dictionary<string, string> tmpKeys = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpKeys);

            string chkStr = ""; //有錯誤時顯示的訊息

            bool isOK = false; //執行結果
            using (var ts = new System.Transactions.TransactionScope())
            {
                try
                {
                    #region bgtTrlBudgetSet三表
                    // Both set headers are deleted first, by stored year and number. Because
                    // everything runs in one scope, a later failure or a failed check undoes these
                    // deletes as well.
                    using (ShareTable.DAO.bgtTrlBudgetSetDAO myDB = new ShareTable.DAO.bgtTrlBudgetSetDAO())
                    {
                        DBModel.bgtTrlBudgetSet bgtBudgetSet = myDB.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsYear, 0), ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsNo, 0));
                        myDB.Del(bgtBudgetSet);
                        myDB.Save();
                        myDB.Dispose();
                    }
                    using (ShareTable.DAO.bgtBudgetSetDAO myDB = new ShareTable.DAO.bgtBudgetSetDAO())
                    {
                        DBModel.bgtBudgetSet bgtBudgetSet = myDB.getData(ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsYear, 0), ShareFunc.DBConvert.ToShort(_bgtBudgetSet_M.AbgsNo, 0));
                        myDB.Del(bgtBudgetSet);
                        myDB.Save();
                        myDB.Dispose();
                    }

                    System.Data.DataTable dt2 = tmpTrlBudgetTransfer01DAT.getData_bgtTrlBudgetBySet(_bgtBudgetSet_M.AbgsYear, _bgtBudgetSet_M.AbgsNo);
                    var bgtTrlBudgetheader = ShareFunc.DBFunc.ToIList<DBModel.bgtTrlBudget>(dt2).ToList();
                    if (dt2.Rows.Count > 0)
                    {

                        // Unlike the Modify path, the travel pair is chosen by strict sign and
                        // stored plan only, without the meeting code. The first match of each sign
                        // is the one deleted.
                        var bgtTrlBudget = bgtTrlBudgetheader.Where(x => (x.bgtMoney < 0 && (x.bgtTrlPlanCode == _bgtBudgetSet_M.Out_plnTrlPlanCode))).FirstOrDefault();
                        var bgtTrlBudget2 = bgtTrlBudgetheader.Where(x => (x.bgtMoney > 0 && (x.bgtTrlPlanCode == _bgtBudgetSet_M.In_plnTrlPlanCode))).FirstOrDefault();

                        #region bgtTrlBudget
                        using (ShareTable.DAO.bgtTrlBudgetDAO myDB = new ShareTable.DAO.bgtTrlBudgetDAO())
                        {
                            DBModel.bgtTrlBudget bgtTrlBudget_New = myDB.getData(bgtTrlBudget.bgtNo, ShareFunc.DBConvert.ToShort(bgtTrlBudget.bgtYear, 0));
                            DBModel.bgtTrlBudget bgtTrlBudget2_New = myDB.getData(bgtTrlBudget2.bgtNo, ShareFunc.DBConvert.ToShort(bgtTrlBudget2.bgtYear, 0));
                            myDB.Del(bgtTrlBudget_New);
                            myDB.Del(bgtTrlBudget2_New);
                            myDB.Save();
                            myDB.Dispose();
                        }
                        #endregion

                    }

                    #region bgtBudget

                    // General rows are read by the set's year and number and picked by sign alone,
                    // taking the first negative and the first positive row. This DAO's getData
                    // takes year then number, the reverse of the travel DAO.
                    System.Data.DataTable dt3 = tmpTrlBudgetTransfer01DAT.getData_bgtBudgetBySet(_bgtBudgetSet_M.AbgsYear, _bgtBudgetSet_M.AbgsNo);
                    var bgtBudgetheader = ShareFunc.DBFunc.ToIList<DBModel.bgtBudget>(dt3).ToList();
                    if (dt3.Rows.Count > 0)
                    {

                        var bgtBudget = bgtBudgetheader.Where(x => x.bgtMoney < 0).FirstOrDefault();
                        var bgtBudget2 = bgtBudgetheader.Where(x => x.bgtMoney > 0).FirstOrDefault();

                        using (ShareTable.DAO.bgtBudgetDAO myDB = new ShareTable.DAO.bgtBudgetDAO())
                        {
                            DBModel.bgtBudget bgtBudget_New = myDB.getData(ShareFunc.DBConvert.ToShort(bgtBudget.bgtYear, 0), bgtBudget.bgtNo);
                            DBModel.bgtBudget bgtBudget2_New = myDB.getData(ShareFunc.DBConvert.ToShort(bgtBudget2.bgtYear, 0), bgtBudget2.bgtNo);
                            myDB.Del(bgtBudget_New);
                            myDB.Del(bgtBudget2_New);
                            myDB.Save();
                            myDB.Dispose();
                        }
                    }
                    #endregion
                    #endregion

                    // Only the inflow side is checked again after deletion, using the stored
                    // inflow plan and meeting. A non-empty result rolls back the whole delete.
                    int _bgsYear = _bgtBudgetSet_M.AbgsYear;
                    int _bgsNoSub = ShareFunc.DBConvert.ToInt(_bgtBudgetSet_M.In_plnTrlAppCode,0);
                    int _bgsYearSub = _bgtBudgetSet_M.AbgsYear;
                    string _bgsPlanCodeSub = _bgtBudgetSet_M.In_plnTrlPlanCode;
                    //* 2015/11/19 計畫會議轉換程式呼叫檢查新增/修改統整 *//
                    chkStr += tmpTrlBudgetTransfer01DAT.Get_fn_GetTrlPlanAppOverCheckBudget(_bgsYearSub, _bgsPlanCodeSub, _bgsYear, _bgsNoSub);


                    if (chkStr.Length == 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        chkStr = chkStr + "錯誤" + Environment.NewLine;
                        isOK = false;
                    }

                    if (isOK)
                    {
                        ts.Complete();
                        string _jsString = @"
setTimeout(function(){
    alert('資料更新成功！');
    parent.location.href = parent.location.href+'&WIN=0';
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                        MyLibrary.JavaScriptExt.RegisterStartupJS("save", _jsString);
                    }
                    else
                        MyLibrary.JavaScriptExt.Alert(chkStr);

                }
                catch (Exception e1)
                {
                    string ExceptionMessage = "資料刪除發生錯誤！" + Environment.NewLine;
                    if (e1.InnerException != null) //判斷式
                    {
                        e1 = e1.InnerException; //有內部例外訊息(inner)，取得內部訊息
                        ExceptionMessage += ShareFunc.DBConvert.ToErrorMsg(e1.Message);
                    }
                    else ExceptionMessage += ShareFunc.DBConvert.ToErrorMsg(e1.Message);
                    MyLibrary.JavaScriptExt.Alert(ExceptionMessage);
                }
            }
        }
        #endregion
    }
}
