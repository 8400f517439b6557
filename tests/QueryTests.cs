/*
 * Runs the query path against a SQLite database built from intex.sql. GetEKPOS rows are imported
 * into INTEXDataSet, then each row is handed to EventDispatcher, and the test waits for one status
 * per row. xUnit creates a fresh instance for each fact, but EventDispatcher.Instance is static,
 * so its job counts carry over between dispatches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Threading;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;
using WPFExcelReport;
using Xunit;

public class QueryTests
{
    /// <summary>
    /// Statuses are added under a lock because OnStatus may fire from pool threads.
    /// </summary>
    private readonly List<string> statuses = new List<string>();
    private int threadCount = 0;
    private EK03YARNData last;

    // Hands each row to the dispatcher as btnQuery_Click does and waits for the rows' statuses.
    private void Dispatch(string sqlFile, params DataRow[] rows)
    {
        EventHandler<string> onStatus = (sender, text) => { lock (statuses) statuses.Add(text); };
        EventDispatcher.Instance.OnStatus += onStatus;
        // Each row yields one status beyond those already collected. For example, the second
        // Dispatch in the failing test starts with 1 status and one row, so it waits for 2.
        int expected = statuses.Count + rows.Length;
        // Each client opens its own in-memory database, so each Dispatch queries fresh data.
        IntexReptServBLClient proxy = new IntexReptServBLClient(sqlFile);
        foreach (DataRow dr in rows)
        {
            // ThreadID keeps counting within one fact: the failing test's second row gets 1, seen
            // in "[1]" and "1: EK.000101.001".
            last = new EK03YARNData { OracleDB = new OracleConnection(), proxy = proxy, ThreadID = threadCount++ };
            EventDispatcher.Instance.RaiseUIMessage(last, dr);
        }
        // The wait lasts at most 300 × 100 ms, that is 30 seconds.
        for (int i = 0; i < 300 && statuses.Count < expected; i++)
            Thread.Sleep(100);
        // The handler is detached before the assert, so a failure leaves nothing attached to the
        // static dispatcher.
        EventDispatcher.Instance.OnStatus -= onStatus;
        Assert.Equal(expected, statuses.Count);
    }

    [Fact]
    public void QueryImportsThePurchasePositionsAndFillsTheCustomerOrders()
    {
        string sqlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "intex.sql");
        EK03YARNData data = new EK03YARNData { OracleDB = new OracleConnection(), proxy = new IntexReptServBLClient(sqlFile) };
        INTEXDataSet setUI = new INTEXDataSet();
        // An empty row as criteria sets no order fields, and both positions come back.
        foreach (DataTable dt in data.GetEKPOS(setUI.ABPOS.NewRow()).Tables)
            setUI = (INTEXDataSet)data.ImportDataTable(setUI, dt, true);
        setUI.AcceptChanges();
        Assert.Equal(2, setUI.ABPOS.Rows.Count);
        DataRow reserved = setUI.ABPOS.Rows[0], other = setUI.ABPOS.Rows[1];
        Assert.Equal(new object[] { "EK", "000101", "001", "红色", "华纺纱厂", "40S/1", 1250m },
            new[] { "ABPAUFKRS", "ABPAUFLFD", "ABPAUFPOS", "ABPFARBE", "LSNAME1", "HLTNUM", "ABPSOLLMENGE5" }.Select(c => reserved[c]));
        // The criteria narrow the query to the order set, running number and position given.
        DataRow criteria = setUI.ABPOS.NewRow();
        criteria["ABPAUFKRS"] = "EK"; criteria["ABPAUFLFD"] = "000102"; criteria["ABPAUFPOS"] = "001";
        // With order set, running number and position filled in, only the 000102 position is
        // returned.
        Assert.Equal(new object[] { "000102" }, data.GetEKPOS(criteria).Tables[0].Rows.Cast<DataRow>().Select(r => r["ABPAUFLFD"]));

        Dispatch(sqlFile, reserved, other);

        Assert.Equal(new object[] { "VK", "000501", "001", "MEIDA", 1000m, 2000m, "B2612", "202652" },
            new[] { "VKPAUFKRS", "VKPAUFLFD", "VKPAUFPOS", "KDKUNDNA", "ABARESQTY", "VKPMENGE1", "STDBATCHNO", "VKPWUTERM" }.Select(c => reserved[c]));
        Assert.Equal(DBNull.Value, other["VKPAUFKRS"]);
        // Both rows finished within one count, so the tokens are filled as 2/2.
        Assert.Contains(statuses, s => s.StartsWith("查询进展:[") && s.EndsWith("] 完成2/2"));
    }

    [Fact]
    public void FailingSqlGivesAnEmptyResultAndTheRowStillReportsItsStatus()
    {
        // A database without the tables that the SQL reads.
        string sqlFile = Path.GetTempFileName();
        // The database has only DUAL, so the query's SQL fails, and GetEKPOS is expected to return
        // a DataSet with no tables.
        File.WriteAllText(sqlFile, "CREATE TABLE DUAL (DUMMY VARCHAR);");
        EK03YARNData data = new EK03YARNData { OracleDB = new OracleConnection(), proxy = new IntexReptServBLClient(sqlFile) };
        INTEXDataSet setUI = new INTEXDataSet();
        Assert.Empty(data.GetEKPOS(setUI.ABPOS.NewRow()).Tables);

        // The values fill the columns in order: two empty strings for ABPERLKZ and ABPAUFART, then
        // EK, 000101 and 001 for the order fields.
        setUI.ABPOS.Rows.Add("", "", "EK", "000101", "001");
        Dispatch(sqlFile, setUI.ABPOS.Rows[0]);
        // A job after all earlier ones finished starts a new count.
        Dispatch(sqlFile, setUI.ABPOS.Rows[0]);
        // Each dispatch shows 1/1, because the second job arrives after the first finished and
        // RaiseUIMessage resets both counts before counting it.
        Assert.Equal(new[] { "查询进展:[0] 完成1/1", "查询进展:[1] 完成1/1" }, statuses);
        Assert.Equal("1: EK.000101.001", last.ABPOS);
    }
}
