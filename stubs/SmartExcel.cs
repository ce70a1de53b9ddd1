// 替身（stand-in）：Genersoft 的 SmartExcel 写 Excel 组件的替代品，不是原组件代码。
// 只有调用者用到的成员；经 NuGet 包 NPOI（HSSF）写出真正的 .xls 文件。
// 各页面对枚举的拼写不同（xlsTopMargin / TopMargin / Top 等），这里都列出，取同一值。
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Genersoft.Platform.Application.SmartExcel
{
    public enum MarginTypes
    {
        xlsLeftMargin = 0, LeftMargin = 0, Left = 0,
        xlsRightMargin = 1, RightMargin = 1, Right = 1,
        xlsTopMargin = 2, TopMargin = 2, Top = 2,
        xlsBottomMargin = 3, BottomMargin = 3, Bottom = 3
    }

    public enum ValueTypes
    {
        xlsText = 0, Text = 0, String = 0
    }

    public enum CellFont
    {
        xlsFont1 = 0, Font1 = 0, TextFont25 = 0
    }

    public enum CellAlignment
    {
        xlsLeftAlign = 0, Left = 0,
        xlsCentreAlign = 1, Centered = 1
    }

    public enum CellHiddenLocked
    {
        xlsNormal = 0, Normal = 0, NotHidden = 0
    }

    public class SmartExcel
    {
        private string FFileName;
        private HSSFWorkbook FBook;
        private ISheet FSheet;

        public bool PrintGridLines
        {
            get { return FSheet.IsPrintGridlines; }
            set { FSheet.IsPrintGridlines = value; }
        }

        public void CreateFile(string FileName)
        {
            FFileName = FileName;
            FBook = new HSSFWorkbook();
            FSheet = FBook.CreateSheet("Sheet1");
        }

        //边距单位为英寸
        public void SetMargin(MarginTypes Margin, double Value)
        {
            FSheet.SetMargin((MarginType)(int)Margin, Value);
        }

        //行、列从 1 开始
        public void WriteValue(ValueTypes ValueType, CellFont Font, CellAlignment Alignment, CellHiddenLocked HiddenLocked, int Row, int Col, object Value, int Format)
        {
            IRow row = FSheet.GetRow(Row - 1) ?? FSheet.CreateRow(Row - 1);
            ICell cell = row.GetCell(Col - 1) ?? row.CreateCell(Col - 1);
            cell.SetCellValue(Value == null ? "" : Value.ToString());
            if (Alignment == CellAlignment.Centered)
            {
                ICellStyle style = FBook.CreateCellStyle();
                style.Alignment = HorizontalAlignment.Center;
                cell.CellStyle = style;
            }
        }

        public void CloseFile()
        {
            using (FileStream fs = new FileStream(FFileName, FileMode.Create, FileAccess.Write))
            {
                FBook.Write(fs);
            }
        }
    }
}
