namespace UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer
{
    public partial class Modify
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbltitle;

        protected global::System.Web.UI.WebControls.FormView FormView1;

        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.WebControls.Button btnDelete;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.WebControls.Button btnClose;
    }
}
