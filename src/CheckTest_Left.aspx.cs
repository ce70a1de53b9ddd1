/*
 * Builds a three-level navigation tree on first load. The top level has one node per TKClass,
 * ordered by SortID. Under each class is one node per TK in that class. Under each TK are six
 * fixed leaf nodes linking to CheckTest_Main.aspx with the question type and TKID. Only the leaves
 * have URLs; class and bank nodes just group them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class CheckTest_Left : System.Web.UI.Page
{
    protected TreeView TreeView1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {

        // Built only on the first request; postbacks leave the tree unchanged.
        if (!IsPostBack)
        {
            TreeView1.Nodes.Clear();

            #region//树形结构

            string sql = "Select TKClassID,Class FROM TKClass ORDER BY SortID";
            DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                int TKClassID = int.Parse(dr["TKClassID"].ToString());
                string Class = dr["Class"].ToString();

                TreeNode NodeC = new TreeNode();
                NodeC.Text = Class;
                TreeView1.Nodes.Add(NodeC);

                // Runs one query per class. TKClassID came from int.Parse, so only digits reach
                // the SQL.
                sql = "Select TKID,TKName FROM TK WHERE TKClassID={0} ORDER BY SortID";
                sql = string.Format(sql, TKClassID);
                DataTable dt2 = EvviTro.Userdb.CreateDataTable(sql);
                foreach (DataRow dr2 in dt2.Rows)
                {
                    string tkid = dr2["TKID"].ToString();
                    string tkname = dr2["TKName"].ToString();

                    TreeNode NodeTK = new TreeNode();
                    NodeTK.Text = tkname;
                    NodeC.ChildNodes.Add(NodeTK);

                    // Adds six leaves per bank, in the same order each time. TestStyle names the
                    // question type passed to CheckTest_Main.aspx.
                    TreeNode NodeA = new TreeNode();
                    NodeA.Text = "ATest";
                    NodeA.NavigateUrl = "CheckTest_Main.aspx?TestStyle=ATest&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodeA);

                    TreeNode NodeB = new TreeNode();
                    NodeB.Text = "XTest";
                    NodeB.NavigateUrl = "CheckTest_Main.aspx?TestStyle=XTest&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodeB);

                    TreeNode NodeA3 = new TreeNode();
                    NodeA3.Text = "A3Test";
                    NodeA3.NavigateUrl = "CheckTest_Main.aspx?TestStyle=A3Test&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodeA3);

                    TreeNode NodeBT = new TreeNode();
                    NodeBT.Text = "BTest";
                    NodeBT.NavigateUrl = "CheckTest_Main.aspx?TestStyle=BTest&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodeBT);

                    TreeNode NodJD = new TreeNode();
                    NodJD.Text = "JDTest";
                    NodJD.NavigateUrl = "CheckTest_Main.aspx?TestStyle=JDTest&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodJD);

                    TreeNode NodePD = new TreeNode();
                    NodePD.Text = "PDTest";
                    NodePD.NavigateUrl = "CheckTest_Main.aspx?TestStyle=PDTest&TKID=" + tkid;
                    NodeTK.ChildNodes.Add(NodePD);
                }
            }

            #endregion
            // Collapses the tree so it opens showing only the class nodes.
            TreeView1.CollapseAll();
        }
    }
}
