<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_TK_Chapter_Manage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>章节管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tablePrompt" runat="server"><tr><td>请在左侧选择题库的科目。</td></tr></table>
        <table id="tableDatas" runat="server" style="display:none">
            <tr><td>题库：<asp:Label ID="lbName" runat="server" /> 章节管理 <asp:Button ID="btnAdd" runat="server" Text="添加章节" OnClick="btnAdd_Click" /></td></tr>
            <tr><td>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowEditing="GridView1_RowEditing" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnRowCreated="GridView1_RowCreated">
                    <Columns>
                        <asp:TemplateField HeaderText="序号"><ItemTemplate><asp:Label ID="lblNo" runat="server" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="Cptid" HeaderText="编号" />
                        <asp:BoundField DataField="Srcid" HeaderText="来源编号" />
                        <asp:BoundField DataField="Chapter" HeaderText="章节" />
                        <asp:BoundField DataField="Source" HeaderText="来源" />
                        <asp:BoundField DataField="TestCount" HeaderText="题数" />
                        <asp:BoundField DataField="Sortid" HeaderText="排序" />
                        <asp:CommandField ShowEditButton="true" EditText="修改" ButtonType="Button" />
                        <asp:CommandField ShowDeleteButton="true" DeleteText="删除" ButtonType="Button" />
                    </Columns>
                </asp:GridView>
                <asp:Literal ID="lt_MultiPage" runat="server" />
            </td></tr>
        </table>
        <table id="tableAdd" runat="server" style="display:none">
            <tr><td colspan="2"><asp:Label ID="lblCaption" runat="server" /></td></tr>
            <tr><td>来源：</td><td><asp:DropDownList ID="ddlSource" runat="server" /></td></tr>
            <tr><td>章节名称：</td><td><asp:TextBox ID="tbxChapter" runat="server" /></td></tr>
            <tr><td>排序：</td><td><asp:TextBox ID="tbxSort" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="确定" OnClick="btnOK_Click" /> <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
