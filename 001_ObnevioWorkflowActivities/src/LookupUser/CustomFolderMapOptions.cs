/*
 * Represents a custom folder map reference, an id and a display name, that round-trips through XML
 * and compares by value. ReadXml accepts two forms. The plain form only reads the Id and Name
 * attributes. The legacy form, flagged by a LegacyMap attribute, also builds a new
 * WorkflowFolderMap from its child elements and registers it on the root activity's attached
 * folder maps. The id and name then point at that new map. WriteXml always emits the plain form,
 * so a legacy document read and written back no longer carries its inline entries.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.LookupUser
{
    [Serializable]
    [PrimitiveSerializable]
    public class CustomFolderMapOptions : ILfSerializable, ICloneable, IEquatable<CustomFolderMapOptions>
    {
        /// <summary>
        /// These names are shared by ReadXml and WriteXml; LegacyMap is only ever read, never
        /// written.
        /// </summary>
        public const string XmlElementName = "CustomFolderMapOptions";
        public const string XmlAttributeId = "Id";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeLegacyMap = "LegacyMap";
        string customMappingId;
        string customMappingName;

        #region IEquatable<CustomFolderMapOptions> Members

        /// <summary>
        /// A null argument gives false; both fields are compared with static String.Equals, which
        /// is ordinal and treats two null values as equal.
        /// </summary>
        public bool Equals(CustomFolderMapOptions other)
        {
            if (other == null)
                return false;
            if (!String.Equals(this.customMappingId, other.customMappingId))
                return false;
            if (!String.Equals(this.customMappingName, other.customMappingName))
                return false;
            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The id value that references this folder map from the activity.
        /// </summary>
        public String CustomMappingId
        {
            get { return customMappingId; }
            set { customMappingId = value; }
        }

        /// <summary>
        /// The name of the custom folder map.
        /// </summary>
        public String CustomMappingName
        {
            get { return customMappingName; }
            set { customMappingName = value; }
        }

        #endregion

        #region XML Serialization

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The name match is exact and case-sensitive; on any other node the method returns
            // without moving the reader and leaves both fields unchanged.
            if (reader.Name == XmlElementName)
            {
                this.customMappingId = reader.GetAttribute(XmlAttributeId);
                this.customMappingName = reader.GetAttribute(XmlAttributeName);
                // A missing LegacyMap attribute counts as false, so ordinary documents take the
                // plain branch.
                Boolean legacymap = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeLegacyMap, false);
                if (legacymap)
                {
                    // copy the listed path into an attached property map
                    IAttachedPropertyContainer container = null;
                    IAttachedPropertyCollection foldermaps = null;
                    IActivityProxyEx proxy = null;
                    WorkflowFolderMap folderMap = new WorkflowFolderMap();
                    TrusteeFolderMap trusteePathMap = new TrusteeFolderMap();

                    // With no provider the map is still built and filled, but it is never added to
                    // any collection, and the id and name keep their attribute values.
                    if (provider != null)
                    {
                        proxy = (IActivityProxyEx)provider.GetService(typeof(IActivityProxyEx));
                        folderMap.Name = proxy.SafeName;
                        folderMap.Id = -1;
                        trusteePathMap.Name = folderMap.Name;
                        // The id and name read from the attributes are overwritten, so this option
                        // now references the freshly created map through its InternalId.
                        this.customMappingId = folderMap.InternalId;
                        this.customMappingName = folderMap.Name;
                        container = proxy.RootActivity as IAttachedPropertyContainer;
                        if (container != null)
                        {
                            // get or create the folder map collection
                            foldermaps = AttachedPropertyUtils.GetFolderMaps(container, true);

                            // add the list to the folder maps.
                            foldermaps.Add(folderMap);
                        }
                    }

                    // The flag must be taken before Read, because Read moves off the start tag and
                    // IsEmptyElement no longer describes it.
                    Boolean empty = reader.IsEmptyElement;
                    reader.Read();

                    if (!empty)
                    {
                        // Each pass turns one child element's Name and Folder attributes into an
                        // item and moves past that child; for example, two children named "a" and
                        // "b" give two items in that order. The loop stops on a node named like
                        // the outer element (its end tag) or at end of input.
                        do
                        {
                            TrusteeFolderMapItem mapItem = new TrusteeFolderMapItem();
                            mapItem.UserQualifiedName = reader.GetAttribute(XmlAttributeName);
                            mapItem.Folder = reader.GetAttribute("Folder");
                            XmlUtility.ReadEmptyElement(reader);
                            trusteePathMap.Items.Add(mapItem);
                        }
                        while (reader.Name != XmlElementName && reader.NodeType != XmlNodeType.None);
                        // Consumes the closing tag so the caller's reader is positioned after this
                        // element.
                        reader.ReadEndElement();
                        // The map is assigned only after all items are collected; for an empty
                        // legacy element the folder map is registered but never given a trustee
                        // map.
                        folderMap.SetMap(trusteePathMap);
                    }

                }
                else
                {
                    // The plain form has no content, so the element is simply stepped over.
                    XmlUtility.ReadEmptyElement(reader);
                }
            }
        }

        /// <summary>
        /// Only Name and Id are written, so output read back later always takes the plain branch of
        /// ReadXml.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeName, this.customMappingName);
            writer.WriteAttributeString(XmlAttributeId, this.customMappingId);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Need a defined way to clone properties option.
        /// </summary>
        /// <returns></returns>
        public CustomFolderMapOptions Clone()
        {
            // A shallow copy is enough here because both fields are strings, which cannot be
            // changed in place.
            return (CustomFolderMapOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
