using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// Additional options to the CreateDateTime proxy.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class CreateDateTimeActivityProxyOptions : ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementDateTimeInfos = "DateTimeInformations";

        /// <summary>
        /// The list of created dates and times for use as tokens.
        /// </summary>
        private List<CreateDateTimeTokenProxy> dateTimes = new List<CreateDateTimeTokenProxy>();
        public List<CreateDateTimeTokenProxy> DateTimes { get => dateTimes; set => dateTimes = value; }

        #region ILfSerializable Members

        /// <summary>
        /// Reads the contents of an Xmlreader and construct and serializable instance.
        /// </summary>
        /// <param name="reader">The XmlReader stream to read from.</param>
        /// <param name="version">Schema version number</param>
        /// <param name="provider">An object that specifies how to deserialize contained objects.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Unlike the task options, a wrong element here throws instead of being skipped.
            if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement(); // "Options"
                // An empty DateTimeInformations element holds no tokens; the list keeps whatever
                // it already had.
                if (reader.IsStartElement(XmlElementDateTimeInfos))
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementDateTimeInfos); //"DateTimeInformations"
                        // Loops only over DateTimeInformation siblings; any other element ends the
                        // list and must then be the closing tag.
                        while (reader.IsStartElement("DateTimeInformation"))
                        {
                            // empty DateTimeInformation element should be skipped.
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            else
                            {
                                var result = new CreateDateTimeTokenProxy();
                                result.ReadXml(reader, version, provider);
                                DateTimes.Add(result);
                            }
                        }
                        reader.ReadEndElement();

                        // Give a new Guid to tokens whose id is shared with another token to prevent conflicts.
                        foreach (CreateDateTimeTokenProxy info in DateTimes)
                        {
                            if (DateTimes.Any(x => x.TokenId == info.TokenId && x != info))
                            {
                                info.TokenId = Guid.NewGuid();
                            }
                        }
                    }
                }
                else
                {
                    XmlUtility.ThrowUnexpectedElementError(reader, XmlElementDateTimeInfos, false);
                }
                reader.ReadEndElement(); // "Options"
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the contents of this instance into the XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter stream to which the this <see cref="CreateDateTimeActivityProxyOptions"/> is read.
        /// </param>
        /// <param name="provider">An object that specifies how to serialize contained objects </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The container is always written, even for an empty list, because ReadXml requires
            // it.
            writer.WriteStartElement(XmlElementDateTimeInfos);
            foreach (CreateDateTimeTokenProxy info in DateTimes)
            {
                info.WriteXml(writer, provider);
            }
            writer.WriteEndElement(); // "DateTimeInformations"
            writer.WriteEndElement(); // "Options"
        }

        #endregion ILfSerializable Members
    }
}
