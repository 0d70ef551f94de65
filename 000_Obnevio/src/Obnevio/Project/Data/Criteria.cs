using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Project.Data
{
    /// <summary>How a criterion takes part in a statement.</summary>
    [Flags]
    public enum CriterionFlags
    {
        None = 0,
        /// <summary>The column is given a value (the columns of an insert).</summary>
        Activate = 1,
        Bind = Activate,
        CriterionOn = Activate,
    }

    /// <summary>
    /// One column with a value: a condition of a lookup or update (column = value, or IS NULL for a
    /// null value), a column set by an update, or a column given by an insert.
    /// </summary>
    [Serializable]
    public class Criterion
    {
        public Criterion()
        {
            DataType = DbType.Object;
        }

        public Criterion(Column column) : this()
        {
            Column = column;
        }

        public Column Column { get; set; }

        /// <summary>The value as text (tokens resolved at run time); null stands for a database null.</summary>
        public string Value { get; set; }

        public CriterionFlags Flags { get; set; }

        /// <summary>The type a test value is given; Object leaves it to the database.</summary>
        public DbType DataType { get; set; }

        public bool HasFlag(CriterionFlags flag)
        {
            return (Flags & flag) == flag;
        }

        public void SetFlag(CriterionFlags flag)
        {
            SetFlag(flag, true);
        }

        public void SetFlag(CriterionFlags flag, bool on)
        {
            Flags = on ? Flags | flag : Flags & ~flag;
        }

        public Criterion Clone()
        {
            return (Criterion)MemberwiseClone();
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Criterion");
            writer.WriteAttributeString("Column", Column == null ? null : Column.Name);
            if (Column != null && Column.Type != null)
                writer.WriteAttributeString("Type", Column.Type.FullName);
            if (Flags != CriterionFlags.None)
                XmlUtility.WriteAttributeString(writer, "Flags", Flags);
            if (DataType != DbType.Object)
                XmlUtility.WriteAttributeString(writer, "DataType", DataType);
            if (Value != null)
                writer.WriteAttributeString("Value", Value);
            writer.WriteEndElement();
        }

        internal static Criterion Read(XmlReader reader, Table table)
        {
            string name = reader.GetAttribute("Column");
            Criterion criterion = new Criterion((table == null ? null : table.FindColumn(name)) ?? new Column(name, Column.ReadType(reader)));
            criterion.Flags = reader.GetAttributeAsEnum("Flags", CriterionFlags.None);
            criterion.DataType = reader.GetAttributeAsEnum("DataType", DbType.Object);
            criterion.Value = reader.GetAttribute("Value");
            reader.Skip();
            return criterion;
        }
    }

    /// <summary>A named parameter of a custom query; null values stand for a database null.</summary>
    [Serializable]
    public class InputParameter
    {
        public InputParameter()
        {
            DataType = DbType.Object;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public DbType DataType { get; set; }

        public InputParameter Clone()
        {
            return (InputParameter)MemberwiseClone();
        }
    }

    [Serializable]
    public class InputParameterCollection : List<InputParameter>
    {
    }

    /// <summary>
    /// What a data activity runs against its data source: a table with its conditions (or the
    /// columns of an insert or update), or a custom query with its parameters.
    /// </summary>
    [Serializable]
    public class Criteria : List<Criterion>, ILfSerializable
    {
        public const string XmlElementName = "Criteria";

        public Criteria()
        {
            CustomCriteriaParameters = new InputParameterCollection();
        }

        /// <summary>Copies the criteria: criterions, table and parameters are copies, the columns are shared.</summary>
        public Criteria(Criteria criteria) : this()
        {
            if (criteria == null)
                return;
            foreach (Criterion criterion in criteria)
                Add(criterion.Clone());
            Table = criteria.Table == null ? null : new Table(criteria.Table);
            CustomCriteriaQuery = criteria.CustomCriteriaQuery;
            HasCustomQuery = criteria.HasCustomQuery;
            if (criteria.CustomCriteriaParameters != null)
                foreach (InputParameter parameter in criteria.CustomCriteriaParameters)
                    CustomCriteriaParameters.Add(parameter.Clone());
            IsCreateIdentityTokenEnabled = criteria.IsCreateIdentityTokenEnabled;
            IsReadOnly = criteria.IsReadOnly;
            Timeout = criteria.Timeout;
        }

        public Table Table { get; set; }

        public string CustomCriteriaQuery { get; set; }

        public bool HasCustomQuery { get; set; }

        public InputParameterCollection CustomCriteriaParameters { get; set; }

        public bool HasCustomQueryParameters
        {
            get { return CustomCriteriaParameters != null && CustomCriteriaParameters.Count > 0; }
        }

        /// <summary>Whether an insert returns the identity value it generated (the Identity token).</summary>
        public bool IsCreateIdentityTokenEnabled { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsEmpty
        {
            get { return Count == 0 && !HasCustomQuery; }
        }

        /// <summary>Command timeout in seconds; 0 leaves the provider's default. Not serialized: set at run time.</summary>
        public int Timeout { get; set; }

        public Criteria Clone()
        {
            return new Criteria(this);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            if (HasCustomQuery)
                XmlUtility.WriteAttributeString(writer, "HasCustomQuery", true);
            if (IsCreateIdentityTokenEnabled)
                XmlUtility.WriteAttributeString(writer, "CreateIdentityToken", true);
            if (CustomCriteriaQuery != null)
                writer.WriteAttributeString("CustomQuery", CustomCriteriaQuery);
            if (Table != null)
                Table.WriteXml(writer);
            foreach (Criterion criterion in this)
                criterion.WriteXml(writer);
            if (CustomCriteriaParameters != null)
            {
                foreach (InputParameter parameter in CustomCriteriaParameters)
                {
                    writer.WriteStartElement("Parameter");
                    writer.WriteAttributeString("Name", parameter.Name);
                    if (parameter.DataType != DbType.Object)
                        XmlUtility.WriteAttributeString(writer, "DataType", parameter.DataType);
                    if (parameter.Value != null)
                        writer.WriteAttributeString("Value", parameter.Value);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            Clear();
            CustomCriteriaParameters = new InputParameterCollection();
            Table = null;
            HasCustomQuery = reader.GetAttributeAsBoolean("HasCustomQuery", false);
            IsCreateIdentityTokenEnabled = reader.GetAttributeAsBoolean("CreateIdentityToken", false);
            CustomCriteriaQuery = reader.GetAttribute("CustomQuery");
            ReadChildren(reader, child =>
            {
                switch (child.Name)
                {
                    case "Table":
                        Table = Table.Read(child);
                        break;
                    case "Criterion":
                        Add(Criterion.Read(child, Table));
                        break;
                    case "Parameter":
                        InputParameter parameter = new InputParameter();
                        parameter.Name = child.GetAttribute("Name");
                        parameter.DataType = child.GetAttributeAsEnum("DataType", DbType.Object);
                        parameter.Value = child.GetAttribute("Value");
                        CustomCriteriaParameters.Add(parameter);
                        child.Skip();
                        break;
                    default:
                        child.Skip();
                        break;
                }
            });
        }

        /// <summary>
        /// Reads the child elements of the element the reader is on, one call each with the reader
        /// on the child (which the call must consume), and leaves the reader after the element.
        /// </summary>
        internal static void ReadChildren(XmlReader reader, Action<XmlReader> readChild)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.MoveToContent() == XmlNodeType.Element)
                readChild(reader);
            reader.ReadEndElement();
        }
    }

    /// <summary>Values a criterion can take that are no column's value: NULL (the DB.NULL token, the database's null).</summary>
    public enum DataType
    {
        NULL,
    }
}
