<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_TestAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>抽取试题</title>
    <script type="text/javascript">
        var isReplace = false;
        <asp:Literal ID="ltrVar" runat="server" />
    </script>
    <script type="text/javascript">
        function val(id) { var o = document.getElementById(id); return (o && o.value != '') ? o.value : '-2'; }
        function CallServer(action, index, ctl) {
            var arg = action + '#' + index;
            if (action == 'TK') arg += '#' + val('ddlTKClass' + index);
            if (action == 'Subject') arg += '#' + val('ddlTK' + index);
            if (action == 'Chapter') arg += '#' + val('ddlTK' + index) + '#' + val('ddlSubject' + index);
            if (action == 'Style') arg += '#' + val('ddlTK' + index) + '#' + val('ddlSubject' + index) + '#' + val('ddlChapter' + index);
            if (action == 'TestNum') arg += '#' + val('ddlTK' + index) + '#' + val('ddlSubject' + index) + '#' + val('ddlChapter' + index) + '#' + val('ddlStyle' + index);
            var context = action;
            <%= callback %>;
        }
        function FillSelect(id, data) {
            var sel = document.getElementById(id);
            sel.options.length = 0;
            if (data == '') return;
            var items = data.split(';');
            for (var i = 0; i < items.length; i++) {
                var p = items[i].split('@');
                sel.options.add(new Option(p[0], p[1]));
            }
        }
        function ReceiveServerData(result, context) {
            var parts = result.split('#');
            var action = parts[0], index = parts[1], data = parts.slice(2).join('#');
            switch (action) {
                case 'TKClass': FillSelect('ddlTKClass' + index, data); CallServer('TK', index); break;
                case 'TK': FillSelect('ddlTK' + index, data); CallServer('Subject', index); break;
                case 'Subject': FillSelect('ddlSubject' + index, data); CallServer('Chapter', index); break;
                case 'Chapter': FillSelect('ddlChapter' + index, data); CallServer('Style', index); break;
                case 'Style': FillSelect('ddlStyle' + index, data); CallServer('TestNum', index); break;
                case 'TestNum': document.getElementById('lblTestCount' + index).innerHTML = data; break;
            }
        }
        function ShowNextGroup(id, index) {
            var o = document.getElementById('trGroup' + (index + 1));
            if (o && document.getElementById(id).value != '') o.style.display = '';
        }
        function GetTests() {
            var arg = 'button';
            for (var i = 1; i <= 15; i++) {
                var num = isReplace ? (i == 1 ? '1' : '') : document.getElementById('tbxTestNum' + i).value;
                if (num == '' || isNaN(parseInt(num))) continue;
                arg += '#' + val('ddlTK' + i) + '@' + val('ddlSubject' + i) + '@' + val('ddlChapter' + i) + '@' + val('ddlStyle' + i) + '@' + parseInt(num) + '@' + document.getElementById('tbxKeyWord' + i).value.replace(/[#@]/g, '');
            }
            <%= btnCallback %>;
        }
        function btnReceiveServerData(result, context) {
            if (result == 'button_OK') document.getElementById('btnCreatTest').click();
        }
        function MyOpenWindow(url) { window.open(url, '_blank'); }
        window.onload = function () {
            if (isReplace) return;
            for (var i = 1; i <= 15; i++) CallServer('TKClass', i);
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>抽取试题：<asp:Label ID="lblExamName" runat="server" /></h3>
        <table border="1">
            <tr><td></td><td>题库分类</td><td>题库</td><td>科目</td><td>章节</td><td>题型</td><td>可用题数</td><td>抽题数</td><td>关键字</td></tr>
            <tr id="trGroup1"><td>第1组</td>
                <td><asp:DropDownList ID="ddlTKClass1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter1" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle1" runat="server" /></td>
                <td><asp:Label ID="lblTestCount1" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="tbxTestNum1" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord1" size="10" /></td></tr>
            <tr id="trGroup2" style="display:none"><td>第2组</td>
                <td><asp:DropDownList ID="ddlTKClass2" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK2" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject2" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter2" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle2" runat="server" /></td>
                <td><span id="lblTestCount2">0</span></td>
                <td><asp:TextBox ID="tbxTestNum2" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord2" size="10" /></td></tr>
            <tr id="trGroup3" style="display:none"><td>第3组</td>
                <td><asp:DropDownList ID="ddlTKClass3" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK3" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject3" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter3" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle3" runat="server" /></td>
                <td><span id="lblTestCount3">0</span></td>
                <td><asp:TextBox ID="tbxTestNum3" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord3" size="10" /></td></tr>
            <tr id="trGroup4" style="display:none"><td>第4组</td>
                <td><asp:DropDownList ID="ddlTKClass4" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK4" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject4" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter4" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle4" runat="server" /></td>
                <td><span id="lblTestCount4">0</span></td>
                <td><asp:TextBox ID="tbxTestNum4" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord4" size="10" /></td></tr>
            <tr id="trGroup5" style="display:none"><td>第5组</td>
                <td><asp:DropDownList ID="ddlTKClass5" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK5" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject5" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter5" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle5" runat="server" /></td>
                <td><span id="lblTestCount5">0</span></td>
                <td><asp:TextBox ID="tbxTestNum5" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord5" size="10" /></td></tr>
            <tr id="trGroup6" style="display:none"><td>第6组</td>
                <td><asp:DropDownList ID="ddlTKClass6" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK6" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject6" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter6" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle6" runat="server" /></td>
                <td><span id="lblTestCount6">0</span></td>
                <td><asp:TextBox ID="tbxTestNum6" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord6" size="10" /></td></tr>
            <tr id="trGroup7" style="display:none"><td>第7组</td>
                <td><asp:DropDownList ID="ddlTKClass7" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK7" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject7" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter7" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle7" runat="server" /></td>
                <td><span id="lblTestCount7">0</span></td>
                <td><asp:TextBox ID="tbxTestNum7" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord7" size="10" /></td></tr>
            <tr id="trGroup8" style="display:none"><td>第8组</td>
                <td><asp:DropDownList ID="ddlTKClass8" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK8" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject8" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter8" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle8" runat="server" /></td>
                <td><span id="lblTestCount8">0</span></td>
                <td><asp:TextBox ID="tbxTestNum8" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord8" size="10" /></td></tr>
            <tr id="trGroup9" style="display:none"><td>第9组</td>
                <td><asp:DropDownList ID="ddlTKClass9" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK9" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject9" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter9" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle9" runat="server" /></td>
                <td><span id="lblTestCount9">0</span></td>
                <td><asp:TextBox ID="tbxTestNum9" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord9" size="10" /></td></tr>
            <tr id="trGroup10" style="display:none"><td>第10组</td>
                <td><asp:DropDownList ID="ddlTKClass10" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK10" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject10" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter10" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle10" runat="server" /></td>
                <td><span id="lblTestCount10">0</span></td>
                <td><asp:TextBox ID="tbxTestNum10" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord10" size="10" /></td></tr>
            <tr id="trGroup11" style="display:none"><td>第11组</td>
                <td><asp:DropDownList ID="ddlTKClass11" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK11" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject11" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter11" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle11" runat="server" /></td>
                <td><span id="lblTestCount11">0</span></td>
                <td><asp:TextBox ID="tbxTestNum11" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord11" size="10" /></td></tr>
            <tr id="trGroup12" style="display:none"><td>第12组</td>
                <td><asp:DropDownList ID="ddlTKClass12" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK12" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject12" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter12" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle12" runat="server" /></td>
                <td><span id="lblTestCount12">0</span></td>
                <td><asp:TextBox ID="tbxTestNum12" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord12" size="10" /></td></tr>
            <tr id="trGroup13" style="display:none"><td>第13组</td>
                <td><asp:DropDownList ID="ddlTKClass13" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK13" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject13" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter13" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle13" runat="server" /></td>
                <td><span id="lblTestCount13">0</span></td>
                <td><asp:TextBox ID="tbxTestNum13" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord13" size="10" /></td></tr>
            <tr id="trGroup14" style="display:none"><td>第14组</td>
                <td><asp:DropDownList ID="ddlTKClass14" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK14" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject14" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter14" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle14" runat="server" /></td>
                <td><span id="lblTestCount14">0</span></td>
                <td><asp:TextBox ID="tbxTestNum14" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord14" size="10" /></td></tr>
            <tr id="trGroup15" style="display:none"><td>第15组</td>
                <td><asp:DropDownList ID="ddlTKClass15" runat="server" /></td>
                <td><asp:DropDownList ID="ddlTK15" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSubject15" runat="server" /></td>
                <td><asp:DropDownList ID="ddlChapter15" runat="server" /></td>
                <td><asp:DropDownList ID="ddlStyle15" runat="server" /></td>
                <td><span id="lblTestCount15">0</span></td>
                <td><asp:TextBox ID="tbxTestNum15" runat="server" Columns="4" /></td>
                <td><input type="text" id="tbxKeyWord15" size="10" /></td></tr>
        </table>
        <asp:CheckBox ID="ckbNotRepeat" runat="server" Text="避免重复：不抽取最近" /><asp:TextBox ID="tbxDays" runat="server" Columns="4" Text="30" />天内试卷已用过的试题
        <input type="button" value="随机抽题" onclick="GetTests();" />
        <asp:Button ID="btnCreatTest" runat="server" Text="显示抽取的试题" />
        <asp:Button ID="Button1" runat="server" Text="返回" OnClick="Button1_Click" />
        <br /><asp:Label ID="lblSelectTestCount" runat="server" />
        <asp:GridView ID="gvTest" runat="server" AutoGenerateColumns="False"
            OnRowCreated="gvTest_RowCreated" OnRowDataBound="gvTest_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="选择"></asp:TemplateField>
                <asp:BoundField DataField="AllTestid" HeaderText="编号" />
                <asp:BoundField DataField="TKID" HeaderText="题库" />
                <asp:BoundField DataField="Styleid" HeaderText="题型编号" />
                <asp:BoundField DataField="Score" HeaderText="分值" />
                <asp:BoundField DataField="MainTitle" HeaderText="题干" />
                <asp:BoundField DataField="Style" HeaderText="题型" />
                <asp:TemplateField HeaderText="显示"><ItemTemplate><asp:LinkButton ID="lkbtnTestShow" runat="server" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnAddSelect" runat="server" Text="添加选定试题" OnClick="btnAddSelect_Click" />
        <asp:Button ID="btnAddAll" runat="server" Text="添加全部试题" OnClick="btnAddAll_Click" />
    </form>
</body>
</html>
