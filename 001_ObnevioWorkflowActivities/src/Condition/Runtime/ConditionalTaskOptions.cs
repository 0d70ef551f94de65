/*
 * Holds the named composite conditions, the optional evaluation order, the short-circuit flag and
 * the activity type that the conditional task module evaluates, and serializes them to and from
 * XML. WriteXml emits Activity, ShortCircuited, Order and Items in that fixed order. ReadXml reads
 * them back by position rather than by element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Condition.Runtime
{
	public class ConditionalTaskOptions : ITaskOptionsSerialize
	{
		/// <summary>
		/// Both collections are exposed only through getters, so callers fill them in place.
		/// Conditions are keyed by name, which the order list refers to.
		/// </summary>
		private Dictionary<string,CompositeActivityCondition> conditions = new Dictionary<string,CompositeActivityCondition>();
		private List<string> orderOfEvaluation = new List<string>();

		private string activityType;
		private bool shortCircuited = false;

		public const string XmlElementName = "ConditionalTaskOptions";

		public ConditionalTaskOptions()
		{

		}

		public string ActivityType
		{
			get { return this.activityType; }
			set { this.activityType = value; }
		}

		public Dictionary<string, CompositeActivityCondition> Conditions
		{
			get { return conditions; }
		}

		public List<string> OrderOfEvaluation
		{
			get { return orderOfEvaluation; }
		}

		public bool ShortCircuited
		{
			get { return shortCircuited; }
			set { shortCircuited = value; }
		}

		#region ITaskOptionsSerialize Members

		public string ElementName
		{
			get { return XmlElementName; }
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement( XmlElementName );
			writer.WriteElementString( "Activity", activityType );
			XmlUtility.WriteElementString( writer, "ShortCircuited", shortCircuited );
			
			writer.WriteStartElement( "Order" );
			foreach( string item in orderOfEvaluation )
			{
				writer.WriteElementString( "Item", item );
			}
			writer.WriteEndElement();

			writer.WriteStartElement( "Items" );
			foreach( KeyValuePair<string, CompositeActivityCondition> kvp in conditions )
			{
				writer.WriteStartElement( "Item" );
				writer.WriteAttributeString( "Name", kvp.Key );
				// A null condition is written as an empty Item element carrying only its Name, and
				// ReadXml turns that back into a null value.
				if( kvp.Value != null )
					kvp.Value.WriteXml( writer, provider );
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// If the reader is not on this element, nothing is consumed and the object is left as
			// it was.
			if( reader.Name == XmlElementName )
			{
				reader.Read();
				activityType = reader.ReadElementContentAsString();
				shortCircuited = reader.ReadElementContentAsBoolean();

				// An empty Order element has no end tag, so the item loop and ReadEndElement are
				// skipped entirely.
				bool empty = reader.IsEmptyElement;
				reader.Read();

				if( empty == false )
				{
					string item;
					do
					{
						item = reader.ReadElementContentAsString();
						// Items are appended to the existing list, so reading into a populated
						// instance adds to its order rather than replacing it.
						orderOfEvaluation.Add( item );
					} while( reader.Name != "Order" && reader.NodeType == XmlNodeType.Element );
					reader.ReadEndElement();
				}

				empty = reader.IsEmptyElement;
				reader.Read();

				if( empty == false )
				{
					string itemName;
					do
					{
						// The Name attribute must be read before Read moves the reader off the
						// Item start tag.
						itemName = reader.GetAttribute( "Name" );

						empty = reader.IsEmptyElement;
						reader.Read();

						if( empty == false )
						{
							CompositeActivityCondition compAct = new CompositeActivityCondition();
							compAct.ReadXml( reader, null, provider );
							conditions[itemName] = compAct;

							reader.ReadEndElement();
						}
						else
							conditions[itemName] = null;

					} while( reader.Name != "Items" && reader.NodeType == XmlNodeType.Element );

					reader.ReadEndElement();
				}

				reader.ReadEndElement();
			}
		}

		#endregion
	}
}
