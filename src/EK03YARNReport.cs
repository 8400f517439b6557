/*
 * Writes the rows of a dataset into an Excel workbook. The constructor fixes the column list and
 * reads the company and file settings from the parameter dictionary. WriteExcelReport then opens a
 * template through exAgent, creates a sheet file named by the current date and time, fills it from
 * the ABPOS table of dsSource and saves it. Both exAgent and dsSource must be set on the instance
 * before WriteExcelReport is called, and the workbook is closed whether or not writing succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;

using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Excel;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public class EK03YARNReport : BaseReport
    {
        private string strCompany;
        private string strExcelFile;
        public EK03YARNReport()
            : base()
        {
        }
        public EK03YARNReport(Dictionary<string, Object> dicParamater)
            : base(dicParamater)
        {
            // The order of these names is the order in which FillInData receives the columns.
            columns.Add("VORDERDATE");
            columns.Add("HLTNUM");
            columns.Add("ABPART");
            columns.Add("ABPVAR");
            columns.Add("LSNAME1");
            columns.Add("ABPSOLLMENGE5");
            columns.Add("ABPAUFKRS");
            columns.Add("ABPAUFLFD");
            columns.Add("ABPAUFPOS");
            columns.Add("VKPAUFKRS");
            columns.Add("VKPAUFLFD");
            columns.Add("VKPAUFPOS");
            columns.Add("SENDDATE");
            columns.Add("ABPLIEFDAT");
            columns.Add("VKPMENGE1");
            // Both keys must exist in the dictionary: a missing key throws KeyNotFoundException,
            // and a null value throws on ToString.
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
        }

        public void WriteExcelReport(string fileType)
        {
            string v_FILENAME = "";
            string strTime = "";
            string strPicName = "EK03YARN";

            // The template path is fixed here and replaces the ExcelFile value that the
            // constructor read.
            strExcelFile = @"ZENVAREL\ZENVARELPlanningReport.xls";
            string strExcelFullPath = @"C:\intex.w\Report\" + strExcelFile;
            exAgent.Open(strExcelFullPath);
            try
            {
                exAgent.Company = strCompany;
                exAgent.strExcelFile = strExcelFile;
                // Month and day are zero-padded, so each day gives its own file name.
                string str = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00");

                v_FILENAME = @"Planning\采购\EK" + str + ".xls";
                // Colons are removed from the short time, so 14:05 becomes 1405 before it is
                // passed to CreateNewSheet.
                strTime = DateTime.Now.ToShortTimeString().Replace(":", "");
                //EndCreateXLT
                exAgent.CreateNewSheet(v_FILENAME, strPicName, strTime);
                FillInData(columns, dsSource.Tables["ABPOS"], 2, 1);
                exAgent.Save();
            }
            finally
            {
                // Close releases the workbook opened above, also when writing the report fails.
                if (exAgent != null)
                {
                    exAgent.Close();
                }
            }
        }
    }
}
