using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Principal;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Builds the commands of the workflow database, PostgreSQL dialect (the schema is
    /// 010_ObnevioWorkflow/Database/ObnevioWorkflow.sql). Values always go in as parameters,
    /// written @name in the command text; an output parameter receives the column of its name
    /// from the first row the command returns.
    /// </summary>
    public static partial class CommandBuilder
    {
        /// <summary>
        /// How a value is handed to an Oracle provider; PostgreSQL takes every value as it is.
        /// </summary>
        public enum OracleProxyType
        {
            Default,
            None,
            Guid,
            XmlType,
            EncodedString
        }

        /// <summary>
        /// The current time in UTC, to place in command text.
        /// </summary>
        public const string UTCDateFunction = "(now() at time zone 'utc')";

        public static bool UsingOracleDb
        {
            get { return false; }
        }

        public static DbParameter AddParameterValue(DbCommand command, string name, object value)
        {
            return AddParameterValue(command, name, value, OracleProxyType.Default);
        }

        /// <summary>
        /// Adds an input parameter. Null becomes DBNull, SQL types their CLR value, enums their
        /// number, unsigned numbers the next larger signed type, and SIDs their binary form.
        /// </summary>
        public static DbParameter AddParameterValue(DbCommand command, string name, object value, OracleProxyType proxyType)
        {
            DbParameter parameter = command.CreateParameter();
            SetParameterName(parameter, name);
            parameter.Value = ToDbValue(value);
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static void SetParameterName(DbParameter parameter, string name)
        {
            parameter.ParameterName = name;
        }

        /// <summary>
        /// The name a parameter is looked up by in the command's parameter collection.
        /// </summary>
        public static string CreateParameterName(string name)
        {
            return name;
        }

        /// <summary>
        /// The parameter as it is written in command text.
        /// </summary>
        public static string CreateProcedureParameterName(string name)
        {
            return "@" + name;
        }

        public static ParameterDirection GetParameterDirectionSetting()
        {
            return ParameterDirection.Output;
        }

        /// <summary>
        /// Oracle returns rows through a cursor parameter; PostgreSQL commands return them
        /// directly, so nothing is added.
        /// </summary>
        public static void AddOracleCursor(DbCommand command)
        {
        }

        /// <summary>
        /// PostgreSQL binds parameters by name already.
        /// </summary>
        public static void SetOracleToBindByName(DbCommand command)
        {
        }

        private static object ToDbValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            INullable nullable = value as INullable;
            if (nullable != null)
            {
                if (nullable.IsNull)
                    return DBNull.Value;
                if (value is SqlDateTime)
                    return ((SqlDateTime)value).Value;
                if (value is SqlBoolean)
                    return ((SqlBoolean)value).Value;
                if (value is SqlInt32)
                    return ((SqlInt32)value).Value;
                if (value is SqlInt64)
                    return ((SqlInt64)value).Value;
                if (value is SqlGuid)
                    return ((SqlGuid)value).Value;
                if (value is SqlString)
                    return ((SqlString)value).Value;
            }
            if (value is Enum)
                return Convert.ToInt64(value);
            if (value is uint || value is ushort)
                return Convert.ToInt64(value);
            if (value is ulong)
                return Convert.ToDecimal(value);
            if (value is sbyte)
                return Convert.ToInt16(value);
            if (value is char)
                return value.ToString();
            SecurityIdentifier sid = value as SecurityIdentifier;
            if (sid != null)
            {
                byte[] binary = new byte[sid.BinaryLength];
                sid.GetBinaryForm(binary, 0);
                return binary;
            }
            return value;
        }

        private static void Text(DbCommand command, string sql)
        {
            command.CommandType = CommandType.Text;
            command.CommandText = sql;
        }

        /// <summary>
        /// Column names that callers read rows and bind parameters by.
        /// </summary>
        public static class Constants
        {
            public static class Columns
            {
                public const string WorkflowId = "workflow_id";
                public const string Version = "version";
                public const string RuleId = "rule_id";
                public const string RuleName = "rule_name";
                public const string RuleType = "rule_type";
                public const string ActionId = "action_id";
            }
        }
    }
}
