using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ReflectionStudio.Core.Excel
{
    /// <summary>
    /// Writes a report into a copy of a sheet of an .xls template, through NPOI.
    /// </summary>
    public class ExcelAgent
    {
        public string Company;
        /// <summary>The template's path below the report folder.</summary>
        public string strExcelFile;
        private string strOpenedFile;
        private string strSaveFile;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        public void Open(string strExcelFullPath)
        {
            using (FileStream file = File.OpenRead(strExcelFullPath))
                workbook = new HSSFWorkbook(file);
            strOpenedFile = strExcelFullPath;
        }

        /// <summary>
        /// Copies the template's sheet picName to a new sheet picName + time, the one that gets the
        /// data, and saves to the report folder plus fileName.
        /// </summary>
        public void CreateNewSheet(string fileName, string picName, string time)
        {
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(picName));
            workbook.SetSheetName(workbook.GetSheetIndex(sheet), picName + time);
            strSaveFile = strOpenedFile.Substring(0, strOpenedFile.Length - strExcelFile.Length) + fileName;
        }

        /// <summary>
        /// Writes a value to the new sheet's 1-based row and column: numbers as numbers, the rest
        /// as text.
        /// </summary>
        public void SetCellValue(int row, int col, object value)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = sheetRow.GetCell(col - 1) ?? sheetRow.CreateCell(col - 1);
            if (value is decimal || value is double || value is int || value is long)
                cell.SetCellValue(Convert.ToDouble(value));
            else
                cell.SetCellValue(value.ToString());
        }

        public void Save()
        {
            using (FileStream file = File.Create(strSaveFile))
                workbook.Write(file);
        }

        public void Close()
        {
            workbook.Close();
            workbook = null;
            sheet = null;
        }
    }
}
