/*
 * Emulates stored procedures on SQLite: each public call opens its own connection from
 * RawConnectionString, looks up the procedure body by its normalized name, binds the caller's
 * parameters plus NULL for any other @name in the body, runs it, and disposes everything before
 * returning. Row results are buffered and copied into DataTables whose column types are inferred
 * from the values read. LoadFromSqlDataTable builds on LoadFromSqlDataSet, and the three logging
 * setters build on LoadFromSql. RawConnectionString is the only shared state and must be set
 * before the first call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Text.RegularExpressions;

namespace HelperCommon
{
    /// <summary>
    /// Runs the stored procedures of the database. SQLite has none, so each procedure's body is kept
    /// in the table StoredProcedures(Name, Body) of the same database and run here with the
    /// caller's @-parameters. Int64 result values that fit are handed back as Int32, as SQL Server
    /// handed back int columns.
    /// </summary>
    public class SqlProviders
    {
        public enum EnuLogSource
        {
            Email,
            Error
        }

        /// <summary>
        /// Read by OpenConnection on every call, so a change applies to later calls only.
        /// </summary>
        public string RawConnectionString { get; set; }

        /// <summary>
        /// Runs the procedure and returns true; a failure throws.
        /// </summary>
        public bool LoadFromSql(string spName, ListDictionary parameters)
        {
            // No transaction or connection is shared across calls; everything is released when the
            // using blocks end.
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteCommand command = CreateCommand(connection, spName, parameters))
            {
                // Any rows the body returns are discarded; reaching the return means success,
                // because failures surface as exceptions.
                command.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Returns the first result set, named after the procedure; an empty table when there is none.
        /// </summary>
        public DataTable LoadFromSqlDataTable(string spName, ListDictionary parameters = null)
        {
            DataSet dataSet = LoadFromSqlDataSet(spName, parameters);
            if (dataSet.Tables.Count == 0)
            {
                // This fallback table has no columns, so callers see zero rows rather than null.
                return new DataTable(NormalizeName(spName));
            }
            DataTable table = dataSet.Tables[0];
            // Detaching lets the caller add the table to another DataSet, which throws for a table
            // that still belongs to one.
            dataSet.Tables.Remove(table);
            table.TableName = NormalizeName(spName);
            return table;
        }

        /// <summary>
        /// Returns one table per statement that returns rows: the procedure name, then name1, name2...
        /// </summary>
        public DataSet LoadFromSqlDataSet(string spName, ListDictionary parameters)
        {
            string name = NormalizeName(spName);
            DataSet dataSet = new DataSet();
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteCommand command = CreateCommand(connection, spName, parameters))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                // The do-while checks the first result before NextResult advances; statements that
                // return no rows (FieldCount 0) are skipped and take no name.
                do
                {
                    if (reader.FieldCount > 0)
                    {
                        // For "dbo.sp_x" with three row-returning statements the tables are sp_x,
                        // sp_x1 and sp_x2.
                        string tableName = dataSet.Tables.Count == 0 ? name : name + dataSet.Tables.Count;
                        dataSet.Tables.Add(ReadTable(reader, tableName));
                    }
                }
                while (reader.NextResult());
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when no row comes back.
        /// </summary>
        public object LoadFromSqlScalar(string spName, ListDictionary parameters)
        {
            object result = null;
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteCommand command = CreateCommand(connection, spName, parameters))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                // Only the first row-returning statement counts, and the loop still walks every
                // later result; if that first set is empty the result stays null even when a later
                // set has rows.
                bool found = false;
                do
                {
                    if (!found && reader.FieldCount > 0)
                    {
                        found = true;
                        if (reader.Read())
                        {
                            // SQLite integers arrive as Int64: 42L becomes int 42 so callers can
                            // cast to int, while 3000000000L stays long.
                            result = ToInt32IfFits(reader.GetValue(0));
                        }
                    }
                }
                while (reader.NextResult());
            }
            return result;
        }

        /// <summary>
        /// Reads row[column] as T; defaultValue when the column is missing, DBNull or not convertible.
        /// </summary>
        public static T setValue<T>(DataRow row, string column, T defaultValue)
        {
            // A detached row (no Table) or a missing column gives the default instead of throwing.
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column))
            {
                return defaultValue;
            }
            object value = row[column];
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            // An exact type match is returned without any conversion.
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                // Convert.ChangeType cannot target Nullable<T>, so int? converts to int: 5L
                // becomes boxed int 5, which casts to int?. Overflow (3000000000L as int) or a bad
                // format ("abc" as int) throws and yields defaultValue.
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Null arguments are bound as NULL through ToDbValue; nothing is caught here, so a missing
        /// procedure or failed statement throws to the caller.
        /// </summary>
        public void SetLogsQueueService(string id, string type, string source, string message, string exceptionMessage, string extra)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@LogID", id);
            parameters.Add("@LogType", type);
            parameters.Add("@Source", source);
            parameters.Add("@Message", message);
            parameters.Add("@ExceptionMessage", exceptionMessage);
            parameters.Add("@Extra", extra);
            LoadFromSql("sp_set_logs_queue_service", parameters);
        }

        /// <summary>
        /// A null customerId is bound as NULL.
        /// </summary>
        public void SetAPIDistributionLogs(int callId, int? customerId, int formId, string url, int status, int resultCode, string statusDesc)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CallID", callId);
            parameters.Add("@CustomerID", customerId);
            parameters.Add("@FormID", formId);
            parameters.Add("@Url", url);
            parameters.Add("@Status", status);
            parameters.Add("@ResultCode", resultCode);
            parameters.Add("@StatusDesc", statusDesc);
            LoadFromSql("sp_set_api_distribution_logs", parameters);
        }

        public void SetEndClientSmsMessages(int messageId, int callId, int customerId, int formId, string phone, string message, int status, int resultCode, string errorMessage)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@MessageID", messageId);
            parameters.Add("@CallID", callId);
            parameters.Add("@CustomerID", customerId);
            parameters.Add("@FormID", formId);
            parameters.Add("@Phone", phone);
            parameters.Add("@Message", message);
            parameters.Add("@Status", status);
            parameters.Add("@ResultCode", resultCode);
            parameters.Add("@ErrorMessage", errorMessage);
            LoadFromSql("sp_set_end_client_sms_messages", parameters);
        }

        private SQLiteConnection OpenConnection()
        {
            // Returned open; every caller disposes it in a using block.
            SQLiteConnection connection = new SQLiteConnection(RawConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// "[dbo].[sp_x]" and "dbo.sp_x" become "sp_x"; other schemas such as "EndClient." stay.
        /// </summary>
        private static string NormalizeName(string spName)
        {
            // "[dbo].[sp_x]" loses its brackets to become "dbo.sp_x"; a null name is treated as
            // empty.
            string name = (spName ?? string.Empty).Replace("[", string.Empty).Replace("]", string.Empty).Trim();
            // The match ignores case, so "DBO.sp_x" is stripped too; only one leading "dbo." is
            // removed, and other schema prefixes stay part of the lookup key.
            if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(4);
            }
            return name;
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection connection, string spName, ListDictionary parameters)
        {
            string name = NormalizeName(spName);
            string body;
            using (SQLiteCommand lookup = new SQLiteCommand("SELECT Body FROM StoredProcedures WHERE Name = @Name", connection))
            {
                lookup.Parameters.AddWithValue("@Name", name);
                // A missing row, a NULL Body or a non-text Body all become null through the
                // as-cast and are reported as a missing procedure.
                body = lookup.ExecuteScalar() as string;
            }
            if (body == null)
            {
                throw new InvalidOperationException("Stored procedure '" + name + "' does not exist.");
            }

            // The command shares the caller's connection; the caller disposes both.
            SQLiteCommand command = new SQLiteCommand(body, connection);
            if (parameters != null)
            {
                foreach (DictionaryEntry entry in parameters)
                {
                    string parameterName = entry.Key.ToString();
                    // Keys with or without "@" bind the same name, so "CallID" and "@CallID" both
                    // become @CallID.
                    if (!parameterName.StartsWith("@"))
                    {
                        parameterName = "@" + parameterName;
                    }
                    command.Parameters.AddWithValue(parameterName, ToDbValue(entry.Value));
                }
            }
            // SQL Server procedures had defaults: a parameter the caller did not pass is NULL.
            foreach (Match match in Regex.Matches(body, @"@\w+"))
            {
                // Each @word in the body is taken, and the Contains check keeps a name used twice,
                // such as @CallID in two statements, from being added twice.
                if (!command.Parameters.Contains(match.Value))
                {
                    command.Parameters.AddWithValue(match.Value, DBNull.Value);
                }
            }
            return command;
        }

        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // Stored as invariant text with whole seconds, so fractions of a second and
            // DateTimeKind are lost, but values still sort in time order as text.
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is decimal)
            {
                // double keeps only about 15 to 17 significant digits, so very precise decimals
                // are rounded.
                return (double)(decimal)value;
            }
            if (value is Enum)
            {
                // An enum is stored as its numeric value; Convert.ToInt32 throws OverflowException
                // for a value outside the Int32 range.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static DataTable ReadTable(SQLiteDataReader reader, string tableName)
        {
            // Rows are buffered first because ColumnType picks each column's type from the values,
            // and columns must exist before any row is added.
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }

            DataTable table = new DataTable(tableName);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (string.IsNullOrEmpty(name))
                {
                    // A column with no name gets a 1-based position name: the third column becomes
                    // Column3.
                    name = "Column" + (i + 1);
                }
                string columnName = name;
                // Repeated names get a numeric suffix: two "ID" columns give ID and ID1, or ID2 if
                // ID1 is already taken.
                for (int n = 1; table.Columns.Contains(columnName); n++)
                {
                    columnName = name + n;
                }
                table.Columns.Add(columnName, ColumnType(reader.GetFieldType(i), rows, i));
            }
            foreach (object[] values in rows)
            {
                // Values are placed by position into the typed columns chosen above.
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// Int64 (or untyped) columns whose values all fit become Int32; a column whose values
        /// differ in type becomes object.
        /// </summary>
        private static Type ColumnType(Type fieldType, List<object[]> rows, int column)
        {
            // Examples: 1L, 2L and DBNull give int; 1L and 3000000000L give long; 1L and "a" give
            // object; no non-null values fall back to the reader's field type, with long mapped to
            // int.
            Type valueType = null;
            bool mixed = false;
            bool allInt32 = true;
            foreach (object[] values in rows)
            {
                object value = values[column];
                if (value == null || value is DBNull)
                {
                    continue;
                }
                // Any value that does not narrow to int, including any non-integer, clears
                // allInt32.
                if (!(ToInt32IfFits(value) is int))
                {
                    allInt32 = false;
                }
                if (valueType == null)
                {
                    valueType = value.GetType();
                }
                else if (valueType != value.GetType())
                {
                    mixed = true;
                }
            }
            if (valueType == null)
            {
                return fieldType == typeof(long) ? typeof(int) : fieldType;
            }
            // Because both int and long qualify, a column mixing the two still becomes int when
            // every value fits.
            if (allInt32 && (valueType == typeof(long) || valueType == typeof(int)))
            {
                return typeof(int);
            }
            return mixed ? typeof(object) : valueType;
        }

        private static object ToInt32IfFits(object value)
        {
            // Only in-range longs are narrowed; everything else, including out-of-range longs, is
            // returned unchanged.
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
            {
                return (int)(long)value;
            }
            return value;
        }
    }
}
