<%@ Page Language="C#" AutoEventWireup="true" Inherits="RandTest_Start2" %>
<%@ Register Src="RefreshOutTime.ascx" TagName="RefreshOutTime" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>考试实测</title>
<script type="text/javascript">
var nowTime = 0;
<asp:Literal ID="ltAllTime" runat="server" />;
<asp:Literal ID="ltSeconds" runat="server" />
function SetTime() {
    var s = allTime - nowTime;
    if (s < 0) s = 0;
    var t = Math.floor(s / 3600) + ':' + Math.floor(s % 3600 / 60) + ':' + (s % 60);
    var els = document.getElementsByClassName('usedTime');
    for (var i = 0; i < els.length; i++) els[i].innerHTML = t;
    nowTime++;
    setTimeout('SetTime()', 1000);
}
</script>
</head>
<body>
<form id="form1" runat="server">
<uc1:RefreshOutTime ID="RefreshOutTime1" runat="server" />
<input type="hidden" id="hdActiveViewIndex" runat="server" />
<div id="msg" runat="server" style="display: none; position: absolute;">请先作答本题，再进入下一题！</div>
<div id="next" runat="server" style="display: none; position: absolute;">下一组题</div>
<asp:Panel ID="plView" runat="server">
<asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
<asp:View ID="View0" runat="server">
<h2>考试实测</h2>
<p>阅读准备就绪后，点击“开始测试”。每题作答后点击“下一题”，全部答完后显示成绩。</p>
<input type="submit" id="btnStart" runat="server" value="开始测试" onserverclick="btnNext_View_ServerClick" />
</asp:View>
<asp:View ID="View1" runat="server">
<div><asp:Label ID="lbMTitle_View1" runat="server" /></div>
<div><asp:Label ID="lbPrompt_View1" runat="server" /></div>
<div><asp:Label ID="lbTitle_View1" runat="server" /></div>
<table>
<tr><td><input type="checkbox" id="cbA_View1" runat="server" /><span id="num1_View1" runat="server">A．</span></td><td><asp:Label ID="lbA_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbB_View1" runat="server" /><span id="num2_View1" runat="server">B．</span></td><td><asp:Label ID="lbB_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbC_View1" runat="server" /><span id="num3_View1" runat="server">C．</span></td><td><asp:Label ID="lbC_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbD_View1" runat="server" /><span id="num4_View1" runat="server">D．</span></td><td><asp:Label ID="lbD_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbE_View1" runat="server" /><span id="num5_View1" runat="server">E．</span></td><td><asp:Label ID="lbE_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbF_View1" runat="server" /><span id="num6_View1" runat="server">F．</span></td><td><asp:Label ID="lbF_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbG_View1" runat="server" /><span id="num7_View1" runat="server">G．</span></td><td><asp:Label ID="lbG_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbH_View1" runat="server" /><span id="num8_View1" runat="server">H．</span></td><td><asp:Label ID="lbH_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbI_View1" runat="server" /><span id="num9_View1" runat="server">I．</span></td><td><asp:Label ID="lbI_View1" runat="server" /></td></tr>
<tr><td><input type="checkbox" id="cbJ_View1" runat="server" /><span id="num0_View1" runat="server">J．</span></td><td><asp:Label ID="lbJ_View1" runat="server" /></td></tr>
</table>
<div><asp:Image ID="lbProgressTest_View1" runat="server" Height="8" BorderWidth="1" /></div>
<div>本题进度：<asp:Label ID="lbOneProgress_View1" runat="server" />　总进度：<asp:Label ID="lbAllProgress_View1" runat="server" />　总时间：<asp:Label ID="lbAllTime_View1" runat="server" />　剩余时间：<span class="usedTime"></span></div>
<div><input type="button" id="btnCalculator_View1" runat="server" value="计算器" /> <input type="submit" id="btnNext_View1" runat="server" value="下一题" onserverclick="btnNext_View_ServerClick" /></div>
</asp:View>
<asp:View ID="View2" runat="server">
<div><asp:Label ID="lbMTitle_View2" runat="server" /></div>
<div><asp:Label ID="lbPrompt_View2" runat="server" /></div>
<div><asp:Label ID="lbTitle_View2" runat="server" /></div>
<table>
<tr id="trA_View2" runat="server"><td><input type="checkbox" id="cbA_View2" runat="server" /><span id="num1_View2" runat="server">A．</span></td><td><asp:Label ID="lbA_View2" runat="server" /></td></tr>
<tr id="trB_View2" runat="server"><td><input type="checkbox" id="cbB_View2" runat="server" /><span id="num2_View2" runat="server">B．</span></td><td><asp:Label ID="lbB_View2" runat="server" /></td></tr>
<tr id="trC_View2" runat="server"><td><input type="checkbox" id="cbC_View2" runat="server" /><span id="num3_View2" runat="server">C．</span></td><td><asp:Label ID="lbC_View2" runat="server" /></td></tr>
<tr id="trD_View2" runat="server"><td><input type="checkbox" id="cbD_View2" runat="server" /><span id="num4_View2" runat="server">D．</span></td><td><asp:Label ID="lbD_View2" runat="server" /></td></tr>
<tr id="trE_View2" runat="server"><td><input type="checkbox" id="cbE_View2" runat="server" /><span id="num5_View2" runat="server">E．</span></td><td><asp:Label ID="lbE_View2" runat="server" /></td></tr>
<tr id="trF_View2" runat="server"><td><input type="checkbox" id="cbF_View2" runat="server" /><span id="num6_View2" runat="server">F．</span></td><td><asp:Label ID="lbF_View2" runat="server" /></td></tr>
<tr id="trG_View2" runat="server"><td><input type="checkbox" id="cbG_View2" runat="server" /><span id="num7_View2" runat="server">G．</span></td><td><asp:Label ID="lbG_View2" runat="server" /></td></tr>
<tr id="trH_View2" runat="server"><td><input type="checkbox" id="cbH_View2" runat="server" /><span id="num8_View2" runat="server">H．</span></td><td><asp:Label ID="lbH_View2" runat="server" /></td></tr>
<tr id="trI_View2" runat="server"><td><input type="checkbox" id="cbI_View2" runat="server" /><span id="num9_View2" runat="server">I．</span></td><td><asp:Label ID="lbI_View2" runat="server" /></td></tr>
<tr id="trJ_View2" runat="server"><td><input type="checkbox" id="cbJ_View2" runat="server" /><span id="num0_View2" runat="server">J．</span></td><td><asp:Label ID="lbJ_View2" runat="server" /></td></tr>
</table>
<div><asp:Image ID="lbProgressTest_View2" runat="server" Height="8" BorderWidth="1" /></div>
<div>本题进度：<asp:Label ID="lbOneProgress_View2" runat="server" />　总进度：<asp:Label ID="lbAllProgress_View2" runat="server" />　总时间：<asp:Label ID="lbAllTime_View2" runat="server" />　剩余时间：<span class="usedTime"></span></div>
<div><input type="button" id="btnCalculator_View2" runat="server" value="计算器" /> <input type="submit" id="btnNext_View2" runat="server" value="下一题" onserverclick="btnNext_View_ServerClick" /></div>
</asp:View>
<asp:View ID="View3" runat="server">
<h2>测试成绩</h2>
<table id="Table1" runat="server" border="1">
<tr><td>题型</td><td>题数</td><td>答对题数</td><td>总分</td><td>得分</td><td>得分率</td></tr>
</table>
<p><a href="index1.aspx?TestType=3">返回考试实测</a></p>
</asp:View>
</asp:MultiView>
</asp:Panel>
</form>
</body>
</html>
