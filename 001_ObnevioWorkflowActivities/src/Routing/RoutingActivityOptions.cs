/*
 * Holds the settings of a routing activity and turns them into XML, equality checks, deep copies
 * and summary text. The settings cover where an entry goes (a folder, a group or a user) and
 * whether it is moved, copied or shortcut. They also cover which template, field values, tags,
 * e-mails and condition apply. Most properties are thin views over a few fields: the routing type,
 * a flags bitmask, and nested option objects for moving, templates, tags and custom folder maps.
 * WriteXml and ReadXml must visit the same child elements in the same order, since ReadXml reads
 * several of them by position. The summary properties and the nested ConditionSummaryGenerator
 * pick resource strings from that same state.
 */
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.Routing;
using Obnevio.Workflow.Activities.Routing.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Connection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// Each string in the combined summary list matches a public property declared below, so
    /// renaming one of those properties means changing the matching entry here too.
    /// </summary>
    [Serializable]
    [EditControl(typeof(RoutingOptionsEditControl), false)]
    [Editor(typeof(RoutingOptionsTypeEditor), typeof(UITypeEditor))]
    [CombinedPropertiesSummary(new string[]
    {
        "RoutingType",
        "MoveEntryOptions",
        "Template",
        "FieldDataInformation",
        "TagOptions",
        "RoutingEmails",
        "ConditionEx"
    })]
    public class RoutingActivityOptions : ICloneable, ILfSerializable, IEquatable<RoutingActivityOptions>
    {
        #region Class member variables

        // Serialization
        public const string XmlElementName = "Options";
        // Attribute names written on the Options element. WriteXml and ReadXml both use these
        // constants, so changing a value changes the stored format and older documents would no
        // longer be read into that field.
        public const string XmlAttributeActivity = "Activity";
        public const string XmlAttributeFlags = "Flags";
        public const string XmlAttributeConditionTarget = "ConditionTarget";
        public const string XmlAttributeUserSelection = "UserSelection";
        public const string XmlAttributeGroupRouting = "GroupRouting";
        // Child element names used by both WriteXml and ReadXml; the "TemplateOptions",
        // "TagOptions" and "Condition" names are written as literals in those methods instead.
        public const string XmlElementMoveOptions = "MoveOptions";
        public const string XmlElementRoutingEmails = "RoutingEmails";
        public const string XmlElementTrusteeOptions = "TrusteeOptions";
        public const string XmlElementData = "Data";
        public const string XmlElementUserName = "UserName";
        public const string XmlElementTrusteeName = "TrusteeName";
        public const string XmlElementDefaultFolder = "DefaultFolder";
        public const string XmlElementLookupProperty = "LookupProperty";
        public const string XmlElementDirectory = "Directory";
        public const string XmlAttributeDisplay = "Display";
        public const string XmlAttributeId = "Id";

        /// <summary>
        /// Activity routing type
        /// </summary>
        private RoutingActivityType routingType;

        /// <summary>
        /// Various flags triggered from the UI
        /// </summary>
        private RoutingActivityOptionFlags optionFlags;

        // How members are chosen when routing to group member folders; DestinationSummary only
        // recognises RoundRobin and All and shows an unknown text for any other value.
        private RouteToGroupMembersStyle groupRoutingOption;

        /// <summary>
        /// Only condition that needs to be serialized for this activity
        /// </summary>
        private CompositeConditionEx conditionEx;

        /// <summary>
        /// Target for assessing condition
        /// </summary>
        private RoutingActivityConditionTarget conditionTarget;

        /// <summary>
        /// User selection option
        /// </summary>
        private RoutingActivityUserSelectionOption userSelectionOption;

        /// <summary>
        /// User if field_token or other
        /// </summary>
        private string routingUserData;

        // Name of the chosen user or group, shown by UserSummary and GroupSummary and stored as
        // the UserName element inside TrusteeOptions.
        private string routingUserName;

        // Folder used when routing to a group's folder or to a user's default folder; stored as
        // the DefaultFolder element and shown as the DestinationSummary footer in those cases.
        private string userOrGroupDefaultFolder;

        #endregion Class member variables

        /// <summary>
        /// Equals function, implemented for IEquatable
        /// </summary>
        public bool Equals(RoutingActivityOptions other)
        {
            // A null argument is never equal, so callers can pass the result of a cast without
            // checking it first.
            if (other == null)
                return false;

            // The cheap enum comparisons run first so that most mismatches return before any
            // nested object is compared or any condition is serialized.
            if ((this.routingType != other.routingType) || (this.optionFlags != other.optionFlags) ||
                (this.groupRoutingOption != other.groupRoutingOption))
            {
                return false;
            }

            // The nested option objects are compared through their own Equals, so equality here is
            // only as deep as theirs.
            if (!this.moveEntryOptions.Equals(other.MoveEntryOptions))
            {
                return false;
            }

            if (!this.templateOptions.Equals(other.templateOptions))
            {
                return false;
            }

            if (!this.tagOptions.Equals(other.tagOptions))
            {
                return false;
            }

            // E-mail lists are compared by content through HasSameContents rather than by list
            // reference.
            if (!this.routingEmails.HasSameContents(other.routingEmails, true))
            {
                return false;
            }

            // A null condition equals only another null condition. This pair check also keeps the
            // serializer below from being handed a null condition for the other instance.
            if ((this.conditionEx == null) != (other.conditionEx == null))
            {
                return false;
            }

            if (this.conditionEx != null)
            {
                // Conditions are compared by their serialized text. Two separately built condition
                // trees that serialize to the same string therefore count as equal.
                string conditionString = ConditionSerializer.SaveCondition(this.conditionEx);
                string otherConditionString = ConditionSerializer.SaveCondition(other.conditionEx);
                if (!string.Equals(conditionString, otherConditionString))
                {
                    return false;
                }
            }

            if (this.conditionTarget != other.conditionTarget)
            {
                return false;
            }


            if (this.userSelectionOption != other.userSelectionOption)
            {
                return false;
            }

            // Only the fields checked in this method take part in equality. The default folder,
            // directory and lookup-format properties are not compared, so two options differing
            // only there are equal.
            if (!string.Equals(this.routingUserData, other.routingUserData) ||
                !string.Equals(this.routingUserName, other.routingUserName))
            {
                return false;
            }

            if (!this.folderMapOptions.Equals(other.folderMapOptions))
            {
                return false;
            }


            // Every checked field matched.
            return true;
        }

        /// <summary>
        /// Various options for moving entries from the UI
        /// </summary>
        private MoveEntryOptions moveEntryOptions = new MoveEntryOptions();

        /// <summary>
        /// Options pertaining to Forms
        /// </summary>
        private AssignTemplateProxyOptions templateOptions = new AssignTemplateProxyOptions();

        /// <summary>
        /// Options pertaining to Tags
        /// </summary>
        private AssignTagOptions tagOptions = new AssignTagOptions();

        /// <summary>
        /// Email information
        /// </summary>
        private List<RoutingEmailOptions> routingEmails = new List<RoutingEmailOptions>();

        // Custom folder mapping used when the UseCustomFolders flag is set; its CustomMappingName
        // appears in DestinationSummary.
        private CustomFolderMapOptions folderMapOptions = new CustomFolderMapOptions();

        #region RoutingActivityOptions Constructors

        // New options start with all nested option objects built and no routing e-mails.
        public RoutingActivityOptions()
        {
            // Starting with the None action means a fresh instance assigns no template, and
            // FieldsSummary then adds no template line.
            templateOptions.Template.Action = AssignTemplateAction.None;
        }

        #endregion RoutingActivityOptions Constructors

        #region RoutingActivityOptions Public Properties

        /// <summary>
        /// Gets or sets the various options for moving entries from the UI
        /// </summary>
        [RoutingSummary]
        public MoveEntryOptions MoveEntryOptions
        {
            get { return moveEntryOptions; }
            set { moveEntryOptions = value; }
        }

        #region BinaryDecider things

        // The three bool properties below are views over this one value, so exactly one of
        // RouteToFolder, RouteToGroup and RouteToUser reads true for any of those three types.
        [RoutingTrusteeSummary]
        public RoutingActivityType RoutingType
        {
            get { return routingType; }
            set { routingType = value; }
        }

        // The setter ignores the assigned value: assigning true or false both select folder
        // routing. The same holds for RouteToGroup and RouteToUser.
        public bool RouteToFolder
        {
            get { return routingType == RoutingActivityType.Folder; }
            set { routingType = RoutingActivityType.Folder; }
        }

        public bool RouteToGroup
        {
            get { return routingType == RoutingActivityType.Group; }
            set { routingType = RoutingActivityType.Group; }
        }

        public bool RouteToUser
        {
            get { return routingType == RoutingActivityType.User; }
            set { routingType = RoutingActivityType.User; }
        }

        #endregion BinaryDecider things

        #region Flags things

        // Raw bitmask behind the flag-backed bool properties; assigning it replaces every flag at
        // once.
        public RoutingActivityOptionFlags Flags
        {
            get { return this.optionFlags; }
            set { this.optionFlags = value; }
        }

        // True only when all bits of the given flag are set, so a value combining two flags needs
        // both. A flag value of zero always reports true.
        public bool HasFlag(RoutingActivityOptionFlags flag)
        {
            return ((this.optionFlags & flag) == flag);
        }

        // Sets or clears only the given bits and leaves every other flag as it was.
        public void SetFlag(RoutingActivityOptionFlags flag, bool isSet)
        {
            if (isSet)
            {
                this.optionFlags |= flag;
            }
            else
            {
                // Clears the bits through an int mask. For example, flags 0b0110 with flag 0b0100
                // gives 0b0110 & 0b1011 = 0b0010.
                this.optionFlags = (RoutingActivityOptionFlags)((int)this.optionFlags & ~((int)flag));
            }
        }

        #endregion Flags things

        #region Routing to Folder Properties

        // Flag-backed switch between a fixed folder path and the user's or group's own folder;
        // DestinationSummary uses it to choose which footer to show.
        public bool RouteToSpecifiedFolder
        {
            get { return HasFlag(RoutingActivityOptionFlags.SpecifiedFolder); }
            set { SetFlag(RoutingActivityOptionFlags.SpecifiedFolder, value); }
        }

        // Reads and writes the move destination path directly, so this folder and
        // MoveEntryOptions.Destination.Path are one value. Replacing MoveEntryOptions also changes
        // what this returns.
        public string SpecifiedFolder
        {
            get { return moveEntryOptions.Destination.Path; }
            set { moveEntryOptions.Destination.Path = value; }
        }

        #endregion Routing to Folder Properties

        #region Routing to Group Properties

        // Flag-backed choice to route to each group member's folder, combined with
        // GroupRoutingOption to decide between round robin and all members.
        public bool RouteToGroupMemberFolders
        {
            get { return HasFlag(RoutingActivityOptionFlags.RouteToUserFolders); }
            set { SetFlag(RoutingActivityOptionFlags.RouteToUserFolders, value); }
        }

        public RouteToGroupMembersStyle GroupRoutingOption
        {
            get { return groupRoutingOption; }
            set { groupRoutingOption = value; }
        }

        // Flag-backed choice to route to the group's own folder, which DestinationSummary reads
        // from UserOrGroupDefaultFolder.
        public bool RouteToGroupFolder
        {
            get { return HasFlag(RoutingActivityOptionFlags.RouteToGroupFolder); }
            set { SetFlag(RoutingActivityOptionFlags.RouteToGroupFolder, value); }
        }

        /// <summary>
        /// Used by Group (default folder) and Initiator folder selection options 
        /// </summary>
        public string UserOrGroupDefaultFolder
        {
            get { return userOrGroupDefaultFolder; }
            set { userOrGroupDefaultFolder = value; }
        }

        #endregion Routing to Group Properties

        #region Form Properties

        // Forwards to the template options object, so the template action and name are serialized
        // with "TemplateOptions" and compared through templateOptions.Equals.
        [TemplateProxyOptionsSummary]
        public TemplateProxyOptions Template
        {
            get { return templateOptions.Template; }
            set { templateOptions.Template = value; }
        }

        // Field values are kept inside the template options, not in a separate field of this
        // class; FieldsSummary lists their field names.
        [SRListSummary("FieldValues", UseBullets = true)]
        public List<FieldValue> FieldDataInformation
        {
            get { return this.templateOptions.FieldData; }
            set { this.templateOptions.FieldData = value; }
        }


        #endregion Form Properties

        #region Tag Properties

        // Add and remove tag lists both live in the tag options object and are serialized with it
        // under "TagOptions".
        public List<TagValue> TagsToAddInformation
        {
            get { return this.tagOptions.SetTagData; }
            set { this.tagOptions.SetTagData = value; }
        }

        public List<TagValue> TagsToRemoveInformation
        {
            get { return this.tagOptions.RemoveTagData; }
            set { this.tagOptions.RemoveTagData = value; }
        }

        // There is no setter; the tag lists are changed through the two list properties above or
        // through the returned object.
        [AssignTagOptionsSummary()]
        public AssignTagOptions TagOptions
        {
            get { return tagOptions; }
        }

        #endregion Tag Properties

        #region Email Properties

        // The list instance itself is exposed and can be replaced. Clone builds a new list of
        // cloned items, so the copy never shares this list.
        [SRListSummary("RoutingOptionsSummaryEmailsEmails", UseBullets = true)]
        public List<RoutingEmailOptions> RoutingEmails
        {
            get { return routingEmails; }
            set { routingEmails = value; }
        }

        #endregion Email Properties

        #region Conditional Properties

        // Null means no condition; WriteXml then writes a Condition element marked IsNull, and
        // Equals treats two nulls as equal.
        public CompositeConditionEx ConditionEx
        {
            get { return this.conditionEx; }
            set { this.conditionEx = value; }
        }

        // Decides what the condition is checked against; ConditionSummaryGenerator turns it into
        // display text for the "Target" property.
        public RoutingActivityConditionTarget ConditionTarget
        {
            get { return this.conditionTarget; }
            set { this.conditionTarget = value; }
        }

        #endregion Conditional Properties

        #region User Related Properties

        // Value used when the user is taken from a token. UserSummary and GroupSummary show it for
        // FromToken selection, and it is stored as the Data element.
        public string RoutingUserData
        {
            get { return this.routingUserData; }
            set { this.routingUserData = value; }
        }

        // Directory id and display name are written as the Id and Display attributes of the
        // Directory element. ReadXml reads them only if that element is present, so they stay null
        // for documents without it.
        public string RoutingDirectoryId { get; set; }

        public string RoutingDirectoryName { get; set; }

        public string RoutingUserName
        {
            get { return this.routingUserName; }
            set { this.routingUserName = value; }
        }

        // Lookup format name and display text map to the Id and Display attributes of the
        // LookupProperty element; like the directory values they are optional when reading.
        public string RoutingLookupFormatName { get; set; }

        public string RoutingLookupFormatDisplay { get; set; }

        // Selects whether the user comes from a token, is the initiator or is a named user. The
        // summaries branch on this value before looking at the name or data.
        public RoutingActivityUserSelectionOption RoutingSelectionOption
        {
            get { return userSelectionOption; }
            set { userSelectionOption = value; }
        }

        #endregion

        #region Route to Custom Folders

        // Flag-backed switch for custom folder mapping; DestinationSummary shows the mapping name
        // only when this is set and FolderMapOptions is not null.
        public bool UseCustomFolders
        {
            get { return this.HasFlag(RoutingActivityOptionFlags.UseCustomFolders); }
            set { this.SetFlag(RoutingActivityOptionFlags.UseCustomFolders, value); }
        }

        public CustomFolderMapOptions FolderMapOptions
        {
            get { return this.folderMapOptions; }
            set { this.folderMapOptions = value; }
        }

        #endregion

        #endregion RoutingActivityOptions Public Properties

        #region RoutingActivityOptions Public Methods

        #region Serialization

        // Writes one Options element whose child order is the order ReadXml expects, so a child
        // added here must be read at the same point there.
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The attributes follow straight away, because an XmlWriter only accepts attributes
            // before any child content of the element.
            writer.WriteStartElement(XmlElementName);

            // General properties
            XmlUtility.WriteAttributeString(writer, XmlAttributeActivity, routingType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, optionFlags);
            XmlUtility.WriteAttributeString(writer, XmlAttributeGroupRouting, groupRoutingOption);

            XmlUtility.WriteAttributeString(writer, XmlAttributeConditionTarget, conditionTarget);

            // Move Entry Options
            moveEntryOptions.WriteXml(writer, provider, XmlElementMoveOptions);

            // Tag/Template Options
            templateOptions.WriteXml(writer, provider, "TemplateOptions");
            // Move, template and tag options each write their own child element under the name
            // passed in; ReadXml passes the same names back.
            tagOptions.WriteXml(writer, provider, "TagOptions");

            // Routing email options
            writer.WriteStartElement(RoutingActivityOptions.XmlElementRoutingEmails);
            // Each e-mail writes its own element inside RoutingEmails; an empty list still
            // produces the RoutingEmails element, which ReadXml then reads as empty.
            foreach (RoutingEmailOptions routingEmail in this.routingEmails)
            {
                routingEmail.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            // A missing condition is written as a Condition element with IsNull set to true, so
            // ReadXml can tell "no condition" from a condition it has to parse.
            if (this.conditionEx != null)
            {
                this.conditionEx.WriteXml(writer);
            }
            else
            {
                writer.WriteStartElement("Condition");
                XmlUtility.WriteAttributeString(writer, "IsNull", true);
                writer.WriteEndElement();
            }

            // TrusteeOptions holds the user selection attribute and then UserName, Data,
            // DefaultFolder, the custom folder map, Directory and LookupProperty, in that order.
            writer.WriteStartElement(RoutingActivityOptions.XmlElementTrusteeOptions);

            // The selection attribute is written before the child elements for the same
            // attribute-first reason as on Options.
            XmlUtility.WriteAttributeString(writer, RoutingActivityOptions.XmlAttributeUserSelection, userSelectionOption);
            // UserName, Data and DefaultFolder are read back by position, so their order here must
            // not change.
            writer.WriteElementString(RoutingActivityOptions.XmlElementUserName, routingUserName);
            writer.WriteElementString(RoutingActivityOptions.XmlElementData, routingUserData);

            writer.WriteElementString(RoutingActivityOptions.XmlElementDefaultFolder, userOrGroupDefaultFolder);

            folderMapOptions.WriteXml(writer, provider);

            // Directory and LookupProperty are written as empty elements that carry only
            // attributes.
            writer.WriteStartElement(RoutingActivityOptions.XmlElementDirectory);
            writer.WriteAttributeString(XmlAttributeDisplay, RoutingDirectoryName);
            writer.WriteAttributeString(XmlAttributeId, RoutingDirectoryId);
            writer.WriteEndElement();

            writer.WriteStartElement(RoutingActivityOptions.XmlElementLookupProperty);
            writer.WriteAttributeString(XmlAttributeDisplay, RoutingLookupFormatDisplay);
            writer.WriteAttributeString(XmlAttributeId, RoutingLookupFormatName);
            writer.WriteEndElement();

            // The first end element closes TrusteeOptions and the second closes the outer Options
            // element.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // Reads only when the reader is on an Options element; on any other node nothing is read
        // and the reader is not moved. Values are read into the existing fields, so the fields not
        // found in the XML keep what they held before.
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == RoutingActivityOptions.XmlElementName)
            {
                // The enum attributes are read while the reader is still on the Options element;
                // the Read call that follows moves it to the first child.
                this.routingType = XmlUtility.GetAttributeAsEnum<RoutingActivityType>(reader, RoutingActivityOptions.XmlAttributeActivity);
                this.optionFlags = XmlUtility.GetAttributeAsEnum<RoutingActivityOptionFlags>(reader, RoutingActivityOptions.XmlAttributeFlags);
                this.groupRoutingOption = XmlUtility.GetAttributeAsEnum<RouteToGroupMembersStyle>(reader, RoutingActivityOptions.XmlAttributeGroupRouting);
                this.conditionTarget = XmlUtility.GetAttributeAsEnum<RoutingActivityConditionTarget>(reader, RoutingActivityOptions.XmlAttributeConditionTarget);
                reader.Read();

                // Each nested reader is handed its element name and the reader is left at the next
                // sibling, matching the order WriteXml used.
                this.moveEntryOptions.ReadXml(reader, version, provider, RoutingActivityOptions.XmlElementMoveOptions);
                this.templateOptions.ReadXml(reader, version, provider, "TemplateOptions");
                this.tagOptions.ReadXml(reader, version, provider, "TagOptions");

                // The e-mail, condition and trustee sections are each read only when the reader is
                // on that element, so a document lacking one of them still loads the others.
                if (reader.Name == RoutingActivityOptions.XmlElementRoutingEmails)
                {
                    // IsEmptyElement must be captured before Read, because after Read the reader
                    // sits on the next node. For an empty element there is no end tag to consume.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // The do-while reads at least one e-mail once the element is non-empty. It
                        // stops at the RoutingEmails end tag, or at end of input where NodeType is
                        // None.
                        do
                        {
                            RoutingEmailOptions emailOptions = new RoutingEmailOptions();
                            emailOptions.ReadXml(reader, version, provider);
                            this.routingEmails.Add(emailOptions);
                        } while (reader.Name != RoutingActivityOptions.XmlElementRoutingEmails && reader.NodeType != XmlNodeType.None);

                        // Consumes the RoutingEmails end tag so the reader moves on to the
                        // Condition element.
                        reader.ReadEndElement();
                    }
                }

                if (reader.Name == "Condition")
                {
                    // IsNull defaults to false when absent, so a Condition element without it is
                    // parsed as a real condition.
                    bool isNull = XmlUtility.GetAttributeAsBoolean(reader, "IsNull", false);
                    if (!isNull)
                    {
                        conditionEx = new CompositeConditionEx();
                        conditionEx.ReadXml(reader);
                    }
                    else
                    {
                        // A null condition leaves conditionEx as it was and only steps past the
                        // empty element.
                        XmlUtility.ReadEmptyElement(reader);
                    }
                }
                if (reader.Name == RoutingActivityOptions.XmlElementTrusteeOptions)
                {
                    // The user selection attribute is read from TrusteeOptions before moving into
                    // its children.
                    userSelectionOption = XmlUtility.GetAttributeAsEnum<RoutingActivityUserSelectionOption>(reader, RoutingActivityOptions.XmlAttributeUserSelection);
                    reader.Read();

                    // These three reads take the next elements in order whatever their names, and
                    // each call moves the reader past the element it read.
                    this.routingUserName = reader.ReadElementContentAsString();
                    this.routingUserData = reader.ReadElementContentAsString();

                    this.userOrGroupDefaultFolder = reader.ReadElementContentAsString();

                    folderMapOptions.ReadXml(reader, version, provider);

                    // Backwards compatibility case 275009
                    if (reader.Name == RoutingActivityOptions.XmlElementDirectory)
                    {
                        RoutingDirectoryId = reader.GetAttribute(RoutingActivityOptions.XmlAttributeId);
                        RoutingDirectoryName = reader.GetAttribute(RoutingActivityOptions.XmlAttributeDisplay);
                        XmlUtility.ReadEmptyElement(reader);
                    }

                    if (reader.Name == RoutingActivityOptions.XmlElementLookupProperty)
                    {
                        RoutingLookupFormatDisplay = reader.GetAttribute(RoutingActivityOptions.XmlAttributeDisplay);
                        RoutingLookupFormatName = reader.GetAttribute(RoutingActivityOptions.XmlAttributeId);
                        XmlUtility.ReadEmptyElement(reader);
                    }

                    // Closes TrusteeOptions; the final ReadEndElement below closes Options and
                    // leaves the reader after it.
                    reader.ReadEndElement();
                }

                reader.ReadEndElement();
            }
        }

        #endregion Serialization

        #region object

        // Returns the same fixed label whatever the settings hold.
        public override string ToString()
        {
            return string.Format("({0})", Obnevio.Workflow.CommonWorkflowStrings.Options);
        }

        #endregion object

        #region ICloneable

        // MemberwiseClone copies the enums and strings; every nested option object and the e-mail
        // list are then replaced so that edits to the copy do not reach this instance.
        public RoutingActivityOptions Clone()
        {
            RoutingActivityOptions clone = (RoutingActivityOptions)this.MemberwiseClone();

            clone.moveEntryOptions = this.moveEntryOptions.Clone();
            clone.templateOptions = this.templateOptions.Clone();
            clone.tagOptions = this.tagOptions.Clone();

            // A new list of cloned e-mails, so adding, removing or editing an e-mail on the clone
            // leaves this list untouched.
            clone.routingEmails = new List<RoutingEmailOptions>();
            foreach (RoutingEmailOptions routingEmail in this.routingEmails)
            {
                clone.routingEmails.Add(routingEmail.Clone());
            }

            // When conditionEx is null the memberwise copy is already null, so only a non-null
            // condition needs its own clone.
            if (conditionEx != null)
            {
                clone.ConditionEx = (CompositeConditionEx)conditionEx.Clone();
            }

            if (this.folderMapOptions != null)
            {
                clone.folderMapOptions = this.folderMapOptions.Clone();
            }

            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion ICloneable

        #region User Summaries

        // Chooses the user line for the summary. FromToken shows the token data, or the none text
        // when the data is empty. Initiator shows the initiator text. Any other selection shows
        // RoutingUserName, or the none text when it is empty.
        public string UserSummary
        {
            get
            {
                // For example, FromToken with RoutingUserData "X" formats the field text with a
                // newline and "X". The same selection with empty data returns the none text even
                // if RoutingUserName is set.
                if (RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
                {
                    if (!string.IsNullOrEmpty(RoutingUserData))
                    {
                        return string.Format(Obnevio.Workflow.Resources.RoutingOptionsSummaryUserField, Environment.NewLine, RoutingUserData);
                    }

                    return Obnevio.Workflow.Resources.RoutingOptionsSummaryUserNone;
                }

                if (RoutingSelectionOption == RoutingActivityUserSelectionOption.Initiator)
                {
                    return Obnevio.Workflow.CommonWorkflowStrings.Initiator;
                }

                if (!string.IsNullOrEmpty(RoutingUserName))
                {
                    return string.Format(Obnevio.Workflow.Resources.RoutingOptionsSummaryUserSingle, Environment.NewLine, RoutingUserName);
                }

                return Obnevio.Workflow.Resources.RoutingOptionsSummaryUserNone;
            }
        }

        // Same choice as UserSummary, but with group resource strings and no initiator branch; an
        // Initiator selection with a RoutingUserName set gives the single-group text.
        public string GroupSummary
        {
            get
            {
                if (RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
                {
                    if (!string.IsNullOrEmpty(RoutingUserData))
                    {
                        return string.Format(Obnevio.Workflow.Resources.RoutingOptionsSummaryGroupField, Environment.NewLine, RoutingUserData);
                    }

                    return Obnevio.Workflow.Resources.RoutingOptionsSummaryGroupNone;
                }

                if (!string.IsNullOrEmpty(RoutingUserName))
                {
                    return string.Format(Obnevio.Workflow.Resources.RoutingOptionsSummaryGroupSingle, Environment.NewLine, RoutingUserName);
                }

                return Obnevio.Workflow.Resources.RoutingOptionsSummaryGroupNone;
            }
        }

        #endregion

        #region Routing Summaries

        // Builds two parts: the subject (entry, parent or folder) and then the action wording
        // around it. A line about a missing destination path is appended when that validation
        // setting calls for one.
        public string ActionSummary
        {
            get
            {
                string subjectString;
                if (this.MoveEntryOptions.Subject == MoveActionSubject.Entry)
                {
                    subjectString = Obnevio.Workflow.Resources.RoutingOptions_Summary_Entry;
                }
                else if (this.MoveEntryOptions.Subject == MoveActionSubject.Parent)
                {
                    subjectString = Obnevio.Workflow.Resources.RoutingOptions_Summary_Parent;
                }
                else
                {
                    // Any subject other than Entry or Parent counts as a folder and shows the
                    // IndirectionLevel in the text.
                    subjectString = string.Format(Obnevio.Workflow.Resources.RoutingOptions_Summary_Folder, MoveEntryOptions.IndirectionLevel);
                }

                string actionString;
                if (this.MoveEntryOptions.Action == MoveEntryAction.Move)
                {
                    actionString = string.Format(Obnevio.Workflow.Resources.RoutingOptions_Summary_MoveEntry, subjectString);
                }
                else if (this.MoveEntryOptions.Action == MoveEntryAction.Copy)
                {
                    actionString = string.Format(Obnevio.Workflow.Resources.RoutingOptions_Summary_CopyEntry, subjectString);
                }
                else
                {
                    // Any action other than Move or Copy is worded as a shortcut; the
                    // CleanupShortcut flag picks the wording with clean-up.
                    if (this.HasFlag(RoutingActivityOptionFlags.CleanupShortcut))
                    {
                        actionString = string.Format(Obnevio.Workflow.Resources.RoutingOptions_Summary_ShortcutWithCleanUp, subjectString);
                    }
                    else
                    {
                        actionString = string.Format(Obnevio.Workflow.Resources.RoutingOptions_Summary_Shortcut, subjectString);
                    }
                }

                // Only Abort and CreateAndReport add a second line; any other validation setting
                // returns the action text alone.
                if (MoveEntryOptions.Destination.ValidateFolderStructure == EntryPathValidation.Abort)
                {
                    return actionString + Environment.NewLine + Obnevio.Workflow.Resources.RoutingOptions_Summary_IfNoPathAbort;
                }
                else if (MoveEntryOptions.Destination.ValidateFolderStructure == EntryPathValidation.CreateAndReport)
                {
                    return actionString + Environment.NewLine + Obnevio.Workflow.Resources.RoutingOptions_Summary_IfNoPathReport;
                }
                else
                {
                    return actionString;
                }
            }
        }

        // Result is a header for the action, a newline, then a footer naming the destination. The
        // none text is returned instead whenever the chosen footer is empty.
        public string DestinationSummary
        {
            get
            {
                string destHeader;
                // Copy and CreateShortcut have their own headers; Move and any other action use
                // the move header.
                switch (this.MoveEntryOptions.Action)
                {
                    case MoveEntryAction.Copy:
                        destHeader = Obnevio.Workflow.Resources.RoutingOptionsSummaryDestCopy;
                        break;

                    case MoveEntryAction.CreateShortcut:
                        destHeader = Obnevio.Workflow.Resources.RoutingOptionsSummaryDestShortcut;
                        break;

                    default:
                        destHeader = Obnevio.Workflow.Resources.RoutingOptionsSummaryDestMove;
                        break;
                }

                string footer = string.Empty;
                // The mapping name is computed once for the custom-folder texts; it falls back to
                // the unknown text when custom folders are off or no map is set.
                string customFolderName = this.UseCustomFolders && this.FolderMapOptions != null ? this.FolderMapOptions.CustomMappingName : CommonWorkflowStrings.Unknown;

                // Group routing checks, in order: custom folders, member folders, the group's own
                // folder, then a specified folder. For example, no custom folders, member folders
                // set and RoundRobin give the move header, a newline and the round-robin text.
                if (this.RouteToGroup)
                {
                    if (this.UseCustomFolders)
                    {
                        if (this.RouteToGroupMemberFolders)
                        {
                            // With custom folders on and member folders set, the group style picks
                            // the round-robin or all-members wording around the mapping name.
                            if (this.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                            {
                                footer = string.Format(Workflow.Resources.RoutingOptions_Summary_UseCustomFolders_RoundRobin, customFolderName);
                            }
                            else if (this.GroupRoutingOption == RouteToGroupMembersStyle.All)
                            {
                                footer = string.Format(Workflow.Resources.RoutingOptions_Summary_UseCustomFolders_AllMembers, customFolderName);
                            }
                            else
                            {
                                footer = CommonWorkflowStrings.Unknown;
                            }
                        }
                        else
                        {
                            // Custom folders without member folders use the default-folder wording
                            // around the mapping name.
                            footer = string.Format(Workflow.Resources.RoutingOptions_Summary_UseCustomFolders_DefaultFolder, customFolderName);
                        }
                    }
                    else if (RouteToGroupMemberFolders)
                    {
                        if (GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                        {
                            footer = Obnevio.Workflow.Resources.RoutingOptions_Summary_RoundRobin;
                        }
                        else if (GroupRoutingOption == RouteToGroupMembersStyle.All)
                        {
                            footer = Obnevio.Workflow.Resources.RoutingOptions_Summary_AllUsers;
                        }
                        else
                        {
                            footer = CommonWorkflowStrings.Unknown;
                        }
                    }
                    else if (this.RouteToGroupFolder)
                    {
                        footer = this.UserOrGroupDefaultFolder;
                    }
                    else
                    {
                        // Reaching here means none of the other group options were chosen, so the
                        // specified folder is shown. The assert only runs in debug builds.
                        Debug.Assert(this.RouteToSpecifiedFolder, "expect specified folder");
                        footer = this.SpecifiedFolder;
                    }

                    if (string.IsNullOrEmpty(footer))
                    {
                        return Obnevio.Workflow.Resources.RoutingOptionsSummaryDestNone;
                    }
                }
                else if (this.RouteToUser)
                {
                    // User routing shows the specified folder when that flag is set. Otherwise it
                    // shows the initiator default-folder text for Initiator selection, the
                    // custom-folder text when custom folders are on, or the stored default folder.
                    if (!this.RouteToSpecifiedFolder)
                    {
                        if (this.RoutingSelectionOption == RoutingActivityUserSelectionOption.Initiator)
                        {
                            footer = Obnevio.Workflow.Resources.InitiatorDefaultFolder;
                        }
                        else if (this.UseCustomFolders)
                        {
                            footer = string.Format(Workflow.Resources.RoutingOptions_Summary_UseCustomFolders_AllMembers, Workflow.Resources.RoutingOptions_Summary_UserFolder, customFolderName);
                        }
                        else
                        {
                            footer = this.UserOrGroupDefaultFolder;
                        }
                    }
                    else
                    {
                        footer = SpecifiedFolder;
                    }
                    if (string.IsNullOrEmpty(footer))
                    {
                        return Obnevio.Workflow.Resources.RoutingOptionsSummaryDestNone;
                    }
                }
                else
                {
                    // Folder routing, and any routing type that is neither group nor user, shows
                    // only the specified folder path.
                    if (string.IsNullOrEmpty(SpecifiedFolder))
                    {
                        return Obnevio.Workflow.Resources.RoutingOptionsSummaryDestNone;
                    }
                    footer = SpecifiedFolder;
                }
                return destHeader + Environment.NewLine + footer;
            }
        }

        // Combines an optional template line and an optional field-name line; when both are
        // present the template line comes first.
        public string FieldsSummary
        {
            get
            {
                string fieldsPart = null;
                // Field names are joined with ", " and the trailing separator is cut off. For
                // example, fields A and B give the label, then "A, B, ", which becomes "A, B".
                if (FieldDataInformation.Count > 0)
                {
                    StringBuilder sbSeparated = new StringBuilder();
                    sbSeparated.Append(Obnevio.Workflow.Resources.RoutingOptionsSummaryFieldsFields);
                    foreach (FieldValue fieldValueData in this.FieldDataInformation)
                    {
                        sbSeparated.Append(fieldValueData.Field.Name);
                        sbSeparated.Append(", ");
                    }
                    int plength = ", ".Length;
                    sbSeparated.Remove(sbSeparated.Length - plength, plength);
                    fieldsPart = sbSeparated.ToString();
                }

                string templatePart = null;
                // Only AssignByName and Remove produce a template line; None and any other action
                // leave it out.
                if (this.templateOptions.Template.Action == AssignTemplateAction.AssignByName)
                {
                    templatePart = string.Format(Obnevio.Workflow.Resources.RoutingOptionsSummaryFieldsTemplate, this.templateOptions.Template.TemplateName);
                }
                else if (this.templateOptions.Template.Action == AssignTemplateAction.Remove)
                {
                    templatePart = Obnevio.Workflow.Resources.RoutingOptionsSummaryFieldsRemoveTemplate;
                }

                if (fieldsPart != null && templatePart != null)
                {
                    return templatePart + Environment.NewLine + fieldsPart;
                }

                if (fieldsPart != null && templatePart == null)
                {
                    return fieldsPart;
                }

                if (fieldsPart == null && templatePart != null)
                {
                    return templatePart;
                }

                // case: none of the above
                Debug.Assert(fieldsPart == null && templatePart == null, "expect empty summary");
                // Neither part was produced, so the none text is returned.
                return Obnevio.Workflow.Resources.RoutingOptionsSummaryFieldsNone;
            }
        }

        // Lists tags to add and tags to remove, each behind its own label, with a newline between
        // the two lists only when both have entries.
        public string TagsSummary
        {
            get
            {
                if (this.TagsToAddInformation.Count > 0 || this.TagsToRemoveInformation.Count > 0)
                {
                    string newline = System.Environment.NewLine;
                    StringBuilder sb = new StringBuilder();
                    if (this.TagsToAddInformation.Count > 0)
                    {
                        sb.Append(Obnevio.Workflow.Resources.RoutingOptionsSummaryTagsAdd);
                        foreach (TagValue tagValueData in this.TagsToAddInformation)
                        {
                            sb.Append(tagValueData.Name);
                            sb.Append(", ");
                        }
                        // Removes the last ", " (two characters) left by the loop; the list is
                        // known to be non-empty here, so there is always one to remove.
                        int plength = ", ".Length;
                        sb.Remove(sb.Length - plength, plength);
                    }
                    if (this.TagsToRemoveInformation.Count > 0)
                    {
                        if (this.TagsToAddInformation.Count > 0)
                        {
                            sb.Append(newline);
                        }
                        sb.Append(Obnevio.Workflow.Resources.RoutingOptionsSummaryTagsRemove);
                        foreach (TagValue tagValueData in this.TagsToRemoveInformation)
                        {
                            sb.Append(tagValueData.Name);
                            sb.Append(", ");
                        }
                        int plength = ", ".Length;
                        sb.Remove(sb.Length - plength, plength);
                    }
                    return sb.ToString();
                }
                else
                {
                    return Obnevio.Workflow.Resources.RoutingOptionsSummaryTagsNone;
                }
            }
        }

        // Joins the e-mail names behind a label and ": ". For example, e-mails "A" and "B" give
        // the label followed by ": A, B".
        public string EmailsSummary
        {
            get
            {
                if (this.RoutingEmails.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.AppendFormat("{0}: ", Obnevio.Workflow.Summaries.RoutingOptionsSummaryEmailsEmails);
                    foreach (RoutingEmailOptions routingEmailData in this.RoutingEmails)
                    {
                        sb.Append(routingEmailData.Name);
                        sb.Append(", ");
                    }
                    int length = ", ".Length;
                    sb.Remove(sb.Length - length, length);
                    return sb.ToString();
                }
                else
                {
                    return Obnevio.Workflow.Resources.RoutingOptionsSummaryEmailsNone;
                }
            }
        }

        #endregion Routing Summaries

        #endregion RoutingActivityOptions Public Methods

        // Supplies display text for parts of the routing condition; it holds the options it
        // describes and an optional binding for the input entry.
        internal class ConditionSummaryGenerator : IConditionSummaryGenerator
        {
            RoutingActivityOptions options;

            ActivityBindingProxy entryBinding;

            public ConditionSummaryGenerator(
                RoutingActivityOptions options, ActivityBindingProxy entryBinding)
            {
                this.options = options;
                this.entryBinding = entryBinding;
            }

            /// <summary>
            /// Answers only for the "Target" property, compared ignoring case, and returns false
            /// with an empty summary for any other property or an unrecognised target.
            /// </summary>
            public bool ProvidesSummary(string property, int? index, IConditionNode conditionNode, out string summary)
            {
                if (string.Equals(property, "Target", StringComparison.OrdinalIgnoreCase))
                {
                    switch (this.options.ConditionTarget)
                    {
                        case RoutingActivityConditionTarget.InputEntry:
                            // For InputEntry, the bound entry's own summary is used when a binding
                            // was supplied; otherwise the generic starting-entry text is used.
                            if (this.entryBinding != null)
                            {
                                summary = this.entryBinding.GetSummary(false);
                            }
                            else
                            {
                                summary = Obnevio.Workflow.CommonWorkflowStrings.StartingEntry;
                            }
                            return true;
                        case RoutingActivityConditionTarget.DestinationTarget:
                            summary = Obnevio.Workflow.Resources.RoutedEntryDisplayName;
                            return true;
                        case RoutingActivityConditionTarget.Destination:
                            summary = Obnevio.Workflow.Resources.RoutedEntryDestination;
                            return true;
                    }
                }
                summary = string.Empty;
                return false;
            }
        }
    }
}
