using System;
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Activities.LookupUser.UI;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.LookupUser
{
    #region LookupTrusteeResults

    ///<summary>
    ///Represents the saved result of a LookupUser activity.
    ///</summary>
    [Serializable]
    public class LookupTrusteeResults
    {
        /// <summary>The name of the property.</summary>
        public const string PropertyName = "LookupTrusteeResults";
        /// <summary><see cref="DependencyProperty"/> for the LookupTrusteeResult property.</summary>
        static public DependencyProperty LookupTrusteeResultsProperty;

        static LookupTrusteeResults()
        {
            // The property is registered once in the static constructor, so every instance shares
            // the same attached DependencyProperty under the name "LookupTrusteeResults".
            LookupTrusteeResultsProperty = DependencyProperty.RegisterAttached(LookupTrusteeResults.PropertyName, typeof(LookupTrusteeResults), typeof(LookupTrusteeResults));
        }

        /// <summary> Default constructor </summary>
        public LookupTrusteeResults()
        {
        }

        /// <summary>Construct a user LookupUser results instance based on a LookupUserTaskResult</summary>
        /// <param name="taskResult">The <see cref="LookupTrusteeTaskResult"/> that has the parameters to construct this class from</param>
        internal LookupTrusteeResults(LookupTrusteeTaskResult taskResult)
        {
            // Copies the task result's values into this instance, which can then be stored as the
            // activity's saved result.
            this.firstUser = taskResult.FirstUser;
            this.roundRobinUser = taskResult.RoundRobinUser;
            this.resultFile = taskResult.ResultFile;
            this.resultCount = taskResult.ResultCount;
        }

        /// <summary>
        /// The found user that was the default if random round robin was not checked.
        /// </summary>
        public LookupTrustee FirstUser { get { return firstUser; } set { firstUser = value; } }

        private LookupTrustee firstUser;
        /// <summary>
        /// The found user that was the result of the random round robin. 
        /// May be the same user as the FirstUser property.
        /// </summary>
        public LookupTrustee RoundRobinUser { get { return roundRobinUser; } set { roundRobinUser = value; } }

        private LookupTrustee roundRobinUser;
        /// <summary>
        /// The path to a result file that represents any errors, warnings, or general 
        /// additional information about what happened during the lookup
        /// </summary>
        public string ResultFile { get { return resultFile; } set { resultFile = value; } }

        private string resultFile;
        /// <summary>
        /// The result count.
        /// </summary>
        public int ResultCount { get { return resultCount; } set { resultCount = value; } }

        private int resultCount;
    }
    #endregion //LookupUserResults

    #region Proxy
    /// <summary>
    /// Proxy class for LookupUserActivity
    /// </summary>
    /// <remarks>
    /// This class is used to tailor the dependency properties that are exposed on the WFD
    /// page for the LookupUserActivity.
    /// </remarks>
    [ProxyFor(typeof(LookupTrusteeActivity))]
    [SRDisplayName("LookupUser_DisplayName")]
    [SRDescription("LookupUser_Description")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("lookupUser")]
    [Obnevio.ComponentModel.HelpTopic("Find User")]
    [CombinedPropertiesSummary("ProxyOptions", "FolderOptions")]
    public class LookupUserActivityProxy : LookupTrusteeActivityProxyBase
    {
        /// <summary>Default constructor</summary>
        public LookupUserActivityProxy()
            : base()
        {
        }

        /// <summary>
        /// The found user.
        /// </summary>
        /// <remarks>
        /// This is here to expose a token that is not visible on the WFD.
        /// </remarks>
        [Browsable(false)]
        [SRPropertyToken(null, IsParentToken = true, UseParentTokenName = false, MetaTypes = TokenMetaTypes.Trustee)]
        [DynamicActivityTokenAttribute(typeof(DynamicTrusteeTokenProvider))]
        [BindingSource(true)]
        [SRDisplayName("LookupUser_User")]
        public LookupTrustee FoundTrustee
        {
            // The designer only needs this property as a token source through its attributes, so
            // the getter always returns null.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Identifies what type of trustee this proxy returns.
        /// </summary>
        protected internal override ProxyTrusteeStyle TrusteeStyle
        {
            get { return ProxyTrusteeStyle.User; }
        }

        /// <summary>
        /// When publishing, set the options for finding users (not groups or managers).
        /// </summary>
        /// <param name="options">The options to modify</param>
        protected override void ModifyOptionsForPublish(LookupTrusteeOptions options)
        {
            // The base options are applied first, and the user-specific flags after them so they
            // take precedence. This proxy always publishes a user search with groups and managers
            // off, and with CreateManagerToken on.
            base.ModifyOptionsForPublish(options);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveUser, true);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveGroup, false);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveManagers, false);
            options.SetOption(LookupTrusteeOptionFlags.CreateManagerToken, true);
        }
    }
    #endregion //LookupUserActivityProxy

    #region LookupUserActivityProxyFolderOptions
    /// <summary>
    /// The Lookup Trustee Activity folder options
    /// </summary>
    public class LookupTrusteeProxyFolderOptions : Obnevio.Serialization.ILfSerializable, ICloneable, IEquatable<LookupTrusteeProxyFolderOptions>
    {
        #region Serialization constants
        /// <summary>Name of elements in serialized activities for the folder options</summary>
        public const string XmlElementName = "FolderOptions";

        /// <summary>Name of elements in serialized activities for CustomFolderValue</summary>
        public const string XmlElementCustomFolder = "CustomFolder";

        /// <summary>Name of elements in serialized activities for CustomFolderSearchChecked</summary>
        public const string XmlAttributeCustomFolderIsChecked = "CustomFolderIsChecked";
        /// <summary>Name of elements in serialized activities for FolderMapChecked</summary>
        public const string XmlAttributeCustomFolderMapIsChecked = "CustomFolderMapIsChecked";
        #endregion //Serialization constants

        /// <summary> The custom folder value </summary>
        public string CustomFolderValue { get { return customFolderValue; } set { customFolderValue = value; } }

        private string customFolderValue;

        /// <summary>
        /// Set to an instance at construction so that ReadXml, WriteXml and Clone can use it
        /// without a null check, as long as no caller assigns null to it.
        /// </summary>
        private CustomFolderMapOptions folderMapOptions = new CustomFolderMapOptions();
        /// <summary> The custom folder mapping options</summary>
        public CustomFolderMapOptions FolderMapOptions { get { return folderMapOptions; } set { folderMapOptions = value; } }

        /// <summary>Determines if custom Folder Map is used.</summary>
        public bool FolderMapChecked { get { return folderMapChecked; } set { folderMapChecked = value; } }

        private bool folderMapChecked;

        /// <summary>Determines if custom Folder Value.</summary>
        public bool CustomFolderValueChecked { get { return customFolderValueChecked; } set { customFolderValueChecked = value; } }

        private bool customFolderValueChecked;

        /// <see cref="Obnevio.Serialization.ILfSerializable.ReadXml"/>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Only acts when the reader is positioned on the FolderOptions start element; on any
            // other node nothing is read and every field keeps its current value.
            if (reader.Name == XmlElementName)
            {
                this.CustomFolderValueChecked = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCustomFolderIsChecked, false);
                this.FolderMapChecked = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCustomFolderMapIsChecked, false);
                // Both checkbox attributes must be read before this Read call, because moving past
                // the start element leaves the attributes behind.
                reader.Read();

                // The order of reads has to match WriteXml: the CustomFolder element first, then
                // the folder map element, then the closing FolderOptions tag. Reordering either
                // side breaks round-tripping.
                this.customFolderValue = reader.ReadElementContentAsString();

                this.folderMapOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        /// <see cref="Obnevio.Serialization.ILfSerializable.WriteXml"/>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeCustomFolderIsChecked, this.CustomFolderValueChecked);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeCustomFolderMapIsChecked, this.FolderMapChecked);

            // WriteXml always emits the CustomFolder element, so ReadXml can consume it without
            // checking whether it is there.
            writer.WriteElementString(XmlElementCustomFolder, this.customFolderValue);
            this.folderMapOptions.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Clone Trustee Lookup Activity folder options.
        /// </summary>
        /// <returns>LookupTrusteeProxyFolderOptions</returns>
        public LookupTrusteeProxyFolderOptions Clone()
        {
            // MemberwiseClone copies the string and both flags. FolderMapOptions is replaced with
            // its own clone so that editing the copy's mapping cannot change the original.
            LookupTrusteeProxyFolderOptions clone = (LookupTrusteeProxyFolderOptions)MemberwiseClone();
            // This throws if FolderMapOptions was set to null, even though Equals allows that
            // value.
            clone.FolderMapOptions = this.FolderMapOptions.Clone();
            return clone;
        }

        /// <see cref="ICloneable.Clone"/>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>Checks for equality among LookupTrusteeProxyFolderOptions objects.</summary>
        /// <param name="other">Folder options to compare with this one for equality.</param>
        /// <returns>True if the objects are equal.</returns>
        public bool Equals(LookupTrusteeProxyFolderOptions other)
        {
            if (other == null)
                return false;

            // Equality covers both checkboxes, the custom folder text, and only the mapping's
            // CustomMappingId and CustomMappingName. Other mapping members do not affect the
            // result.
            if (this.folderMapChecked != other.folderMapChecked)
                return false;

            if (this.customFolderValueChecked != other.customFolderValueChecked)
                return false;

            if (String.Equals(this.customFolderValue, other.customFolderValue) == false)
                return false;

            if (this.folderMapOptions != null && other.folderMapOptions != null)
            {
                if (String.Equals(this.folderMapOptions.CustomMappingId, other.folderMapOptions.CustomMappingId) == false)
                {
                    return false;
                }
                if (String.Equals(this.folderMapOptions.CustomMappingName, other.folderMapOptions.CustomMappingName) == false)
                {
                    return false;
                }
            }
            else if ((this.folderMapOptions != null) ^ (other.folderMapOptions != null))
            {
                return false;
            }

            return true;
        }
    }
    #endregion // LookupUserActivityProxyFolderOptions

    #region LookupUserActivityOptions
    /// <summary>
    /// Serializable options for the LookupUserActivity's find user options.
    /// The equality operators are used by the Workflow Designer page to determine
    /// if the options dependency property has changed.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class LookupTrusteeProxyOptions : IEquatable<LookupTrusteeProxyOptions>, Obnevio.Serialization.ILfSerializable, ICloneable
    {
        #region Serialization constants
        /// <summary>The name of the XmlElement when serialized for Activity serialization</summary>
        public const string XmlElementName = "Options";
        /// <summary>The name of the Display attribute when serialized for Activity serialization</summary>
        public const string XmlAttributeDisplay = "Display";
        /// <summary>The name of the Provider element when serialized for Activity serialization</summary>
        public const string XmlElementProvider = "Provider";
        /// <summary>The name of the SearchForUserChecked attribute when serialized for Activity serialization</summary>
        public const string XmlAttributeSearchForUserChecked = "SearchForUserChecked";
        /// <summary>The name of the LookupValue element when serialized for Activity serialization</summary>
        public const string XmlElementLookupValue = "LookupValue";
        /// <summary>The name of the LookupFormat element when serialized for Activity serialization</summary>
        public const string XmlElementLookupFormat = "LookupFormat";
        /// <summary>The name of the ProviderInternalId attribute when serialized for Activity serialization</summary>
        public const string XmlAttributeProviderInternalId = "ProviderInternalId";
        /// <summary>The name of the TrusteeInternalId attribute when serialized for Activity serialization</summary>
        public const string XmlAttributeTrusteeInternalId = "TrusteeInternalId";
        #endregion //Serialization constants

        private string directoryInternalId = String.Empty;
        private string trusteeInternalId = String.Empty;
        private string directoryDisplayName = String.Empty;
        private string lookupValue = String.Empty;
        private string lookupValueDisplay = String.Empty;
        private string lookupFormat = String.Empty;
        private string lookupFormatDisplayName = String.Empty;
        private bool searchForUserChecked = false;

        /// <summary>
        /// The internal provider ID.
        /// </summary>
        public string ProviderInternalId
        {
            get { return directoryInternalId; }
            set { directoryInternalId = value; }
        }

        /// <summary>
        /// Whether search for users.
        /// </summary>
        public bool SearchForUserChecked
        {
            get { return this.searchForUserChecked; }
            set { searchForUserChecked = value; }
        }

        /// <summary>
        /// Gets or sets the internal trustee ID.
        /// </summary>
        public string TrusteeInternalId
        {
            get { return this.trusteeInternalId; }
            set { this.trusteeInternalId = value; }
        }

        /// <summary>
        /// The user-readable provider name.
        /// </summary>
        public string ProviderNameDisplay
        {
            get { return directoryDisplayName; }
            set { directoryDisplayName = value; }
        }

        /// <summary>
        /// The lookup value. This is the internal representation of the value.
        /// </summary>
        public string LookupValue
        {
            get { return lookupValue; }
            set { lookupValue = value; }
        }

        /// <summary>
        /// The user-readable lookup value. This is the human-readable representation of the value.
        /// </summary>
        public string LookupValueDisplay
        {
            get { return lookupValueDisplay; }
            set { lookupValueDisplay = value; }
        }

        /// <summary>
        /// The internal representation of the search format.
        /// </summary>
        public string LookupFormat
        {
            get { return lookupFormat; }
            set { lookupFormat = value; }
        }

        /// <summary>
        /// The user-readable display of the search format.
        /// </summary>
        public string LookupFormatDisplay
        {
            get { return lookupFormatDisplayName; }
            set { lookupFormatDisplayName = value; }
        }

        /// <summary>Compares two instances of LookupUserProxyOptions.</summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValue">The right value.</param>
        /// <returns>True if leftValue == rightValue.</returns>
        public static bool Equals(LookupTrusteeProxyOptions leftValue, LookupTrusteeProxyOptions rightValue)
        {
            // Static helper that lets callers compare two instances when either may be null. Two
            // nulls are equal, and exactly one null is unequal.
            if (leftValue == null && rightValue == null)
            {
                return true;
            }

            if ((leftValue == null) ^ (rightValue == null))
            {
                return false;
            }

            return leftValue.Equals(rightValue);
        }

        /// <summary>Compares two instances of LookupUserProxyOptions.</summary>
        /// <param name="other">The options to compare to this one.</param>
        /// <returns>True if this == other.</returns>
        public bool Equals(LookupTrusteeProxyOptions other)
        {
            if (other == null)
                return false;

            // Only the internal trustee ID, format, value and provider ID are compared.
            // SearchForUserChecked and the display strings are left out, so a change in just those
            // does not count as a change to the options.
            return
                String.Equals(other.trusteeInternalId, this.trusteeInternalId)
                && String.Equals(other.lookupFormat, lookupFormat)
                && String.Equals(other.lookupValue, lookupValue)
                && String.Equals(other.directoryInternalId, directoryInternalId)
            ;
        }

        /// <see cref="Obnevio.Serialization.ILfSerializable.ReadXml"/>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not on an Options start element, nothing is consumed and the
            // current values stay as they are.
            if (reader.Name == XmlElementName)
            {
                this.searchForUserChecked = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeSearchForUserChecked, false);
                // GetAttribute returns null when the attribute is absent, so after reading an
                // older document TrusteeInternalId can be null rather than String.Empty.
                this.trusteeInternalId = reader.GetAttribute(XmlAttributeTrusteeInternalId);
                // Both attributes are read before this Read call, because after it the reader is
                // on the first child element and the attributes are no longer reachable.
                reader.Read();

                // The children must appear in exactly this order: Provider, LookupValue,
                // LookupFormat, the same order WriteXml uses. An element out of order makes
                // ReadElementWithDisplay report an unexpected element.
                ReadElementWithDisplay(reader, XmlElementProvider, out directoryDisplayName, out directoryInternalId);
                ReadElementWithDisplay(reader, XmlElementLookupValue, out lookupValueDisplay, out lookupValue);
                ReadElementWithDisplay(reader, XmlElementLookupFormat, out lookupFormatDisplayName, out lookupFormat);

                reader.ReadEndElement();
            }
        }

        /// <see cref="Obnevio.Serialization.ILfSerializable.WriteXml"/>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeSearchForUserChecked, this.SearchForUserChecked);
            writer.WriteAttributeString(XmlAttributeTrusteeInternalId, TrusteeInternalId);
            
            WriteElementWithDisplay(writer, XmlElementProvider, directoryDisplayName, directoryInternalId);
            WriteElementWithDisplay(writer, XmlElementLookupValue, lookupValueDisplay, lookupValue);
            WriteElementWithDisplay(writer, XmlElementLookupFormat, lookupFormatDisplayName, lookupFormat);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Clone Trustee Lookup Activity options.
        /// </summary>
        /// <returns>LookupTrusteeProxyOptions</returns>
        public LookupTrusteeProxyOptions Clone()
        {
            // A shallow copy is enough here because every field is a string or a bool.
            return (LookupTrusteeProxyOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Each element holds the human-readable text in a Display attribute and the internal value
        /// as element content, for example &lt;Provider Display="name"&gt;id&lt;/Provider&gt;.
        /// </summary>
        private void WriteElementWithDisplay(System.Xml.XmlWriter writer, string elementName, string display, string value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(XmlAttributeDisplay, display);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads one element written by WriteElementWithDisplay and leaves the reader on the node
        /// that follows it.
        /// </summary>
        private void ReadElementWithDisplay(System.Xml.XmlReader reader, string elementName, out string display, out string value)
        {
            if (reader.Name == elementName)
            {
                display = reader.GetAttribute(XmlAttributeDisplay);
                value = reader.ReadElementContentAsString();
            }
            else
            {
                display = null;
                value = null;
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, elementName, false);
            }
        }
    }

    #endregion //LookupUserActivityProxyOptions
}
