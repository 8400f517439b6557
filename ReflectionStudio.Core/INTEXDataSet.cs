/*
 * Builds the dataset that the screens bind to. It holds one table, ABPOS, whose text columns and
 * then five decimal quantity columns are all created in the table's constructor.
 */
using System;
using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The dataset the screens bind to, with its typed ABPOS table.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            DataSetName = "INTEXDataSet";
            // The ABPOS property looks this table up by the name "ABPOS", so the table must be
            // added here before that property is read.
            Tables.Add(new ABPOSDataTable());
        }

        public ABPOSDataTable ABPOS
        {
            get { return (ABPOSDataTable)Tables["ABPOS"]; }
        }

        public class ABPOSDataTable : TypedTableBase<DataRow>
        {
            public ABPOSDataTable()
                : base()
            {
                TableName = "ABPOS";
                // Column order matters: Rows.Add with bare values fills the columns in this order,
                // as QueryTests does with "", "", "EK", "000101", "001".
                foreach (string name in ("ABPERLKZ ABPAUFART ABPAUFKRS ABPAUFLFD ABPAUFPOS ABPZUGET ABPART ABPVAR ABPFARBE "
                    + "ABPLIEFDAT SENDDATE LSLIEFNA LSNAME1 HLTNUM VKPAUFKRS VKPAUFLFD VKPAUFPOS KDKUNDNA STDBATCHNO "
                    + "VKPWUTERM VORDERDATE REMARK").Split(' '))
                    Columns.Add(name, typeof(String));
                // GetVKPOS divides ABARESQTY and VKPMENGE1 by 100, and those results land in these
                // decimal columns when imported.
                foreach (string name in "ABPRESMGE ABPSOLLMENGE1 ABPSOLLMENGE5 ABARESQTY VKPMENGE1".Split(' '))
                    Columns.Add(name, typeof(Decimal));
            }

            /// <summary>
            /// DataTable.Clone and Copy call CreateInstance, so copies stay ABPOSDataTable with the
            /// same columns.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new ABPOSDataTable();
            }
        }
    }
}
