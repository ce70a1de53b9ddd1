<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Admin_User" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCption" runat="server" /></h3>
        <table>
            <tr><td>编号：</td><td><asp:TextBox ID="txbUserNO" runat="server" /></td></tr>
            <tr><td>姓名：</td><td><asp:TextBox ID="txbUserName" runat="server" /></td></tr>
            <tr><td>权限：</td><td><asp:RadioButtonList ID="rblUserPower" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="1">超级用户</asp:ListItem>
                <asp:ListItem Value="2" Selected="True">普通用户</asp:ListItem>
                <asp:ListItem Value="3">出题用户</asp:ListItem>
                <asp:ListItem Value="4">科室出题用户</asp:ListItem>
                <asp:ListItem Value="5">领导用户</asp:ListItem>
                <asp:ListItem Value="6">公用帐户</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>密码：</td><td><asp:TextBox ID="tbxUserPSW" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="rqUserPSW" runat="server" ControlToValidate="tbxUserPSW" ErrorMessage="请填写密码" />
                <asp:Label ID="lblPswMsg" runat="server" /></td></tr>
            <tr><td>性别：</td><td><asp:RadioButtonList ID="rblUserSex" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="男" Selected="True">男</asp:ListItem>
                <asp:ListItem Value="女">女</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>出生日期：</td><td><asp:TextBox ID="tbxYear" runat="server" Width="50" />年
                <asp:DropDownList ID="ddlMonth" runat="server">
                    <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem>
                    <asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem>
                    <asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem>
                </asp:DropDownList>月
                <asp:DropDownList ID="ddlDay" runat="server">
                    <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem>
                    <asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem>
                    <asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem>
                    <asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>16</asp:ListItem>
                    <asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem>
                    <asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem><asp:ListItem>24</asp:ListItem>
                    <asp:ListItem>25</asp:ListItem><asp:ListItem>26</asp:ListItem><asp:ListItem>27</asp:ListItem><asp:ListItem>28</asp:ListItem>
                    <asp:ListItem>29</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>31</asp:ListItem>
                </asp:DropDownList>日</td></tr>
            <tr><td>电话：</td><td><asp:TextBox ID="txbUserTel" runat="server" /></td></tr>
            <tr><td>住址：</td><td><asp:TextBox ID="txbUserAddress" runat="server" /></td></tr>
            <tr><td>锁定：</td><td><asp:RadioButtonList ID="rblIsLock" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="TRUE">是</asp:ListItem>
                <asp:ListItem Value="FALSE" Selected="True">否</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>用户类别：</td><td><asp:DropDownList ID="ddlUserKind" runat="server" /></td></tr>
            <tr><td>科室：</td><td><asp:DropDownList ID="ddlOffice" runat="server" /></td></tr>
            <tr><td>职称：</td><td><asp:DropDownList ID="ddlDuty" runat="server" /></td></tr>
            <tr><td>身份证号：</td><td><asp:TextBox ID="txbUserIdCard" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="确定" OnClick="btnOK_Click" />
                <a href="Admin_User_Manage.aspx">返回用户管理</a></td></tr>
        </table>
        <asp:Label ID="lblMsg" runat="server" />
    </form>
</body>
</html>
