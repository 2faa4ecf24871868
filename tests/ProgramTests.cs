/*
 * Tests build a fresh SQLite file from schema.sql plus their own rows, then either run the
 * program's entry point with console output captured or read BTable.ATable_Entry directly. The
 * tests share that file and DbManager's static configuration.
 */
using System;
using System.IO;
using System.Reflection;
using BLToolkit.Data;
using Microsoft.Data.Sqlite;
using Xunit;

namespace TestBlToolKitConnection
{
    public class ProgramTests
    {
        // Runs schema.sql and sql on a new SomeDatabase, @g0 to @g5 bound to the Guids returned.
        static Guid[] MakeDatabase(string sql)
        {
            // Pooled connections can keep the file open, so the pools are cleared before it is
            // deleted and rebuilt.
            SqliteConnection.ClearAllPools();
            File.Delete("SomeDatabase");
            var ids = new Guid[6];
            using (var connection = new SqliteConnection("Data Source=SomeDatabase"))
            {
                connection.Open();
                var command = new SqliteCommand(File.ReadAllText("schema.sql") + sql, connection);
                for (var i = 0; i < ids.Length; i++)
                    command.Parameters.AddWithValue("@g" + i, (ids[i] = Guid.NewGuid()).ToByteArray());
                command.ExecuteNonQuery();
            }
            return ids;
        }

        static string RunMain()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // Any exception from Main arrives wrapped in a TargetInvocationException.
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        [Fact]
        public void MainPrintsRowsWhoseATableHasSomeFieldAboveZero()
        {
            var g = MakeDatabase("INSERT INTO ATable VALUES (@g0, 5), (@g1, 0);"
                + "INSERT INTO BTable VALUES (@g2, @g0), (@g3, @g1), (@g4, @g5);");
            // g3's ATable row has SomeField 0, and g4 points at g5, which has no ATable row, so
            // only g2 is printed.
            Assert.Equal(g[2] + Environment.NewLine, RunMain());
        }

        [Fact]
        public void ATableEntryLoadsRowWithIdOfId_ATableOrNull()
        {
            var g = MakeDatabase("INSERT INTO ATable VALUES (@g0, 7), (@g1, 8);");
            // AddConnectionString registers its configuration under the empty name, so setting
            // this default makes ATable_Entry read SomeDatabase.
            DbManager.DefaultConfiguration = "";
            DbManager.AddConnectionString("Database=SomeDatabase");
            var entry = new Program.BTable { Id_ATable = g[0] }.ATable_Entry;
            Assert.Equal((g[0], 7), (entry.Id, entry.SomeField));
            Assert.Null(new Program.BTable { Id_ATable = g[2] }.ATable_Entry);
        }

        [Fact]
        public void MainPutsDefaultConfigurationBackWhenQueryThrows()
        {
            // With BTable gone, Main's query fails inside SQLite.
            MakeDatabase("DROP TABLE BTable;");
            DbManager.DefaultConfiguration = "before";
            Assert.IsType<SqliteException>(Assert.Throws<TargetInvocationException>(RunMain).InnerException);
            Assert.Equal("before", DbManager.DefaultConfiguration);
        }
    }
}
