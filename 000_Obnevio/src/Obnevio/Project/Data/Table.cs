/*
 * Models a data-source table and its columns and writes them to and reads them from XML.
 * Table.WriteXml emits a Table element with one Column child per column. Table.Read takes the
 * table's attributes, then builds a Column through Column.Read for each Column child and skips any
 * other child. The copy constructor either shares the source's Column objects or clones them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Project.Data
{
    /// <summary>
    /// A column of a data source table: its name, its .NET type (as the provider reports it) and
    /// whether it can be written.
    /// </summary>
    [Serializable]
    public class Column
    {
        public Column()
        {
        }

        public Column(string name, Type type) : this(name, type, false)
        {
        }

        public Column(string name, Type type, bool readOnly)
        {
            Name = name;
            Type = type;
            ReadOnly = readOnly;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>Set by the criteria editor on columns that already have a criterion.</summary>
        public bool IsMarked { get; set; }

        public Column Clone()
        {
            // A shallow copy, so IsMarked is copied too and the Type object is shared.
            return (Column)MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Column");
            writer.WriteAttributeString("Name", Name);
            // No Type attribute is written for a null type, and ReadType turns its absence back
            // into null.
            if (Type != null)
                writer.WriteAttributeString("Type", Type.FullName);
            // Written only when true. Reading defaults to false, so a round trip keeps the value.
            // IsMarked is never written, so it does not survive a round trip.
            if (ReadOnly)
                XmlUtility.WriteAttributeString(writer, "ReadOnly", true);
            writer.WriteEndElement();
        }

        internal static Column Read(XmlReader reader)
        {
            Column column = new Column(reader.GetAttribute("Name"), ReadType(reader), reader.GetAttributeAsBoolean("ReadOnly", false));
            // Skip moves the reader past the whole Column element, including any content it has.
            reader.Skip();
            return column;
        }

        internal static Type ReadType(XmlReader reader)
        {
            string typeName = reader.GetAttribute("Type");
            // GetType is told not to throw, so a name it cannot resolve gives a null Type rather
            // than an error.
            return string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
        }
    }

    [Serializable]
    public class ColumnCollection : List<Column>
    {
        public ColumnCollection()
        {
        }

        public ColumnCollection(IEnumerable<Column> columns) : base(columns)
        {
        }
    }

    /// <summary>
    /// A table of a data source with the columns the activity knows of.
    /// </summary>
    [Serializable]
    public class Table
    {
        /// <summary>
        /// The cast picks the Table(string) constructor, because a bare null would match
        /// Table(Table) as well.
        /// </summary>
        public Table() : this((string)null)
        {
        }

        public Table(string name)
        {
            Name = name;
            Columns = new ColumnCollection();
        }

        public Table(Table table) : this(table, false)
        {
        }

        /// <summary>Copies a table; with <paramref name="deep"/> the columns are copied too, else shared.</summary>
        public Table(Table table, bool deep)
        {
            Name = table.Name;
            HasIdentityColumn = table.HasIdentityColumn;
            // The copy always gets a new collection, so adding or removing columns on it leaves
            // the source alone. In a shallow copy the Column objects themselves, including their
            // IsMarked flags, stay shared.
            Columns = new ColumnCollection();
            foreach (Column column in table.Columns)
                Columns.Add(deep ? column.Clone() : column);
        }

        public string Name { get; set; }

        public ColumnCollection Columns { get; set; }

        /// <summary>Whether an insert into the table generates an identity value.</summary>
        public bool HasIdentityColumn { get; set; }

        internal Column FindColumn(string name)
        {
            // Ordinal, case-sensitive match. Returns the first column with that name, or null when
            // there is none or Columns is null.
            return Columns == null ? null : Columns.Find(c => string.Equals(c.Name, name, StringComparison.Ordinal));
        }

        public override string ToString()
        {
            return Name;
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Name", Name);
            // Written only when true; Read defaults to false when the attribute is missing.
            if (HasIdentityColumn)
                XmlUtility.WriteAttributeString(writer, "HasIdentityColumn", true);
            if (Columns != null)
                foreach (Column column in Columns)
                    column.WriteXml(writer);
            writer.WriteEndElement();
        }

        internal static Table Read(XmlReader reader)
        {
            Table table = new Table(reader.GetAttribute("Name"));
            table.HasIdentityColumn = reader.GetAttributeAsBoolean("HasIdentityColumn", false);
            // Column children become columns, and any other child is skipped so that it is passed
            // over.
            Criteria.ReadChildren(reader, child =>
            {
                if (child.Name == "Column")
                    table.Columns.Add(Column.Read(child));
                else
                    child.Skip();
            });
            return table;
        }
    }
}
