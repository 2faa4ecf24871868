// Stand-in for BLToolkit: the members that Program.cs calls, handing the work on to linq2db,
// with SQL Server replaced by the SQLite file that the connection string's Database names.
using System.Data.Common;
using LinqToDB;
using LinqToDB.Data;

namespace BLToolkit.Data
{
    public class DbManager : DataConnection
    {
        public static void AddConnectionString(string connectionString)
        {
            var database = new DbConnectionStringBuilder { ConnectionString = connectionString }["Database"];
            AddConfiguration("", "Data Source=" + database, GetDataProvider(ProviderName.SQLiteMS, ""));
        }

        public new DbConnection Connection => OpenDbConnection();
    }
}

namespace BLToolkit.Data.Linq
{
    public static class DbManagerExtensions
    {
        public static ITable<T> GetTable<T>(this DbManager dbManager) where T : class
        {
            return DataExtensions.GetTable<T>(dbManager);
        }
    }
}

namespace BLToolkit.DataAccess
{
    public class TableNameAttribute : LinqToDB.Mapping.TableAttribute
    {
        public TableNameAttribute(string name) : base(name)
        {
            IsColumnAttributeRequired = false;
        }
    }
}

namespace BLToolkit.Mapping
{
    public class AssociationAttribute : LinqToDB.Mapping.AssociationAttribute
    {
    }
}
