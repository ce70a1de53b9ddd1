<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机命题试卷管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>试卷名称：<asp:TextBox ID="txbExamName" runat="server" />
           出题人：<asp:TextBox ID="txbAddUser" runat="server" />
           考试时间：<asp:DropDownList ID="ddlYear" runat="server"><asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="2008">2008年</asp:ListItem><asp:ListItem Value="2009">2009年</asp:ListItem><asp:ListItem Value="2010">2010年</asp:ListItem><asp:ListItem Value="2011">2011年</asp:ListItem><asp:ListItem Value="2012">2012年</asp:ListItem><asp:ListItem Value="2013">2013年</asp:ListItem><asp:ListItem Value="2014">2014年</asp:ListItem><asp:ListItem Value="2015">2015年</asp:ListItem><asp:ListItem Value="2016">2016年</asp:ListItem><asp:ListItem Value="2017">2017年</asp:ListItem><asp:ListItem Value="2018">2018年</asp:ListItem><asp:ListItem Value="2019">2019年</asp:ListItem><asp:ListItem Value="2020">2020年</asp:ListItem><asp:ListItem Value="2021">2021年</asp:ListItem><asp:ListItem Value="2022">2022年</asp:ListItem><asp:ListItem Value="2023">2023年</asp:ListItem><asp:ListItem Value="2024">2024年</asp:ListItem><asp:ListItem Value="2025">2025年</asp:ListItem><asp:ListItem Value="2026">2026年</asp:ListItem><asp:ListItem Value="2027">2027年</asp:ListItem><asp:ListItem Value="2028">2028年</asp:ListItem><asp:ListItem Value="2029">2029年</asp:ListItem><asp:ListItem Value="2030">2030年</asp:ListItem><asp:ListItem Value="2031">2031年</asp:ListItem><asp:ListItem Value="2032">2032年</asp:ListItem><asp:ListItem Value="2033">2033年</asp:ListItem><asp:ListItem Value="2034">2034年</asp:ListItem><asp:ListItem Value="2035">2035年</asp:ListItem></asp:DropDownList>
           <asp:DropDownList ID="ddlMonth" runat="server"><asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="01">1月</asp:ListItem><asp:ListItem Value="02">2月</asp:ListItem><asp:ListItem Value="03">3月</asp:ListItem><asp:ListItem Value="04">4月</asp:ListItem><asp:ListItem Value="05">5月</asp:ListItem><asp:ListItem Value="06">6月</asp:ListItem><asp:ListItem Value="07">7月</asp:ListItem><asp:ListItem Value="08">8月</asp:ListItem><asp:ListItem Value="09">9月</asp:ListItem><asp:ListItem Value="10">10月</asp:ListItem><asp:ListItem Value="11">11月</asp:ListItem><asp:ListItem Value="12">12月</asp:ListItem></asp:DropDownList>
           <asp:DropDownList ID="ddlDay" runat="server"><asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="01">1日</asp:ListItem><asp:ListItem Value="02">2日</asp:ListItem><asp:ListItem Value="03">3日</asp:ListItem><asp:ListItem Value="04">4日</asp:ListItem><asp:ListItem Value="05">5日</asp:ListItem><asp:ListItem Value="06">6日</asp:ListItem><asp:ListItem Value="07">7日</asp:ListItem><asp:ListItem Value="08">8日</asp:ListItem><asp:ListItem Value="09">9日</asp:ListItem><asp:ListItem Value="10">10日</asp:ListItem><asp:ListItem Value="11">11日</asp:ListItem><asp:ListItem Value="12">12日</asp:ListItem><asp:ListItem Value="13">13日</asp:ListItem><asp:ListItem Value="14">14日</asp:ListItem><asp:ListItem Value="15">15日</asp:ListItem><asp:ListItem Value="16">16日</asp:ListItem><asp:ListItem Value="17">17日</asp:ListItem><asp:ListItem Value="18">18日</asp:ListItem><asp:ListItem Value="19">19日</asp:ListItem><asp:ListItem Value="20">20日</asp:ListItem><asp:ListItem Value="21">21日</asp:ListItem><asp:ListItem Value="22">22日</asp:ListItem><asp:ListItem Value="23">23日</asp:ListItem><asp:ListItem Value="24">24日</asp:ListItem><asp:ListItem Value="25">25日</asp:ListItem><asp:ListItem Value="26">26日</asp:ListItem><asp:ListItem Value="27">27日</asp:ListItem><asp:ListItem Value="28">28日</asp:ListItem><asp:ListItem Value="29">29日</asp:ListItem><asp:ListItem Value="30">30日</asp:ListItem><asp:ListItem Value="31">31日</asp:ListItem></asp:DropDownList>
           <asp:Button ID="btnFind" runat="server" Text="查询" OnClick="btnFind_Click" />
           <asp:Button ID="btnShowAll" runat="server" Text="显示全部" OnClick="btnShowAll_Click" /></p>
        <table id="tableRandExamLog" runat="server" border="1">
            <tr><td colspan="11">随机命题试卷管理</td></tr>
            <tr><td colspan="11"><asp:Button ID="btnAdd" runat="server" Text="添加试卷" OnClick="btnAdd_Click" />
                <asp:Button ID="btnDeleteSelect" runat="server" Text="删除选定试卷" OnClick="btnDeleteSelect_Click" OnClientClick="return confirm('确定要删除选定的试卷吗？');" /></td></tr>
            <tr><td>选择</td><td>编号</td><td>试卷名称</td><td>题量</td><td>总分</td><td>开始时间</td><td>结束时间</td><td>考试时长</td><td>已结束</td><td></td><td>操作</td></tr>
        </table>
        <p><asp:Literal ID="lt_MultiPage" runat="server" /></p>
    </form>
</body>
</html>
