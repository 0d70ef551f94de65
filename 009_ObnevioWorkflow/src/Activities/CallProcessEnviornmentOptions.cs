/*
 * Reads and writes a call-process environment's connection redirects and repository redirect maps
 * as XML. The layout is an EnvironmentOptions element holding a Redirects element, which contains
 * a ConnectionRedirects list followed by a Maps list. ReadXml and WriteXml handle the elements in
 * the same order. Four empty virtual hooks let a subclass add its own attributes to the start tag
 * and its own elements after Redirects. ReadXml expects the reader to start on the
 * EnvironmentOptions start tag and leaves it past the matching end tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Connection;

namespace Obnevio.Workflow.Activities
{
    public class CallProcessEnviornmentOptions : ILfSerializable
    {
        /// <summary>
        /// The name of this element when serialized as XML.
        /// </summary>
        public const string XmlElementName = "EnvironmentOptions";

        /// <summary>
        /// Gets or sets the connection redirects associated with this object.
        /// </summary>
        public IEnumerable<ConnectionRedirect> ConnectionRedirects { get; set; }

        /// <summary>
        /// Gets or sets the redirect maps associated with this object.
        /// </summary>
        public IEnumerable<KeyValuePair<int, RedirectMap>> RedirectMaps { get; set; }

        /// <summary>
        /// Reads an object from its serialized XML form.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes belong to the start tag, so this hook must run before
                // ReadStartElement moves past it.
                ReadAttributes(reader);
                reader.ReadStartElement(XmlElementName);

                // Redirects is required here: ReadStartElement throws an XmlException if the
                // reader is on any other element.
                reader.ReadStartElement("Redirects");
                if (reader.Name == "ConnectionRedirects")
                {
                    List<ConnectionRedirect> connectionRedirects = new List<ConnectionRedirect>();
                    // IsEmptyElement must be captured before Read moves off the start tag. A
                    // self-closing ConnectionRedirects element, which WriteXml produces for an
                    // empty sequence, yields an empty list and has no end tag to consume.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // A non-empty list is assumed to hold at least one ConnectionRedirect. The
                        // loop ends when the reader reaches the ConnectionRedirects end tag.
                        do
                        {
                            ConnectionRedirect connectionRedirect = new ConnectionRedirect();
                            // ID is taken while the reader is still on the start tag, before
                            // ReadStartElement moves into the profile content.
                            connectionRedirect.ID = XmlUtility.GetAttributeAsInt32(reader, "ID");
                            reader.ReadStartElement("ConnectionRedirect");
                            connectionRedirect.Profile = new ConnectionProfile();
                            connectionRedirect.Profile.ReadXml(reader);
                            reader.ReadEndElement();
                            connectionRedirects.Add(connectionRedirect);
                        } while (reader.Name != "ConnectionRedirects");
                        reader.ReadEndElement();
                    }
                    // If no ConnectionRedirects element is present, the property keeps whatever
                    // value it already had.
                    ConnectionRedirects = connectionRedirects;
                }

                if (reader.Name == "Maps")
                {
                    List<KeyValuePair<int, RedirectMap>> redirectMaps = new List<KeyValuePair<int, RedirectMap>>();
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        do
                        {
                            // A missing repository or server attribute becomes null, because
                            // GetAttribute returns null for absent attributes.
                            KeyValuePair<int, RedirectMap> redirectMap = 
                                new KeyValuePair<int, RedirectMap>(
                                    XmlUtility.GetAttributeAsInt32(reader, "ID"), 
                                    new RedirectMap() { 
                                        SourceRepository = reader.GetAttribute("SourceRepo"),
                                        SourceServer = reader.GetAttribute("SourceServer"), 
                                        TargetRepository = reader.GetAttribute("TargetRepo"), 
                                        TargetServer = reader.GetAttribute("TargetServer")
                                    }
                                );
                            redirectMaps.Add(redirectMap);
                            XmlUtility.ReadEmptyElement(reader, null);
                        } while (reader.Name != "Maps");
                        reader.ReadEndElement();
                    }
                    RedirectMaps = redirectMaps;
                }
                // Closes Redirects. The subclass hook then reads its own elements before the outer
                // end tag is consumed.
                reader.ReadEndElement();
                ReadElements(reader);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, CallProcessEnviornmentOptions.XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the object to its serialized XML form.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The order mirrors ReadXml: start tag, hook attributes, Redirects with both lists,
            // then hook elements.
            writer.WriteStartElement(XmlElementName);
            WriteAttributes(writer);
            writer.WriteStartElement("Redirects");

            writer.WriteStartElement("ConnectionRedirects");
            // foreach throws a NullReferenceException if ConnectionRedirects is null. An empty
            // sequence writes a self-closing element, which ReadXml accepts.
            foreach (ConnectionRedirect connectionRedirect in ConnectionRedirects)
            {
                writer.WriteStartElement("ConnectionRedirect");
                XmlUtility.WriteAttributeString(writer, "ID", connectionRedirect.ID);
                connectionRedirect.Profile.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Maps");
            foreach (KeyValuePair<int, RedirectMap> map in RedirectMaps)
            {
                writer.WriteStartElement("Map");
                XmlUtility.WriteAttributeString(writer, "ID", map.Key);
                writer.WriteAttributeString("SourceRepo", map.Value.SourceRepository);
                writer.WriteAttributeString("SourceServer", map.Value.SourceServer);
                writer.WriteAttributeString("TargetRepo", map.Value.TargetRepository);
                writer.WriteAttributeString("TargetServer", map.Value.TargetServer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            WriteElements(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The base hooks do nothing. ReadAttributes runs while the reader is on the
        /// EnvironmentOptions start tag, and ReadElements runs after the Redirects end tag.
        /// </summary>
        protected virtual void ReadAttributes(XmlReader reader)
        {
        }

        protected virtual void ReadElements(XmlReader reader)
        {
        }

        protected virtual void WriteAttributes(XmlWriter writer)
        {
        }

        protected virtual void WriteElements(XmlWriter writer)
        {
        }
    }
}
