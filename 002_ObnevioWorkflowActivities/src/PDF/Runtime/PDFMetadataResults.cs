/*
 * Carries metadata read from a PDF as a dictionary from metadata name to string value; the field
 * starts empty so callers can add entries straight away, though the setter can swap in a different
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>
    /// Holds the metadata values read from a PDF.
    /// </summary>
    [Serializable()]
    public class PDFMetadataResults : ILfSerializable
    {

        #region serialization fields
        /// <summary>
        /// Keys and values are both strings; each name appears at most once, as the dictionary
        /// enforces.
        /// </summary>
        Dictionary<string, string> metadataValues = new Dictionary<string, string>();

        public Dictionary<string, string> MetadataValues
        {
            get { return metadataValues; }
            set { metadataValues = value; }
        }

        #region IXisSerializable Members
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
        }
        #endregion
        #endregion

    }

}
