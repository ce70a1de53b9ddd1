/*
 * Generates orderings of a character array into a shared static list, dropping any whose third
 * character is '4' or that contain "35" or "53". Also computes factorials recursively.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

public partial class Light : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public static List<string> list = new List<string>();
    /// <summary>
    /// Fixes each candidate at beg, recurses, then swaps back so the array is restored; "345" adds
    /// "345" and "543". Repeated characters add repeats, nothing here clears list, and inputs
    /// shorter than 3 throw at s[2].
    /// </summary>
    public static void Func(char[] n, int beg, int end)
    {
        if (beg == end)
        {//最后一个元素，全组合打印出来
            string s = new string(n);
            while (s[2] == '4')
            {
                return;
            }
            while (s.Contains("35") || s.Contains("53"))
            {
                return;
            }
            list.Add(s);
            return;
        }
        else
        {
            for (int i = beg; i <= end; i++)
            {
                Swap(n, beg, i);
                Func(n, beg + 1, end);
                Swap(n, beg, i);
            }
        }
    }
    public static void Swap(char[] n, int a, int b)
    {
        char c = n[a];
        n[a] = n[b];
        n[b] = c;
    }
    /// <summary>
    /// Func(4) returns 4*3*2*1 = 24; a negative n throws ArgumentException.
    /// </summary>
    public static int Func(int n)
    {
        if (n < 0)
        {
            throw new System.ArgumentException("不能小于0");
        }
        else if (n == 0 || n == 1)
        {
            return 1;
        }
        else
        {
            return n * Func(n - 1);
        }
    }
}
