/*
 * Serves the practice and exam navigation page. Every request re-checks the login requirement and
 * rebuilds the user info list from session values; the first load also sets the logo, the login or
 * logout link and the class roots chosen by the TestType query value. Node values hold a prefix
 * and ids joined by underscores. A click in TreeView1 or TreeViewChild passes the matching
 * TreeView1 node to AddOfNodes, which splits the value and loads the next level: banks, then
 * sources, subjects and chapters. Loaded entries are mirrored in TreeViewChild with slash-joined
 * value paths back into TreeView1, and FTKID carries the parsed bank id to the db queries.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    public partial class index1 : System.Web.UI.Page
    {
        /// <summary>
        /// Bank id for the current request only. AddOfNodes parses it from the node value before
        /// AddNodesOfSource, AddNodesOfSubject or AddNodesOfChapter run, and those methods pass it
        /// to db.CreateDataTable and build it into node values and links. As a plain field it
        /// starts at 0 on every request.
        /// </summary>
        private int FTKID;
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on every request, postbacks included, so node clicks are checked too; an
            // empty UserSetting table makes Rows[0] throw, and bool.Parse throws on text other
            // than True or False.
            string strSql = "SELECT IsTrainTestNeedLogin FROM UserSetting";
            DataTable dtbl = Userdb.CreateDataTable(strSql);
            bool isTrainTestNeedLogin = bool.Parse(dtbl.Rows[0]["IsTrainTestNeedLogin"].ToString());

            if (isTrainTestNeedLogin)
            {
                //用户没有登录
                if (Session["UserID"] == null)
                {
                    // Response.Redirect with one argument ends the response, so the rest of the
                    // page code does not run.
                    Response.Redirect("Login.aspx");
                }
            }
            #region 用户个人信息
            // Each session value that is present is HTML-encoded and added as an entry; missing
            // keys are simply left out.
            if (Session["UserID"] != null)
            {
                string str = "";
                if (Session["UserNo"] != null)
                {
                    str += "编号:<span>" + Server.HtmlEncode(Session["UserNo"].ToString()) + "</span></li>";
                   
                }
               
                if (Session["UserName"] != null)
                {
                    str += "<li>姓名:<span>" + Server.HtmlEncode(Session["UserName"].ToString()) + "</span></li>";
                }
                
                if (Session["Duty"] != null)
                {
                     str += "<li>职称:<span>" + Server.HtmlEncode(Session["Duty"].ToString()) + "</span></li>";
                }
               
                if (Session["Office"] != null)
                {
                   str += "<li>科室:<span>" + Server.HtmlEncode(Session["Office"].ToString()) + "</span>";
                }
               
                if (Session["Userkind"] != null)
                {
                     str += "<li>用户类别或单位:<span>" + Server.HtmlEncode(Session["Userkind"].ToString()) + "</span>";
                }
              // A full-width ideographic space is appended for every logged-in user, even when no
              // session field was present.
              str += "\u3000";

                this.ltrUserInfo.Text = str;

            }
            else
            {
                this.ltrUserInfo.Text = "<li><span>未登录</span></li>";
            }
          #endregion
            // This is done on the first load only; the TreeView keeps its nodes in view state, so
            // later clicks work on the restored tree.
            if (!Page.IsPostBack)
            {
                AppInfo.InitTheLocalSelect();
                string ShowCopyright = System.Configuration.ConfigurationSettings.AppSettings["ShowCopyright"];
                // The match is exact and case-sensitive; a missing setting takes the else branch,
                // where IsReg picks between two banner images.
                if (ShowCopyright == "TRUE")
                {
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                }
                else
                {
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                    else
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_12_reg.gif";
                    }
                }
                // The link choice checks UserName, not the UserID used for the login check above.
                if (Session["UserName"] != null)
                {
                    hplLogin.Text = "退出系统";
                    hplLogin.NavigateUrl = "Logout.aspx";
                }
                else
                {
                    hplLogin.Text = "用户登录";
                    hplLogin.NavigateUrl = "Login.aspx";
                }
                InitTreeView();

            }
        }
        #region Web 窗体设计器生成的代码
        override protected void OnInit(System.EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {

        }
        #endregion

        /// <summary>
        /// TestType 1 loads the chapter-practice class roots with prefix "01TKClass". TestType 2
        /// and 3 both load "02TKClass" roots and differ only in the label; AddNodesOfTK reads 3
        /// again and passes it on to RandTest.aspx. Any other or missing TestType leaves TreeView1
        /// and lblName untouched.
        /// </summary>
        private void InitTreeView()
        {
            if (Request.QueryString["TestType"] != null && Request.QueryString["TestType"].ToString() == "1")
            {
                lblName.Text = "章节练习";
                this.TreeView1.Nodes.Clear();
                AddNodesOfTKClass("01TKClass");
                return;
            }
            else if (Request.QueryString["TestType"] != null && Request.QueryString["TestType"].ToString() == "2")
            {
                lblName.Text = "模拟考场";
                this.TreeView1.Nodes.Clear();
                AddNodesOfTKClass("02TKClass");
                return;
            }
            else if (Request.QueryString["TestType"] != null && Request.QueryString["TestType"].ToString() == "3")
            {
                lblName.Text = "考试实测";
                this.TreeView1.Nodes.Clear();
                AddNodesOfTKClass("02TKClass");
                return;
            }
        }


        /// <summary>
        /// Adds one root node per TKClass row in Sortid order, valued parent plus "_" plus
        /// TKClassID, e.g. "01TKClass_5", which AddOfNodes later splits into prefix and class id.
        /// Callers clear TreeView1 first, and no TreeViewChild mirror is made at this level. With
        /// no rows, a single unselectable placeholder node is added.
        /// </summary>
        private void AddNodesOfTKClass(string parent)
        {
            TreeNode childNode;
            string strSql = "Select TKClassID,Class FROM TKClass ORDER BY Sortid";
            DataTable dtbl = Userdb.CreateDataTable(strSql);
            if (dtbl.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl.Rows)
                {
                    childNode = new TreeNode();
                    childNode.Text = "&nbsp;" + dr["Class"].ToString();
                    childNode.Value = parent + "_" + dr["TKClassID"].ToString();
                    childNode.ImageUrl = "~/image/folder.gif";
                    this.TreeView1.Nodes.Add(childNode);
                }
            }
            else
            {
                childNode = new TreeNode();
                childNode.Text = "此项无子结点";
                childNode.SelectAction = TreeNodeSelectAction.None;
                this.TreeView1.Nodes.Add(childNode);
            }
            this.TreeView1.ExpandAll();
        }
        /// <summary>
        /// Loads the banks of class ClassID in Sortid order. With "01TK" each bank becomes a folder
        /// child of selNode valued "01TK_&lt;TKID&gt;", so a click drills down to sources. With
        /// "02TK" the text becomes an anchor that calls MyOpenTest for RandTest.aspx, and the bank
        /// goes only into TreeViewChild, leaving the class node in TreeView1 without children. The
        /// placeholder for an empty class goes under selNode only.
        /// </summary>
        private void AddNodesOfTK(TreeNode selNode,string ClassID ,string parent)
        {//添加题库列表树节点
            string strText = "";
            TreeNode childNode;
            string strSql = "SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid";
            strSql = string.Format(strSql, ClassID);
            DataTable dtbl = Userdb.CreateDataTable(strSql);
            if (dtbl.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl.Rows)
                {
                    strText = dr["TKName"].ToString();
                    childNode = new TreeNode();
                    childNode.Text = "&nbsp;" + strText;
                    childNode.Value = parent + "_" + dr["TKID"].ToString();
                    childNode.ImageUrl = "~/image/folder.gif";
                    if (parent == "02TK")
                    {
                        string newNavigateUrl;
                        // Only TestType 3 is forwarded in the link, URL-encoded; other modes open
                        // RandTest.aspx with the bank id alone.
                        if (Request.QueryString["TestType"] != null && Request.QueryString["TestType"].ToString() == "3")
                        {
                            newNavigateUrl = string.Format("<a href='#' style='text-decoration: none;' " +
                              "onclick='MyOpenTest(\"RandTest.aspx?TKID={0}&TestType={1}\",\"{2}\")'>",
                                    dr["TKID"].ToString(), Server.UrlEncode(Request.QueryString["TestType"].ToString()),
                                    "TKName" + dr["TKID"].ToString());
                        }
                        else
                        {
                            newNavigateUrl = string.Format("<a href='#' style='text-decoration: none;' " +
                                   "onclick='MyOpenTest(\"RandTest.aspx?TKID={0}\",\"{1}\")'>",
                                         dr["TKID"].ToString(),
                                          "TKName" + dr["TKID"].ToString());
                        }
                        string navigateUrlImg = "<img src='image/file.gif' style='border: none; vertical-align: middle;' />";
                        childNode.Text = newNavigateUrl + navigateUrlImg + "&nbsp;" + strText + "</a>";
                        // The icon is already part of the anchor text, so the node's own image is
                        // cleared, and the tooltip shows the plain bank name.
                        childNode.ImageUrl = "";
                        childNode.ToolTip = dr["TKName"].ToString();
                    }
                    TreeNode newNode = new TreeNode();
                    newNode.Text = childNode.Text;
                    // The mirror value is selNode's value, a root here, joined to the child value
                    // by '/', e.g. "01TKClass_5/01TK_12". With the default PathSeparator this is
                    // the ValuePath that TreeView1.FindNode resolves when the mirror is clicked.
                    newNode.Value = selNode.Value + "/" + childNode.Value;
                    newNode.NavigateUrl = childNode.NavigateUrl;
                    newNode.ImageUrl = childNode.ImageUrl;
                    newNode.Target = childNode.Target;
                    newNode.ToolTip = childNode.ToolTip;
                    this.TreeViewChild.Nodes.Add(newNode);

                    if (parent != "02TK") selNode.ChildNodes.Add(childNode);


                }
            }
            else
            {
                childNode = new TreeNode();
                childNode.Text = "此项无子结点";
                childNode.SelectAction = TreeNodeSelectAction.None;
                selNode.ChildNodes.Add(childNode);
            }
            selNode.ExpandAll();
        }
        /// <summary>
        /// Lists every Source row via db.CreateDataTable with FTKID as second argument; the SQL
        /// itself does not filter by bank. Child values take the form
        /// "Source_&lt;FTKID&gt;_&lt;Srcid&gt;", carrying the bank id on to the next level.
        /// </summary>
        private void AddNodesOfSource(TreeNode selNode)
        {
            TreeNode childNode;
            string strSql = "Select Srcid,Source FROM Source";
            DataTable dtbl = db.CreateDataTable(strSql, FTKID);
            if (dtbl.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl.Rows)
                {
                    childNode = new TreeNode();
                    childNode.Text = "&nbsp;" + dr["Source"].ToString();
                    childNode.Value = "Source_" + FTKID + "_" + dr["Srcid"].ToString();
                    childNode.ImageUrl = "~/image/folder.gif";

                    TreeNode newNode = new TreeNode();
                    newNode.Text = childNode.Text;
                    // The three-part path class/bank/source needs selNode to sit under a root;
                    // AddOfNodes calls this only for bank nodes, which do.
                    newNode.Value = selNode.Parent.Value + "/" + selNode.Value + "/" + childNode.Value;
                    newNode.NavigateUrl = childNode.NavigateUrl;
                    newNode.ImageUrl = childNode.ImageUrl;
                    newNode.Target = childNode.Target;
                    newNode.ToolTip = childNode.ToolTip;
                    this.TreeViewChild.Nodes.Add(newNode);
                    selNode.ChildNodes.Add(childNode);
                }
            }
            else
            {
                childNode = new TreeNode();
                childNode.Text = "此项无子结点";
                childNode.SelectAction = TreeNodeSelectAction.None;
                selNode.ChildNodes.Add(childNode);
            }
            selNode.ExpandAll();
        }

        /// <summary>
        /// Takes the subjects that own at least one chapter in source Srcid. A value such as
        /// "Subject_7_3_12" holds the bank, source and subject ids, which is all AddOfNodes needs
        /// to call AddNodesOfChapter.
        /// </summary>
        private void AddNodesOfSubject(TreeNode selNode, string Srcid)
        {
            TreeNode childNode;
            string strSql = "SELECT Sbjid,Subject FROM Subject WHERE Sbjid in (SELECT DISTINCT Sbjid FROM Chapter WHERE Srcid={0})";
            strSql = string.Format(strSql, Srcid);
            DataTable dtbl = db.CreateDataTable(strSql, FTKID);
            if (dtbl.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl.Rows)
                {
                    childNode = new TreeNode();
                    childNode.Text = "&nbsp;" + dr["Subject"].ToString();
                    childNode.Value = "Subject_" + FTKID + "_" + Srcid + "_" + dr["Sbjid"].ToString();
                    childNode.ImageUrl = "~/image/folder.gif";
                   

                       

                    TreeNode newNode = new TreeNode();
                    newNode.Text = childNode.Text;
                    // This four-part path runs root/bank/source/subject, so selNode must have two
                    // ancestors, as a source node under a bank does.
                    newNode.Value = selNode.Parent.Parent.Value + "/" + selNode.Parent.Value
                                                 + "/" + selNode.Value + "/" + childNode.Value;
                    newNode.NavigateUrl = childNode.NavigateUrl;
                    newNode.ImageUrl = childNode.ImageUrl;
                    newNode.Target = childNode.Target;
                    newNode.ToolTip = childNode.ToolTip;
                    this.TreeViewChild.Nodes.Add(newNode);
                    selNode.ChildNodes.Add(childNode);
                }
            }
            else
            {
                childNode = new TreeNode();
                childNode.Text = "此项无子结点";
                childNode.SelectAction = TreeNodeSelectAction.None;
                selNode.ChildNodes.Add(childNode);
            }
            selNode.ExpandAll();
        }
        /// <summary>
        /// Turns the chapters of one subject within one source into links that call MyOpenTest for
        /// Train_Test.aspx with the source, subject, chapter and bank ids. When rows exist they are
        /// added only to TreeViewChild, not under selNode; an empty result puts the placeholder
        /// under selNode instead.
        /// </summary>
        private void AddNodesOfChapter(TreeNode selNode, string Srcid, string Sbjid)
        {
            TreeNode childNode;
            string strSql = "SELECT Cptid,Chapter FROM Chapter WHERE Sbjid={0} AND Srcid={1}";
            strSql = string.Format(strSql, Sbjid, Srcid);
            strSql = string.Format(strSql, Sbjid);
            DataTable dtbl = db.CreateDataTable(strSql, FTKID);
            if (dtbl.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl.Rows)
                {
                    childNode = new TreeNode();
                    string newNavigateUrl;
                    // dr["CptID"] finds the selected Cptid column because DataRow name lookup
                    // falls back to a case-insensitive match.
                    newNavigateUrl = string.Format("<a href='#' style='text-decoration: none;' onclick='MyOpenTest(\"Train_Test.aspx?Srcid={0}&Sbjid={1}&Cptid={2}&TKID={3}\",\"{4}\")'>",
                                    Srcid, Sbjid, dr["CptID"].ToString(), FTKID, "Chapter" + dr["CptID"].ToString());
                    string navigateUrlImg = "<img src='image/file.gif' style='border: none; vertical-align: middle;' />";
                    childNode.Text = newNavigateUrl + navigateUrlImg + "&nbsp;" + dr["Chapter"].ToString() + "</a>";
                    childNode.Value = "Chapter_" + FTKID + "_" + Srcid + "_" + Sbjid + "_" + dr["CptID"].ToString();
                    childNode.ToolTip = dr["Chapter"].ToString();

                    TreeNode newNode = new TreeNode();
                    newNode.Text = childNode.Text;
                    newNode.Value = selNode.Value + "/" + childNode.Value;
                    newNode.NavigateUrl = childNode.NavigateUrl;
                    newNode.ImageUrl = childNode.ImageUrl;
                    newNode.Target = childNode.Target;
                    newNode.ToolTip = childNode.ToolTip;
                    this.TreeViewChild.Nodes.Add(newNode);
                }
            }
            else
            {
                childNode = new TreeNode();
                childNode.Text = "此项无子结点";
                childNode.SelectAction = TreeNodeSelectAction.None;
                selNode.ChildNodes.Add(childNode);
            }
            selNode.ExpandAll();
        }
        /// <summary>
        /// Drops the selected node's children and every mirror before reloading, so clicking the
        /// same node again rebuilds its level instead of adding it twice.
        /// </summary>
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            TreeNode selNode = new TreeNode();
            selNode = this.TreeView1.SelectedNode;
            selNode.ChildNodes.Clear();
            this.TreeViewChild.Nodes.Clear();
            AddOfNodes(selNode);
            CollapsedOtherNodes(selNode);
        }
        protected void TreeViewChild_SelectedNodeChanged(object sender, EventArgs e)
        {
            TreeNode selNode = new TreeNode();
            // The mirror's value is a path, so FindNode maps it back to a TreeView1 node, or null
            // when no node matches; Select makes that node TreeView1's selection before its level
            // is loaded.
            selNode = this.TreeView1.FindNode(this.TreeViewChild.SelectedNode.Value);
            if (selNode == null) return;
            selNode.Select();
            this.TreeViewChild.Nodes.Clear();
            AddOfNodes(selNode);
            CollapsedOtherNodes(selNode);
        }
        /// <summary>
        /// Dispatches on the part before the first underscore. The value "章节练习" or "模拟考场" rebuilds
        /// the roots, class prefixes load banks, bank prefixes load sources, "Source" loads
        /// subjects and "Subject" loads chapters. For example, "Subject_7_3_12" sets FTKID to 7 and
        /// calls AddNodesOfChapter with Srcid 3 and Sbjid 12. The second chain starts with a plain
        /// if, but because the prefixes differ at most one branch runs; any other prefix loads
        /// nothing.
        /// </summary>
        private void AddOfNodes(TreeNode selNode)
        {
            string[] parents = selNode.Value.Split('_');
            if (parents[0] == "章节练习")
            {//根节点
                lblName.Text = "章节练习";
                this.TreeView1.Nodes.Clear();
                AddNodesOfTKClass("01TKClass");
            }
            else if (parents[0] == "01TKClass")
            {//题库分类列表
                AddNodesOfTK(selNode, parents[1],"01TK");
            }
            else if (parents[0] == "01TK")
            {
                FTKID = int.Parse(parents[1]);
                AddNodesOfSource(selNode);
            }
            else if (parents[0] == "Source")
            {
                // Source and Subject nodes serve both the practice chain and the mock chain.
                FTKID = int.Parse(parents[1]);
                AddNodesOfSubject(selNode, parents[2]);
            }
            else if (parents[0] == "Subject")
            {
                FTKID = int.Parse(parents[1]);
                AddNodesOfChapter(selNode, parents[2], parents[3]);
            }
            if (parents[0] == "模拟考场")
            {//根节点
                lblName.Text = "模拟考场";
                this.TreeView1.Nodes.Clear();
                AddNodesOfTKClass("02TKClass");
            }
            else if (parents[0] == "02TKClass")
            {//题库分类列表
                AddNodesOfTK(selNode, parents[1],"02TK");
            }
            else if (parents[0] == "02TK")
            {
                FTKID = int.Parse(parents[1]);
                AddNodesOfSource(selNode);
            }
        }


        /// <summary>
        /// Gives the closed-folder icon back to selNode's siblings, or to all roots when selNode is
        /// a root, and collapses every branch. It then gives selNode and each ancestor the open
        /// icon and expands them, so only the path to the selection stays open.
        /// </summary>
        private void CollapsedOtherNodes(TreeNode selNode)
        {
            //折叠所有结点的前提条件,所有结点的父节点(不包括整个Nodes一级)相同

            TreeNode trnParent = new TreeNode();
            trnParent = selNode.Parent;

            if (trnParent != null)
            {
                foreach (TreeNode node in selNode.Parent.ChildNodes)
                {
                    node.ImageUrl = "~/image/folder.gif";
                }
            }//if
            else
            {
                foreach (TreeNode node in TreeView1.Nodes)
                {
                    node.ImageUrl = "~/image/folder.gif";
                }
            }//else
            foreach (TreeNode node in TreeView1.Nodes)
            {
                node.CollapseAll();
            }
            selNode.ImageUrl = "~/image/folderOpen.gif";
            selNode.Expand();
            // Walks up until Parent is null, that is, past the root.
            for (; trnParent != null; trnParent = trnParent.Parent)
            {
                trnParent.ImageUrl = "~/image/folderOpen.gif";
                trnParent.Expand();
            }
        }


    }
}
