<%@ Page Language="C#" AutoEventWireup="true" Inherits="UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer.Modify" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>出國預算流用</title>
    <style>
        body { font-family: sans-serif; }
        th { text-align: right; padding-right: 8px; }
        td { padding: 2px; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbltitle" runat="server" /></h3>
        <asp:FormView ID="FormView1" runat="server" OnDataBound="FormView1_DataBound">
            <ItemTemplate>
                <table>
                    <tr><th>年度</th><td><asp:TextBox ID="txtbgsYear" runat="server" Text='<%# Eval("AbgsYear") %>' /></td></tr>
                    <tr><th>核定號</th><td><asp:TextBox ID="txtbgsNo" runat="server" Text='<%# Eval("AbgsNo") %>' /></td></tr>
                    <tr><th>核定日期</th><td><asp:TextBox ID="txtbgsDate" runat="server" Text='<%# Eval("AbgsDate", "{0:yyyy/MM/dd}") %>' /></td></tr>
                    <tr><th>流出計畫</th><td><asp:DropDownList ID="ddlOutbgtTrlPlanCode" runat="server" /></td></tr>
                    <tr><th>流出會議</th><td><asp:DropDownList ID="ddlOutbgtTrlAppCode" runat="server" /></td></tr>
                    <tr><th>流入計畫</th><td><asp:DropDownList ID="ddlInbgtTrlPlanCode" runat="server" /></td></tr>
                    <tr><th>流入會議</th><td><asp:DropDownList ID="ddlInbgtTrlAppCode" runat="server" /></td></tr>
                    <tr><th>流用金額</th><td><asp:TextBox ID="txtIn_bgtMoney" runat="server" Text='<%# Eval("In_bgtMoney", "{0:0}") %>' /></td></tr>
                    <tr><th>備註</th><td><asp:TextBox ID="txtbgsMemo" runat="server" Width="400" Text='<%# Eval("AbgsMemo") %>' /></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <asp:Panel ID="Panel1" runat="server">
            <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDelete_Click" OnClientClick="return confirm('確定刪除？');" />
            <asp:Button ID="btnSave" runat="server" Text="存檔" OnClick="btnSave_Click" />
            <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose(); return false;" />
        </asp:Panel>
    </form>
    <script type="text/javascript">
        function list(name) { return document.querySelector('select[id$="' + name + '"]'); }
        function getJson(url, done) {
            var xhr = new XMLHttpRequest();
            xhr.open('GET', url);
            xhr.onload = function () { done(xhr.responseText ? JSON.parse(xhr.responseText) : null); };
            xhr.send();
        }
        function title(select) { var o = select.options[select.selectedIndex]; return o ? (o.getAttribute('title') || '') : ''; }
        // Refills the plan's meeting list from ajax01.aspx (year and plan code from the chosen option).
        function fillMeetings(plan, meetings) {
            meetings.options.length = 0;
            meetings.add(new Option('....................', ''));
            if (!plan.value) return;
            getJson('ajax01.aspx?acmYear=' + encodeURIComponent(title(plan).split(':')[0]) + '&plnTrlPlanCode=' + encodeURIComponent(plan.value), function (r) {
                if (r && r.success) r._ddlbgtTrlAppCodeItem.forEach(function (i) { meetings.add(new Option('【' + i.Ivalue + '】 ' + i.IText, i.Ivalue)); });
            });
        }
        // When both plans are chosen, asks whether they may transfer; a refusal clears the plan just chosen.
        function planChanged(prefix) {
            var plan = list('ddl' + prefix + 'bgtTrlPlanCode'), meetings = list('ddl' + prefix + 'bgtTrlAppCode');
            var outPlan = list('ddlOutbgtTrlPlanCode'), inPlan = list('ddlInbgtTrlPlanCode');
            fillMeetings(plan, meetings);
            if (!outPlan.value || !inPlan.value) return;
            getJson('ajax_checkTransferByPlanCode.aspx?selectValue1=' + encodeURIComponent(title(outPlan)) + '&selectValue2=' + encodeURIComponent(title(inPlan)), function (r) {
                if (r && !r.success) {
                    alert(r.msg);
                    plan.value = '';
                    fillMeetings(plan, meetings);
                }
            });
        }
        ['Out', 'In'].forEach(function (prefix) {
            var plan = list('ddl' + prefix + 'bgtTrlPlanCode');
            if (plan) plan.onchange = function () { planChanged(prefix); };
        });
    </script>
</body>
</html>
