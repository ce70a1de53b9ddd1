<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="Admin_RandExamLog_TestAdd1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加必选题</title>
    <script type="text/javascript">
        <asp:Literal ID="ltrVar" runat="server" />
        function $g(name, i) { return document.getElementById(name + i); }
        function CallServer(name, i, ctl) {
            var arg = name + '#' + i;
            if (name == 'TK') arg += '#' + $g('ddlTKClass', i).value;
            else if (name == 'Subject') arg += '#' + $g('ddlTK', i).value;
            else if (name == 'Chapter') arg += '#' + $g('ddlTK', i).value + '#' + $g('ddlSubject', i).value;
            else if (name == 'Style') arg += '#' + $g('ddlTK', i).value + '#' + $g('ddlSubject', i).value + '#' + $g('ddlChapter', i).value;
            else if (name == 'TestNum') arg += '#' + $g('ddlTK', i).value + '#' + $g('ddlSubject', i).value + '#' + $g('ddlChapter', i).value + '#' + $g('ddlStyle', i).value;
            var context = i;
            <%= callback %>;
        }
        var nextCall = { 'TKClass': 'TK', 'TK': 'Subject', 'Subject': 'Chapter', 'Chapter': 'Style', 'Style': 'TestNum' };
        var ctlName = { 'TKClass': 'ddlTKClass', 'TK': 'ddlTK', 'Subject': 'ddlSubject', 'Chapter': 'ddlChapter', 'Style': 'ddlStyle' };
        function ReceiveServerData(result, context) {
            var parts = result.split('#');
            var name = parts[0], i = parts[1];
            if (name == 'TestNum') {
                $g('lblTestCount', i).innerHTML = '(' + parts[2] + ')';
                return;
            }
            var ddl = $g(ctlName[name], i);
            ddl.options.length = 0;
            var items = parts[2].split(';');
            for (var k = 0; k != items.length; k++) {
                var p = items[k].split('@');
                ddl.options.add(new Option(p[0], p[1]));
            }
            CallServer(nextCall[name], i, null);
        }
        window.onload = function () { if (!isReplace && $g('ddlTKClass', 1).options.length == 0) CallServer('TKClass', 1, null); };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblExamName" runat="server" /></h3>
        <table border="1">
            <tr><td>题库类别</td><td>题库</td><td>科目</td><td>章节</td><td>题型</td><td>题量（可抽取数）</td></tr>
            <tr><td><asp:DropDownList ID="ddlTKClass1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle1" runat="server" /></td>
                <td><asp:TextBox ID="tbxTestNum1" runat="server" Width="50" Text="1" /><asp:Label ID="lblTestCount1" runat="server" /></td></tr>
        </table>
        <p><asp:Button ID="btnCreatTest" runat="server" Text="抽取试题" OnClick="btnCreatTest_Click" />
           <asp:Button ID="Button1" runat="server" Text="返回" OnClick="Button1_Click" /></p>
        <p><asp:Label ID="lblSelectTestCount" runat="server" /></p>
        <asp:GridView ID="gvTest" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="选择"><ItemTemplate><input type="checkbox" name="cbbAllTestid" value='<%# Eval("AllTestid") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="AllTestid" HeaderText="编号" />
                <asp:BoundField DataField="Style" HeaderText="题型" />
                <asp:BoundField DataField="Score" HeaderText="分值" />
                <asp:BoundField DataField="MainTitle" HeaderText="题干" />
                <asp:TemplateField HeaderText="操作"><ItemTemplate><a href='Admin_ShowOneTest.aspx?AllTestid=<%# Eval("AllTestid") %>&StyleType=<%# Eval("Type") %>&TKID=<%# Eval("TKID") %>&dbName=fromdb' target="_blank">显示试题</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btnAddSelect" runat="server" Text="添加选定试题" OnClick="btnAddSelect_Click" />
           <asp:Button ID="btnAddAll" runat="server" Text="添加全部试题" OnClick="btnAddAll_Click" /></p>
    </form>
</body>
</html>
