using System;
using System.Collections.Generic;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Provides information about a field that could appear on a form.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public class FormAttributeInfo : ICloneable, Obnevio.Serialization.ILfSerializable
    {
        #region Constants

        /// <summary>
        /// The name of the XML element that represents an attribute.
        /// </summary>
        public const string XmlElementName = "Attribute";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's name.
        /// </summary>
        public const string XmlAttributeAttributeName = "AttributeName";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's field type.
        /// </summary>
        public const string XmlAttributeType = "Type";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's label.
        /// </summary>
        public const string XmlAttributeLabel = "Label";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute is repeatable.
        /// </summary>
        public const string XmlAttributeIsRepeatable = "IsRepeatable";

        /// <summary>
        /// The name of the XML attribute that specifies if an attribute is an attribute set.
        /// </summary>
        public const string XmlAttributeIsComplex = "IsComplex";

        /// <summary>
        /// The name of the XML attribute that specifies the field is part of an attribute set.
        /// </summary>
        public const string XmlAttributeIsComplexField = "IsComplexField";

        /// <summary>
        /// The name of the XML element that represents an attribute's choices.
        /// </summary>
        public const string XmlElementChoices = "Choices";

        /// <summary>
        /// The name of the XML element that represents a choice.
        /// </summary>
        public const string XmlElementChoice = "Choice";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's id.
        /// </summary>
        public const string XmlAttributeAttributeId = "AttributeId";

        /// <summary>
        /// The name of the XML element that represents an attribute's children.
        /// </summary>
        public const string XmlElementChildren = "Children";

        /// <summary>
        /// The name of the XML element that represents an attribute's members.
        /// </summary>
        public const string XmlElementMembers = "Members";

        /// <summary>
        /// The name of the XML attribute that specifies if an attribute's choice values are used.
        /// </summary>
        public const string XmlAttributeAreChoiceValuesUsed = "AreChoiceValuesUsed";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's bound property.
        /// </summary>
        public const string XmlAttributeBoundPropertyName = "BoundPropertyName";

        /// <summary>
        /// The name of the XML attribute that specifies if an attribute allows other choices.
        /// </summary>
        public const string XmlAttributeIsOtherChoiceAllowed = "IsOtherChoiceAllowed";

        /// <summary>
        /// The name of the XML attribute that specifies if an attribute has a primary attribute set.
        /// </summary>
        public const string XmlAttributeHasPrimaryOptionSet = "HasPrimaryOptionSet";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's parent label.
        /// </summary>
        public const string XmlAttributeParentLabel = "ParentLabel";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's parent name.
        /// </summary>
        public const string XmlAttributeParentName = "ParentName";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's parent path.
        /// </summary>
        public const string XmlAttributeParentPath = "ParentPath";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's parent collection label.
        /// </summary>
        public const string XmlAttributeParentCollectionLabel = "ParentCollectionLabel";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's parent collection name.
        /// </summary>
        public const string XmlAttributeParentCollectionName = "ParentCollectionName";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's form name.
        /// </summary>
        public const string XmlAttributeFormName = "FormName";

        /// <summary>
        /// The name of the XML attribute that specifies an attribute's member path.
        /// </summary>
        public const string XmlAttributeMemberPath = "MemberPath";

        /// <summary>
        /// The name of the XML attribute that specifies if the formatted attribute name should be used.
        /// </summary>
        public const string XmlAttributeUseFormattedAttributeName = "OPT123332";

        #endregion

        /// <summary>
        /// Indicates if the field has a primary attribute set and should have time tokens.
        /// </summary>
        public bool HasPrimaryOptionSet
        {
            get
            {
                return hasPrimaryAttributeSet;
            }
            set
            {
                hasPrimaryAttributeSet = value;
            }
        }

        /// <summary>
        /// Indicates if the field allows users to input a custom choice.
        /// </summary>
        public bool IsOtherChoiceAllowed
        {
            get
            {
                return isOtherChoiceAllowed;
            }
            set
            {
                isOtherChoiceAllowed = value;
            }
        }

        /// <summary>
        /// The attribute id of the field.
        /// </summary>
        public string AttributeId
        {
            get
            {
                return attributeId;
            }
            set
            {
                attributeId = value;
            }
        }

        /// <summary>
        /// Indicates if choice values are used instead of labels.
        /// </summary>
        public bool AreChoiceValuesUsed
        {
            get
            {
                return areChoiceValuesUsed;
            }
            set
            {
                areChoiceValuesUsed = value;
            }
        }

        /// <summary>
        /// The attribute's name.
        /// </summary>
        public string AttributeName
        {
            get
            {
                return attributeName;
            }
            set
            {
                attributeName = value;
            }
        }

        /// <summary>
        /// The name of the form the attribute belongs to.
        /// </summary>
        public string FormName
        {
            get
            {
                return formName;
            }
            set
            {
                formName = value;
            }
        }

        /// <summary>
        /// If not <see langword="null"/> or empty, gets the attribute name formatted
        /// with 'Parent\Child'.
        /// </summary>
        public string FormattedAttributeName
        {
            get
            {
                // Builds the path from the outermost level inward. For example, collection
                // "Orders", parent "Item" and name "Qty" give "Orders\Item\Qty"; with no
                // collection and parent "Item", the result is "Item\Qty"; with neither, just
                // "Qty".
                if (!string.IsNullOrEmpty(parentCollectionName))
                {
                    return string.Format("{0}\\{1}\\{2}", parentCollectionName, parentAttributeName, attributeName);
                }
                else if (!string.IsNullOrEmpty(parentAttributeName))
                {
                    if (isComplexField)
                    {
                        return string.Format("{0}\\{1}", parentAttributeName, attributeName);
                    }
                    else
                    {
                        return string.Format("{0}\\{1}", parentAttributeName, attributeName);
                    }
                }
                return attributeName;
            }
        }

        /// <summary>
        /// If the field belongs to a parent collection, gets the attribute name formatted
        /// with 'Parent\Child'.
        /// </summary>
        public string DataTokenName
        {
            get
            {
                // Unlike FormattedAttributeName, this leaves out the collection name. The "Orders"
                // example above yields "Item\Qty". Without a collection the plain AttributeName is
                // returned, even when a parent is set.
                if (!string.IsNullOrEmpty(parentCollectionName))
                {
                    return string.Format("{0}\\{1}", parentAttributeName, attributeName);
                }
                return AttributeName;
            }
        }

        /// <summary>
        /// The field's label.
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// The choices of this field.
        /// </summary>
        public List<FormAttributeFieldChoice> Choices
        {
            get
            {
                return choices;
            }
            set
            {
                choices = value;
            }
        }

        /// <summary>
        /// Indicates if the field is repeatable.
        /// </summary>
        public bool IsRepeatable
        {
            get
            {
                return isRepeatable;
            }
            set
            {
                isRepeatable = value;
            }
        }

        /// <summary>
        /// Indicates if the field is an attribute set.
        /// </summary>
        public bool IsComplex
        {
            get
            {
                return isComplex;
            }
            set
            {
                isComplex = value;
            }
        }

        /// <summary>
        /// Indicates if the field is a member of an attribute set.
        /// </summary>
        public bool IsComplexField
        {
            get
            {
                return isComplexField;
            }
            set
            {
                isComplexField = value;
            }
        }

        /// <summary>
        /// The field type of the field.
        /// </summary>
        public FormFieldType FieldType
        {
            get
            {
                return fieldType;
            }
            set
            {
                fieldType = value;
            }
        }

        /// <summary>
        /// The PropertyName bound to this control.
        /// </summary>
        public string BoundPropertyName
        {
            get
            {
                return boundPropertyName;
            }
            set
            {
                boundPropertyName = value;
            }
        }

        /// <summary>
        /// Gets the child attributes of the field.
        /// </summary>
        public List<FormAttributeInfo> ChildAttributes
        {
            get
            {
                return childAttributes;
            }
            set
            {
                childAttributes = value;
            }
        }

        /// <summary>
        /// Gets the member attributes of the field.
        /// </summary>
        public List<FormAttributeInfo> MemberAttributes
        {
            get
            {
                return memberAttributes;
            }
            set
            {
                memberAttributes = value;
            }
        }

        /// <summary>
        /// Gets the parent collection attribute name of the field.
        /// </summary>
        public string ParentCollectionAttributeName
        {
            get
            {
                return parentCollectionName;
            }
            set
            {
                parentCollectionName = value;
            }
        }

        /// <summary>
        /// Gets the parent collection attribute label of the field.
        /// </summary>
        public string ParentCollectionAttributeLabel
        {
            get
            {
                return parentCollectionLabel;
            }
            set
            {
                parentCollectionLabel = value;
            }
        }

        /// <summary>
        /// Gets the parent attribute of the field.
        /// </summary>
        public string ParentAttributeLabel
        {
            get
            {
                return parentAttributeLabel;
            }
            set
            {
                parentAttributeLabel = value;
            }
        }

        public string ParentAttributeName
        {
            get
            {
                return parentAttributeName;
            }
            set
            {
                parentAttributeName = value;
            }
        }

        /// <summary>
        /// Gets the parent member path of the field.
        /// </summary>
        public string ParentMemberPath
        {
            get
            {
                return parentMemberPath;
            }
            set
            {
                parentMemberPath = value;
            }
        }

        /// <summary>
        /// Gets the member path of the field.
        /// </summary>
        public string MemberPath
        {
            get
            {
                return memberPath;
            }
            set
            {
                memberPath = value;
            }
        }

        /// <summary>
        /// Gets if the field should use the formatted attribute name when
        /// writing the XML or passing as a parameter.
        /// </summary>
        public bool UseFormattedAttributeName
        {
            get
            {
                return useFormattedAttributeName;
            }
            set
            {
                useFormattedAttributeName = value;
            }
        }

        private string label;
        private bool isRepeatable;
        private FormFieldType fieldType;
        private string attributeName;
        private string attributeId;
        private string formName;
        private bool areChoiceValuesUsed;
        private string boundPropertyName;
        private bool isOtherChoiceAllowed;
        private string parentAttributeLabel;
        private string parentAttributeName;
        private string parentMemberPath;
        private string memberPath;
        private bool isComplex;
        private bool isComplexField;
        private string parentCollectionLabel;
        private string parentCollectionName;
        private bool hasPrimaryAttributeSet;
        private List<FormAttributeFieldChoice> choices = new List<FormAttributeFieldChoice>();
        private List<FormAttributeInfo> childAttributes = new List<FormAttributeInfo>();
        private bool useFormattedAttributeName = true;
        private List<FormAttributeInfo> memberAttributes = new List<FormAttributeInfo>();
        static Dictionary<FormFieldType, string> fieldTypeDisplayNameCache = new Dictionary<FormFieldType, string>();

        public static string GetDisplayName(string label, string name, FormFieldType type, string parentLabel, FormFieldType? parentType = null, string parentCollectionLabel = null)
        {
            // The collection form takes priority over the complex-parent form. Parent label
            // "Contact", name "Phone" and collection "People" give "Contact.Phone (People)". Note
            // that the name, not the label, is used here.
            if (!string.IsNullOrEmpty(parentLabel) && !string.IsNullOrEmpty(parentCollectionLabel))
            {
                return string.Format("{0}.{1} ({2})", parentLabel, name, parentCollectionLabel);
            }
            else if (!string.IsNullOrEmpty(parentLabel) && parentType.HasValue && parentType == FormFieldType.Complex)
            {
                return string.Format("{0}.{1}", parentLabel, name);
            }
            else if (type == FormFieldType.Address)
            {
                string addressLabel = null;
                // The address part is chosen by the suffix of the name, checked in this order. A
                // name such as "HomeCity" gets the city text.
                if (name.EndsWith("Address1"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_Line1;
                }
                else if (name.EndsWith("Address2"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_Line2;
                }
                else if (name.EndsWith("City"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_City;
                }
                else if (name.EndsWith("State"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_State;
                }
                else if (name.EndsWith("Postal"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_Zip;
                }
                else if (name.EndsWith("Country"))
                {
                    addressLabel = Obnevio.Workflow.Resources.FormFieldType_Address_Country;
                }
                // If no suffix matches, addressLabel stays null and the result ends in "Label - ".
                label = string.Format("{0} - {1}", label, addressLabel);
            }
            // Address labels still go through this step. Label "Home", a city part and parent
            // "Contact" give "Home - <city text> (Contact)".
            if (string.IsNullOrEmpty(parentLabel))
            {
                return label;
            }
            return string.Format("{0} ({1})", label, parentLabel);
        }

        /// <summary>
        /// Returns a textual representation.
        /// </summary>
        /// <returns>A textual representation of this object.</returns>
        public override string ToString()
        {
            string label = Label;
            string name = AttributeName;
            FormFieldType type = FieldType;
            string parentLabel = ParentAttributeLabel;
            // Only fields that belong to an attribute set are reported with a Complex parent,
            // which selects the "Parent.Name" format in GetDisplayName.
            FormFieldType? parentType = IsComplexField ? FormFieldType.Complex : null as FormFieldType?;
            label = GetDisplayName(label, name, type, parentLabel, parentType, parentCollectionLabel);
            // The type text in brackets comes from the cached display name of the field type.
            return string.Format("{0} [{1}]", label, GetFieldTypeDisplayName());
        }

        /// <summary>
        /// Indicates if this object equals another object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns><see langword="true"/> if the objects are equal; otherwise, <see langword="false"/>.</returns>
        public bool Equals(FormAttributeInfo other)
        {
            // Strings are compared with IsEquivalant, so a null value and "" count as equal. Every
            // persisted field takes part in the comparison.
            bool equals =
                fieldType == other.fieldType &&
                useFormattedAttributeName == other.useFormattedAttributeName &&
                isRepeatable == other.isRepeatable &&
                isComplex == other.isComplex &&
                isComplexField == other.isComplexField &&
                isOtherChoiceAllowed == other.isOtherChoiceAllowed &&
                areChoiceValuesUsed == other.areChoiceValuesUsed &&
                hasPrimaryAttributeSet == other.hasPrimaryAttributeSet &&
                IsEquivalant(attributeId, other.attributeId) &&
                IsEquivalant(label, other.label) &&
                IsEquivalant(attributeName, other.attributeName) &&
                IsEquivalant(boundPropertyName, other.boundPropertyName) &&
                IsEquivalant(parentAttributeName, other.parentAttributeName) &&
                IsEquivalant(parentMemberPath, other.parentMemberPath) &&
                IsEquivalant(parentAttributeLabel, other.parentAttributeLabel) &&
                IsEquivalant(parentCollectionLabel, other.parentCollectionLabel) &&
                IsEquivalant(parentCollectionName, other.parentCollectionName) &&
                IsEquivalant(formName, other.formName) &&
                IsEquivalant(memberPath, other.memberPath);

            // Lists are compared item by item in order. The same choices in a different order make
            // the two fields unequal.
            equals &= (choices.Count == other.choices.Count);
            if (equals)
            {
                for (int i = 0; i < choices.Count; i++)
                {
                    if (!choices[i].Equals(other.choices[i]))
                    {
                        return false;
                    }
                }
            }
            equals &= childAttributes.Count == other.childAttributes.Count;
            if (equals)
            {
                for (int i = 0; i < childAttributes.Count; i++)
                {
                    if (!childAttributes[i].Equals(other.childAttributes[i]))
                    {
                        return false;
                    }
                }
            }
            equals &= memberAttributes.Count == other.memberAttributes.Count;
            if (equals)
            {
                for (int i = 0; i < memberAttributes.Count; i++)
                {
                    if (!memberAttributes[i].Equals(other.memberAttributes[i]))
                    {
                        return false;
                    }
                }
            }

            return equals;
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public FormAttributeInfo Clone()
        {
            // MemberwiseClone copies the strings, flags and enum directly. The three lists are
            // then replaced with new lists of cloned items, so editing the clone's choices,
            // children or members never alters this instance.
            FormAttributeInfo clone = (FormAttributeInfo)this.MemberwiseClone();

            if (choices != null)
            {
                clone.choices = new List<FormAttributeFieldChoice>(choices.Count);
                foreach (var choice in choices)
                {
                    clone.choices.Add(choice.Clone());
                }
            }
            if (childAttributes != null)
            {
                clone.childAttributes = new List<FormAttributeInfo>(childAttributes.Count);
                // Children are cloned recursively, so the whole nested tree is copied.
                foreach (var choice in childAttributes)
                {
                    clone.childAttributes.Add(choice.Clone());
                }
            }
            if (memberAttributes != null)
            {
                clone.memberAttributes = new List<FormAttributeInfo>(memberAttributes.Count);
                foreach (var choice in memberAttributes)
                {
                    clone.memberAttributes.Add(choice.Clone());
                }
            }
            return clone;
        }

        /// <summary>
        /// Read the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">A service provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on an "Attribute" element; anything else raises an
            // unexpected-element error without reading.
            if (reader.Name == XmlElementName)
            {
                attributeId = reader.GetAttribute(XmlAttributeAttributeId);
                isRepeatable = reader.GetAttributeAsBoolean(XmlAttributeIsRepeatable);
                isComplex = reader.GetAttributeAsBoolean(XmlAttributeIsComplex, false);
                isComplexField = reader.GetAttributeAsBoolean(XmlAttributeIsComplexField, false);
                fieldType = reader.GetAttributeAsEnum<FormFieldType>(XmlAttributeType, FormFieldType.Unknown);
                label = reader.GetAttribute(XmlAttributeLabel);
                // When no AttributeName is present, the label doubles as the name.
                attributeName = reader.GetAttributeAsString(XmlAttributeAttributeName, label);
                parentAttributeLabel = reader.GetAttribute(XmlAttributeParentLabel);
                parentAttributeName = reader.GetAttribute(XmlAttributeParentName);
                parentMemberPath = reader.GetAttribute(XmlAttributeParentPath);
                // A missing flag reads as true, so choice values rather than labels are used by
                // default.
                areChoiceValuesUsed = reader.GetAttributeAsBoolean(XmlAttributeAreChoiceValuesUsed, true);
                isOtherChoiceAllowed = reader.GetAttributeAsBoolean(XmlAttributeIsOtherChoiceAllowed, false);
                boundPropertyName = reader.GetAttribute(XmlAttributeBoundPropertyName);
                formName = reader.GetAttribute(XmlAttributeFormName);
                memberPath = reader.GetAttribute(XmlAttributeMemberPath);
                // A missing flag reads as false, while a newly constructed instance starts as
                // true. XML written without this attribute therefore loads with the unformatted
                // name.
                useFormattedAttributeName = reader.GetAttributeAsBoolean(XmlAttributeUseFormattedAttributeName, false);
                parentCollectionName = reader.GetAttribute(XmlAttributeParentCollectionName);
                parentCollectionLabel = reader.GetAttribute(XmlAttributeParentCollectionLabel);
                hasPrimaryAttributeSet = reader.GetAttributeAsBoolean(XmlAttributeHasPrimaryOptionSet, false);

                // IsEmptyElement must be read while the reader is still on the start tag; once the
                // element is consumed it no longer describes this element.
                var isEmptyElement = reader.IsEmptyElement;
                if (isEmptyElement)
                {
                    reader.ReadEmptyElement(XmlElementName);
                }
                else
                {
                    reader.ReadStartElement(XmlElementName);

                    // Choices
                    if (reader.Name == XmlElementChoices)
                    {
                        // When an element is absent, the matching list keeps whatever it held
                        // before this call.
                        choices = reader.ReadList<FormAttributeFieldChoice>(XmlElementChoices, version, provider);
                    }

                    // Children
                    if (reader.Name == XmlElementChildren)
                    {
                        // Each child is another FormAttributeInfo, so nesting is read recursively
                        // through this same method.
                        childAttributes = reader.ReadList<FormAttributeInfo>(XmlElementChildren, version, provider);
                    }

                    // Members
                    if (reader.Name == XmlElementMembers)
                    {
                        memberAttributes = reader.ReadList<FormAttributeInfo>(XmlElementMembers, version, provider);
                    }

                    // This expects the reader to be on this element's closing tag; any other
                    // content left inside the element makes it throw.
                    reader.ReadEndElement();
                }
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">A service provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeAttributeId, AttributeId);
            writer.WriteAttributeString(XmlAttributeIsRepeatable, isRepeatable);
            writer.WriteAttributeString(XmlAttributeIsComplex, isComplex);
            writer.WriteAttributeString(XmlAttributeIsComplexField, isComplexField);
            writer.WriteAttributeString(XmlAttributeType, fieldType);
            writer.WriteAttributeString(XmlAttributeLabel, label);
            writer.WriteAttributeString(XmlAttributeAttributeName, attributeName);
            writer.WriteAttributeString(XmlAttributeParentLabel, parentAttributeLabel);
            writer.WriteAttributeString(XmlAttributeParentName, parentAttributeName);
            writer.WriteAttributeString(XmlAttributeParentPath, parentMemberPath);
            writer.WriteAttributeString(XmlAttributeAreChoiceValuesUsed, areChoiceValuesUsed);
            writer.WriteAttributeString(XmlAttributeBoundPropertyName, boundPropertyName);
            writer.WriteAttributeString(XmlAttributeFormName, formName);
            writer.WriteAttributeString(XmlAttributeMemberPath, memberPath);
            writer.WriteAttributeString(XmlAttributeUseFormattedAttributeName, useFormattedAttributeName);
            writer.WriteAttributeString(XmlAttributeParentCollectionName, parentCollectionName);
            writer.WriteAttributeString(XmlAttributeParentCollectionLabel, parentCollectionLabel);
            writer.WriteAttributeString(XmlAttributeHasPrimaryOptionSet, hasPrimaryAttributeSet);
            // This flag is written only when it is true. The reader defaults a missing value to
            // false, so the round trip keeps its value.
            if (isOtherChoiceAllowed)
            {
                writer.WriteAttributeString(XmlAttributeIsOtherChoiceAllowed, isOtherChoiceAllowed);
            }

            // If there are any choices
            if (choices.Count > 0)
            {
                writer.WriteList(choices, XmlElementChoices, provider);
            }

            // If there are any children
            if (childAttributes.Count > 0)
            {
                writer.WriteList(childAttributes, XmlElementChildren, provider);
            }

            // If there are any members
            if (memberAttributes.Count > 0)
            {
                writer.WriteList(memberAttributes, XmlElementMembers, provider);
            }

            writer.WriteEndElement();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        internal void AddProxyToken(Obnevio.Workflow.ComponentModel.IActivityProxyEx proxy, System.Globalization.CultureInfo cultureInfo, List<Obnevio.Workflow.ComponentModel.Token> tokens)
        {
            // Field types that produce no tokens contribute nothing; the same check guards
            // AddDataToken.
            if (FieldType.ProducesNoTokens())
            {
                return;
            }

            // The set uses case-insensitive comparison, so extra tokens whose full names differ
            // only by case are added once. The main field token is added before the set is filled,
            // so it is not part of this check.
            HashSet<string> tokenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string tokenName = FormattedAttributeName;
            var token = new Obnevio.Workflow.ComponentModel.Token(proxy.SafeName, tokenName, GetTokenType(), null);
            // Checkbox tokens are always flagged as local variables, even when the field is not
            // repeatable, because their value is a list of checked choices.
            token.SetMetaFlags(Obnevio.Workflow.ComponentModel.TokenMetaFlags.LocalVariable, IsRepeatable || FieldType == FormFieldType.Checkbox);
            token.SetMetaTypes(GetMetaTypes(), true);
            tokens.Add(token);
            if (FieldType == FormFieldType.Checkbox)
            {
                // Add is set tokens
                foreach (var choice in choices)
                {
                    // The false argument selects the name form used for proxy tokens. AddDataToken
                    // and AddDataColumns pass true for data tokens and columns.
                    string choiceTokenName = choice.GetIsSetTokenName(this, false);
                    token = new Obnevio.Workflow.ComponentModel.Token(proxy.SafeName, choiceTokenName, typeof(bool), null);
                    token.SetMetaFlags(Obnevio.Workflow.ComponentModel.TokenMetaFlags.LocalVariable, IsRepeatable);
                    token.SetMetaTypes(TokenMetaTypes.Boolean, true);
                    if (tokenNames.Add(token.FullName))
                    {
                        tokens.Add(token);
                    }
                }

                // Add is set token for Other choice
                if (IsOtherChoiceAllowed)
                {
                    // Proxy tokens for "Other" follow UseFormattedAttributeName. Data tokens and
                    // columns always use the plain AttributeName, so the two sets of names can
                    // differ for nested fields.
                    string attributeName = this.UseFormattedAttributeName ? this.FormattedAttributeName : this.AttributeName;
                    string otherChoiceTokenName = FormAttributeFieldChoice.GetOtherIsSetTokenName(attributeName);
                    token = new Obnevio.Workflow.ComponentModel.Token(proxy.SafeName, otherChoiceTokenName, typeof(bool), null);
                    token.SetMetaFlags(Obnevio.Workflow.ComponentModel.TokenMetaFlags.LocalVariable, IsRepeatable);
                    token.SetMetaTypes(TokenMetaTypes.Boolean, true);
                    if (tokenNames.Add(token.FullName))
                    {
                        tokens.Add(token);
                    }

                    // Add value token for Other choice
                    string otherValueTokenName = FormAttributeFieldChoice.GetOtherValueTokenName(attributeName);
                    token = new Obnevio.Workflow.ComponentModel.Token(proxy.SafeName, otherValueTokenName, typeof(string), null);
                    token.SetMetaFlags(Obnevio.Workflow.ComponentModel.TokenMetaFlags.LocalVariable, IsRepeatable);
                    token.SetMetaTypes(TokenMetaTypes.String, true);
                    if (tokenNames.Add(token.FullName))
                    {
                        tokens.Add(token);
                    }
                }
            }
        }

        internal void AddDataToken(Obnevio.Workflow.ComponentModel.IActivityProxyEx proxy, System.Globalization.CultureInfo cultureInfo, List<Obnevio.Workflow.ComponentModel.DataToken> tokens)
        {
            if (FieldType.ProducesNoTokens())
            {
                return;
            }

            Obnevio.Workflow.ComponentModel.DataToken token;
            // This is a complex repeated field
            if (!string.IsNullOrEmpty(this.ParentCollectionAttributeLabel))
            {
                token = new Obnevio.Workflow.ComponentModel.DataToken(this.DataTokenName, this.GetTokenType(), this.DataTokenName, this.GetMetaTypes());
                token.IsMultiValued = this.IsRepeatable;
                tokens.Add(token);
                return;
            }

            // A top-level field is keyed by the plain attribute name rather than the formatted
            // path.
            token = new Obnevio.Workflow.ComponentModel.DataToken(this.attributeName, this.GetTokenType(), this.attributeName, this.GetMetaTypes());
            token.IsMultiValued = this.IsRepeatable;
            tokens.Add(token);
            // A checkbox adds one boolean token per choice, plus an is-set token and a text token
            // for "Other" when allowed. These names must match the keys AddDataValue writes into
            // the row.
            if (FieldType == FormFieldType.Checkbox)
            {
                // Add is set tokens
                foreach (var choice in choices)
                {
                    string choiceTokenName = choice.GetIsSetTokenName(this, true);
                    token = new Obnevio.Workflow.ComponentModel.DataToken(choiceTokenName, typeof(bool), choiceTokenName, TokenMetaTypes.Boolean);
                    token.IsMultiValued = this.IsRepeatable;
                    tokens.Add(token);
                }

                // Add is set token for Other choice
                if (IsOtherChoiceAllowed)
                {
                    string attributeName = AttributeName;
                    string otherChoiceTokenName = FormAttributeFieldChoice.GetOtherIsSetTokenName(attributeName);
                    token = new Obnevio.Workflow.ComponentModel.DataToken(otherChoiceTokenName, typeof(bool), otherChoiceTokenName, TokenMetaTypes.Boolean);
                    token.IsMultiValued = this.isRepeatable;
                    tokens.Add(token);

                    // Add value token for Other choice
                    otherChoiceTokenName = FormAttributeFieldChoice.GetOtherValueTokenName(attributeName);
                    token = new Obnevio.Workflow.ComponentModel.DataToken(otherChoiceTokenName, typeof(string), otherChoiceTokenName, TokenMetaTypes.String);
                    token.IsMultiValued = this.isRepeatable;
                    tokens.Add(token);
                }
            }
        }

        /// <summary>
        /// The CLR type of the field's value: DateTime for dates and times, decimal for numbers and
        /// currency, a bookmark collection for documents and bytes for signatures. Every other
        /// type, including address, uses string.
        /// </summary>
        internal Type GetTokenType()
        {
            switch (this.fieldType)
            {
                case FormFieldType.Date:
                case FormFieldType.Time:
                    return typeof(DateTime);
                case FormFieldType.Number:
                case FormFieldType.Currency:
                    return typeof(decimal);
                case FormFieldType.Address:
                    return typeof(string);
                case FormFieldType.Document:
                    return typeof(Obnevio.Workflow.ComponentModel.FileBookmarkCollection);
                case FormFieldType.Signature:
                    return typeof(byte[]);
                default:
                    return typeof(string);
            }
        }

        internal TokenMetaTypes GetMetaTypes()
        {
            switch (this.fieldType)
            {
                case FormFieldType.Date:
                    // With a primary attribute set, a date carries a Timestamp meta type instead
                    // of Date.
                    if (this.hasPrimaryAttributeSet)
                    {
                        return TokenMetaTypes.DateTime | TokenMetaTypes.Timestamp;
                    }
                    return TokenMetaTypes.DateTime | TokenMetaTypes.Date;
                case FormFieldType.Time:
                    return TokenMetaTypes.DateTime | TokenMetaTypes.Time;
                case FormFieldType.Number:
                    return TokenMetaTypes.Numeric;
                case FormFieldType.Email:
                    return TokenMetaTypes.String | TokenMetaTypes.Email;
                case FormFieldType.Currency:
                    return TokenMetaTypes.Numeric | TokenMetaTypes.Currency;
                case FormFieldType.Document:
                    return TokenMetaTypes.FileBookmark;
                case FormFieldType.Address:
                    return TokenMetaTypes.String | TokenMetaTypes.Address;
                case FormFieldType.Complex:
                    return TokenMetaTypes.String;
                case FormFieldType.Signature:
                    return TokenMetaTypes.ByteArray;
                default:
                    return TokenMetaTypes.String;
            }
        }

        internal void AddDataColumns(Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumnCollection collection)
        {
            // The column key is DataTokenName and its caption is the label. This column is keyed
            // the same way as the default case in AddDataValue.
            var column = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumn(this.DataTokenName, this.GetTokenType(), this.Label, this.GetMetaTypes());
            collection.Add(column);
            if (this.FieldType == FormFieldType.Checkbox)
            {
                // Add the value is set columns
                foreach (var choice in this.choices)
                {
                    string choiceTokenName = choice.GetIsSetTokenName(this, true);
                    // The caption joins the label, the choice label and "Is Set" with underscores.
                    // Label "Colors" and choice "Red" give "Colors_Red_Is Set".
                    string columnName = string.Format("{0}_{1}_{2}", this.Label, choice.ChoiceLabel, "Is Set");
                    column = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumn(choiceTokenName, typeof(bool), columnName, TokenMetaTypes.Boolean);
                    collection.Add(column);
                }

                // Add the Other value is set and value columns
                if (this.IsOtherChoiceAllowed)
                {
                    string choiceTokenName = FormAttributeFieldChoice.GetOtherIsSetTokenName(this.AttributeName);
                    // The "Other" columns use the token name as their caption as well.
                    string columnName = choiceTokenName;
                    column = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumn(choiceTokenName, typeof(bool), columnName, TokenMetaTypes.Boolean);
                    collection.Add(column);

                    choiceTokenName = FormAttributeFieldChoice.GetOtherValueTokenName(this.AttributeName);
                    columnName = choiceTokenName;
                    column = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumn(choiceTokenName, typeof(string), columnName, TokenMetaTypes.String);
                    collection.Add(column);
                }
            }
        }

        /// <summary>
        /// This writes the stored text value of one field into the row. It relies on the keys
        /// created by AddDataColumns.
        /// </summary>
        internal void AddDataValue(Obnevio.Workflow.ComponentModel.Data.WorkflowDataRow dataRow, string value)
        {
            try
            {
                switch (this.FieldType)
                {
                    case FormFieldType.Checkbox:
                        // The checkbox text is parsed once. The result supplies the checked
                        // values, the "Other" flag and the "Other" text for all of the columns
                        // below.
                        var result = Obnevio.Workflow.Activities.Forms.Runtime.FormAttributeValueResult.ParseCheckboxResult(value);

                        if (this.AreChoiceValuesUsed)
                        {
                            // Checked values are joined with "; ", so "A" and "B" are stored as
                            // "A; B".
                            dataRow[this.AttributeName] = string.Join("; ", result.CheckedValues);
                        }
                        else
                        {
                            IDictionary<string, string> valueLabelMap = this.CreateChoiceValueLabelMap();
                            List<string> checkedValues = new List<string>();
                            foreach (var val in result.CheckedValues)
                            {
                                string checkedValue = val;
                                // A checked value with no matching choice is kept as the raw value
                                // instead of being dropped. Values submitted through "Other"
                                // therefore still appear in the joined text.
                                if (!valueLabelMap.TryGetValue(val, out checkedValue))
                                {
                                    checkedValue = val;
                                }
                                checkedValues.Add(checkedValue);
                            }
                            dataRow[this.AttributeName] = string.Join("; ", checkedValues);
                        }

                        for (int i = 0; i < Choices.Count; i++)
                        {
                            // Do not iterate over the last "Other" choice, because it is handled below
                            if (!IsOtherChoiceAllowed || i != Choices.Count - 1)
                            {
                                var choice = Choices[i];
                                string tokenName = choice.GetIsSetTokenName(this, true);
                                dataRow[tokenName] = result.CheckedValues.Contains(choice.ChoiceValue);
                            }
                        }
                        if (IsOtherChoiceAllowed)
                        {
                            string tokenName = FormAttributeFieldChoice.GetOtherIsSetTokenName(this.AttributeName);
                            // When the parsed result does not say whether "Other" was checked
                            // (null), the row records it as not checked.
                            dataRow[tokenName] = result.IsOtherChecked ?? false;

                            tokenName = FormAttributeFieldChoice.GetOtherValueTokenName(this.AttributeName);
                            dataRow[tokenName] = result.OtherValue;
                        }
                        break;
                    case FormFieldType.Date:
                        var list = new List<string> { value };
                        // The parser works on lists, so the single value is wrapped in a list and
                        // the first element of the result is taken back. A primary attribute set
                        // changes how the date is parsed, matching the Timestamp meta type chosen
                        // in GetMetaTypes.
                        list = Runtime.FormAttributeValueResult.ParseDateToken(list, this.hasPrimaryAttributeSet, false);
                        dataRow[this.AttributeName] = list[0];
                        break;
                    case FormFieldType.Time:
                        var list2 = new List<string> { value };
                        list2 = Runtime.FormAttributeValueResult.ParseTimeToken(list2, false);
                        dataRow[this.AttributeName] = list2[0];
                        break;
                    case FormFieldType.Document:
                        var fileBookmarkCollection = new Obnevio.Workflow.ComponentModel.FileBookmarkCollection();
                        // A null or empty value stores an empty collection rather than null.
                        if (!string.IsNullOrEmpty(value))
                        {
                            fileBookmarkCollection.LoadXml(value, "FileBookmarkCollection", null, null, false);
                        }
                        dataRow[this.AttributeName] = fileBookmarkCollection;
                        break;
                    default:
                        // Only this default case keys the row by DataTokenName. The typed cases
                        // above use AttributeName.
                        dataRow[this.DataTokenName] = value;
                        break;
                }
            }
            catch (ArgumentException ex)
            {
                // The exception is tagged with the field name, the type and the raw value. It is
                // then rethrown with "throw;", which keeps the original stack trace. Other
                // exception types pass through untouched.
                ex.Data[FormAttributeInfo.XmlAttributeAttributeName] = this.DataTokenName;
                ex.Data[FormAttributeInfo.XmlAttributeType] = this.FieldType.ToString();
                ex.Data["Value"] = value;
                throw;
            }
        }

        internal IDictionary<string, string> CreateChoiceValueLabelMap()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (var choice in this.Choices)
            {
                // If two choices share a ChoiceValue, the later choice's label wins; the indexer
                // overwrites rather than throwing on the duplicate key.
                dictionary[choice.ChoiceValue] = choice.ChoiceLabel;
            }
            return dictionary;
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive. The only relaxation is that null and ""
        /// match each other.
        /// </summary>
        static bool IsEquivalant(string left, string right)
        {
            if (!string.Equals(left, right))
            {
                // We want null and "" to be treated the same
                if (string.IsNullOrEmpty(left) && string.IsNullOrEmpty(right))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        string GetFieldTypeDisplayName()
        {
            // Cache the type name since .NET Framework enum methods
            // are too slow
            var type = fieldType;
            // Display names are cached per enum value in a static dictionary that all instances
            // share. Each type is looked up only once.
            if (!fieldTypeDisplayNameCache.ContainsKey(type))
            {
                fieldTypeDisplayNameCache[type] = Obnevio.AttributeHelper.GetEnumDisplayName(type);
            }
            return fieldTypeDisplayNameCache[type];
        }
    }
}
