<%@ Page Language="C#" AutoEventWireup="true" Inherits="UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>出國預算流用</title>
    <style>
        body { font-family: sans-serif; }
        table { border-collapse: collapse; margin: 8px 0; }
        th, td { border: 1px solid #999; padding: 2px 6px; }
        #divPagination a { margin-right: 6px; }
        #winModify { display: none; position: fixed; top: 5%; left: 5%; width: 90%; height: 85%; background: #fff; border: 2px solid #555; }
        #winModify iframe { width: 100%; height: 100%; border: 0; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="pnlSearch" runat="server">
            計畫 <asp:DropDownList ID="ddlbgtTrlPlanCode" runat="server" />
            會議 <asp:DropDownList ID="ddlbgtTrlAppCode" runat="server" />
            <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
            <asp:Button ID="btnSearch2" runat="server" Text="重新查詢" OnClick="btnSearch2_Click" />
            <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
        </asp:Panel>
        <input type="hidden" id="hdfMenuID" runat="server" />
        <p><a id="lnkNew" href="#" onclick="openModify('New'); return false;">新增流用</a></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="&gt;" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="AbgsYear" HeaderText="年度" />
                <asp:BoundField DataField="AbgsNo" HeaderText="核定號" />
                <asp:BoundField DataField="AbgsDate" HeaderText="核定日期" DataFormatString="{0:yyyy/MM/dd}" />
                <asp:BoundField DataField="Out_plnTrlPlanName" HeaderText="流出計畫" />
                <asp:BoundField DataField="Out_plnTrlAppName" HeaderText="流出會議" />
                <asp:BoundField DataField="In_plnTrlPlanName" HeaderText="流入計畫" />
                <asp:BoundField DataField="In_plnTrlAppName" HeaderText="流入會議" />
                <asp:BoundField DataField="In_bgtMoney" HeaderText="流用金額" DataFormatString="{0:#,0}" />
                <asp:BoundField DataField="AbgsMemo" HeaderText="備註" />
                <asp:TemplateField HeaderText="作業">
                    <ItemTemplate>
                        <a href="#" onclick='<%# "openModify(\"View\", " + Eval("AbgsYear") + ", " + Eval("AbgsNo") + "); return false;" %>'>檢視</a>
                        <a href="#" onclick='<%# "openModify(\"Modify\", " + Eval("AbgsYear") + ", " + Eval("AbgsNo") + "); return false;" %>'>修改</a>
                        <a href="#" onclick='<%# "openModify(\"Del\", " + Eval("AbgsYear") + ", " + Eval("AbgsNo") + "); return false;" %>'>刪除</a>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
    </form>
    <div id="winModify"><iframe id="frmModify" name="frmModify"></iframe></div>
    <script type="text/javascript">
        // Opens Modify.aspx for a transfer (or a new one) in the frame on this page.
        function openModify(status, year, no) {
            var url = 'Modify.aspx?MenuID=' + encodeURIComponent(document.getElementById('hdfMenuID').value) + '&FormStatus=' + status;
            if (status !== 'New') url += '&Keys=' + encodeURIComponent(JSON.stringify({ AbgsYear: year, AbgsNo: no }));
            document.getElementById('frmModify').src = url;
            document.getElementById('winModify').style.display = 'block';
        }
        // Modify's success script closes the frame through this.
        var MyLibraryJs = { JqPluginExt: { fnKendoWindowClose: function () {
            document.getElementById('winModify').style.display = 'none';
            document.getElementById('frmModify').src = 'about:blank';
        } } };
        // Page links from the attributes that the page writes on divPagination.
        (function () {
            var bar = document.getElementById('divPagination');
            var index = +bar.getAttribute('PageIndex'), size = +bar.getAttribute('PageSize'), count = +bar.getAttribute('ItemsCount');
            var pages = size > 0 ? Math.ceil(count / size) : 0;
            var url = location.href.replace(/([?&])pageIndex=\d*/g, '$1').replace(/&WIN=0/g, '').replace(/[?&]+$/, '');
            for (var i = 0; i < pages; i++) {
                var link = document.createElement(i === index ? 'b' : 'a');
                link.textContent = i + 1;
                if (i !== index) link.href = url + (url.indexOf('?') > -1 ? '&' : '?') + 'pageIndex=' + i;
                bar.appendChild(link);
                bar.appendChild(document.createTextNode(' '));
            }
            bar.appendChild(document.createTextNode('共 ' + count + ' 筆'));
        })();
    </script>
</body>
</html>
