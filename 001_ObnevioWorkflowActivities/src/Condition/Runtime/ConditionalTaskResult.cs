/*
 * Carries the boolean outcome and trace text of each named condition produced by the conditional
 * task module. It serializes them as Result elements, each containing Name, Value and Trace, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition.Runtime
{
	[Serializable]
	public class ConditionalTaskResult : ITaskOptionsSerialize
	{
		private Dictionary<string, bool> results = new Dictionary<string, bool>();
		private Dictionary<string, string> traces = new Dictionary<string, string>();

		public const string XmlElementName = "ConditionalTaskResult";
		public const string XmlElementResult = "Result";
		public const string XmlElementItemName = "Name";
		public const string XmlElementValue = "Value";
		public const string XmlElementTrace = "Trace";

		public Dictionary<string, bool> Results
		{
			get { return results; }
		}

		public Dictionary<string, string> Traces
		{
			get { return traces; }
		}


		#region ITaskOptionsSerialize Members

		public string ElementName
		{
			get
			{
				return XmlElementName;
			}
		}

		/// <summary>
		/// Reads by position. Trace is optional, so data written without it still loads its
		/// results, leaving no trace for those names.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
		{
			if(reader.Name == XmlElementName)
			{
				bool empty = reader.IsEmptyElement;
				reader.Read();

				if(empty == false)
				{
					do
					{
						// Steps from the Result start tag (or the end of the previous Result) onto
						// its Name element.
						reader.Read();
						string name = reader.ReadElementContentAsString();
						bool value = reader.ReadElementContentAsBoolean();
						results[name] = value;

						// Older version did not have trace support
						if (reader.Name == XmlElementTrace)
						{
							traces[name] = reader.ReadElementContentAsString();
						}

						reader.ReadEndElement();
					}while(reader.Name != XmlElementName && reader.NodeType == System.Xml.XmlNodeType.Element);

					reader.ReadEndElement();
				}
			}
		}

		public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName);

			foreach(KeyValuePair<string, bool> kvp in results)
			{
				writer.WriteStartElement(XmlElementResult);
				writer.WriteElementString(XmlElementItemName, kvp.Key);
				
				XmlUtility.WriteElementString(writer, XmlElementValue, kvp.Value);

				string trace;
				// A result with no trace is written with an empty Trace element, so after a round
				// trip it reads back as an empty string. Traces whose name has no result are not
				// written at all.
				if (!traces.TryGetValue(kvp.Key, out trace))
				{
					trace = string.Empty;
				}

				writer.WriteElementString(XmlElementTrace, trace);

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		#endregion
	}
}
