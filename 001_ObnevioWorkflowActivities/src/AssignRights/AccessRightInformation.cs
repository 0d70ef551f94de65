using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.AssignRights
{
    /// <summary>
    /// Holds one right and what to do with it: Access true grants, false denies, null leaves the
    /// right untouched. Serialized as a Right element whose text is the numeric enum value.
    /// </summary>
    [Serializable()]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class AccessRightInformation : ICloneable, ILfSerializable
    {
        #region Constants

        public const string XmlElementName = "Right";
        public const string XmlAttributeAccess = "Access";

        #endregion

        #region Variables

        // The access right.
        private LFAccessRight accessRight;

        // True if access right will be given, false if will be revoked, null if do not modify.
        private Boolean? access;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessRightInformation"/> class.
        /// </summary>
        public AccessRightInformation()
        {
        }

        /// <summary> Constructs a new AccessRightInformation. </summary>
        /// <param name="accessRight"> The access right. </param>
        /// <param name="allow">Allow the right.</param>
        /// <param name="deny">Deny the right.</param>
        public AccessRightInformation(LFAccessRight accessRight, bool allow, bool deny)
        {
            // Allow wins when both flags are set, so (right, true, true) becomes a grant; with
            // neither flag set the right stays unmodified.
            this.accessRight = accessRight;
            access = null;
            if (allow)
            {
                access = true;
            }
            else if (deny)
            {
                access = false;
            }
        }

        #endregion

        #region Properties

        /// <summary> Gets or sets the AccessRight. </summary>
        /// <value>
        /// The AccessRight.
        /// </value>
        public LFAccessRight AccessRight
        {
            get { return accessRight; }
            set { accessRight = value; }
        }

        /// <summary>Gets whether or not the right will be allowed.</summary>
        public bool Allow
        {
            get
            {
                // Allow and Deny are mutually exclusive views of the one nullable field; both are
                // false when Access is null.
                var access = Access;
                return access == true;
            }
        }

        /// <summary>Gets whether or not the right will be denied.</summary>
        public bool Deny
        {
            get
            {
                var access = Access;
                return access == false;
            }
        }

        /// <summary>
        /// Null means "do not modify"; the module still writes this right to the entry, with both
        /// allowed and denied cleared.
        /// </summary>
        public bool? Access
        {
            get { return access; }
            set { access = value; }
        }

        /// <summary>
        /// Gets the short name that corresponds to this access right.
        /// </summary>
        public string ShortName
        {
            get
            {
                // Rights outside this list fall through to the default name rather than failing.
                switch (AccessRight)
                {
                    case LFAccessRight.Browse:
                        return ObnevioResources.AccessRight_Browse;
                    case LFAccessRight.Delete:
                        return ObnevioResources.AccessRight_Delete;
                    case LFAccessRight.Rename:
                        return ObnevioResources.AccessRight_Rename;
                    case LFAccessRight.CreateDoc:
                        return ObnevioResources.AccessRight_CreateDoc;
                    case LFAccessRight.CreateFolder:
                        return ObnevioResources.AccessRight_CreateFolder;
                    case LFAccessRight.ReadContents:
                        return ObnevioResources.AccessRight_ReadContents;
                    case LFAccessRight.ModifyContents:
                        return ObnevioResources.AccessRight_ModifyContents;
                    case LFAccessRight.AddPage:
                        return ObnevioResources.AccessRight_AddPage;
                    case LFAccessRight.RemovePage:
                        return ObnevioResources.AccessRight_RemovePage;
                    case LFAccessRight.SeeAnnotation:
                        return ObnevioResources.AccessRight_SeeAnnotation;
                    case LFAccessRight.Annotate:
                        return ObnevioResources.AccessRight_Annotate;
                    case LFAccessRight.SeeThroughRedaction:
                        return ObnevioResources.AccessRight_SeeThroughRedaction;
                    case LFAccessRight.WriteMetadata:
                        return ObnevioResources.AccessRight_WriteMetadata;
                    case LFAccessRight.ReadAcl:
                        return ObnevioResources.AccessRight_ReadAcl;
                    case LFAccessRight.WriteAcl:
                        return ObnevioResources.AccessRight_WriteAcl;
                    case LFAccessRight.WriteOwner:
                        return ObnevioResources.AccessRight_WriteOwner;
                    case LFAccessRight.SetReviewDate:
                        return ObnevioResources.AccessRight_SetReviewDate;
                    case LFAccessRight.Freeze:
                        return ObnevioResources.AccessRight_Freeze;
                    case LFAccessRight.SetEventDate:
                        return ObnevioResources.AccessRight_SetEventDate;
                    case LFAccessRight.Close:
                        return ObnevioResources.AccessRight_Close;
                }
                return ObnevioResources.AccessRight_Default;
            }
        }

        #endregion

        #region Methods

        /// <summary>Creates a copy of this instance.</summary>
        /// <returns>A copy of this instance.</returns>
        public AccessRightInformation Clone()
        {
            // A shallow copy is a full copy here, because both fields are value types.
            return (AccessRightInformation)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns a new object that is a copy of the current instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads the object's state from the specified <see cref="XmlReader" />.
        /// </summary>
        /// <param name="reader">The XmlReader.</param>
        /// <param name="version">The serialized object's specific version of the schema being read.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The Access attribute must be read before ReadElementContentAsInt, because that call
            // consumes the element and moves past its attributes.
            if (reader.Name == XmlElementName)
            {
                access = reader.GetAttributeAsNullableBoolean(XmlAttributeAccess);
                // The element text is cast straight to the enum, so an unknown number gives an
                // unnamed value rather than an error.
                accessRight = (LFAccessRight)reader.ReadElementContentAsInt();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the object's state to the specified <see cref="XmlWriter" />.
        /// </summary>
        /// <param name="writer">The XmlWriter.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null access writes the nullable form, which ReadXml reads back through
            // GetAttributeAsNullableBoolean.
            writer.WriteAttributeString(XmlAttributeAccess, this.access);
            // Written as an integer string, so renumbering LFAccessRight would change the meaning
            // of saved workflows.
            writer.WriteValue(((int)accessRight).ToString());
            writer.WriteEndElement();
        }

        #endregion
    }
}
