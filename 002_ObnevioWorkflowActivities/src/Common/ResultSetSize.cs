using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Common
{
    /// <summary>
    /// How many rows (or entries) a lookup or search returns. The parts name the three choices
    /// differently; the names of one choice are one value.
    /// </summary>
    public enum ResultSetSizeType
    {
        FirstRowOnly,
        Auto = FirstRowOnly,
        Any = FirstRowOnly,
        ServerDefault = FirstRowOnly,
        AllRows,
        Unlimited = AllRows,
        All = AllRows,
        ReturnThisManyRows,
        Specified = ReturnThisManyRows,
        Upto = ReturnThisManyRows,
        CountDefinedByUser = ReturnThisManyRows,
        RowCount = ReturnThisManyRows,
    }

    /// <summary>The row choice of a lookup or search, with the count (token text allowed) for a given number of rows.</summary>
    [PrimitiveSerializable]
    [Serializable]
    public class ResultSetSize : ILfSerializable
    {
        public const string XmlElementName = "ResultSetSize";

        public ResultSetSizeType Rows { get; set; }

        public string CountWithTokens { get; set; }

        public ResultSetSize Clone()
        {
            return (ResultSetSize)MemberwiseClone();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "Rows", Rows);
            if (CountWithTokens != null)
                writer.WriteAttributeString("Count", CountWithTokens);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            Rows = reader.GetAttributeAsEnum("Rows", ResultSetSizeType.FirstRowOnly);
            CountWithTokens = reader.GetAttribute("Count");
            reader.Skip();
        }
    }
}
