/*
 * Holds the token definitions for the create-token activity and moves them to and from markup as
 * an Options element that wraps a Tokens element of TokenInformation children. ReadXml appends
 * each parsed CreateTokenInformation to the list and then gives fresh ids to any duplicates.
 * WriteXml writes the same nesting back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;

using Obnevio.Workflow;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.CreateToken
{
	[Serializable]
	[MemberwiseSerializable, PrimitiveSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
	public class CreateTokenOptions : ILfSerializable
	{
        public const string XmlElementName = "Options";
        public const string XmlElementTokens = "Tokens";

        /// <summary>
        /// Starts empty, so a new instance writes an empty Tokens element and ReadXml can add to it
        /// at once.
        /// </summary>
        private List<CreateTokenInformation> tokens = new List<CreateTokenInformation>();

        public List<CreateTokenInformation> CreateTokens
        {
            get
            {
                return this.tokens;
            }
            set
            {
                this.tokens = value;
            }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement();
                if (reader.IsStartElement(XmlElementTokens))
                {
                    // A self-closing Tokens element has no end tag, so a single Read steps over it
                    // and leaves the list as it was.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(XmlElementTokens);
                        // Each info.ReadXml must consume its whole TokenInformation element, or
                        // this loop sees the same start tag again and never ends. Parsed entries
                        // are appended to the current list, which is not cleared first.
                        while (reader.IsStartElement("TokenInformation"))
                        {
                            CreateTokenInformation info = new CreateTokenInformation();
                            info.ReadXml(reader, version, provider);
                            this.tokens.Add(info);
                        }
                        // Gives a new Guid to any entry whose TokenId another entry shares. Ids
                        // change as the loop runs, so only the last entry of a group keeps its id.
                        // With ids 1, 1, 2, the first entry gets a new Guid and the second, now
                        // unique, keeps 1.
                        foreach (CreateTokenInformation info in tokens)
                        {
                            if (tokens.Any(x => (x.TokenId == info.TokenId && !ReferenceEquals(x, info))))
                            {
                                info.TokenId = Guid.NewGuid();
                            }
                        }
                        reader.ReadEndElement(); // XmlElementTokens
                    }
                }
                else
                    XmlUtility.ThrowUnexpectedElementError(reader, XmlElementTokens, false);
                reader.ReadEndElement(); // XmlElementName
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            {
                // The Tokens element is written even for an empty list, and ReadXml accepts that
                // through its empty-element branch.
                writer.WriteStartElement(XmlElementTokens);
                foreach (CreateTokenInformation info in tokens)
                {
                    info.WriteXml(writer, provider);
                }
                writer.WriteEndElement(); // XmlElementTokens
            }
            writer.WriteEndElement(); // XmlElementName
        }

	}
}
