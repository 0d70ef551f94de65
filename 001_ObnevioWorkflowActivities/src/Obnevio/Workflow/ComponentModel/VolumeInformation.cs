/*
 * VolumeInformation pairs a volume id with its name, and VolumeLookup says how a volume is to be
 * found: by the parent's volume or by a search value. Both can be shallow-cloned and written to
 * XML. VolumeInformation reads back its children by position, so ReadXml and WriteXml must keep
 * the same child order. VolumeLookupSummaryAttribute turns a VolumeLookup into short summary text,
 * using a localized phrase for the parent-volume case.
 */
using System;
using System.Xml;
using System.Xml.Schema;

using Obnevio.ComponentModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class VolumeInformation :
        ICloneable,
        IComparable,
        IComparable<VolumeInformation>
    {
        /// <summary>
        /// Holds the same values the parameterless constructor sets: an empty name and id -1.
        /// </summary>
        public static readonly VolumeInformation Empty = new VolumeInformation(String.Empty, -1);
        /// <summary>
        /// ToString shows a localized "no volume" text for this id instead of the name.
        /// </summary>
        public const int NoVolumeAssignedId = -99;
        /// <summary>
        /// A special id for the parent volume for a new folder; the actual volume id is resolved at runtime
        /// </summary>
        public const int ParentVolumeId = 0;
        public const string XmlElementName = "VolumeInformation";

        #region Private Member Variables

        private string name;
        private int id;
        #endregion

        #region Constructors (2)

        public VolumeInformation()
        {
            name = String.Empty;
            id = -1;
        }

        public VolumeInformation(string name, int id) 
        {
            this.name = name;
            this.id = id;
        }
        #endregion

        #region Public Properties (2)

        /// <summary>
        /// No check is made here; the value may be null, which CompareTo orders after any non-null
        /// name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        #endregion

        #region Public Methods (2)

        /// <summary>
        /// For id -99 this returns the localized resource text; for any other id it returns the
        /// name, which may be null.
        /// </summary>
        public override string ToString()
        {
            if (this.id == NoVolumeAssignedId)
            {
                return Resources.NoVolumeAssigned;
            }
            return this.name;
        }

        /// <summary>
        /// A shallow copy is enough, because the fields are an immutable string and an int.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region IComparable<VolumeInformation> Members

        /// <summary>
        /// Orders by id first, then by name, and treats null as coming after this instance. For
        /// example, (5, "A") against (3, "Z") returns a positive value because 5 &gt; 3, and the
        /// names are never compared.
        /// </summary>
        public int CompareTo(VolumeInformation other)
        {
            if (other == null)
            {
                return -1;
            }
            if (other.id != this.id)
            {
                return this.id.CompareTo(other.id);
            }
            // The != operator here compares string contents, so equal names end the comparison
            // with 0.
            if (other.name != this.name)
            {
                if (this.name == null)
                {
                    return 1;
                }
                if (other.name == null)
                {
                    return -1;
                }
                return this.name.CompareTo(other.name);
            }
            
            return 0;
        }

        #endregion
        #region IComparable Members

        /// <summary>
        /// Any argument that is neither null nor a VolumeInformation throws instead of being
        /// ordered.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (obj is VolumeInformation)
            {
                return this.CompareTo((VolumeInformation)obj);
            }
            throw WER.NewInvalidOperationException();
        }
        #endregion


        #region Xml serialization members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw WER.NewNotImplementedException();
        }

        /// <summary>
        /// Does nothing unless the reader is positioned on a VolumeInformation element. It steps
        /// past at most two start tags of that name, which handles an outer wrapper of the same
        /// name. It then reads the id and the name from the next two elements, whatever those
        /// elements are called.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read(); // read past the start element
                if (reader.Name == XmlElementName)
                {
                    reader.Read(); // read past the start element
                }

                this.id = reader.ReadElementContentAsInt();
                this.name = reader.ReadElementContentAsString();

                // Consumes only one closing tag.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// The id is written before the name, the order ReadXml expects.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString("VolumeId", id.ToString());
            writer.WriteElementString("VolumeName", name);
            writer.WriteEndElement();
        }
        #endregion
    }

    [Serializable]
    [PrimitiveSerializable, MemberwiseSerializable]
    [VolumeLookupSummaryAttribute]
    public class VolumeLookup : ICloneable, Obnevio.Serialization.ILfSerializable, IEquatable<VolumeLookup> 
    {
        public const string XmlElementName = "Volume";
        public const string XmlAttributeLookup = "Lookup";
        public const string XmlElementSearchValue = "SearchValue";

        /// <summary>
        /// A new lookup means "use the parent volume" with a null search value.
        /// </summary>
        private VolumeLookupType lookupType = VolumeLookupType.UseParentVolume;
        private string searchValue;

        public VolumeLookup()
        {
        }
       
        public VolumeLookup(VolumeLookupType type, string searchValue)
        {
            this.lookupType = type;
            this.searchValue = searchValue;
        }

        public VolumeLookupType LookupType
        {
            get { return this.lookupType; }
            set { this.lookupType = value; }
        }

        public string SearchValue
        {
            get { return this.searchValue; }
            set { this.searchValue = value; }
        }

        public override string ToString()
        {
            return this.searchValue;
        }

        public VolumeLookup Clone()
        {
            return (VolumeLookup)(this.MemberwiseClone());
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Reads the Lookup attribute while the reader is still on the start tag. Read then moves
        /// to the SearchValue child, and ReadEndElement closes the Volume element.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.lookupType = Serialization.XmlUtility.GetAttributeAsEnum<VolumeLookupType>(reader, XmlAttributeLookup);
                reader.Read();

                this.searchValue = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeLookup, this.lookupType);

            writer.WriteElementString(XmlElementSearchValue, this.searchValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// string.Equals compares ordinally and treats two null search values as equal.
        /// </summary>
        public bool Equals(VolumeLookup other)
        {
            return other != null && this.lookupType == other.lookupType && string.Equals(this.searchValue, other.searchValue);
        }
    }

    public class VolumeLookupSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gives an empty summary when the value is null or is not a VolumeLookup.
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            VolumeLookup lookup = context.Value as VolumeLookup;
            if (lookup != null)
            {
                if (lookup.LookupType == VolumeLookupType.UseParentVolume)
                {
                    return CommonWorkflowStrings.UseParentFolderVolume;
                }
                return lookup.SearchValue;
            }
            return string.Empty;
        }
    }
}
