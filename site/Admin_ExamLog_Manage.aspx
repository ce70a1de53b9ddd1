<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>统一命题试卷管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            试卷名称：<asp:TextBox ID="txbExamName" runat="server" />
            出题人：<asp:TextBox ID="txbAddUser" runat="server" />
            考试开始日期：<asp:DropDownList ID="ddlYear" runat="server"><asp:ListItem Value="-1">年</asp:ListItem><asp:ListItem Value="2020">2020</asp:ListItem><asp:ListItem Value="2021">2021</asp:ListItem><asp:ListItem Value="2022">2022</asp:ListItem><asp:ListItem Value="2023">2023</asp:ListItem><asp:ListItem Value="2024">2024</asp:ListItem><asp:ListItem Value="2025">2025</asp:ListItem><asp:ListItem Value="2026">2026</asp:ListItem><asp:ListItem Value="2027">2027</asp:ListItem><asp:ListItem Value="2028">2028</asp:ListItem><asp:ListItem Value="2029">2029</asp:ListItem><asp:ListItem Value="2030">2030</asp:ListItem><asp:ListItem Value="2031">2031</asp:ListItem><asp:ListItem Value="2032">2032</asp:ListItem><asp:ListItem Value="2033">2033</asp:ListItem><asp:ListItem Value="2034">2034</asp:ListItem><asp:ListItem Value="2035">2035</asp:ListItem></asp:DropDownList>
            <asp:DropDownList ID="ddlMonth" runat="server"><asp:ListItem Value="-1">月</asp:ListItem><asp:ListItem Value="01">01</asp:ListItem><asp:ListItem Value="02">02</asp:ListItem><asp:ListItem Value="03">03</asp:ListItem><asp:ListItem Value="04">04</asp:ListItem><asp:ListItem Value="05">05</asp:ListItem><asp:ListItem Value="06">06</asp:ListItem><asp:ListItem Value="07">07</asp:ListItem><asp:ListItem Value="08">08</asp:ListItem><asp:ListItem Value="09">09</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem></asp:DropDownList>
            <asp:DropDownList ID="ddlDay" runat="server"><asp:ListItem Value="-1">日</asp:ListItem><asp:ListItem Value="01">01</asp:ListItem><asp:ListItem Value="02">02</asp:ListItem><asp:ListItem Value="03">03</asp:ListItem><asp:ListItem Value="04">04</asp:ListItem><asp:ListItem Value="05">05</asp:ListItem><asp:ListItem Value="06">06</asp:ListItem><asp:ListItem Value="07">07</asp:ListItem><asp:ListItem Value="08">08</asp:ListItem><asp:ListItem Value="09">09</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem><asp:ListItem Value="17">17</asp:ListItem><asp:ListItem Value="18">18</asp:ListItem><asp:ListItem Value="19">19</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="21">21</asp:ListItem><asp:ListItem Value="22">22</asp:ListItem><asp:ListItem Value="23">23</asp:ListItem><asp:ListItem Value="24">24</asp:ListItem><asp:ListItem Value="25">25</asp:ListItem><asp:ListItem Value="26">26</asp:ListItem><asp:ListItem Value="27">27</asp:ListItem><asp:ListItem Value="28">28</asp:ListItem><asp:ListItem Value="29">29</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="31">31</asp:ListItem></asp:DropDownList>
            <asp:Button ID="btnFind" runat="server" Text="查询" OnClick="btnFind_Click" />
            <asp:Button ID="btnShowAll" runat="server" Text="显示全部" OnClick="btnShowAll_Click" />
        </div>
        <table id="tableExamLog" runat="server" border="1">
            <tr><td colspan="10">统一命题试卷管理</td></tr>
            <tr><td colspan="10"><asp:Button ID="btnAdd" runat="server" Text="添加试卷" OnClick="btnAdd_Click" />
                <asp:Button ID="btnOK" runat="server" Text="删除选定的试卷" OnClick="btnOK_Click" OnClientClick="return confirm('确定要删除选定的试卷吗？');" /></td></tr>
            <tr><td>选择</td><td>编号</td><td>试卷名称</td><td>题数</td><td>总分</td><td>开始时间</td><td>结束时间</td><td>考试时长</td><td>已结束</td><td>操作</td></tr>
        </table>
        <asp:Literal ID="lt_MultiPage" runat="server" />
    </form>
</body>
</html>
