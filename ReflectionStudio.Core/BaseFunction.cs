using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Excel;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The base of the screens' data objects: reads through the report service and builds the
    /// rows that the screens show.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public int ThreadID;
        /// <summary>The row in work, as a label for the trace.</summary>
        public string ABPOS;
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, Object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        public string Right(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// Copies the rows of the table into the set's table of the same name, column by column
        /// name; bClear empties that table first.
        /// </summary>
        public DataSet ImportDataTable(DataSet set, DataTable table, bool bClear)
        {
            DataTable target = set.Tables[table.TableName];
            if (bClear)
                target.Clear();
            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = target.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    if (target.Columns.Contains(column.ColumnName))
                        newRow[column.ColumnName] = row[column];
                }
                target.Rows.Add(newRow);
            }
            return set;
        }

        /// <summary>
        /// The database keeps quantities in hundredths: the named columns are divided by 100.
        /// </summary>
        public void DivideBy100(DataTable table, Queue columns)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (string column in columns)
                {
                    if (row[column] != DBNull.Value)
                        row[column] = Convert.ToDecimal(row[column]) / 100;
                }
            }
        }

        /// <summary>
        /// Hands the command's text and parameters to the report service and returns its answer.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, Object> parameters = new Dictionary<string, Object>();
            foreach (OracleParameter parameter in command.Parameters)
                parameters[parameter.ParameterName] = parameter.Value;
            return proxy.ExecuteQuery(command.CommandText, parameters);
        }

        /// <summary>
        /// The reservations (ABAUFM) of the row's order position, with the customer, quantity,
        /// delivery week and batch number of the sales order that each one reserves for.
        /// </summary>
        public virtual DataSet GetVKPOS(DataRow dwABPOS)
        {
            OracleCommand command = OracleDB.CreateCommand();
            command.CommandText = "SELECT A.ABAVKAUFTYP,A.ABAVKAUFKRS,A.ABAVKAUFLFD,A.ABAVKAUFPOS,A.ABARESQTY,"
                + "K.KDKUNDNA,V.VKPMENGE1,V.VKPWUTERM,V.VKPCHARGE AS STDBATCHNO "
                + "FROM ABAUFM A "
                + "LEFT JOIN VKPOS V ON V.VKPAUFKRS=A.ABAVKAUFKRS AND V.VKPAUFLFD=A.ABAVKAUFLFD AND V.VKPAUFPOS=A.ABAVKAUFPOS "
                + "LEFT JOIN KDSTAMM K ON K.KDKUNDNR=V.VKPKUNDNR "
                + "WHERE A.ABAAUFKRS=:ABPAUFKRS AND A.ABAAUFLFD=:ABPAUFLFD AND A.ABAAUFPOS=:ABPAUFPOS";
            command.Parameters.Add("ABPAUFKRS", OracleType.VarChar).Value = dwABPOS["ABPAUFKRS"];
            command.Parameters.Add("ABPAUFLFD", OracleType.VarChar).Value = dwABPOS["ABPAUFLFD"];
            command.Parameters.Add("ABPAUFPOS", OracleType.VarChar).Value = dwABPOS["ABPAUFPOS"];
            DataSet ret = Connect2Proxy(command);
            if (ret.Tables.Count > 0)
            {
                ret.Tables[0].TableName = "ABAUFM";
                Queue qr = new Queue();
                qr.Enqueue("ABARESQTY");
                qr.Enqueue("VKPMENGE1");
                DivideBy100(ret.Tables[0], qr);
            }
            return ret;
        }

        /// <summary>
        /// Completes one row of the result; the screens' data objects override it.
        /// </summary>
        public virtual void BuildABPOS(DataRow dwABPOS)
        {
        }
    }
}
