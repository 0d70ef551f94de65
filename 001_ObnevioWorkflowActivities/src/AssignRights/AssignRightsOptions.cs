/*
 * Holds the settings of one assign-rights step: the trustee, whether rights are added or removed,
 * an integer ACE scope, whether the entry inherits rights, and a list of AccessRightInformation
 * items. It round-trips as an <Options> element with AddRights, Ace and Inherit attributes and
 * <Trustee> and <Rights> children. Clone makes a deep copy, so a copy can be edited on its own,
 * and HasSameValue compares two instances by value. The summary properties turn the settings into
 * display text, passing a line break as the first format argument; AssignRightsSummaryAttribute
 * later cuts off the text before that break.
 */
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities.AssignRights
{
    [Serializable()]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [AssignRightsSummaryAttribute]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    public sealed class AssignRightsOptions : ILfSerializable, ICloneable
    {

        #region Constants

        public const string XmlElementName = "Options";
        public const string XmlElementTrustee = "Trustee";
        public const string XmlAttributeAddRights = "AddRights";
        public const string XmlAttributeAce = "Ace";
        public const string XmlAttributeInherit = "Inherit";
        public const string XmlElementRights = "Rights";

        #endregion

        #region Members
        private bool addRights = true;
        /// <summary>
        /// Stored as an int and cast to LFEntryAceScope only when the task runs; ScopeSummary
        /// treats 0 as no scope.
        /// </summary>
        private int aceScope = 3;
        private string trustee;

        private bool inheritRights = true;

        /// <summary>
        /// Clone, HasSameValue and WriteXml expect a non-null list; the summary properties also
        /// accept null.
        /// </summary>
        private List<AccessRightInformation> accessRights = new List<AccessRightInformation>();

        #endregion

        #region Properties

        /// <summary>Gets or sets the Trustee, this will be a string value.</summary>
        public string Trustee
        {
            get { return trustee; }
            set { trustee = value; }
        }

        /// <summary>Gets or sets whether or not to add or remove the rights.</summary>
        public bool AddRights
        {
            get { return addRights; }
            set { addRights = value; }
        }

        /// <summary>Gets or sets the scope that these rights will be applied to.</summary>
        public int AceScope
        {
            get { return aceScope; }
            set { aceScope = value; }
        }

        /// <summary>Gets or sets all the access rights that will be altered.</summary>
        public List<AccessRightInformation> AccessRights
        {
            get { return accessRights; }
            set { accessRights = value; }
        }

        /// <summary>Gets or sets whether to inherit the rights from parent.</summary>
        public bool InheritRights
        {
            get { return inheritRights; }
            set { inheritRights = value; }
        }

        #endregion

        /// <summary> Gets this options deep copy. </summary>
        /// <returns> A deep copy. </returns>
        public AssignRightsOptions Clone()
        {
            // MemberwiseClone copies the trustee and the flags. Only the list is rebuilt, with
            // each item cloned, so changing a right in the copy leaves the original unchanged.
            var options = (AssignRightsOptions)MemberwiseClone();
            options.accessRights = new List<AccessRightInformation>();
            foreach (var accessRight in accessRights)
            {
                options.AccessRights.Add(accessRight.Clone());
            }
            return options;
        }

        /// <summary>
        /// Returns bool if these are the same as the input values.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public bool HasSameValue(AssignRightsOptions options)
        {
            // options must not be null. The scalar fields are compared first, and the trustee by
            // ordinal string equality.
            if (trustee != options.trustee) return false;
            if (addRights != options.addRights) return false;
            if (aceScope != options.aceScope) return false;
            if (inheritRights != options.inheritRights) return false;
            // Rights are matched by AccessRight in any order. A right with no match in the other
            // list is treated as a difference.
            if (accessRights.Count == options.accessRights.Count)
            {
                // Lists of different length count as different. Each right in this list is paired
                // with the first right in the other list that has the same AccessRight. For
                // example, [Browse true, Delete false] equals [Delete false, Browse true], but not
                // if Delete were null in one of them. Only this list is walked, so the other list
                // is never searched for rights missing from this one.
                foreach (var accessRight in accessRights)
                {
                    bool matched = false;
                    foreach (var accessRight2 in options.accessRights)
                    {
                        if (accessRight.AccessRight == accessRight2.AccessRight)
                        {
                            if (accessRight.Access != accessRight2.Access) return false;
                            matched = true;
                            break;
                        }
                    }
                    if (!matched) return false;
                }
            }
            else return false;

            return true;
        }


        #region Serialization

        /// <summary>
        /// Reads the object's state from the specified <see cref="XmlReader" />.
        /// </summary>
        /// <param name="reader">The XmlReader.</param>
        /// <param name="version">The serialized object's specific version of the schema being read.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, System.IServiceProvider provider)
        {
            // Expects the reader on the <Options> start tag; on any other node nothing is read and
            // the current values stay as they are.
            if (reader.Name == XmlElementName)
            {
                // The attributes are read before the reader moves off the start tag, because they
                // are only available there.
                addRights = reader.GetAttributeAsBoolean(XmlAttributeAddRights);
                aceScope = reader.GetAttributeAsInt32(XmlAttributeAce);
                inheritRights = reader.GetAttributeAsBoolean(XmlAttributeInherit);

                // Read moves onto <Trustee>, and ReadElementContentAsString then consumes its text
                // and end tag, leaving the reader on the next node.
                reader.Read();
                trustee = reader.ReadElementContentAsString();
                // When no <Rights> element follows, the current list is kept rather than cleared.
                if (reader.Name == XmlElementRights)
                {
                    accessRights = new List<AccessRightInformation>();
                    // IsEmptyElement has to be captured before Read moves off the tag. An empty
                    // <Rights/> has no end tag, so ReadEndElement is skipped for it and the new
                    // list stays empty.
                    var isEmpty = reader.IsEmptyElement;
                    reader.Read(); // Read <Rights>
                    if (!isEmpty)
                    {
                        do
                        {
                            AccessRightInformation right = new AccessRightInformation();
                            // Each AccessRightInformation.ReadXml consumes one <Right> element,
                            // including its end tag, so the loop test sees either the next sibling
                            // or </Rights>. NodeType None stops the loop at the end of input.
                            right.ReadXml(reader, version, provider);
                            accessRights.Add(right);
                        } while (reader.Name != XmlElementRights && reader.NodeType != XmlNodeType.None); // Loop until we get to the </Rights>
                        reader.ReadEndElement(); // Read </Rights>
                    }
                }
                // Consumes </Options>, leaving the reader just after the whole element.
                reader.ReadEndElement(); // Read </Options>
            }
        }

        /// <summary>
        /// Writes the object's state to the specified <see cref="XmlWriter" />.
        /// </summary>
        /// <param name="writer">The XmlWriter.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // The order of the attributes does not matter to ReadXml, but the order of the
            // children does: Trustee must come before Rights.
            writer.WriteAttributeString(XmlAttributeAddRights, addRights);
            writer.WriteAttributeString(XmlAttributeAce, aceScope);
            writer.WriteAttributeString(XmlAttributeInherit, inheritRights);
            writer.WriteElementString(XmlElementTrustee, trustee);
            // The <Rights> wrapper is always written, even when the list is empty.
            writer.WriteStartElement(XmlElementRights);
            foreach (var right in accessRights)
            {
                right.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion Serialization

        #region Strings


        /// <summary>
        /// Gets a summary that describes the trustee.
        /// </summary>
        public string TrusteeSummary
        {
            get
            {
                // A null or empty trustee gives the trustee-none text instead of a formatted line.
                if (!string.IsNullOrEmpty(Trustee))
                {
                    return string.Format(Resources.RightsOptionsTrustee, Environment.NewLine, Trustee);
                }

                return Resources.RightsOptionsSummaryTrusteeNone;
            }
        }

        /// <summary>
        /// Gets a summary that describes the allowed rights.
        /// </summary>
        public string AllowedAccessRightsSummary
        {
            get
            {
                // Removing rights ignores the list completely and returns the remove-all-rights
                // text.
                if (AddRights)
                {
                    if (AccessRights != null && AccessRights.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        foreach (var accessRight in AccessRights)
                        {
                            // Only rights whose Access is true are listed, joined by single
                            // spaces. For example, with Browse true, Delete false and Rename null,
                            // only Browse's short name appears here, and the denied summary lists
                            // only Delete's. If no right qualifies, the allowed-none text is
                            // returned.
                            if (accessRight.Allow)
                            {
                                if (builder.Length > 0) builder.Append(" ");
                                builder.Append(accessRight.ShortName);
                            }
                        }

                        if (builder.Length == 0)
                        {
                            return Resources.RightsOptionsSummaryAllowedRightsNone;
                        }
                        return string.Format(Resources.RightsOptionsAllowedAccessRights, Environment.NewLine, builder);

                    }
                    return Resources.RightsOptionsSummaryAllowedRightsNone;
                }
                return Resources.RightsOptionsSummaryRemoveAllRights;
            }
        }

        /// <summary>
        /// Gets a summary that describes the denied rights.
        /// </summary>
        public string DeniedAccessRightsSummary
        {
            get
            {
                if (AddRights)
                {
                    if (AccessRights != null && AccessRights.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        foreach (var accessRight in AccessRights)
                        {
                            // Works like AllowedAccessRightsSummary but picks the rights whose
                            // Access is false.
                            if (accessRight.Deny)
                            {
                                if (builder.Length > 0) builder.Append(" ");
                                builder.Append(accessRight.ShortName);
                            }
                        }

                        if (builder.Length == 0)
                        {
                            return Resources.RightsOptionsSummaryDeniedRightsNone;
                        }
                        return string.Format(Resources.RightsOptionsDeniedAccessRights, Environment.NewLine, builder);

                    }
                    return Resources.RightsOptionsSummaryDeniedRightsNone;
                }
                return Resources.RightsOptionsSummaryRemoveAllRights;
            }
        }

        /// <summary>
        /// Gets a summary that describes the rights scope.
        /// </summary>
        public string ScopeSummary
        {
            get
            {
                if (AddRights)
                {
                    // Scope 0 gives the scope-none text. Any other value is formatted with its
                    // description, which is an empty string for values GetScopeDescription does
                    // not list. When removing rights, the trustee scope text is returned whatever
                    // AceScope holds.
                    if (AceScope == 0)
                    {
                        return Resources.RightsOptionsSummaryScopeNone;
                    }
                    return string.Format(Resources.RightsOptionsScope, Environment.NewLine, GetScopeDescription(AceScope));
                }
                return Resources.RightsOptionsSummaryScopeTrustee;
            }
        }

        private string GetScopeDescription(int scope)
        {
            // The enum members are cast to int so the stored integer can be matched directly.
            switch (scope)
            {
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeDocsOnly:
                    return ObnevioResources.Scope_Docs_Only;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeEntryOnly:
                    return ObnevioResources.Scope_Entry_Only;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeFolders:
                    return ObnevioResources.Scope_Folders;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeFoldersOnly:
                    return ObnevioResources.Scope_Folders_Only;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeImmediate:
                    return ObnevioResources.Scope_Immediate;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeImmediateChildren:
                    return ObnevioResources.Scope_Immediate_Children;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeImmediateDocuments:
                    return ObnevioResources.Scope_Immediate_Documents;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeNotEntry:
                    return ObnevioResources.Scope_Not_Entry;
                case (int)Obnevio.Connection.Lfso.LFEntryAceScope.lfEntryAceScopeTotal:
                    return ObnevioResources.Scope_Total;
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            // Returns the same deep copy as the public Clone.
            return this.Clone();
        }

        #endregion

    }
}
