using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Collections;
using System.Xml;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// The options of an ArithmeticActivity
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class ArithmeticActivityOptions : ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementArithmeticTokens = "ArithmeticTokens";

        /// <summary>
        /// ReadXml appends to this list and does not clear it. Reading twice into the same instance
        /// therefore duplicates the tokens.
        /// </summary>
        private List<ArithmeticTokenProxy> arithmeticTokenProxies = new List<ArithmeticTokenProxy>();

        /// <summary>
        /// List of arithmetic token proxies
        /// </summary>
        public List<ArithmeticTokenProxy> ArithmeticTokenProxies
        {
            get { return arithmeticTokenProxies; }
            set { arithmeticTokenProxies = value; }
        }

        /// <summary>
        /// Reads the specified reader to configure itself.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is not on an Options start element, nothing is consumed and the list
            // stays as it was.
            if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement();

                if (reader.IsStartElement(XmlElementArithmeticTokens))
                {
                    // An empty ArithmeticTokens element has no end tag, so a single Read consumes
                    // it. A ReadEndElement would not match it.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementArithmeticTokens);
                        while (reader.IsStartElement("ArithmeticToken"))
                        {
                            // Empty ArithmeticToken elements are skipped and add no proxy.
                            if (reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            else
                            {
                                ArithmeticTokenProxy arithmeticTokenProxy = new ArithmeticTokenProxy();
                                // The proxy's ReadXml must consume its whole element. Otherwise
                                // this loop sees the same start element again and never ends.
                                arithmeticTokenProxy.ReadXml(reader, version, provider);
                                this.arithmeticTokenProxies.Add(arithmeticTokenProxy);
                            }
                        }
                        reader.ReadEndElement();

                        // In case we somehow get two tokens with the same ID, we must give one a new id.
                        // Replace token id of the duplicate tokens to new ids
                        foreach (ArithmeticTokenProxy arithmeticTokenProxy in this.arithmeticTokenProxies)
                        {
                            // If ID is also used by a different object, replace with a new ID.
                            if (this.arithmeticTokenProxies
                                .Any(x => x.TokenId == arithmeticTokenProxy.TokenId && x != arithmeticTokenProxy))
                            {
                                // Example: with three tokens sharing one ID, the first two get new
                                // GUIDs. The last keeps the original ID, because by then no other
                                // token shares it.
                                arithmeticTokenProxy.TokenId = Guid.NewGuid();
                            }
                        }
                    }
                }

                // WriteXml always writes an ArithmeticTokens child, so Options is never empty when
                // it was written by this class. This read path depends on that.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes all of the configuration of this instance to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The container is written even when the list is empty. XmlWriter then emits a
            // self-closing element, which ReadXml handles through its IsEmptyElement branch.
            writer.WriteStartElement(XmlElementArithmeticTokens);
            foreach (ArithmeticTokenProxy arithmeticTokenProxy in this.ArithmeticTokenProxies)
            {
                arithmeticTokenProxy.WriteXml(writer, provider);
            }
            writer.WriteEndElement(); // End XmlElementArithmeticTokens
            writer.WriteEndElement(); // End XmlElementName
        }
    }
}
