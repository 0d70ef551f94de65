/*
 * Describes one form variable (attribute id, member path, parent path, type and its string values)
 * and turns it into submission records. WriteXml and ReadXml round-trip it as a Variable element:
 * the identifying fields are attributes and the values sit in a Values list read back with
 * significant whitespace kept. AddSubmissionData appends to a caller's list. A member path
 * containing "_." yields one record per value with a numbered path; any other path yields a single
 * record holding all values joined by newlines.
 */
using System;
using System.Collections.Generic;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.Runtime.Forms;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    public class StartFormsProcessVariable : ILfSerializable
    {
        private const string XmlElementName = "Variable";
        private const string XmlAttributeName = "Name";
        private const string XmlAttributeId = "AttributeId";
        private const string XmlAttributeMemberPath = "MemberPath";
        private const string XmlAttributeParentMemberPath = "ParentMemberPath";
        private const string XmlAttributeType = "Type";
        private const string XmlElementValues = "Values";
        private const string XmlElementValue = "Value";

        public string Name { get; set; }
        public string AttributeId { get; set; }
        public string MemberPath { get; set; }
        public string Type { get; set; }
        public string ParentMemberPath { get; set; }
        /// <summary>
        /// Holds several values; whether they become separate records or one joined string depends
        /// on MemberPath in AddSubmissionData.
        /// </summary>
        public string[] Value { get; set; }

        #region Serialization and Deserialization

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeId, AttributeId);
            writer.WriteAttributeString(XmlAttributeName, Name);
            writer.WriteAttributeString(XmlAttributeMemberPath, MemberPath);
            writer.WriteAttributeString(XmlAttributeParentMemberPath, ParentMemberPath);
            writer.WriteAttributeString(XmlAttributeType, Type);
            // Values are written with whitespace preserved so leading or trailing spaces survive;
            // ReadXml switches the reader to significant whitespace to match.
            XmlUtility.WriteStringListWithWhitespace(writer, this.Value, XmlElementValues, XmlElementValue, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                AttributeId = reader.GetAttribute(XmlAttributeId);
                Name = reader.GetAttribute(XmlAttributeName);
                MemberPath = reader.GetAttribute(XmlAttributeMemberPath);
                ParentMemberPath = reader.GetAttribute(XmlAttributeParentMemberPath);
                Type = reader.GetAttribute(XmlAttributeType);

                reader.ReadStartElement(XmlElementName);
                // The whitespace mode change is scoped by the using block to the list read only.
                using (XmlUtility.ChangeWhiteSpaceHandling(reader, WhitespaceHandling.Significant))
                {
                    // ReadStringList yields a list, which is copied into an array to fit the Value
                    // property.
                    this.Value = XmlUtility.ReadStringList(reader, XmlElementValues, version, provider).ToArray();
                }
                reader.ReadEndElement();
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        public void AddSubmissionData(List<SubmissionAttributeData> attributeData)
        {
            // A "_." marker is expanded per value: for MemberPath "Table_.Col" and Value {"a","b"}
            // this adds "Table_1.Col"="a" and "Table_2.Col"="b". This branch needs Value to be
            // non-null.
            if (MemberPath.Contains("_."))
            {
                // LastIndexOf picks the final marker, so only the last one is numbered; any
                // earlier "_." stays unchanged inside pathBeforeDash.
                int index = MemberPath.LastIndexOf("_.");
                string pathBeforeDash = MemberPath.Substring(0, index);
                string pathAfterDash = MemberPath.Substring(index + 2);
                for (int i = 0; i < Value.Length; i++)
                {
                    // AttributeId must parse as an Int32, since Int32.Parse throws for a null or
                    // non-numeric id; numbering starts at 1, not 0.
                    SubmissionAttributeData data = new SubmissionAttributeData
                    {
                        AttributeId = Int32.Parse(this.AttributeId),
                        MemberPath = String.Format("{0}_{1}.{2}", pathBeforeDash, i + 1, pathAfterDash),
                        Type = this.Type,
                        Value = this.Value[i]
                    };
                    attributeData.Add(data);
                }
            }
            else
            {
                SubmissionAttributeData data = new SubmissionAttributeData
                {
                    AttributeId = Int32.Parse(this.AttributeId),
                    MemberPath = this.MemberPath,
                    Type = this.Type,
                };
                // Multiple values collapse into one string separated by Environment.NewLine, so
                // {"a","b"} becomes "a", a newline, then "b"; a null array stays null.
                data.Value = Value != null ? string.Join(Environment.NewLine, Value) : null;
                attributeData.Add(data);
            }
        }

        #endregion Serialization and Deserialization
    }
}
