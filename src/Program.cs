/*
 * Reads BTable rows through BLToolkit, keeps those whose associated ATable row has a positive
 * SomeField, and prints each kept Id. Main swaps the default configuration name, registers the
 * connection string, queries, and restores the saved name in finally. Both Main and the
 * ATable_Entry getter obtain their managers from OpenConnect.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using System.Data.SqlClient;
using System.Data;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;

namespace TestBlToolKitConnection
{
    class Program
    {

        static string sqlConnectionString = @"Data Source=SomeServer;Database=SomeDatabase;User=sa;Password=; multipleactiveresultsets=true";

        [TableName("ATable")]
        public class ATable
        {
            public Guid Id;
            public int SomeField;
        }

        [TableName("BTable")]
        public class BTable
        {
            public Guid Id;
            public Guid Id_ATable;

            /// <summary>
            /// Links Id_ATable to ATable.Id so a query can reach the ATable row through
            /// ATable_Entry; CanBeNull permits BTable rows with no matching ATable.
            /// </summary>
            [Association(ThisKey = "Id_ATable", OtherKey = "Id", CanBeNull = true)]
            public ATable ATable_Entry
            {
                get
                {
                    // Each in-memory access opens its own connection; FirstOrDefault yields null
                    // when no ATable row has Id equal to Id_ATable.
                    using (DbManager dbMgr = OpenConnect)
                    {
                        return dbMgr
                            .GetTable<ATable>()
                            .FirstOrDefault(_ => _.Id == Id_ATable);
                    }
                }
            }
        }


        static DbManager OpenConnect
        {
            get
            {
                var dbManager = new DbManager();
                // A manager whose connection did not open is rejected here, before any caller
                // queries through it.
                if (dbManager.Connection.State != System.Data.ConnectionState.Open)
                    throw new Exception("fig");
                return dbManager;
            }
        }

        static void Main(string[] args)
        {
            // Saved so the finally block can restore it even if registration or the query throws.
            var save = DbManager.DefaultConfiguration;
            DbManager.DefaultConfiguration = "";
            try
            {
                DbManager.AddConnectionString(sqlConnectionString);
                using (DbManager dbMgr = OpenConnect)
                {
                    // The projection keeps only the two key columns, and the filter then reads
                    // SomeField through the association.
                    var bTables = dbMgr
                        .GetTable<BTable>()
                        .Select(_ => new BTable()
                        {
                            Id = _.Id,
                            Id_ATable = _.Id_ATable,
                        })
                        .Where(_ => _.ATable_Entry.SomeField > 0)
                    .ToArray();
                    foreach (var b in bTables)
                        Console.WriteLine(b.Id);
                }
            }
            finally
            {
                DbManager.DefaultConfiguration = save;
            }
        }
    }
}
