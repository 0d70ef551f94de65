using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Conditions;
using System.Xml;

namespace Obnevio.Workflow.Activities.PatternMatching
{
	/// <summary>
	/// Wraps all of the options for a Pattern Matching token in a single option.
	/// </summary>
	[Serializable]
	[MemberwiseSerializable]
	[PrimitiveSerializable]
	[DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
	public class PatternMatchingOptions : ILfSerializable
	{
		#region Fields
	
		/// <summary name="PatternMatchingOptions.XmlElementName">
		/// XML element name for Pattern Matching options.
		/// </summary>
		public const string XmlElementName="Options";

		/// <summary name="PatternMatchingOptions.XmlElementPatterns">
		/// XML element name for Pattern Matching collection.
		/// </summary>
		public const string XmlElementPatterns="Patterns";

		List<PatternMatchingInformation> patterns = new List<PatternMatchingInformation>();
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets a list of PatternMatchingInformation.
		/// </summary>
		public List<PatternMatchingInformation> Patterns
		{
			get{ return this.patterns;}
			set{ this.patterns = value;}
		}
		#endregion

		#region ILfSerializable Members
		/// <summary>
		/// Reads the element state from XML using the specified reader.
		/// </summary>
		/// <param name="reader"> The stream from which the object is deserialized.</param>
		/// <param name="version">The serialized schema version.</param>
		/// <param name="provider">The service provider.</param>
		public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
		{
			// Only the node name is checked. A reader on any other node leaves Patterns untouched.
			if (reader.Name==XmlElementName)
			{
				reader.Read();
				ReadPatternsXml(reader, version, provider);
				reader.ReadEndElement();
			}
		}

		private void ReadPatternsXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// Cleared first, so reading replaces the list instead of appending to it.
			patterns.Clear();
			// Must be read before Read(), which moves the reader off the Patterns tag.
			bool isEmpty = reader.IsEmptyElement;
			reader.Read();
			if (!isEmpty)
			{
				// Reads Pattern elements until the reader's current node is named Patterns, which
				// is the closing tag.
				do
				{
					PatternMatchingInformation info = new PatternMatchingInformation();
					info.ReadXml(reader, version, provider);
					this.patterns.Add(info);
				}
				while (reader.Name!=XmlElementPatterns);

				// An empty Patterns tag has no end tag, so this runs only in the non-empty branch.
				reader.ReadEndElement();

				// The earlier pattern of a duplicate pair gets a new id and the last one keeps it.
				// For example, three patterns sharing id A end up as new, new, A. Mutating TokenId
				// does not change the list, so the foreach stays valid.
				foreach (PatternMatchingInformation info in this.patterns)
				{
					if (this.patterns.Any(x => x.TokenId == info.TokenId && x != info))
					{
						info.TokenId = Guid.NewGuid();
					}
				}
			}
		}

		/// <summary>
		/// Writes the element state to XML using the specified writer.
		/// </summary>
		/// <param name="writer">The stream to which the object is serialized.</param>
		/// <param name="provider">The service provider.</param>
		public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);
			
			WritePatternsXml(writer, provider);			
			
			writer.WriteEndElement();
		}

		void WritePatternsXml(XmlWriter writer, IServiceProvider provider)
		{
			// With no patterns, XmlWriter emits an empty Patterns tag, which ReadPatternsXml
			// handles through its IsEmptyElement path.
			writer.WriteStartElement(XmlElementPatterns);

			foreach (PatternMatchingInformation info in this.patterns)
			{
				info.WriteXml(writer, provider);
			}

			writer.WriteEndElement();
		}
		#endregion
	}
}
