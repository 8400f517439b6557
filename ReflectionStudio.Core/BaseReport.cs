using System;
using System.Collections.Generic;
using System.Data;

namespace ReflectionStudio.Core.Excel
{
    /// <summary>
    /// The base of the Excel reports: writes the rows of dsSource through exAgent.
    /// </summary>
    public class BaseReport
    {
        public List<string> columns = new List<string>();
        public DataSet dsSource;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, Object> dicParamater)
        {
        }

        /// <summary>
        /// Writes each row's values in the order of columns, from the 1-based row and column on.
        /// </summary>
        public void FillInData(List<string> columns, DataTable table, int row, int col)
        {
            foreach (DataRow dr in table.Rows)
            {
                for (int i = 0; i < columns.Count; i++)
                    exAgent.SetCellValue(row, col + i, dr[columns[i]]);
                row++;
            }
        }
    }
}
