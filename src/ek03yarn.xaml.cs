/*
 * Lets a user search for positions and export them to Excel. Window_Loaded creates the blank ABPOS
 * row that btnQuery_Click fills with the search fields, so it must run before a query. The query
 * goes through EK03YARNData.GetEKPOS, and its tables are imported into the resource dataset setUI.
 * Each resulting ABPOS row is then raised to the EventDispatcher together with a new EK03YARNData
 * that carries the shared Oracle connection, the proxy and a running thread number. BuildABPOS
 * adds sales order data to a row through GetVKPOS, and btnReport_Click hands setUI to
 * EK03YARNReport to write the workbook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.ComponentModel;

using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Excel;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    /// <summary>
    /// EK03YARN.xaml 的交互逻辑
    /// </summary>
    public partial class EK03YARN : DocumentBase	
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, Object> dicParamater;
        public INTEXDataSet setUI;
        private EK03YARNData m_Data;
        private EK03YARNData m_DataX;
        /// <summary>
        /// ThreadCount is never reset, so thread numbers keep rising across all queries made in one
        /// window.
        /// </summary>
        private int ThreadCount = 0;
        private int finishedcount = 0;
        private int totalrecord = 0;
        public DataSet setResult; 
        public OracleCommand orlReadCommand = new OracleCommand();
        public INTEXDataSet setWorker = new INTEXDataSet();
        private DataRow dwUIABPOS;

        public EK03YARN()
        {	
            // for design time usage
            InitializeComponent();
            Name = "采购";
        }

        public override void SetUp(Dictionary<string,Object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent(); 
            this.dicParamater = dicParamater;
            // The dictionary must hold OracleDB and proxy entries of these types, or the casts
            // throw.
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            
            //  read ------------------------------------------------------ 
             //   initial odr_num 
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

            setUI = (INTEXDataSet)this.TryFindResource("iNTEXDataSet");
            m_Data = new EK03YARNData();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;
                // Clearing and accepting first drops the previous results, so each query shows
                // only its own rows.
                setUI.Clear();
                zoneQueryCond.IsExpanded = false;
                setUI.AcceptChanges();

                // dwUIABPOS comes from NewRow in Window_Loaded and stays detached, so writing to
                // it only builds the search criteria and adds nothing to setUI.
                dwUIABPOS["ABPERLKZ"] = " ";
                dwUIABPOS["ABPAUFART"] = "";


                String strABPAUFKRS = txtKRS.Text.Trim();
                String strABPAUFLFD = txtLFD.Text.Trim();
                String strABPAUFPOS = txtPOS.Text.Trim();

                // An empty position defaults to 001, so the search always filters by position.
                if (strABPAUFPOS == "") strABPAUFPOS = "001";


                dwUIABPOS["ABPERLKZ"] = " ";

                dwUIABPOS["ABPAUFKRS"] = strABPAUFKRS;

                dwUIABPOS["ABPAUFLFD"] = "";
                if (strABPAUFLFD.Trim().Length > 0)
                    dwUIABPOS["ABPAUFLFD"] = m_Data.Right("000000" + strABPAUFLFD, 6);

                dwUIABPOS["ABPAUFPOS"] = "";
                if (strABPAUFPOS.Trim().Length > 0)
                    dwUIABPOS["ABPAUFPOS"] = m_Data.Right("000" + strABPAUFPOS, 3);

                dwUIABPOS["ABPZUGET"] = "0";
                    
                dwUIABPOS["ABPART"] = txtArticle.Text.Trim();
                
                // GetEKPOS returns an empty DataSet when it fails, so the loops below then find no
                // tables or rows.
                setResult = m_Data.GetEKPOS(dwUIABPOS);
                foreach (DataTable dt in setResult.Tables)
                    setUI = (INTEXDataSet)m_Data.ImportDataTable(setUI, dt, true);

                setUI.AcceptChanges();

                totalrecord = setUI.ABPOS.Rows.Count;
                // Each row gets its own EK03YARNData with a distinct ThreadID, so after the loop
                // m_Data refers to the last one created. The row itself is passed to the
                // dispatcher, not a copy.
                foreach(DataRow dr in setUI.ABPOS)
                {
                    m_Data = new EK03YARNData();
                    m_Data.OracleDB = this.OracleDB;
                    m_Data.proxy = this.proxy;
                    m_Data.ThreadID = ThreadCount++;

                    EventDispatcher.Instance.RaiseUIMessage(m_Data, dr);
                }
            }
            catch (Exception ee)
            {
                Tracer.Error(ee.StackTrace, ee);
            }
       }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The row only takes the ABPOS schema; it stays detached and is reused by every
                // query.
                dwUIABPOS = setUI.ABPOS.NewRow();
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            //View Report in Excel File 
            try
            {
                // The report takes its Excel agent from a data object built with the full
                // parameter dictionary. It exports setUI as it stands, including any values
                // written into its rows after the query.
                m_DataX = new EK03YARNData(dicParamater);
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;

                EK03YARNReport excelAgent = new EK03YARNReport(dicParamater);
                excelAgent.dsSource = setUI;
                excelAgent.exAgent = m_DataX.exAgent;
                excelAgent.WriteExcelReport("EXCEL");
            }
            catch (Exception ee)
            {
                Tracer.Error(ee.StackTrace, ee);
            }

        }
        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView drvCurrent = null;
            try
            {
                ItemsControl icHeader = sender as ItemsControl;
                System.ComponentModel.ICollectionView myView = System.Windows.Data.CollectionViewSource.GetDefaultView(icHeader.ItemsSource);

                // Only the first newly selected item is read; a change that only removes items
                // leaves drvCurrent null.
                if (e.AddedItems.Count > 0)
                {
                    drvCurrent = e.AddedItems[0] as DataRowView;
                }
            }
            catch (Exception er)
            {
                Tracer.Error(er.StackTrace, er);
            }
        }
    }

    /// <summary>
    /// EK03YARNData
    /// </summary>
    public class EK03YARNData : BaseFunction
    {
        public int ThreadCount;
        
        public EK03YARNData()
            : base()
        {
        }
        public EK03YARNData(Dictionary<string, Object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }

        ~EK03YARNData()
        {
            if (OracleDB != null)
            {
                OracleDB.Close();
            }
        }

        //EKPOS
        public DataSet GetEKPOS(DataRow dwABPOS)
        {

            // retABPOS is what is returned. It stays empty when the query yields no tables or
            // throws, because errors are only logged here.
            DataSet retABPOS = new DataSet();
            DataSet ret = new DataSet();
            DataTable ekpos = null;
            try
            {
                OracleCommand orcReadCommand2 = OracleDB.CreateCommand();

                String strABAUFKRS =dwABPOS["ABPAUFKRS"].ToString();
                String strABAUFLFD =dwABPOS["ABPAUFLFD"].ToString();
                String strABAUFPOS =dwABPOS["ABPAUFPOS"].ToString();

                // EKPOS columns are renamed to ABPOS names so the rows fit the ABPOS layout. The
                // supplier names come from LIEFDAT by supplier number, HLTNUM comes from GSDAT by
                // client, article and variant, and ABPRESMGE is a constant 0.
                orcReadCommand2.CommandText = "SELECT DISTINCT " +
                                             "EKPAUFKRS AS ABPAUFKRS,EKPAUFLFD AS ABPAUFLFD,EKPAUFPOS AS ABPAUFPOS, " +
                                             "EKPART AS ABPART," +
                                             " EKPVAR AS ABPVAR," +
                                             "EKPFARBE AS  ABPFARBE," +
                                             "0 as ABPRESMGE," +
                                             "EKPLTERM AS ABPLIEFDAT," +
                                             "EKPDRUDAT AS SENDDATE," +
                                             "EKPME1 AS ABPSOLLMENGE1," +
                                             "EKPME5 AS ABPSOLLMENGE5," +
                                             "LSLIEFNA,LSNAME1,GSAGARNNR AS HLTNUM " +
                                             "FROM  EKPOS P " +
                                             "JOIN LIEFDAT L ON P.EKPLIEFNR=L.LSLIEFNR " +
                                             "JOIN GSDAT B ON p.ekpmandant = b.gsmandant and p.ekpart = b.gsart and p.ekpvar = b.gsvar "+
                                             " WHERE EKPSA<>'AJ' AND EKPARTGR='1' ";
                // Each criterion that is given narrows the query; an empty one does not filter.
                if (strABAUFKRS != "")
                {
                    orcReadCommand2.CommandText += "AND EKPAUFKRS=:ABPAUFKRS ";
                    orcReadCommand2.Parameters.Add("ABPAUFKRS", OracleType.VarChar).Value = strABAUFKRS;
                }
                if (strABAUFLFD != "")
                {
                    orcReadCommand2.CommandText += "AND EKPAUFLFD=:ABPAUFLFD ";
                    orcReadCommand2.Parameters.Add("ABPAUFLFD", OracleType.VarChar).Value = strABAUFLFD;
                }
                if (strABAUFPOS != "")
                {
                    orcReadCommand2.CommandText += "AND EKPAUFPOS=:ABPAUFPOS ";
                    orcReadCommand2.Parameters.Add("ABPAUFPOS", OracleType.VarChar).Value = strABAUFPOS;
                }
                // ORDER BY 1,2,3 sorts by the first three selected columns, ABPAUFKRS, ABPAUFLFD
                // and ABPAUFPOS.
                orcReadCommand2.CommandText += "ORDER BY  1,2,3";
                ret = Connect2Proxy(orcReadCommand2);
                
                if (ret.Tables.Count > 0)
                {
                    ekpos = ret.Tables[0];
                    // Only the first returned table is used, and it is renamed so that it merges
                    // under the ABPOS name.
                    ekpos.TableName = "ABPOS";

                    Queue qr = new Queue();
                    qr.Enqueue("ABPSOLLMENGE1");
                    qr.Enqueue("ABPSOLLMENGE5");
                    DivideBy100(ekpos, qr);


                    foreach (DataRow dw in ekpos.Rows)
                    {
                        // Each character of the trimmed text is turned back into its single
                        // ISO-8859-1 byte, and those bytes are decoded as GB2312. This rebuilds
                        // Chinese text that arrived one byte per character. A DBNull field becomes
                        // an empty string.
                        Byte[] strArr = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dw["ABPFARBE"].ToString().Trim());
                        dw["ABPFARBE"] = System.Text.Encoding.GetEncoding("gb2312").GetString(strArr);
                        strArr = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dw["LSNAME1"].ToString().Trim());
                        dw["LSNAME1"] = System.Text.Encoding.GetEncoding("gb2312").GetString(strArr);
                    }
                    retABPOS.Merge(ret);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

            return retABPOS;
        }
        

        public override DataSet GetVKPOS(DataRow dwABPOS)
        {
            // The base result is returned unchanged; this override only copies fields into
            // dwABPOS.
            DataSet ret = base.GetVKPOS(dwABPOS);

            String A_VKPCHARGE = "";     

            if (ret.Tables.Contains("ABAUFM"))
            {
                // Only rows whose ABAVKAUFTYP is K are copied, and when several match, the last
                // one's values remain in dwABPOS. dwABPOS must have all these columns, or the
                // indexer throws.
                foreach (DataRow dwAUFK in ret.Tables["ABAUFM"].Rows)
                {
                    A_VKPCHARGE = dwAUFK["ABAVKAUFTYP"].ToString().Trim();
                    if (A_VKPCHARGE == "K")//客单
                    {
                        dwABPOS["VKPAUFKRS"] = dwAUFK["ABAVKAUFKRS"];
                        dwABPOS["VKPAUFLFD"] = dwAUFK["ABAVKAUFLFD"];
                        dwABPOS["VKPAUFPOS"] = dwAUFK["ABAVKAUFPOS"];
                        dwABPOS["KDKUNDNA"] = dwAUFK["KDKUNDNA"];
                        dwABPOS["ABARESQTY"] = dwAUFK["ABARESQTY"];
                        dwABPOS["VKPMENGE1"] = dwAUFK["VKPMENGE1"];
                        dwABPOS["STDBATCHNO"] = dwAUFK["STDBATCHNO"];
                        dwABPOS["VKPWUTERM"] = dwAUFK["VKPWUTERM"];

                        Tracer.Verbose(" 留位到客单", dwABPOS["VKPAUFKRS"] + "." + dwABPOS["VKPAUFLFD"] + "." + dwABPOS["VKPAUFPOS"]);
                    }
                }
            }

            return ret;
        }//VKPOS
    
        //Main Logical Procedure
        public override void BuildABPOS(DataRow dwABPOS)
        {

            // Clone copies only the schema, so dwABPOS2 is a detached copy. GetVKPOS writes into
            // it without touching the shared table, and the finally block copies all values back
            // at once.
            DataRow dwABPOS2 = dwABPOS.Table.Clone().NewRow();
            dwABPOS2.ItemArray = dwABPOS.ItemArray;
            // ABPOS labels the row by thread number and order key, such as 3: 11.000123.001, and
            // prefixes every error logged here.
            ABPOS = ThreadID.ToString() + ": " + dwABPOS2["ABPAUFKRS"].ToString() + "." + dwABPOS2["ABPAUFLFD"].ToString() + "." + dwABPOS2["ABPAUFPOS"].ToString();
            try
            {
                GetVKPOS(dwABPOS2);
            }
            catch (Exception e)
            {
                Tracer.Error(ABPOS + e.StackTrace, e);
            }
            finally
            {
                try
                {
                    // This runs even when GetVKPOS fails, so the row gets whatever was written
                    // before the exception and progress is still reported.
                    dwABPOS.ItemArray = dwABPOS2.ItemArray;
                    // The text carries the tokens <-FinishedJobs-> and <-TotalJobs-> instead of
                    // counts.
                    string strText = "查询进展:[" + ThreadID.ToString() + "] 完成<-FinishedJobs->/<-TotalJobs->";
                    EventDispatcher.Instance.RaiseStatus(strText, StatusEventType.Progressing);
                }
                catch (Exception e)
                {
                    Tracer.Error(ABPOS + e.StackTrace, e);
                }

            }
        }//BuildABPOS
    }
}
