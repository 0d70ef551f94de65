using System;
using System.Collections.Generic;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Runtime;
using System.Xml;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Describes all of the signatures that should be includped in the target document collection
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class SignatureTargetProperties : ILfSerializable, ICloneable, IEquatable<SignatureTargetProperties>
    {

        #region Constants
        /// <summary>
        /// These names define the stored XML layout; ID{0} is filled with the index, giving ID0,
        /// ID1 and so on.
        /// </summary>
        public const string XmlElementName = "TargetProperties";
        public const string XmlElementIds = "IDs";
     
        public const string XmlAttributeLevel = "Level";
        public const string XmlAttributeId = "ID{0}";
        public const string XmlAttributeIdCount = "Count";
        public const string XmlAttributeIncludeIds = "Include";
        public const string XmlAttributeLatest = "Latest";
      
        #endregion

        #region Variables
        private DocumentSigningLevel signingLevel;
        private bool latestVersionOnly;
        private string[] targetSignatureIds;
        private bool includeSignatureIds;
        #endregion

        public SignatureTargetProperties() { }
        /// <summary>
        /// Creates a Target properties object that will only look at.
        /// </summary>
        /// <param name="level">Specifies the level the signature to be considered</param>
        /// <param name="latestVersionOnly">True to limit this search to only the latest vesrion</param>
        public SignatureTargetProperties(DocumentSigningLevel level, bool latestVersionOnly)
        {
            this.latestVersionOnly = latestVersionOnly;
            this.includeSignatureIds = false;
            // Starts with an empty array rather than null, so Equals and the id loops have an
            // array to work with.
            this.targetSignatureIds = new string[0];
            this.signingLevel = level; 
        }
        /// <summary>
        /// Creates a signing target proeprties object that will only sign if the currently specified signatures are present
        /// </summary>
        /// <param name="level">The signing level of the signature</param>
        /// <param name="latestVersionOnly">True to limit searches to only the latest version</param>
        /// <param name="includeSignatureIds">True to limit seraches to only those containted in targetSignatureIds</param>
        /// <param name="targetSignatureIds">The list of acceptable signature ids</param>
        public SignatureTargetProperties(DocumentSigningLevel level, bool latestVersionOnly, bool includeSignatureIds, string[] targetSignatureIds)
        {
            this.signingLevel = level;
            this.latestVersionOnly = latestVersionOnly; 
            this.includeSignatureIds = includeSignatureIds; 
            // The caller's array is stored as given, not copied, so later changes to it show up
            // here.
            this.targetSignatureIds = targetSignatureIds;
        }
        /// <summary>
        /// A list of signatureIds to be used as filters if IncludeSignatureIds is true
        /// </summary>
        public string[] TargetSignatureIds
        {
            get { return targetSignatureIds; }
            set { targetSignatureIds = value; }
        }
        /// <summary>
        /// True if the signing should be restricted to only those signatures included in TargetSignatureIds
        /// </summary>
        public bool IncludeSignatureIds
        {
            get { return includeSignatureIds; }
            set { includeSignatureIds = value; }
        }
        /// <summary>
        /// True if the signing functions should be restricted only to the latest version of the document
        /// </summary>
        public bool LatestVersionOnly
        {
            get { return latestVersionOnly; }
            set { latestVersionOnly = value; }
        }
        /// <summary>
        /// The signign level to be used with the signing function
        /// </summary>
        public DocumentSigningLevel SigningLevel
        {
            get { return signingLevel; }
            set { signingLevel = value; }
        }

        /// <summary>
        /// Creates a new SigningProperties that is an exact copy of the current one.
        /// </summary>
        /// <returns>A new instance of SignaturesTargetProperties</returns>
        public SignatureTargetProperties Clone()
        {
            // The id array is copied, so editing ids on the clone leaves the original's list
            // unchanged.
            var clone = (SignatureTargetProperties)this.MemberwiseClone();
            if (targetSignatureIds != null)
            {
                List<string> newList = new List<string>(targetSignatureIds);
                clone.targetSignatureIds = newList.ToArray();
            }
            return clone;
        }
        /// <inheritdoc />
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <inheritdoc />
        public bool Equals(SignatureTargetProperties other)
        {
            if (other == null)
            {
                return false;
            }
            if (this.signingLevel != other.signingLevel)
            {
                return false;
            }
            if (this.latestVersionOnly != other.latestVersionOnly)
            {
                return false;
            }
            if (this.includeSignatureIds != other.includeSignatureIds)
            {
                return false;
            }
            // The array is compared by contents, so arrays with the same entries count as equal;
            // the two false arguments set comparison options of HasSameContents.
            if (!this.targetSignatureIds.HasSameContents(other.targetSignatureIds, false, false))
            {
                return false;
            }
            return true;
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                signingLevel = XmlUtility.GetAttributeAsEnum<DocumentSigningLevel>(reader, XmlAttributeLevel);
                // Level and Latest belong to the outer TargetProperties element, so they must be
                // read before the reader moves into the IDs element.
                latestVersionOnly = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeLatest);
                reader.ReadStartElement(XmlElementName);
                {
                    // Include, Count and the IDn attributes sit on the IDs child element, which is
                    // now the current node.
                    includeSignatureIds = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIncludeIds, false);
                    // A missing Count gives 0 and an empty array. With Count 2 the attributes ID0
                    // and ID1 are read, and a missing one becomes null.
                    Int32 count = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeIdCount, 0);
                    string[] ids = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        ids[i] = reader.GetAttribute(string.Format(XmlAttributeId, i));
                    }
                    targetSignatureIds = ids;
                    // The first call consumes the IDs element and the second the closing
                    // TargetProperties element, so both are needed.
                    XmlUtility.ReadEmptyElement(reader, null); //targetSignatureIds
                }
                XmlUtility.ReadEmptyElement(reader, null);


            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeLevel, signingLevel);
            XmlUtility.WriteAttributeString(writer, XmlAttributeLatest, latestVersionOnly);

            writer.WriteStartElement(XmlElementIds);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIncludeIds, IncludeSignatureIds);

            // A null id list is written as Count 0, so after a save and reload it comes back as an
            // empty array, not null.
            if (targetSignatureIds != null)
            {
                XmlUtility.WriteAttributeString(writer, XmlAttributeIdCount, targetSignatureIds.Length);
                for (int i = 0; i < targetSignatureIds.Length; i++)
                {
                    writer.WriteAttributeString(string.Format(XmlAttributeId, i), targetSignatureIds[i]);
                }
            }
            else
            {
                XmlUtility.WriteAttributeString(writer, XmlAttributeIdCount, 0);
            }
           
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
