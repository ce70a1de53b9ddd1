<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="Admin_RandExamLog_TestAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机试卷抽题规则</title>
    <script type="text/javascript">
        <asp:Literal ID="ltrAction" runat="server" />;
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
        var loaded = {};
        function LoadGroup(i) {
            if (loaded[i]) return;
            loaded[i] = true;
            CallServer('TKClass', i, null);
        }
        function ShowNextGroup(id, i) {
            if (document.getElementById(id).value == '' || i >= 15) return;
            $g('trGroup', i + 1).style.display = '';
            LoadGroup(i + 1);
        }
        function AddGroups() {
            var arg = 'button';
            for (var i = 1; i != 16; i++) {
                var n = $g('tbxTestNum', i).value;
                if ($g('trGroup', i).style.display == 'none' || n == '') continue;
                arg += '#' + $g('ddlTK', i).value + '@' + $g('ddlSubject', i).value + '@' + $g('ddlChapter', i).value
                    + '@' + $g('ddlStyle', i).value + '@' + parseInt(n, 10) + '@' + i;
            }
            <%= btnCallback %>;
        }
        function btnReceiveServerData(result, context) {
            var parts = result.split('#');
            if (parts.length > 1) alert(parts[1]);
            location.href = 'Admin_RandExamLog_Test.aspx' + location.search.replace('ExamLogID=', 'RandExamLogID=');
        }
        window.onload = function () { if (action == 'add') LoadGroup(1); };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCption" runat="server" /></h3>
        <table border="1">
            <tr><td></td><td>题库类别</td><td>题库</td><td>科目</td><td>章节</td><td>题型</td><td>题量（可抽取数）</td></tr>
            <tr id="trGroup1"><td>第1组</td>
                <td><asp:DropDownList ID="ddlTKClass1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle1" runat="server" /></td>
                <td><asp:TextBox ID="tbxTestNum1" runat="server" Width="50" /><asp:Label ID="lblTestCount1" runat="server" />
                    <asp:RangeValidator ID="rangeValidator1" runat="server" ControlToValidate="tbxTestNum1" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup2" style="display:none"><td>第2组</td>
                <td><asp:DropDownList ID="ddlTKClass2" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK2" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject2" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter2" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle2" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum2" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount2" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator2" runat="server" ControlToValidate="tbxTestNum2" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup3" style="display:none"><td>第3组</td>
                <td><asp:DropDownList ID="ddlTKClass3" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK3" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject3" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter3" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle3" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum3" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount3" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator3" runat="server" ControlToValidate="tbxTestNum3" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup4" style="display:none"><td>第4组</td>
                <td><asp:DropDownList ID="ddlTKClass4" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK4" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject4" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter4" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle4" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum4" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount4" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator4" runat="server" ControlToValidate="tbxTestNum4" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup5" style="display:none"><td>第5组</td>
                <td><asp:DropDownList ID="ddlTKClass5" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK5" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject5" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter5" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle5" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum5" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount5" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator5" runat="server" ControlToValidate="tbxTestNum5" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup6" style="display:none"><td>第6组</td>
                <td><asp:DropDownList ID="ddlTKClass6" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK6" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject6" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter6" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle6" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum6" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount6" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator6" runat="server" ControlToValidate="tbxTestNum6" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup7" style="display:none"><td>第7组</td>
                <td><asp:DropDownList ID="ddlTKClass7" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK7" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject7" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter7" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle7" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum7" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount7" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator7" runat="server" ControlToValidate="tbxTestNum7" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup8" style="display:none"><td>第8组</td>
                <td><asp:DropDownList ID="ddlTKClass8" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK8" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject8" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter8" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle8" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum8" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount8" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator8" runat="server" ControlToValidate="tbxTestNum8" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup9" style="display:none"><td>第9组</td>
                <td><asp:DropDownList ID="ddlTKClass9" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK9" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject9" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter9" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle9" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum9" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount9" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator9" runat="server" ControlToValidate="tbxTestNum9" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup10" style="display:none"><td>第10组</td>
                <td><asp:DropDownList ID="ddlTKClass10" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK10" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject10" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter10" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle10" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum10" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount10" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator10" runat="server" ControlToValidate="tbxTestNum10" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup11" style="display:none"><td>第11组</td>
                <td><asp:DropDownList ID="ddlTKClass11" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK11" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject11" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter11" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle11" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum11" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount11" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator11" runat="server" ControlToValidate="tbxTestNum11" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup12" style="display:none"><td>第12组</td>
                <td><asp:DropDownList ID="ddlTKClass12" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK12" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject12" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter12" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle12" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum12" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount12" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator12" runat="server" ControlToValidate="tbxTestNum12" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup13" style="display:none"><td>第13组</td>
                <td><asp:DropDownList ID="ddlTKClass13" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK13" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject13" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter13" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle13" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum13" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount13" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator13" runat="server" ControlToValidate="tbxTestNum13" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup14" style="display:none"><td>第14组</td>
                <td><asp:DropDownList ID="ddlTKClass14" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK14" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject14" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter14" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle14" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum14" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount14" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator14" runat="server" ControlToValidate="tbxTestNum14" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
            <tr id="trGroup15" style="display:none"><td>第15组</td>
                <td><asp:DropDownList ID="ddlTKClass15" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlTK15" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlSubject15" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlChapter15" runat="server" EnableViewState="false" /></td>
                <td><asp:DropDownList ID="ddlStyle15" runat="server" EnableViewState="false" /></td>
                <td><asp:TextBox ID="tbxTestNum15" runat="server" EnableViewState="false" Width="50" /><asp:Label ID="lblTestCount15" runat="server" EnableViewState="false" />
                    <asp:RangeValidator ID="rangeValidator15" runat="server" ControlToValidate="tbxTestNum15" Type="Integer" MinimumValue="0" MaximumValue="500" ErrorMessage="题量超出可抽取的数目" Display="Dynamic" /></td></tr>
        </table>
        <p><input type="button" id="Button1" runat="server" value="添加抽题规则" onclick="AddGroups()" />
           <asp:Button ID="btnOK" runat="server" Text="保存修改" OnClick="btnOK_Click" />
           <asp:Button ID="btnBack" runat="server" Text="返回" CausesValidation="false" OnClick="btnBack_Click" /></p>
    </form>
</body>
</html>
