// Stand-in for the host program's SQL access (Cobra CRM SDK, SQL Server); not the real library: runs the SQL text
// on an embedded SQLite database (Mono.Data.Sqlite), adapting only the SQL Server forms SQLite cannot parse.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Cobra.Common
{
    internal class SqlDatabase : IDisposable
    {
        private readonly SqliteConnection connection;

        public SqlDatabase()
        {
            connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            // Host tables that the add-on's SQL names, with the columns it uses.
            ExecuteNonQuery("CREATE TABLE [AP_TABLES] ([ID] int PRIMARY KEY, [LOGICAL_NAME] nvarchar(255), [DISPLAY_NAME] nvarchar(255))");
            ExecuteNonQuery("CREATE TABLE [AP_FIELDINFOS] ([ID] int PRIMARY KEY, [TABLE_ID] int, [LOGICAL_NAME] nvarchar(255), [DISPLAY_NAME] nvarchar(255), [MEMBERSHIP] int, [MEMBERSHIPEXT] int)");
            ExecuteNonQuery("CREATE TABLE [DMS_KEYWORDS_DEF] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [DocumentFieldInfo] int, [Keyword] nvarchar(255))");
            ExecuteNonQuery("CREATE TABLE [UserAttrib] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Userlevel] nvarchar(255))");
            ExecuteNonQuery("CREATE TABLE [IMAGES] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [TABLE_NAME] nvarchar(255), [RECORD_ID] int, [IMAGEDATA] image)");
            ExecuteNonQuery("CREATE TABLE [ContactTypes] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [DisplayName] nvarchar(255), [ShortName] nvarchar(50), [IconImage] image, [IsSystem] bit, [IsEnable] bit)");
        }

        /// <summary>The one place where SQL Server forms become SQLite forms.</summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\[dbo\]\.", "", RegexOptions.IgnoreCase);
            // TOP n only stands in scalar queries and subqueries here, which give their first row anyway.
            sql = Regex.Replace(sql, @"\bTOP\s+\d+\s+", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\[?int\]?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\s+(TEXTIMAGE_ON|ON)\s+\[PRIMARY\]", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @",\s*\)", ")");
            sql = Regex.Replace(sql, @"\b0x([0-9A-Fa-f]+)\b", "X'$1'");
            sql = Regex.Replace(sql, @"\bsys\.tables\b", "(SELECT [name] FROM sqlite_master WHERE [type] = 'table')", RegexOptions.IgnoreCase);
            // DATA_TYPE as SQL Server names it: the type without its length, an INTEGER (ID) column as int.
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b",
                "(SELECT m.[name] AS TABLE_NAME, p.[name] AS COLUMN_NAME, replace(lower(CASE WHEN instr(p.[type], '(') > 0 THEN substr(p.[type], 1, instr(p.[type], '(') - 1) ELSE p.[type] END), 'integer', 'int') AS DATA_TYPE " +
                "FROM sqlite_master m JOIN pragma_table_info(m.[name]) p WHERE m.[type] = 'table')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SERVERPROPERTY\('Edition'\)", "'SQLite'", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SERVERPROPERTY\('ProductVersion'\)", "sqlite_version()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return sql;
        }

        private SqliteCommand Command(string sql, string[] names, object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = Translate(sql);
            for (int i = 0; names != null && i < names.Length; i++)
            {
                command.Parameters.AddWithValue(names[i], ToDb(values[i]));
            }
            return command;
        }

        /// <summary>Values as SQLite stores them; dates as ISO text, so text comparisons order them.</summary>
        internal static object ToDb(object value) => value switch
        {
            null => DBNull.Value,
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss"),
            bool b => b ? 1 : 0,
            decimal m => (double)m,
            _ => value
        };

        /// <summary>SQL Server hands back Int32 for int columns and COUNT; SQLite gives Int64.</summary>
        internal static object FromDb(object value) =>
            value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : value;

        public int ExecuteNonQuery(string sql, string[] names = null, object[] values = null)
        {
            using var command = Command(sql, names, values);
            return command.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql, string[] names = null, object[] values = null)
        {
            using var command = Command(sql, names, values);
            var result = command.ExecuteScalar();
            return result is DBNull ? null : FromDb(result);
        }

        /// <summary>The rows are read at once, so the reader needs no open connection state.</summary>
        public DbDataReader ExecuteReader(string sql, string[] names = null, object[] values = null)
        {
            using var command = Command(sql, names, values);
            using var reader = command.ExecuteReader();
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                table.Columns.Add(reader.GetName(i), typeof(object));
            }
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = FromDb(reader.GetValue(i));
                }
                table.Rows.Add(row);
            }
            return table.CreateDataReader();
        }

        public void Dispose() => connection.Dispose();
    }
}
