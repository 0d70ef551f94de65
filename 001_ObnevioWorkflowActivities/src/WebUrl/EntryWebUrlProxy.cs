/*
 * Holds the designer settings for one generated URL token: its name, the base URL, a binding to
 * the entry to link, and the link type and option. It is persisted as a URL element whose
 * attributes carry the parameter, token id, type and option, followed by Token, Base and
 * BindingPath children, and ReadXml consumes them in that same order. Clone copies every field and
 * gives the copy its own entry binding. Equals compares the user-visible settings but not the
 * token id. GetSummary and GetActionSummary turn the settings into the lines shown for the token.
 */
using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [Serializable]
    [EntryWebUrlProxySummary]
    public class EntryWebUrlProxy : ITokenProxyOptions, ILfSerializable, ICloneable, IProxyToken, IEquatable<EntryWebUrlProxy>
    {
        #region Fields

        private string tokenName;
        private string baseUrl;
        /// <summary>
        /// Starts as an empty binding; GetSummary shows the starting-entry text only when this has
        /// been set to null.
        /// </summary>
        private ActivityBindingProxy entry = new ActivityBindingProxy();
        /// <summary>
        /// -1 means unset; once it is zero or more, GetSummary shows this number instead of the
        /// action summary.
        /// </summary>
        private int additionalProperty = -1;
        private WebAccessLinkType linkType;
        private WebAccessLinkOption linkOption;
        /// <summary>
        /// A fresh id for each instance. ReadXml replaces it with the stored one, and Clone keeps
        /// it, so a clone shares its source's id.
        /// </summary>
        private Guid tokenId = Guid.NewGuid();

        #endregion

        #region Constructors

        public EntryWebUrlProxy()
        {

        }

        #endregion

        #region Public Properties

        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        public ActivityBindingProxy Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        public string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }

        public int AdditionalProperty
        {
            get { return additionalProperty; }
            set { additionalProperty = value; }
        }

        public WebAccessLinkType LinkType
        {
            get { return linkType; }
            set { linkType = value; }
        }

        public WebAccessLinkOption LinkOption
        {
            get { return linkOption; }
            set { linkOption = value; }
        }

        #endregion

        #region Interface Implementations

        string IProxyToken.Name
        {
            get { return this.TokenName; }
        }

        /// <summary>
        /// Tokens from this proxy always report themselves as not global.
        /// </summary>
        bool IProxyToken.GlobalToken
        {
            get { return false; }
        }

        #endregion

        #region ILFToken Interface Implementation

        /// <summary>
        /// Every token is flagged as both an external URL and a URL.
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            get { return (TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url); }
        }

        public Guid TokenId
        {
            get
            {
                return tokenId;
            }
            set
            {
                tokenId = value;
            }
        }

        #endregion

        #region Summary

        /// <summary>
        /// Returns three lines: the entry binding as (activity::property), the base URL, then
        /// either AdditionalProperty or the action summary.
        /// </summary>
        public string[] GetSummary()
        {
            string entrySummary = string.Empty;

            if (this.Entry == null)
            {
                entrySummary = CommonWorkflowStrings.StartingEntry;
            }
            else
            {
                entrySummary = string.Format("({0}::{1})", this.Entry.BoundActivity, this.Entry.BoundProperty);
            }

            if (this.AdditionalProperty >= 0)
            {
                return new string[] { entrySummary, this.BaseUrl, AdditionalProperty.ToString() };
            }
            else
            {
                return new string[] { entrySummary, this.BaseUrl, GetActionSummary() };
            }           
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Names shared by ReadXml and WriteXml; changing one side breaks reading XML written by
        /// the other.
        /// </summary>
        public const string XmlElementName = @"URL";
        public const string XmlElementToken = @"Token";
        public const string XmlElementBase = @"Base";
        public const string XmlAttributeParam = @"Param";
        public const string XmlAttributeId = @"Id";
        public const string XmlAttributeType = @"Type";
        public const string XmlAttributeTypeOption = @"TypeOption";

        /// <summary>
        /// Does nothing unless the reader is on a URL element. Attributes are read first, then Read
        /// moves to the children, which must come as Token, Base and BindingPath in that order.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                tokenId = reader.GetAttributeAsGuid(XmlAttributeId, Guid.Empty);
                // An absent or empty Id gets a new id, so each loaded token still has a distinct
                // one.
                if (tokenId == Guid.Empty)
                {
                    tokenId = Guid.NewGuid();
                }
                this.AdditionalProperty = reader.GetAttributeAsInt32(XmlAttributeParam);
                // Missing Type and TypeOption attributes fall back to Default and None.
                this.LinkType = reader.GetAttributeAsEnum<WebAccessLinkType>(XmlAttributeType, WebAccessLinkType.Default);
                this.LinkOption = reader.GetAttributeAsEnum<WebAccessLinkOption>(XmlAttributeTypeOption, WebAccessLinkOption.None);
                reader.Read();
                this.TokenName = reader.ReadElementContentAsString();
                this.BaseUrl = reader.ReadElementContentAsString();
                this.entry = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider, @"BindingPath");
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);            
            writer.WriteAttributeString(XmlAttributeParam, this.AdditionalProperty);
            writer.WriteAttributeString(XmlAttributeId, tokenId);
            writer.WriteAttributeString(XmlAttributeType, this.LinkType);
            writer.WriteAttributeString(XmlAttributeTypeOption, this.LinkOption);
            writer.WriteElementString(XmlElementToken, this.TokenName);
            writer.WriteElementString(XmlElementBase, this.BaseUrl);
            // Written through the nullable helper that ReadXml reads back with ReadNullableObject
            // under the same BindingPath name.
            XmlUtility.WriteNullableObject(writer, provider, Entry, @"BindingPath");                        
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies the strings, enums, parameter and token id; the entry binding
        /// alone is replaced with Entry.Clone, so the copy gets its own binding object.
        /// </summary>
        public EntryWebUrlProxy Clone()
        {
            EntryWebUrlProxy o = (EntryWebUrlProxy)MemberwiseClone();

            if (this.entry != null)
            {
                o.Entry = this.Entry.Clone();
            }

            return o;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
        #region IEquatable<EntryWebUrlProxy> Members

        /// <summary>
        /// The token id is left out, so a clone or a copy reloaded with a new id still compares
        /// equal.
        /// </summary>
        public bool Equals(EntryWebUrlProxy other)
        {
            if (other == null)
            {
                return false;
            }

            // Reference equality covers both-null and shared bindings; Entry.Equals is called only
            // when both sides are non-null and different objects.
            bool entryEquals = this.Entry == other.Entry;

            if (!entryEquals && this.Entry != null && other.Entry != null)
            {
                entryEquals = this.Entry.Equals(other.Entry);
            }

            return this.TokenName == other.TokenName &&
                entryEquals &&
                this.BaseUrl == other.BaseUrl &&
                this.AdditionalProperty == other.AdditionalProperty &&
                this.linkOption == other.linkOption &&
                this.linkType == other.linkType;
        }

        #endregion

        /// <summary>
        /// Builds a "type (detail)" string for the summary; link types not listed below return an
        /// empty string.
        /// </summary>
        public string GetActionSummary()
        {
            // Default and ViewEntry are both labelled with the ViewEntry name and differ only in
            // the detail text.
            if (this.LinkType == WebAccessLinkType.Default)
            {
                return string.Format("{0} ({1})",
                    Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewEntry, false, false, false),
                    Summaries.WebAccessUrl_EDoc_Default);
            }
            else if (LinkType == WebAccessLinkType.ViewEntry)
            {
                return string.Format("{0} ({1})",
                    Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewEntry, false, false, false),
                    Summaries.WebAccessUrl_EDoc_ViewPages);
            }            
            else if (LinkType == WebAccessLinkType.DownloadEdoc)
            {                
                string linkTypeSummary = Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewEntry, false, false, false);

                // Only Export and OfficePlugin add a detail; other options show the bare type
                // name.
                if (LinkOption == WebAccessLinkOption.Export)
                {
                    return string.Format("{0} ({1})", linkTypeSummary, Summaries.WebAccessUrl_EDoc_Download);
                }
                else if (LinkOption == WebAccessLinkOption.OfficePlugin)
                {
                    return string.Format("{0} ({1})", linkTypeSummary, Summaries.WebAccessUrl_EDoc_OfficePlugin);
                }
                else
                {
                    return linkTypeSummary;
                }                
            }
            else if (LinkType == WebAccessLinkType.ViewFolder)
            {
                string linkTypeSummary = Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewEntry, false, false, false);

                if (LinkOption == WebAccessLinkOption.ViewAsRoot)
                {
                    return string.Format("{0} ({1})", linkTypeSummary, Summaries.WebAccessUrl_UseFolderAsRoot);
                }
                else
                {
                    return linkTypeSummary;
                }
            }
            else if (LinkType == WebAccessLinkType.ViewMetadata)
            {
                // The detail is the link option's display name, for example the name of ViewTags.
                string linkTypeSummary = Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.ViewMetadata, false, false, false);
                string viewOptionSummary = Obnevio.ComponentModel.Extensions.ToString(this.LinkOption, false, false, false);

                return string.Format("{0} ({1})", linkTypeSummary, viewOptionSummary);
            }
            else if (LinkType == WebAccessLinkType.CheckinDocument)
            {
                return Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.CheckinDocument, false, false, false);
            }
            else if (LinkType == WebAccessLinkType.CheckoutDocument)
            {
                string linkTypeSummary = Obnevio.ComponentModel.Extensions.ToString(WebAccessLinkType.CheckoutDocument, false, false, false);

                // CheckoutExport reuses the download detail text and OfficePluginCheckout the
                // plugin detail text; other options show the type name alone.
                if (LinkOption == WebAccessLinkOption.CheckoutExport)
                {
                    return string.Format("{0} ({1})", linkTypeSummary, Summaries.WebAccessUrl_EDoc_Download);
                }
                else if (LinkOption == WebAccessLinkOption.OfficePluginCheckout)
                {
                    return string.Format("{0} ({1})", linkTypeSummary, Summaries.WebAccessUrl_EDoc_OfficePlugin);
                }
                else
                {
                    return linkTypeSummary;
                }                
            }

            return string.Empty;
        }
    }
}
