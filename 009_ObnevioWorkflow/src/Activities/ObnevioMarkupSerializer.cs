using System;
using System.IO;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Writes activity options that serialize themselves (<see cref="ILfSerializable"/>) into the
    /// workflow markup as their own XML, and reads them back from it.
    /// </summary>
    public class ObnevioMarkupSerializer : WorkflowMarkupSerializer
    {
        protected override bool CanSerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            return value is ILfSerializable || base.CanSerializeToString(serializationManager, value);
        }

        protected override string SerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            ILfSerializable serializable = value as ILfSerializable;
            if (serializable == null)
                return base.SerializeToString(serializationManager, value);
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    serializable.WriteXml(writer, null);
                return text.ToString();
            }
        }

        protected override object DeserializeFromString(WorkflowMarkupSerializationManager serializationManager, Type propertyType, string value)
        {
            if (!typeof(ILfSerializable).IsAssignableFrom(propertyType))
                return base.DeserializeFromString(serializationManager, propertyType, value);
            ILfSerializable serializable = (ILfSerializable)Activator.CreateInstance(propertyType);
            using (XmlReader reader = XmlReader.Create(new StringReader(value), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                reader.MoveToContent();
                serializable.ReadXml(reader, null, null);
            }
            return serializable;
        }
    }
}
