using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Objects.Data
{
    /// <summary>A table of a data source.</summary>
    public class DataSourceTable
    {
        public DataSourceTable(string name, bool supportIdentityColumn)
        {
            this.Name = name;
            this.SupportIdentityColumn = supportIdentityColumn;
        }

        public string Name { get; private set; }

        /// <summary>Whether a column of the table takes generated identities (an insert can give the new row's identity).</summary>
        public bool SupportIdentityColumn { get; private set; }
    }

    /// <summary>A column of a data source's table.</summary>
    public class DataSourceColumn
    {
        public DataSourceColumn(string name, Type type, bool readOnly)
        {
            this.Name = name;
            this.Type = type;
            this.ReadOnly = readOnly;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public bool ReadOnly { get; private set; }
    }

    /// <summary>What a test query of a data source gave.</summary>
    public class DataSourceQueryResult
    {
        public DataSourceQueryResult()
        {
            this.ColumnNames = new List<string>();
            this.ColumnTypeNames = new List<string>();
        }

        public List<string> ColumnNames { get; private set; }

        /// <summary>The columns' types, as names Type.GetType finds.</summary>
        public List<string> ColumnTypeNames { get; private set; }

        public int AffectedRows { get; set; }
    }
}
