/*
 * Runtime settings for a trustee lookup: a flags bitmask plus provider name, search value,
 * property hint, custom folder and folder-map id. The design-time proxy fills it at publish time,
 * and the runtime activity copies its fields into task options, resolving tokens and the folder
 * map. HasOption and SetOption test and change bits in the mask. ReadXml reads child elements by
 * position, so it depends on the order WriteXml writes them.
 */
namespace Obnevio.Workflow.Activities.LookupUser {
    using System.Xml;
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using IServiceProvider = System.IServiceProvider;
    using System;

    /// <summary>
    /// Stores options for looking up a trustee.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class LookupTrusteeOptions : ILfSerializable   {
        #region Public and Virtual

        public const String XmlElementName = "LookupTrusteeOptions";

        LookupTrusteeOptionFlags optionFlags = LookupTrusteeOptionFlags.None;
        string providerName;
        string searchValue;
        string propertyHint;
        string customFolder;
        string workingFolderMapping;

        /// <summary>
        /// Gets or sets the flags that are true for this instance.
        /// </summary>
        public LookupTrusteeOptionFlags Flags {
            get {
                return optionFlags;
            }
            set {
                optionFlags = value;
            }
        }

        public string ProviderName {
            get {
                return providerName;
            }
            set {
                providerName = value;
            }
        }

        public string SearchValue {
            get {
                return searchValue;
            }
            set {
                searchValue = value;
            }
        }

        public string CustomFolder {
            get {
                return customFolder;
            }
            set {
                customFolder = value;
            }
        }

        public string PropertyHint {
            get {
                return propertyHint;
            }
            set {
                propertyHint = value;
            }
        }

        public string WorkflowFolderMapping {
            get {
                return workingFolderMapping;
            }
            set {
                workingFolderMapping = value;
            }
        }

        /// <summary>
        /// Determines whether this instance has an option enabled.
        /// </summary>
        /// <param name="flag">The LookupUser flag to check.</param>
        /// <returns>True if this instance has the flag enabled; otherwise, false.</returns>
        public bool HasOption(LookupTrusteeOptionFlags flag) {
            // For a mask with several bits, this is true only when every one of them is set.
            return (this.optionFlags & flag) == flag;
        }

        /// <summary>
        /// Sets an option on this instance of <see cref="LookupTrusteeOptions"/>.
        /// </summary>
        /// <param name="optionFlag">The LookupUser flag to set.</param>
        /// <param name="isSet">A value indicating whether the flag will be enabled or disabled.</param>
        public void SetOption(LookupTrusteeOptionFlags optionFlag, bool isSet) {
            if (isSet) {
                this.optionFlags |= optionFlag;
            }
            else {
                // Clearing uses the complement, so only the given bits are removed and the others
                // stay.
                this.optionFlags &= ~(optionFlag);
            }
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider) {
            // If the reader is not on this element, nothing is read and every field keeps its
            // value.
            if (reader.Name == XmlElementName) {
                reader.Read();

                // Children are read by position with no name checks, so the order must match
                // WriteXml. A null string is written as an empty element and reads back as an
                // empty string, not null.
                this.optionFlags = XmlUtility.ReadElementContentAsEnum<LookupTrusteeOptionFlags>(reader);
                this.providerName = reader.ReadElementContentAsString();
                this.searchValue = reader.ReadElementContentAsString();
                this.propertyHint = reader.ReadElementContentAsString();
                this.customFolder = reader.ReadElementContentAsString();
                this.workingFolderMapping = reader.ReadElementContentAsString();
                // Consumes the closing tag, leaving the reader just after this element for the
                // caller.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider) {
            writer.WriteStartElement(XmlElementName);
            {
                // Flags are written with the XmlUtility enum helper that pairs with the one
                // ReadXml uses.
                XmlUtility.WriteElementString(writer, "Options", this.optionFlags);
                writer.WriteElementString("Provider", this.providerName);
                writer.WriteElementString("SearchValue", this.searchValue);
                writer.WriteElementString("Hint", this.propertyHint);
                writer.WriteElementString("CustomFolder", this.customFolder);
                writer.WriteElementString("Mapping", this.workingFolderMapping);
            }

            writer.WriteEndElement();
        }

        #endregion ILfSerializable Members
    }
}
