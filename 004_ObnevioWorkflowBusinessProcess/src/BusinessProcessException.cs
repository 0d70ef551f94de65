using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// Exception that is thrown when working with Business Processes.
    /// </summary>
    [Serializable(), ComVisible(false)]
    public class BusinessProcessException : Exception
    {
        /// <summary>
        /// Initializes a new instance of BusinessProcessException
        /// </summary>
        public BusinessProcessException() { }

        /// <summary>
        /// Initializes a new instance of BusinessProcessException
        /// </summary>
        /// <param name="message">Message </param>
        public BusinessProcessException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of BusinessProcessException
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner Exception</param>
        public BusinessProcessException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of BusinessProcessException
        /// </summary>
        /// <param name="info">Serialization Info</param>
        /// <param name="context">Streaming Context</param>
        protected BusinessProcessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Exception that is thrown when unexpected Xml is encountered while serializing a Business Process item
    /// from XML or while deserializing to XML.
    /// </summary>
    [Serializable, ComVisible(false)]
    public class BusinessProcessSerializationException : BusinessProcessException
    {
        /// <summary>
        /// Initializes a new instance of BusinessProcessSerializationException
        /// </summary>
        public BusinessProcessSerializationException() { }

        /// <summary>
        /// Initializes a new instance of BusinessProcessSerializationException
        /// </summary>
        /// <param name="message">Message </param>
        public BusinessProcessSerializationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of BusinessProcessSerializationException
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner Exception</param>
        public BusinessProcessSerializationException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// The message calls GetType() on serializationObject before the body runs, so a null
        /// object raises NullReferenceException instead of this exception.
        /// </summary>
        internal BusinessProcessSerializationException(object serializationObject, string expectedName, string actualName)
            : this(string.Format("Error serializing type: {0}. Expected Element: {1}, Actual: {2}", serializationObject.GetType(), expectedName, actualName))
        {
            // The raw values go into Data so callers need not parse the message. Exception.Data
            // takes only serializable values, so an object of a non-serializable type makes this
            // assignment throw ArgumentException.
            Data["Object"] = serializationObject;
            Data["Expected"] = expectedName;
            Data["Actual"] = actualName;
        }

        /// <summary>
        /// Here the type itself is passed and formatted directly, so a null type yields an empty
        /// name rather than a throw.
        /// </summary>
        internal BusinessProcessSerializationException(Type serializationObject, string xml)
            : this(string.Format("Error serializing type: {0}. Xml: {1}", serializationObject, xml))
        {
            // "Object" holds a Type here but an instance in the other constructor, so readers of
            // Data must handle both.
            Data["Object"] = serializationObject;
            // This form sets "Xml" instead of "Expected" and "Actual"; callers tell the two forms
            // apart by which keys exist.
            Data["Xml"] = xml;
        }

        /// <summary>
        /// Initializes a new instance of BusinessProcessSerializationException
        /// </summary>
        /// <param name="info">Serialization Info</param>
        /// <param name="context">Streaming Context</param>
        protected BusinessProcessSerializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
