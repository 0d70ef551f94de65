/*
 * Holds one user or group record: an id, names, email, folders, two email lists and an optional
 * string-to-string property bag. It also registers sixteen attached workflow dependency
 * properties, eight named Trustee0..Trustee7 and eight named OutputTrustee0..OutputTrustee7, and
 * offers range-checked helpers that rebuild those names from an index. Several getters turn empty
 * values into an empty string or fall back to a related field; ToString builds on those getters.
 * WriteXml stores the record as a fixed sequence of child elements, and ReadXml reads them back by
 * position rather than by name, so the two methods must keep the same element order.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;
using System.Xml;
using Obnevio.Workflow;
using Obnevio.Serialization;
using System;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    [Serializable]
    public class LookupTrustee : ILfSerializable
    {
        /// <summary>
        /// ReadXml acts only when the reader sits on an element with this name, and WriteXml wraps
        /// the whole record in it.
        /// </summary>
        public const string XmlElementName = "LookupTrustee";

        #region DependencyProperties
        /// <summary>
        /// The index is placed into these formats, so index 3 gives "Trustee3" and
        /// "OutputTrustee3"; the static constructor and the name helpers both build names this way.
        /// </summary>
        public const string PropertyNameFormat = "Trustee{0}";
        public const string OutputPropertyNameFormat = "OutputTrustee{0}";

        /// <summary>
        /// There are eight input slots, indices 0 to 7, which is the range GetTrusteePropertyName
        /// accepts.
        /// </summary>
        public static DependencyProperty Trustee0Property;
        public static DependencyProperty Trustee1Property;
        public static DependencyProperty Trustee2Property;
        public static DependencyProperty Trustee3Property;
        public static DependencyProperty Trustee4Property;
        public static DependencyProperty Trustee5Property;
        public static DependencyProperty Trustee6Property;
        public static DependencyProperty Trustee7Property;

        public static DependencyProperty OutputTrustee0Property;
        public static DependencyProperty OutputTrustee1Property;
        public static DependencyProperty OutputTrustee2Property;
        public static DependencyProperty OutputTrustee3Property;
        public static DependencyProperty OutputTrustee4Property;
        public static DependencyProperty OutputTrustee5Property;
        public static DependencyProperty OutputTrustee6Property;
        public static DependencyProperty OutputTrustee7Property;

        /// <summary>
        /// Each property is registered as an attached property of type object, owned by
        /// LookupTrustee, with ValidationOption.None. The post-increment formats before it adds
        /// one, so the first line registers "Trustee0" and the eighth registers "Trustee7". The
        /// order of these lines is what ties each field to its registered name, so reordering them
        /// would swap names between fields.
        /// </summary>
        static LookupTrustee()
        {
            int counter = 0;
            Trustee0Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee1Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee2Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee3Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee4Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee5Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee6Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            Trustee7Property = DependencyProperty.RegisterAttached(string.Format(PropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));

            // Resetting the counter makes the output names start at OutputTrustee0; without it
            // they would run from OutputTrustee8 to OutputTrustee15.
            counter = 0;
            OutputTrustee0Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee1Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee2Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee3Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee4Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee5Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee6Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
            OutputTrustee7Property = DependencyProperty.RegisterAttached(string.Format(OutputPropertyNameFormat, counter++), typeof(object), typeof(LookupTrustee), new PropertyMetadata(new ValidationOptionAttribute(ValidationOption.None)));
        }

        /// <summary>
        /// Returns the registered input name for a slot, for example 5 gives "Trustee5". Any index
        /// outside 0..7, such as -1 or 8, throws the exception built by
        /// WER.NewArgumentOutOfRangeException, because only eight properties exist.
        /// </summary>
        public static string GetTrusteePropertyName(int index)
        {
            if (index < 0 || index >= 8)
            {
                throw WER.NewArgumentOutOfRangeException("index", index);
            }

            return string.Format(PropertyNameFormat, index);
        }

        /// <summary>
        /// Works the same way as GetTrusteePropertyName, using the output format, so 2 gives
        /// "OutputTrustee2".
        /// </summary>
        public static string GetOutputTrusteePropertyName(int index)
        {
            if (index < 0 || index >= 8)
            {
                throw WER.NewArgumentOutOfRangeException("index", index);
            }

            return string.Format(OutputPropertyNameFormat, index);
        }
        #endregion DependencyProperties

        /// <summary>
        /// The string fields start as empty strings, but the setters store whatever they are given,
        /// including null. Some getters normalise null and some do not.
        /// </summary>
        private string id = string.Empty;
        private string displayName = string.Empty;
        private string accountName = string.Empty;
        private string email = string.Empty;
        private bool isGroup = false;
        private string qualifiedName = string.Empty;
        private string userFolder = string.Empty;
        private string defaultFolder = string.Empty;
        /// <summary>
        /// The two arrays start null, and null is also what ReadEmails produces for an empty list.
        /// </summary>
        private string[] managersEmail;
        private string[] groupEmail;

        /// <summary>
        /// Stays null until SetProperty is first called or ReadXml finds a non-empty Properties
        /// element; GetProperty treats null as having no properties.
        /// </summary>
        private Dictionary<string, string> propertyValues;

        #region ActivityProperties

        [SRPropertyToken("WorkflowUser_IdToken", MetaTypes = TokenMetaTypes.PLTObnevioUserId | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string Id
        {
            get
            {
                // Turns a stored null into an empty string, so callers never get null from Id.
                if (string.IsNullOrEmpty(this.id))
                {
                    return string.Empty;
                }
                else
                {
                    return this.id;
                }
            }
            set
            {
                this.id = value;
            }
        }

        [SRPropertyToken("WorkflowUser_DisplayNameToken", MetaTypes = TokenMetaTypes.PLTObnevioFullName | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string DisplayName
        {
            get
            {
                // Falls back to the raw accountName field rather than the AccountName getter. For
                // example, displayName "" with accountName "jdoe" returns "jdoe", but if
                // accountName was set to null this returns null.
                if (string.IsNullOrEmpty(this.displayName))
                {
                    return this.accountName;
                }
                else
                {
                    return this.displayName;
                }
            }
            set
            {
                this.displayName = value;
            }
        }

        [SRPropertyToken("WorkflowUser_AccountToken", MetaTypes = TokenMetaTypes.PLTObnevioAccount | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string AccountName
        {
            get
            {
                if (string.IsNullOrEmpty(this.accountName))
                {
                    return string.Empty;
                }
                else
                {
                    return this.accountName;
                }
            }
            set
            {
                this.accountName = value;
            }
        }

        [SRPropertyToken("WorkflowUser_EmailToken", MetaTypes = TokenMetaTypes.PLTObnevioEmail | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string Email
        {
            get
            {
                if (string.IsNullOrEmpty(this.email))
                {
                    return string.Empty;
                }
                else
                {
                    return this.email;
                }
            }
            set
            {
                this.email = value;
            }
        }

        [SRPropertyToken("WorkflowUser_IsGroupToken", MetaTypes = TokenMetaTypes.PLTObnevioIsGroup | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public bool IsGroup
        {
            get
            {
                return this.isGroup;
            }
            set
            {
                this.isGroup = value;
            }
        }

        [SRPropertyToken("WorkflowUser_QualifiedNameToken", MetaTypes = TokenMetaTypes.PLTObnevioFullyQualifiedName | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string QualifiedName
        {
            get
            {
                // Returned unchanged, so this can be null if null was assigned.
                return this.qualifiedName;
            }
            set
            {
                this.qualifiedName = value;
            }
        }

        /// <summary>
        /// User's working folder. 
        /// If value is null or empty, this will return default folder value.
        /// </summary>
        [SRPropertyToken("WorkflowUser_WorkingFolderToken", MetaTypes = TokenMetaTypes.PLTObnevioWorkingFolder | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        [PropertyToken("Folder", MetaTypes = TokenMetaTypes.Public | TokenMetaTypes.Internal | TokenMetaTypes.Parameter | TokenMetaTypes.Immediate | TokenMetaTypes.ImportLegacyParameter)]
        public string WorkingFolder
        {
            get
            {
                // The setter changes only userFolder, so assigning "" or null makes the getter
                // return the default folder instead. For example, userFolder "" with defaultFolder
                // "D" returns "D". The fallback reads the raw defaultFolder field.
                if (string.IsNullOrEmpty(this.userFolder))
                {
                    return this.defaultFolder;
                }
                else
                {
                    return this.userFolder;
                }
            }
            set
            {
                this.userFolder = value;
            }
        }

        [SRPropertyToken("WorkflowUser_DefaultFolderToken", MetaTypes = TokenMetaTypes.PLTObnevioDefaultFolder | TokenMetaTypes.ObnevioUser | TokenMetaTypes.ImportLegacyParameter)]
        public string DefaultFolder
        {
            get
            {
                if (string.IsNullOrEmpty(this.defaultFolder))
                {
                    return string.Empty;
                }
                else
                {
                    return this.defaultFolder;
                }
            }
            set
            {
                this.defaultFolder = value;
            }
        }

        /// <summary>
        /// Returns the stored array itself. It is null when no managers were set or when the list
        /// was read back empty.
        /// </summary>
        [SRPropertyToken("WorkflowUser_ManagersEmailToken",
            MultiValued = true,
            MetaTypes = TokenMetaTypes.PLTObnevioManagerEmail | TokenMetaTypes.ObnevioUser)]
        public string[] ManagersEmail
        {
            get
            {
                return this.managersEmail;
            }
            set
            {
                this.managersEmail = value;
            }
        }

        /// <summary>
        /// Has no token attribute, unlike the other properties, but it is still written and read by
        /// WriteXml and ReadXml.
        /// </summary>
        public string[] GroupEmail
        {
            get
            {
                return this.groupEmail;
            }
            set
            {
                this.groupEmail = value;
            }
        }

        
        /// <summary>
        /// Returns an empty string when the dictionary does not exist, when the key is absent, or
        /// when the stored value is null, so callers never get null. TryGetValue sets the out value
        /// to null on a miss, which is why the null check after it is needed.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            string propertyValue = string.Empty;
            if (propertyValues != null)
            {
                propertyValues.TryGetValue(propertyName, out propertyValue);
            }

            if (propertyValue == null)
            {
                propertyValue = string.Empty;
            }

            return propertyValue;
        }

        /// <summary>
        /// Creates the dictionary on first use. The indexer overwrites an existing key instead of
        /// throwing, a null value is allowed (GetProperty later reads it as ""), and a null name
        /// makes the Dictionary throw.
        /// </summary>
        public void SetProperty(string propertyName, string propertyValue)
        {
            if (propertyValues == null)
            {
                propertyValues = new Dictionary<string, string>();
            }

            propertyValues[propertyName] = propertyValue;
        }
        #endregion ActivityProperties

        /// <summary>
        /// Whitespace-only values count as missing. For example, displayName "  " and accountName
        /// "jdoe": DisplayName returns "  ", which is skipped, so AccountName "jdoe" is returned.
        /// If both are blank, QualifiedName is returned, even if it is null.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(this.DisplayName))
            {
                return this.DisplayName;
            }

            if (!string.IsNullOrWhiteSpace(this.AccountName))
            {
                return this.AccountName;
            }

            return this.QualifiedName;
        }

        /// <summary>
        /// Expects the reader on the LookupTrustee start element; on any other node it reads
        /// nothing and does not move the reader. Each child is read by position in the order
        /// WriteXml writes them, so adding or reordering a field means changing both methods
        /// together.
        /// </summary>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Moves past the start tag onto the Id element. Each ReadElementContentAsString
                // call then consumes one element and moves to its next sibling.
                reader.Read();

                this.id = reader.ReadElementContentAsString();
                this.displayName = reader.ReadElementContentAsString();
                this.accountName = reader.ReadElementContentAsString();
                this.email = reader.ReadElementContentAsString();
                // Parsed as an XML boolean, so "true", "false", "1" and "0" are accepted and any
                // other text throws.
                this.isGroup = reader.ReadElementContentAsBoolean();
                this.qualifiedName = reader.ReadElementContentAsString();
                this.userFolder = reader.ReadElementContentAsString();
                this.defaultFolder = reader.ReadElementContentAsString();
                // Manager emails come before group emails here, matching the order of the two
                // WriteEmails calls.
                this.managersEmail = ReadEmails(reader);
                this.groupEmail = ReadEmails(reader);
                
                // Whether Properties is empty must be captured before Read moves the reader off
                // it. An empty dictionary is written as a self-closing Properties element, which
                // has no end tag to consume.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.propertyValues = new Dictionary<string, string>();
                    // Reads one Add element per pass, taking the Name attribute before the content
                    // is consumed. Passes continue while the reader is on an element other than
                    // Properties, so the loop stops at the closing Properties tag.
                    do
                    {
                        string name = reader.GetAttribute("Name");
                        bool isPropertyValueEmpty = reader.IsEmptyElement;
                        string propertyValue = reader.ReadElementContentAsString();

                        // A self-closing Add element is stored as null, which is how WriteXml
                        // writes a null value, so null values survive a round trip.
                        if (isPropertyValueEmpty)
                        {
                            propertyValue = null;
                        }

                        this.propertyValues[name] = propertyValue;
                    } while (reader.Name != "Properties" && reader.NodeType == XmlNodeType.Element);

                    // Consumes the closing Properties tag; this is reached only when there was at
                    // least one Add child.
                    reader.ReadEndElement();
                }

                // Consumes the closing LookupTrustee tag, leaving the reader on whatever follows
                // the record.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes every field as a child element, even when it is empty. WriteElementString writes
        /// an empty element for null, so a null string field is read back by ReadXml as "".
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString("Id", this.id);
            writer.WriteElementString("DisplayName", this.displayName);
            writer.WriteElementString("AccountName", this.accountName);
            writer.WriteElementString("Email", this.email);
            // IsGroup must be written in a form that ReadElementContentAsBoolean in ReadXml can
            // parse.
            XmlUtility.WriteElementString(writer, "IsGroup", this.isGroup);
            writer.WriteElementString("QualifiedName", this.qualifiedName);
            // Stores the raw userFolder field under the name "Folder", not the WorkingFolder
            // getter, so the fallback to the default folder is not saved into it.
            writer.WriteElementString("Folder", this.userFolder);
            writer.WriteElementString("DefaultFolder", this.defaultFolder);
            WriteEmails(writer, this.managersEmail, "ManagersEmail");
            WriteEmails(writer, this.groupEmail, "GroupEmail");

            // Properties is always written, even when the dictionary is null, because ReadXml
            // reads this element unconditionally after the two email lists.
            writer.WriteStartElement("Properties");
            if (this.propertyValues != null)
            {
                foreach (KeyValuePair<string, string> pair in this.propertyValues)
                {
                    writer.WriteStartElement("Add");
                    writer.WriteAttributeString("Name", pair.Key);
                    // A null value adds no content, so the Add element closes empty and ReadXml
                    // turns it back into null.
                    writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Called with the reader on a list element; it consumes that element and its Item children
        /// and leaves the reader on the next sibling. An empty list returns null rather than an
        /// empty array. For example, ["a", "b"] is written as two Item children and read back as a
        /// two-element array, while [] comes back as null.
        /// </summary>
        private string[] ReadEmails(XmlReader reader)
        {
            List<string> emails = new List<string>();
            // Checked before Read because Read moves the reader off the list element. A
            // self-closing element has no end tag for ReadEndElement to consume.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (!isEmpty)
            {
                while (reader.Name == "Item")
                {
                    emails.Add(reader.ReadElementContentAsString());
                }

                reader.ReadEndElement();
            }

            if (emails.Count == 0)
            {
                return null;
            }
            else
            {
                return emails.ToArray();
            }
        }

        /// <summary>
        /// Always writes the wrapper element, even for a null array, so ReadEmails always finds an
        /// element at this position. Null and empty arrays produce the same output.
        /// </summary>
        private void WriteEmails(XmlWriter writer, string[] emails, string elementName)
        {
            writer.WriteStartElement(elementName);
            if (emails != null)
            {
                foreach (string email in emails)
                {
                    writer.WriteElementString("Item", email);
                }
            }

            writer.WriteEndElement();
        }
    }
}
