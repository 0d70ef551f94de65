using System;
using System.Drawing.Design;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Forms;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Options used to specify the business process as part of a form
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class ObnevioFormBusinessProcessReferenceOptions : ICloneable, ILfSerializable, IComparable
    {
        public const string XmlElementName = "ProcessOptions";
        public const string XmlAttributeProcessId = "ProcessId";
        public const string XmlAttributeProcessName = "ProcessName";

        private string processId;
        private string processName;

        public ObnevioFormBusinessProcessReferenceOptions()
        {

        }

        /// <summary>
        /// Constructor that create form business process option from process name and id
        /// </summary>
        /// <param name="processName">The process name</param>
        /// <param name="processId">The process id</param>
        public ObnevioFormBusinessProcessReferenceOptions(string processName, string processId)
        {
            this.processName = processName;
            this.processId = processId;
        }

        /// <summary>
        /// Gets whether the reference is empty or not.
        /// </summary>
        public bool IsEmptyReference
        {
            get
            {
                // Both parts must be blank for the reference to count as empty; null, "" and
                // whitespace-only strings all count as blank, so a name without an id is still a
                // real reference.
                return string.IsNullOrWhiteSpace(this.processName) && string.IsNullOrWhiteSpace(this.processId);
            }
        }

        /// <summary>
        /// Gets or sets the ID of the business process.
        /// </summary>
        public string ProcessId
        {
            get 
            { 
                return this.processId; 
            }
            set 
            { 
                this.processId = value; 
            }
        }

        /// <summary>
        /// Gets or sets the name of the business process.
        /// </summary>
        public string ProcessName
        {
            get
            {
                return processName;
            }
            set
            {
                processName = value;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> objects are equal.
        /// </summary>
        /// <param name="x">The first <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> object.</param>
        /// <param name="y">The second <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> object.</param>
        /// <returns>True if the specified <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> objects are equal, False otherwise.</returns>
        public static bool Equals(ObnevioFormBusinessProcessReferenceOptions x, ObnevioFormBusinessProcessReferenceOptions y)
        {
            // Two nulls are equal, while a null and a non-null are not; this lets callers compare
            // optional references without checking for null first.
            if (x != null && y != null)
            {
                return x.Equals(y);
            }

            return ((x == null) && (y == null));
        }

        /// <summary>
        /// Determines whether the specified <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> object is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> object to compare with the this instance.</param>
        /// <returns>True if the specified <see cref="ObnevioFormBusinessProcessReferenceOptions">ObnevioFormBusinessProcessReferenceOptions</see> object is equal to this instance; otherwise, false.</returns>
        public bool Equals(ObnevioFormBusinessProcessReferenceOptions other)
        {
            // Comparison is ordinal and case-sensitive, so "Proc" and "proc" are different
            // processes; a null other throws here.
            return string.Equals(this.processId, other.processId) &&
                string.Equals(this.processName, other.processName);
        }

        /// <summary>
        /// Creates a copy of an options object.
        /// </summary>
        /// <returns>The copy of the object.</returns>
        public ObnevioFormBusinessProcessReferenceOptions Clone()
        {
            // A shallow copy is enough because the only fields are strings, which cannot be
            // changed in place.
            return (ObnevioFormBusinessProcessReferenceOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>Implements readXml for this type. </summary>
        /// <param name="reader"><see cref="XmlReader"/> to de-serialize from.</param>
        /// <param name="version">The <see cref="Version"/> of the object being read in ReadXml and upgraded in UpgradeXml</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> to provide context.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be on the ProcessOptions element; any other element goes to
            // the error helper instead of being skipped.
            if (reader.Name == XmlElementName)
            {
                // A missing attribute comes back as null, so a reference written with null fields
                // reads back with null fields.
                this.processId = reader.GetAttribute(XmlAttributeProcessId);
                this.processName = reader.GetAttribute(XmlAttributeProcessName);
                // The element is expected to carry no child content; its attributes must be read
                // before this call moves the reader past it.
                XmlUtility.ReadEmptyElement(reader, null);
                return;
            }
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        /// <summary>Implements WriteXml for this type.</summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to serialize to.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> to provide context.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null id or name produces no usable value for the attribute, and on reading it
            // comes back as null.
            writer.WriteAttributeString(XmlAttributeProcessId, this.processId);
            writer.WriteAttributeString(XmlAttributeProcessName, this.processName);
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return string.Format(Obnevio.Workflow.Resources.FormReferenceOptionsToString, this.processName, this.processId);
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // The ordering is by display text, which puts the name first and then the id, and it
            // relies on the current culture's string comparison; a null argument sorts before this
            // instance.
            return string.Compare(ToString(), obj.ToString());
        }
    }
}
