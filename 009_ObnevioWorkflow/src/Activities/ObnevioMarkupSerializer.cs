/*
 * Lets workflow markup hold ILfSerializable values as strings. The serializer claims such values
 * and writes each one as an XML fragment through the value's own WriteXml. On load it builds an
 * instance of the property type and feeds it that fragment through ReadXml. Values it does not
 * claim go to the base workflow serializer.
 */
using System;
using System.IO;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Writes activity options that serialize themselves (<see cref="ILfSerializable"/>) into the
    /// workflow markup as their own XML, and reads them back from it; a <see cref="PrimitiveSerializableAttribute"/>
    /// type is written by its properties instead.
    /// </summary>
    public class ObnevioMarkupSerializer : WorkflowMarkupSerializer
    {
        protected override bool CanSerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            // && binds tighter than ||, so this is true for an ILfSerializable not marked
            // primitive, or whenever the base serializer accepts the value.
            return value is ILfSerializable && !value.GetType().IsDefined(typeof(PrimitiveSerializableAttribute), true) || base.CanSerializeToString(serializationManager, value);
        }

        protected override string SerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            ILfSerializable serializable = value as ILfSerializable;
            if (serializable == null)
                return base.SerializeToString(serializationManager, value);
            using (StringWriter text = new StringWriter())
            {
                // Fragment conformance and no declaration keep the output a bare element that fits
                // in an attribute string. The writer is disposed before ToString so that its
                // buffered output is flushed.
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
                    serializable.WriteXml(writer, null);
                return text.ToString();
            }
        }

        protected override object DeserializeFromString(WorkflowMarkupSerializationManager serializationManager, Type propertyType, string value)
        {
            if (!typeof(ILfSerializable).IsAssignableFrom(propertyType))
                return base.DeserializeFromString(serializationManager, propertyType, value);
            // The type needs a public parameterless constructor, otherwise Activator throws
            // MissingMethodException. Unlike CanSerializeToString, this branch takes every
            // ILfSerializable property type, marked primitive or not.
            ILfSerializable serializable = (ILfSerializable)Activator.CreateInstance(propertyType);
            using (XmlReader reader = XmlReader.Create(new StringReader(value), new XmlReaderSettings { IgnoreWhitespace = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                // Skips to the first element so that ReadXml starts on it. Version and provider
                // are both passed as null.
                reader.MoveToContent();
                serializable.ReadXml(reader, null, null);
            }
            return serializable;
        }
    }
}
