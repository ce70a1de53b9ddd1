<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_TK_Test_Manage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>试题管理</title>
    <script type="text/javascript">
        function MyOpenWindow(url) { window.open(url, '_blank'); }
    </script>
</head>
<body>
<form id="form1" runat="server">
<table id="tablePrompt" runat="server"><tr><td>请在左侧选择章节，或搜索试题。</td></tr></table>
<table id="tbSearch" runat="server" style="display:none"><tr><td>
分类：<asp:DropDownList ID="ddlTKClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTKClass_SelectedIndexChanged" /> 题库：<asp:DropDownList ID="ddlTK" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTK_SelectedIndexChanged" /> 科目：<asp:DropDownList ID="ddlSubject" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSubject_SelectedIndexChanged" /> 章节：<asp:DropDownList ID="ddlChapter" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlChapter_SelectedIndexChanged" /> 题型：<asp:DropDownList ID="ddlStyle" runat="server" />
 关键字：<asp:TextBox ID="tbxSearchWord" runat="server" /> <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
</td></tr></table>
<table id="tableDatas" runat="server" style="display:none">
<tr><td><asp:Label ID="lbName" runat="server" />试题管理 <asp:Button ID="btnAdd_ATEST" runat="server" Text="添加单选题" Visible="false" OnClick="btnAdd_ATEST_Click" /> <asp:Button ID="btnAdd_XTEST" runat="server" Text="添加多选题" Visible="false" OnClick="btnAdd_XTEST_Click" /> <asp:Button ID="btnAdd_BTEST" runat="server" Text="添加B型题" Visible="false" OnClick="btnAdd_BTEST_Click" /> <asp:Button ID="btnAdd_A3TEST" runat="server" Text="添加A3型题" Visible="false" OnClick="btnAdd_A3TEST_Click" /> <asp:Button ID="btnAdd_JDTEST" runat="server" Text="添加简答题" Visible="false" OnClick="btnAdd_JDTEST_Click" /> <asp:Button ID="btnAdd_TKTEST" runat="server" Text="添加填空题" Visible="false" OnClick="btnAdd_TKTEST_Click" /> <asp:Button ID="btnAdd_PDTEST" runat="server" Text="添加判断题" Visible="false" OnClick="btnAdd_PDTEST_Click" /></td></tr>
<tr><td>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="AllTestid,IsFav" OnRowEditing="GridView1_RowEditing" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnRowCreated="GridView1_RowCreated" OnPageIndexChanging="GridView1_PageIndexChanging" OnRowCommand="GridView1_RowCommand">
<Columns>
<asp:TemplateField HeaderText="序号"><ItemTemplate><asp:Label ID="lblNo" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="AllTestid" />
<asp:BoundField DataField="Type" />
<asp:BoundField DataField="MainTitle" HeaderText="题干" />
<asp:BoundField DataField="Style" HeaderText="题型" />
<asp:BoundField DataField="TestNum" HeaderText="题数" />
<asp:TemplateField HeaderText="显示"><ItemTemplate><asp:LinkButton ID="lkbtnTestShow" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="TKID" />
<asp:BoundField DataField="Sbjid" />
<asp:BoundField DataField="Cptid" />
<asp:TemplateField HeaderText="练习"><ItemTemplate><asp:LinkButton ID="btnlock" runat="server" CommandName="Lock" /></ItemTemplate></asp:TemplateField>
<asp:CommandField ShowEditButton="true" EditText="修改" ButtonType="Button" />
<asp:CommandField ShowDeleteButton="true" DeleteText="删除" ButtonType="Button" />
</Columns>
</asp:GridView>
<asp:Literal ID="lt_MultiPage" runat="server" />
</td></tr>
</table>
<table id="tableAdd_ATEST" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_ATEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_ATEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxTitle_ATEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>选项A：</td><td><asp:TextBox ID="tbxA_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>选项B：</td><td><asp:TextBox ID="tbxB_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>选项C：</td><td><asp:TextBox ID="tbxC_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>选项D：</td><td><asp:TextBox ID="tbxD_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>选项E：</td><td><asp:TextBox ID="tbxE_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>选项F：</td><td><asp:TextBox ID="tbxF_ATEST" runat="server" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:DropDownList ID="ddlAnswer_ATEST" runat="server" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_ATEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_ATEST" runat="server" Text="确定" OnClick="btnOK_ATEST_Click" /> <asp:Button ID="btnCancel_ATEST" runat="server" Text="取消" OnClick="btnCancel_ATEST_Click" /></td></tr>
</table>
<table id="tableAdd_XTEST" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_XTEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_XTEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxTitle_XTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>选项A：</td><td><asp:TextBox ID="tbxA_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项B：</td><td><asp:TextBox ID="tbxB_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项C：</td><td><asp:TextBox ID="tbxC_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项D：</td><td><asp:TextBox ID="tbxD_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项E：</td><td><asp:TextBox ID="tbxE_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项F：</td><td><asp:TextBox ID="tbxF_XTEST" runat="server" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:TextBox ID="tbxAnswer_XTEST" runat="server" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_XTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_XTEST" runat="server" Text="确定" OnClick="btnOK_XTEST_Click" /> <asp:Button ID="btnCancel_XTEST" runat="server" Text="取消" OnClick="btnCancel_XTEST_Click" /></td></tr>
</table>
<table id="tableAdd_TKTEST" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_TKTEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_TKTEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxTitle_TKTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:TextBox ID="tbxAnswer_TKTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_TKTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_TKTEST" runat="server" Text="确定" OnClick="btnOK_TKTEST_Click" /> <asp:Button ID="btnCancel_TKTEST" runat="server" Text="取消" OnClick="btnCancel_TKTEST_Click" /></td></tr>
</table>
<table id="tableAdd_JDTEST" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_JDTEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_JDTEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxTitle_JDTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:TextBox ID="tbxAnswer_JDTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_JDTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_JDTEST" runat="server" Text="确定" OnClick="btnOK_JDTEST_Click" /> <asp:Button ID="btnCancel_JDTEST" runat="server" Text="取消" OnClick="btnCancel_JDTEST_Click" /></td></tr>
</table>
<table id="tableAdd_PDTEST" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_PDTEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_PDTEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxTitle_PDTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:DropDownList ID="ddlAnswer_PDTEST" runat="server" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_PDTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_PDTEST" runat="server" Text="确定" OnClick="btnOK_PDTEST_Click" /> <asp:Button ID="btnCancel_PDTEST" runat="server" Text="取消" OnClick="btnCancel_PDTEST_Click" /></td></tr>
</table>
<table id="tbBTest" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_BTEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_BTEST" runat="server" /></td></tr>
<tr><td>题干：</td><td><asp:TextBox ID="tbxMainTitle_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项A：</td><td><asp:TextBox ID="tbxA_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项B：</td><td><asp:TextBox ID="tbxB_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项C：</td><td><asp:TextBox ID="tbxC_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项D：</td><td><asp:TextBox ID="tbxD_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项E：</td><td><asp:TextBox ID="tbxE_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>选项F：</td><td><asp:TextBox ID="tbxF_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_BTEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_BTEST" runat="server" Text="确定" OnClick="btnOK_BTEST_Click" /> <asp:Button ID="btnCancel_BTEST" runat="server" Text="取消" OnClick="btnCancel_BTEST_Click" /></td></tr>
</table>
<table id="tableList_BTEST" runat="server" style="display:none">
<tr><td>共用备选项：<asp:GridView ID="gvBTest" runat="server" AutoGenerateColumns="false">
<Columns><asp:BoundField DataField="MainTitle" HeaderText="题干" /><asp:BoundField DataField="A" HeaderText="A" /><asp:BoundField DataField="B" HeaderText="B" /><asp:BoundField DataField="C" HeaderText="C" /><asp:BoundField DataField="D" HeaderText="D" /><asp:BoundField DataField="E" HeaderText="E" /><asp:BoundField DataField="F" HeaderText="F" /></Columns>
</asp:GridView></td></tr>
<tr><td>小题：<asp:GridView ID="gvBTestItem" runat="server" AutoGenerateColumns="false">
<Columns><asp:BoundField DataField="ItemOrder" HeaderText="顺序" /><asp:BoundField DataField="BTitle" HeaderText="小题题干" /><asp:BoundField DataField="Answer" HeaderText="答案" /></Columns>
</asp:GridView>
<asp:Button ID="LinkBtnAddBTestItem" runat="server" Text="添加小题" OnClick="LinkBtnAddBTestItem_Click" /></td></tr>
</table>
<table id="tbBTestItem" runat="server" style="display:none">
<tr><td>小题题干：</td><td><asp:TextBox ID="tbxBTitle_BTEST" runat="server" Width="400" /></td></tr>
<tr><td>顺序：</td><td><asp:TextBox ID="tbxOldOrder_BTEST" runat="server" /></td></tr>
<tr><td>原题号：</td><td><asp:TextBox ID="tbxOldNum_BTEST" runat="server" /></td></tr>
<tr><td>答案：</td><td><asp:DropDownList ID="ddlAnswer_BTEST" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btnBTestItem_BTEST" runat="server" Text="保存小题" OnClick="btnBTestItem_BTEST_Click" /> <asp:Button ID="btnCancel_BTestItem" runat="server" Text="取消" OnClick="btnCancel_BTestItem_Click" /></td></tr>
</table>
<table id="tableOK_BTEST" runat="server" style="display:none">
<tr><td><asp:Button ID="btnOK_BTEST_a" runat="server" Text="完成试题添加" OnClick="btnOK_BTEST_a_Click" /></td></tr>
</table>
<table id="tbA3Test" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lblCaption_A3TEST" runat="server" /></td></tr>
<tr><td>题型：</td><td><asp:DropDownList ID="ddlStyle_A3TEST" runat="server" /></td></tr>
<tr><td>总题干：</td><td><asp:TextBox ID="tbxMainTitle_A3TEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td>解析：</td><td><asp:TextBox ID="tbxExplain_A3TEST" runat="server" TextMode="MultiLine" Rows="3" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_A3TEST" runat="server" Text="确定" OnClick="btnOK_A3TEST_Click" /> <asp:Button ID="btnCancel_A3TEST" runat="server" Text="取消" OnClick="btnCancel_A3TEST_Click" /></td></tr>
</table>
<table id="tableList_A3TEST" runat="server" style="display:none">
<tr><td>总题干：<asp:GridView ID="gvA3Test" runat="server" AutoGenerateColumns="false">
<Columns><asp:BoundField DataField="FrontTitle" HeaderText="总题干" /></Columns>
</asp:GridView></td></tr>
<tr><td>小题：<asp:GridView ID="gvA3TestItem" runat="server" AutoGenerateColumns="false" OnRowEditing="gvA3TestItem_RowEditing" OnRowDeleting="gvA3TestItem_RowDeleting" OnRowDataBound="gvA3TestItem_RowDataBound" OnRowCreated="gvA3TestItem_RowCreated">
<Columns>
<asp:TemplateField HeaderText="序号"><ItemTemplate><asp:Label ID="lblNo" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="A3TestItemID" /><asp:BoundField DataField="ItemOrder" /><asp:BoundField DataField="OldTestNum" />
<asp:BoundField DataField="MainTitle" HeaderText="小题题干" /><asp:BoundField DataField="A" HeaderText="A" /><asp:BoundField DataField="B" HeaderText="B" /><asp:BoundField DataField="C" HeaderText="C" /><asp:BoundField DataField="D" HeaderText="D" /><asp:BoundField DataField="E" HeaderText="E" /><asp:BoundField DataField="F" HeaderText="F" /><asp:BoundField DataField="Answer" HeaderText="答案" />
<asp:CommandField ShowEditButton="true" EditText="修改" ButtonType="Button" /><asp:CommandField ShowDeleteButton="true" DeleteText="删除" ButtonType="Button" />
</Columns>
</asp:GridView>
<asp:Button ID="LinkBtnAddA3TestItem" runat="server" Text="添加小题" OnClick="LinkBtnAddA3TestItem_Click" /></td></tr>
</table>
<table id="tbA3TestItem" runat="server" style="display:none">
<tr><td colspan="2"><asp:Label ID="lbA3TestItem" runat="server" /></td></tr>
<tr><td>小题题干：</td><td><asp:TextBox ID="tbxA3Title_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>顺序：</td><td><asp:TextBox ID="tbxOldOrder_A3TEST" runat="server" /></td></tr>
<tr><td>原题号：</td><td><asp:TextBox ID="tbxOldNum_A3TEST" runat="server" /></td></tr>
<tr><td>选项A：</td><td><asp:TextBox ID="tbxA_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>选项B：</td><td><asp:TextBox ID="tbxB_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>选项C：</td><td><asp:TextBox ID="tbxC_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>选项D：</td><td><asp:TextBox ID="tbxD_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>选项E：</td><td><asp:TextBox ID="tbxE_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>选项F：</td><td><asp:TextBox ID="tbxF_A3TEST" runat="server" Width="400" /></td></tr>
<tr><td>答案：</td><td><asp:DropDownList ID="ddlAnswer_A3TEST" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btnOK_A3TestItem" runat="server" Text="添加小题" OnClick="btnOK_A3TestItem_Click" /> <asp:Button ID="btnCancel_A3TestItem" runat="server" Text="取消" OnClick="btnCancel_A3TestItem_Click" /></td></tr>
</table>
<table id="tableOK_A3TEST" runat="server" style="display:none">
<tr><td><asp:Button ID="btnOK_A3TEST_a" runat="server" Text="完成试题添加" OnClick="btnOK_A3TEST_a_Click" /></td></tr>
</table>
</form>
</body>
</html>
