/*
 * Checks the Excel output. Two ABPOS rows are written into a copy of the template sheet, and the
 * saved workbook is read back with NPOI. A report built without the Company parameter must fail in
 * its constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ReflectionStudio.Core.Database;
using WPFExcelReport;
using Xunit;

public class ReportTests
{
    /// <summary>
    /// This is the order the test expects in the sheet; the sixth column, ABPSOLLMENGE5, is checked
    /// as numeric.
    /// </summary>
    private static readonly string[] columns = { "VORDERDATE", "HLTNUM", "ABPART", "ABPVAR", "LSNAME1", "ABPSOLLMENGE5",
        "ABPAUFKRS", "ABPAUFLFD", "ABPAUFPOS", "VKPAUFKRS", "VKPAUFLFD", "VKPAUFPOS", "SENDDATE", "ABPLIEFDAT", "VKPMENGE1" };

    [Fact]
    public void ReportWritesTheRowsIntoANewSheetOfTheTemplate()
    {
        // Under Mono the template's Windows path is one file name in the working folder.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENVARELPlanningReport.xls"),
            @"C:\intex.w\Report\ZENVAREL\ZENVARELPlanningReport.xls", true);
        INTEXDataSet setUI = new INTEXDataSet();
        for (int r = 0; r < 2; r++)
        {
            DataRow row = setUI.ABPOS.NewRow();
            foreach (string column in columns)
                row[column] = column.Contains("MENGE") ? (object)(r + 12.5m) : column + r;
            // REMARK is not among the expected columns, so the cell just past them must stay
            // empty.
            row["REMARK"] = "REMARK";
            setUI.ABPOS.Rows.Add(row);
        }
        Dictionary<string, Object> dicParamater = new Dictionary<string, Object> { { "Company", "DEMO" }, { "ExcelFile", "X.xls" } };
        EK03YARNReport excelAgent = new EK03YARNReport(dicParamater);
        excelAgent.dsSource = setUI;
        // BaseFunction's parameter constructor creates an ExcelAgent, which the report borrows
        // here.
        excelAgent.exAgent = new EK03YARNData(dicParamater).exAgent;
        excelAgent.WriteExcelReport("EXCEL");

        // The saved name is the report folder plus the Planning path, EK and today's date in
        // yyyyMMdd form.
        string saved = @"C:\intex.w\Report\Planning\采购\EK" + DateTime.Now.ToString("yyyyMMdd") + ".xls";
        using (FileStream file = File.OpenRead(saved))
        {
            // CloneSheet appends the copy, which is read at index 1.
            ISheet sheet = new HSSFWorkbook(file).GetSheetAt(1);
            // The sheet name is picName plus time, with time starting with a digit.
            Assert.Matches("^EK03YARN\\d", sheet.SheetName);
            // The header stays in the first row, so data rows start at index 1.
            Assert.Equal("VORDERDATE", sheet.GetRow(0).GetCell(0).StringCellValue);
            for (int r = 0; r < 2; r++)
            {
                IRow row = sheet.GetRow(r + 1);
                for (int c = 0; c < columns.Length; c++)
                    Assert.Equal(columns[c].Contains("MENGE") ? (r + 12.5).ToString() : columns[c] + r, row.GetCell(c).ToString());
                Assert.Null(row.GetCell(columns.Length));
                Assert.Equal(CellType.Numeric, row.GetCell(5).CellType);
            }
        }
    }

    [Fact]
    public void ReportWithoutCompanyThrows()
    {
        // A dictionary indexer with no "Company" key throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => new EK03YARNReport(new Dictionary<string, Object> { { "ExcelFile", "X.xls" } }));
    }
}
